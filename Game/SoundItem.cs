using UnityEngine;

/// <summary>
/// One playable sound. Subclasses choose the clip for each play, and the base class holds the
/// playback settings that SoundManager reads.
/// </summary>
public abstract class SoundItem : MonoBehaviour
{
	// An enumeration containing all sound component
	public enum SoundEnum
	{
		/// <summary>
		/// SOUND_NONE is -1 so that real entries start at 0 and index SoundManager's array
		/// directly. SOUNDS_SIZE sizes that array and must stay last. Unity stores enum fields as
		/// integers, so inserting an entry mid-list shifts the events assigned in scenes.
		/// </summary>
		SOUND_NONE    = -1,

		SOUND_BACKGROUND,
		SOUND_PEGGLE_HIT,
		SOUND_ITEM_MISS,
		SOUND_CONSUMABLE_HIT,
		SOUND_CURRENCY_COLLECTED,
		SOUND_PRIZE_COLLECTED,
		SOUND_BONUS_COLLECTED,
		SOUND_PUZZLE_COLLECTED,
		SOUND_TRADE_IN_COLLECTION,
		SOUND_LEVEL_UP,
		SOUND_NO_CURRENCY,
		SOUND_CONSUMABLE_REGENERATED,
		SOUND_MISSION_COMPLETE,
		SOUND_NO_CONSUMABLES,
		SOUND_NO_CONSUMABLES_POPUP,
		SOUND_RARE_PRIZE_COLLECTED,
		SOUND_BONUS_BOX_COLLECTED,
		SOUND_PEG_MULTIPLIER,
		SOUND_PEG_TREASURE,
		SOUND_PEG_BONUS,
		SOUND_PEG_BOMB,
		SOUND_PEG_SPONGE,
		SOUND_PEG_GRAVITY,
		SOUND_PEG_CHOP,
		SOUND_PEG_SHIELD,
		SOUND_PEG_PORTAL,
		SOUND_PEG_TURRET,
		SOUND_PEG_INDESTRUCTIBLE,
		SOUND_PEG_TURRET_SHOOT,
		SOUND_PRIZE_TIME,
		SOUND_BONUS_BALL_SPILL,
		SOUND_ACHIEVEMENT,
		SOUND_STOPPER_HIT,
		SOUND_NEW_HIGH_SCORE,
		SOUND_SLIME_MELT,
		SOUND_CURRENCY_COLLECTED_PIRATE,
		SOUND_CURRENCY_COLLECTED_NINJA,
		SOUND_MISS_NINJA,
		
		SOUNDS_SIZE
	}
	
	
	
	[SerializeField] bool m_loop = false;

	/// <summary>
	/// used to enforce sound priority. Higher priority will duck lower priority - negative priority will be ignored 
	/// </summary>
	[SerializeField] int	m_priority = 0;
	
	/// <summary>
	/// only one copy of this sound can be playing at a time
	/// </summary>
	[SerializeField] bool m_unique = false;
	
	// The play_event that this sound item is played when called by code. SOUND_NONE means that this sound
	// is not operated by code.
	[SerializeField] private SoundEnum m_sound_play_event = SoundItem.SoundEnum.SOUND_NONE;

	
	public abstract UnityEngine.AudioClip get_sound_file();
	/// <summary>
	/// Returns the clip chosen by the last get_sound_file call; SoundManager uses it to check
	/// whether this sound is still playing.
	/// </summary>
	public abstract UnityEngine.AudioClip get_sound_file_current();
	public SoundItem.SoundEnum get_play_event()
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
