using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that owns every spawned AudioSource, ducks sounds below the highest playing priority,
/// and keeps the sound and music on/off flags.
/// </summary>
public class SoundManager : MonoBehaviour
{
	
#region members
	
	private static SoundManager s_instance = null;
	
	private SoundItem[] m_sound_array;    // Array containing all the sound that can be triggered by code.

	[SerializeField] private AudioSource m_audio_source_prefab;
	[SerializeField] private AudioSource m_music_source;
	[SerializeField] private AudioSource[] m_button_click_audio_sources;

	private List<AudioSource> m_audio_source_list = new List<AudioSource>();

	int m_highest_priority = 0;

	[SerializeField]
	private float m_priority_ducking_volume = 0.1f;

	private bool m_sound_enabled = true;	// Used to disable sound.
	private bool m_music_enabled = true;	// Used to disable music.
	
	
	// 1001 General sound and mute
	int m_sound_status = (int)( SoundStatusValues.MUSIC_ON | SoundStatusValues.SOUND_ON );
#endregion
	
#region public functions
	
	public void Awake()
	{
		if( !s_instance )
			s_instance = this;
		else
			Debug.LogError( "More than one SoundManager in scene" );
	}
	
	
	public static SoundManager get_instance()
	{
		return s_instance;
	}
	
	public void init()
	{
		// Allocate the right number of sound slots
		// This could be an issue if we later want sound to play from a specific AudioSource so that although only one 
		// sound can be attached to a component we might want play another sound from that component. For now it
		// isn't a problem.
		// Some Audio initialization codes
		m_sound_array = new SoundItem[(int)SoundItem.SoundEnum.SOUNDS_SIZE];
		
		// Only this object's children are registered. When two items share a play event, the later
		// one found wins; SOUND_NONE and SOUNDS_SIZE are skipped because they are not valid
		// indices.
		SoundItem[] sound_items = gameObject.GetComponentsInChildren<SoundItem>();
		foreach( SoundItem sound_item in sound_items )
		{
			if( sound_item.get_play_event() != SoundItem.SoundEnum.SOUND_NONE  &&  sound_item.get_play_event() != SoundItem.SoundEnum.SOUNDS_SIZE )
			{
				m_sound_array[(int)sound_item.get_play_event()] = sound_item;
			}
		}
	}
	
	/// <summary>
	/// iterate through the list of sources and return the one with the same clip as
	/// the one in the prefab. Allows us to play sounds through different sources (and
	/// therefore have independent click sounds in overlapping context.
	/// Maybe we don't want actual mixing since we will want to stop sound in transition
	/// 
	/// Perhaps instead of looping through this source filtering should happen at the
	/// button, ie off screen controls.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	public AudioSource get_audio_source_from_prefab(AudioSource prefab)
	{
		if(prefab!=null)
		{
			foreach (AudioSource source in m_button_click_audio_sources)
			{
				if(source.clip == prefab.clip )
				{
					return source;
				}
			}
			// Falls back to the prefab itself when no click source shares its clip.
			return prefab;
		}
		return prefab;
	}

	public static void play_sound_static( SoundItem.SoundEnum play_event )
	{
		if (get_instance())
			get_instance().play_sound(play_event);
	}

	// Play a sound item given its enumeration
	public void play_sound( SoundItem.SoundEnum play_event )
	{
		if( !m_sound_enabled )
			return;
		
		if( m_sound_array.Length == 0  &&  MathHelper.within( (int)play_event, 0, (int)SoundItem.SoundEnum.SOUNDS_SIZE ) )
			return;
		
		// Requires init to have run, because m_sound_array is null before that.
		SoundItem sound_item = m_sound_array[(int)play_event];
		if( sound_item )
		{
			UnityEngine.AudioClip audio_clip = sound_item.get_sound_file();
			if( audio_clip )
			{
				// A unique sound is skipped while any tracked source plays the clip this item
				// returned last.
				if (!sound_item.is_unique() || !is_sound_playing(sound_item))
				{
					// Each play spawns a fresh child source from the prefab, so sounds overlap
					// freely; Update destroys the source once it stops.
					UnityEngine.AudioSource as_item = (UnityEngine.AudioSource)Instantiate(m_audio_source_prefab);  
					as_item.transform.parent = this.transform;
					as_item.clip = audio_clip;
					as_item.priority = sound_item.get_priority();
					as_item.loop = sound_item.is_looped();

					// Any sound lower than the highest priority will be ducked
					if (as_item.priority < m_highest_priority)
					{
						as_item.volume = m_priority_ducking_volume;
					}

					as_item.Play();						// start playing
					
					m_audio_source_list.Add(as_item);

					if (as_item.priority > m_highest_priority)
					{
						m_highest_priority = as_item.priority;
					}
				}
			}
			else
			{
				Debug.LogWarning("No audio clip attached to sound item: " + sound_item);
			}
		}
	}
	
	// Stop a sound item given its enumeration
	public void stop_sound( SoundItem.SoundEnum play_event )
	{
		if( !m_sound_enabled  ||  m_sound_array.Length == 0 )
			return;
		
		SoundItem sound_item = m_sound_array[(int)play_event];
		if( sound_item )
		{
			UnityEngine.AudioClip audio_clip = sound_item.get_sound_file();
			if( audio_clip )
			{
				// Stops every tracked source playing this clip, not just the latest; Update then
				// destroys the stopped sources.
				foreach (AudioSource source in m_audio_source_list)
				{
					if(source.clip == audio_clip)
					{
						source.Stop();
					}
				}
			}
		}
	}

	public bool is_sound_playing(SoundItem sound_item)
	{
		if (sound_item != null)
		{
			foreach (UnityEngine.AudioSource source in m_audio_source_list)
			{
				if(source.clip == sound_item.get_sound_file_current())
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public void Update()
	{
		// The highest priority only falls here, and play_sound raises it. Starting from 0 means
		// negative priorities never become the highest.
		int next_highest_priority = 0;
		for (int i = 0; i < m_audio_source_list.Count; i++)
		{
			if (m_audio_source_list[i].priority > next_highest_priority)
			{
				next_highest_priority = m_audio_source_list[i].priority;
			}
		}
		if (next_highest_priority < m_highest_priority)
		{
			m_highest_priority = next_highest_priority;
		}
		
        // Volume is rewritten every frame: ducked sources get m_priority_ducking_volume and all
        // others get 1.0.
        for (int i = 0; i < m_audio_source_list.Count; i++)
        {
			// duck lower priority sounds, otherwise return them to full volume
			if (m_audio_source_list[i].priority < m_highest_priority)
			{
				m_audio_source_list[i].volume = m_priority_ducking_volume;
			}
			else
			{
				m_audio_source_list[i].volume = 1.0f;
			}

			// if the sound is finished playing clean up and remove the source
            if (!m_audio_source_list[i].isPlaying)
            {
                Destroy(m_audio_source_list[i].gameObject);
				m_audio_source_list.Remove(m_audio_source_list[i]);
            }
        }  
	}
	
	
	// 501		Change the setting to mute.
	public void toggle_sound()
	{
		// Mutes already spawned sources and the click sources; while sound is off, play_sound
		// starts no new ones.
		m_sound_enabled = !m_sound_enabled;

		foreach (AudioSource source in m_audio_source_list){
			source.mute = !m_sound_enabled;
		}
		foreach(AudioSource source in m_button_click_audio_sources){
			source.mute = !m_sound_enabled;
		}
	}
	
	
	// Tell if the sound is currently on.
	public bool is_sound_on()
	{
		return m_sound_enabled;
	}
	
	
	// 501		Change the setting to mute music.
	public void toggle_music()
	{
		// Music is stopped rather than muted, so turning it back on restarts the track from the
		// start.
		m_music_enabled = !m_music_enabled;
		if( m_music_source )
		{
			if( m_music_enabled )
				m_music_source.Play();
			else
				m_music_source.Stop();
		}
	}
	
	
	// Tell if the music is currently on.
	public bool is_music_on()
	{
		return m_music_enabled;
	}

	public void save_instance_data()
	{
		// SOUND_ON and MUSIC_ON are separate flags, so adding them gives the same result as OR-ing
		// them.
		int general_settings = ( m_music_enabled ? (int)SoundStatusValues.MUSIC_ON : 0 ) + 
								( m_sound_enabled ? (int)SoundStatusValues.SOUND_ON : 0 );
				
		SaveSystem.SetInt( "SoundManager::sound_and_music_enabled", general_settings );
	}
	
	public void load_instance_data()
	{
		// A missing key defaults to both sound and music on.
		int general_settings = SaveSystem.GetInt( "SoundManager::sound_and_music_enabled", (int)(SoundStatusValues.MUSIC_ON | SoundStatusValues.SOUND_ON) );
		
		m_sound_enabled = ( general_settings & (int)SoundStatusValues.SOUND_ON ) != (int)SoundStatusValues.NONE;
		m_music_enabled = ( general_settings & (int)SoundStatusValues.MUSIC_ON ) != (int)SoundStatusValues.NONE;
		
		if( m_music_enabled  &&  m_music_source )
			m_music_source.Play();


		foreach(AudioSource source in m_audio_source_list){
			source.mute = !m_sound_enabled;
		}
		foreach(AudioSource source in m_button_click_audio_sources){
			source.mute = !m_sound_enabled;
		}
	}
	
	/// <summary>
	/// save state of sound and music flags but
	/// don't save to disk
	/// </summary>
	void save_status()
	{
		// Kept in memory only, so unpause_sounds can restore the flags without touching saved
		// data.
		m_sound_status = (m_music_enabled ? (int)SoundStatusValues.MUSIC_ON   : (int)SoundStatusValues.NONE)  + 
						 (m_sound_enabled ? (int)SoundStatusValues.SOUND_ON  : (int)SoundStatusValues.NONE);
	}

	void load_status()
	{
		m_sound_enabled = (m_sound_status & (int)SoundStatusValues.SOUND_ON) != (int)SoundStatusValues.NONE;
		m_music_enabled = (m_sound_status & (int)SoundStatusValues.MUSIC_ON) != (int)SoundStatusValues.NONE;

	}

	/// <summary>
	/// Only clears the flags: sources and music that are already playing keep playing, but no new
	/// sounds start.
	/// </summary>
	public void pause_sounds()
	{
		save_status();
		m_sound_enabled = false;
		m_music_enabled = false;
	}

	public void unpause_sounds()
	{
		load_status();
	}

	#endregion
}
