/*
 * Base for sound components. Each one names the game event it answers and holds the loop, priority
 * and uniqueness settings that SoundManagerPaplinko reads. Subclasses decide which clip to hand
 * over on each play.
 */
using UnityEngine;

public abstract class SoundItemPaplinko : MonoBehaviour 
{
	/// <summary>
	/// SOUND_NONE marks an item that is never registered. SOUNDS_SIZE is the count (40) used to
	/// size the manager's lookup array, so new events must go before it.
	/// </summary>
	public enum SoundEnum
	{
		SOUND_NONE = -1,
		SOUND_BACKGROUND = 0,
		SOUND_PEGGLE_HIT,					// 1
		SOUND_ITEM_MISS,					// 2
		SOUND_CONSUMABLE_HIT,				// 3
		SOUND_CURRENCY_COLLECTED,			// 4
		SOUND_PRIZE_COLLECTED,				// 5
		SOUND_BONUS_COLLECTED,				// 6
		SOUND_PUZZLE_COLLECTED,				// 7
		SOUND_TRADE_IN_COLLECTION,			// 8
		SOUND_LEVEL_UP,						// 9
		SOUND_NO_CURRENCY,					// 10
		SOUND_CONSUMABLE_REGENERATED,		// 11
		SOUND_MISSION_COMPLETE,				// 12
		SOUND_NO_CONSUMABLES,				// 13
		SOUND_NO_CONSUMABLES_POPUP,			// 14
		SOUND_RARE_PRIZE_COLLECTED,			// 15
		SOUND_BONUS_BOX_COLLECTED,			// 16
		SOUND_PEG_MULTIPLIER,				// 17
		SOUND_PEG_TREASURE,					// 18
		SOUND_PEG_BONUS,					// 19
		SOUND_PEG_BOMB,						// 20
		SOUND_PEG_SPONGE,					// 21
		SOUND_PEG_GRAVITY,					// 22
		SOUND_PEG_CHOP,						// 23
		SOUND_PEG_SHIELD,					// 24
		SOUND_PEG_PORTAL,					// 25
		SOUND_PEG_TURRET,					// 26
		SOUND_PEG_INDESTRUCTIBLE,			// 27
		SOUND_PEG_TURRET_SHOOT,				// 28
		SOUND_PRIZE_TIME,					// 29
		SOUND_BONUS_BALL_SPILL,				// 30
		SOUND_ACHIEVEMENT,					// 31
		SOUND_STOPPER_HIT,					// 32
		SOUND_NEW_HIGH_SCORE,				// 33
		SOUND_SLIME_MELT,					// 34
		SOUND_CURRENCY_COLLECTED_PIRATE,	// 35
		SOUND_CURRENCY_COLLECTED_NINJA,		// 36
		SOUND_MISS_NINJA,					// 37
		SOUND_CURRENCY_COLLECTED_PRINCESS,  // 38
		SOUND_PEG_KILL_SLIME,				// 39
		SOUNDS_SIZE,
	}

	[SerializeField] private SoundEnum m_sound_play_event = SoundEnum.SOUND_NONE;
	[SerializeField] private bool m_loop;
	/// <summary>
	/// For ducking, larger values win: a source below the current highest priority plays at reduced
	/// volume.
	/// </summary>
	[SerializeField] private int m_priority;
	/// <summary>
	/// When set, the item does not start again while a listed source holds its current clip.
	/// </summary>
	[SerializeField] private bool m_unique;

	// Get a list of sounds to play
	public abstract AudioClip get_sound_file();

	/// <summary>
	/// Returns the clip from the last get_sound_file call without picking a new one, so the manager
	/// can match it against sources that are playing.
	/// </summary>
	public abstract AudioClip get_sound_file_current();

	public SoundEnum get_play_event()
	{
		return m_sound_play_event;
	}

	public bool is_looped()
	{
		return m_loop;
	}

	public int get_priority()
	{
		return m_priority;
	}

	public bool is_unique()
	{
		return m_unique;
	}
}
