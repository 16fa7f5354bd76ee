/*
 * Plays game sounds by event. init maps each child SoundItemPaplinko to its event slot, and
 * play_sound spawns a fresh AudioSource from a prefab for every play. Update ducks sources below
 * the highest active priority and destroys the ones that have stopped. The sound and music on/off
 * flags are saved as bits through SaveSystem. pause_sounds and unpause_sounds switch both flags
 * off and back on from an in-memory snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManagerPaplinko : MonoBehaviour
{
    [SerializeField] private AudioSource m_audio_source_prefab;
    [SerializeField] private AudioSource m_music_source;
    [SerializeField] private AudioSource[] m_button_click_audio_sources;

    /// <summary>
    /// Indexed by SoundEnum value. It is null until init runs, and a slot stays null when no child
    /// item uses that event.
    /// </summary>
    SoundItemPaplinko[] m_sound_array;

    List<AudioSource> m_audio_source_list = new List<AudioSource>();
    int m_highest_priority;
    [SerializeField] float m_priority_ducking_volume = 0.1f;

    bool m_sound_enabled = true;
    bool m_music_enabled = true;

    #region singleton
    static SoundManagerPaplinko s_instance = null;
    public void Awake() { s_instance = this; }
    public static SoundManagerPaplinko get_instance()
    {
        return s_instance;
    }
    #endregion

    /// <summary>
    /// Must run before play_sound or stop_sound, which both read m_sound_array. When two children
    /// use the same event, the later one in GetComponentsInChildren order takes the slot.
    /// </summary>
    public void init()
    {
        m_sound_array = new SoundItemPaplinko[(int)SoundItemPaplinko.SoundEnum.SOUNDS_SIZE];
        SoundItemPaplinko[] comp_array = gameObject.GetComponentsInChildren<SoundItemPaplinko>();
        foreach (SoundItemPaplinko comp in comp_array)
        {
            if (comp.get_play_event() != SoundItemPaplinko.SoundEnum.SOUND_NONE && comp.get_play_event() != SoundItemPaplinko.SoundEnum.SOUNDS_SIZE)
            {
                m_sound_array[(int)comp.get_play_event()] = comp;
            }
        }
    }

    /// <summary>
    /// Returns the button-click source whose clip matches the prefab's clip, so that source is
    /// reused. With no match, or a null prefab, the prefab itself is returned.
    /// </summary>
    public AudioSource get_audio_source_from_prefab(AudioSource prefab)
    {
        if (prefab != null)
        {
            foreach (var source in m_button_click_audio_sources)
            {
                if (source.clip == prefab.clip)
                {
                    return source;
                }
            }
        }
         return prefab;
    }

    // Static wrapper.. I wish I could use optional parameters here
    public static void play_sound_static(SoundItemPaplinko.SoundEnum play_event)
    {
        if (get_instance())
        {
            get_instance().play_sound(play_event);
        }
    }

    public void play_sound(SoundItemPaplinko.SoundEnum play_event)
    {
        if (!m_sound_enabled) 
		{
			return;
		}

        if (m_sound_array.Length == 0 && MathHelper.within((int)play_event, 0, (int)SoundItemPaplinko.SoundEnum.SOUNDS_SIZE))
        {
			return;
		}

        SoundItemPaplinko sound_item = m_sound_array[(int)play_event];
		if (sound_item) 
		{
			AudioClip clip = sound_item.get_sound_file();
			if (clip)
            {
                // Unique items are blocked only while a listed source holds the clip that
                // get_sound_file has just chosen, so a random item can still start a different
                // clip.
                if (!sound_item.is_unique() || !is_sound_playing(sound_item))
                {
                    AudioSource source = (AudioSource)Instantiate(m_audio_source_prefab);
                    source.transform.parent = this.transform;
                    source.clip = clip;
                    source.priority = sound_item.get_priority();
                    source.loop = sound_item.is_looped();

                    // A new sound below the current highest priority starts ducked. For example, a
                    // priority 2 sound started while a priority 5 sound plays gets
                    // m_priority_ducking_volume.
                    if (source.priority < m_highest_priority)
                    {
                        source.volume = m_priority_ducking_volume;
                    }

                    source.Play();

                    m_audio_source_list.Add(source);

                    if (source.priority > m_highest_priority)
                    {
                        m_highest_priority = source.priority;
                    }
                }
			}
		}
	}

    /// <summary>
    /// Stops every listed source whose clip equals the clip returned by get_sound_file. These
    /// sources stay listed until Update destroys them.
    /// </summary>
    public void stop_sound(SoundItemPaplinko.SoundEnum play_event)
    {
        if (!m_sound_enabled || m_sound_array.Length == 0)
        {
            return;
        }
        SoundItemPaplinko sound_item = m_sound_array[(int)play_event];
        if (sound_item)
        {
            AudioClip clip = sound_item.get_sound_file();
            if (clip)
            {
                foreach (var audio_item in m_audio_source_list)
                {
                    if (audio_item.clip == clip)
                    {
                        audio_item.Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A source counts as playing while it is in m_audio_source_list, including one that has
    /// finished but has not yet been removed by Update.
    /// </summary>
    public bool is_sound_playing(SoundItemPaplinko sound_item)
    {
        if (sound_item != null)
        {
            foreach (var audio_source in m_audio_source_list)
            {
                if (audio_source.clip == sound_item.get_sound_file_current())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void Update()
    {
        // Recomputes the top priority from the listed sources and can only lower
        // m_highest_priority. With sources of priority 5 and 2, the 2 is ducked. On the frame
        // after the 5 source is removed, the highest drops to 2 and that source returns to full
        // volume.
        int highest_temp = 0;
        for (int i = 0; i < m_audio_source_list.Count; ++i)
        {
            if (m_audio_source_list[i].priority > highest_temp)
            {
                highest_temp = m_audio_source_list[i].priority;
            }
        }

        if (highest_temp < m_highest_priority)
        {
            m_highest_priority = highest_temp;
        }

        for (int i = 0; i < m_audio_source_list.Count; ++i)
        {
            if (m_audio_source_list[i].priority < m_highest_priority)
            {
                m_audio_source_list[i].volume = m_priority_ducking_volume;
            }
            else 
            {
                m_audio_source_list[i].volume = 1f;
            }
            if (m_audio_source_list[i].isPlaying == false)
            {
                Destroy(m_audio_source_list[i].gameObject);
                m_audio_source_list.Remove(m_audio_source_list[i]);
            }
        }
    }

    /// <summary>
    /// Mutes or unmutes every current source and the button-click sources. While sound is off,
    /// play_sound starts nothing new.
    /// </summary>
    public void toggle_sound()
    {
        m_sound_enabled = !m_sound_enabled;
        foreach (var audio_source in m_audio_source_list)
        {
            audio_source.mute = !m_sound_enabled;
        }
        foreach (var button_source in m_button_click_audio_sources)
        {
            button_source.mute = !m_sound_enabled;
        }
    }

    public bool is_sound_on()
    {
        return m_sound_enabled;
    }

    public void toggle_music()
    {
        m_music_enabled = !m_music_enabled;
        if (m_music_source)
        {
            if (m_music_enabled)
            {
                m_music_source.Play();
            }
            else
            {
                m_music_source.Stop();
            }
        }
    }

    public bool is_music_on()
    {
        return m_music_enabled;
    }

    public void save_instance_data()
    {
        // Sound is bit 0x1 and music is bit 0x4. Music on with sound off stores 4, and both on
        // stores 5, which is also the default that load_instance_data uses when nothing is saved.
        var sound_settings = (m_music_enabled ? 0x4 : 0x0) | (m_sound_enabled ? 0x1 : 0x0);
        SaveSystem.SetInt("SoundManager::sound_and_music_enabled", sound_settings);
    }

    public void load_instance_data()
    {
        var sound_settings = SaveSystem.GetInt ("SoundManager::sound_and_music_enabled", 0x1 | 0x4);
        m_sound_enabled = ((sound_settings & 0x1) == 0) ? false : true;
        m_music_enabled = ((sound_settings & 0x4) == 0) ? false : true;
        // A disabled music flag does not stop a music source that is already playing; only enabled
        // music is started here.
        if (m_music_enabled && m_music_source)
        {
            m_music_source.Play();
        }
        foreach (var audio_source in m_audio_source_list)
        {
            audio_source.mute = !m_sound_enabled;
        }
        foreach (var button_source in m_button_click_audio_sources)
        {
            button_source.mute = !m_sound_enabled;
        }
    }

	int m_sound_status = (0x1 | 0x4);

	void save_status()
	{
		m_sound_status = (m_music_enabled ? 0x4 : 0x0) | (m_sound_enabled ? 0x1 : 0x0);
	}

	void load_status()
	{
		m_sound_enabled = ((m_sound_status & 0x1) == 0) ? false : true;
		m_music_enabled = ((m_sound_status & 0x4) == 0) ? false : true;
	}

	/// <summary>
	/// Only clears the flags, so new sounds are refused while playing sources and music carry on. A
	/// second call before unpause_sounds overwrites the snapshot with both flags off.
	/// </summary>
	public void pause_sounds()
	{
		save_status ();
		m_sound_enabled = false;
		m_music_enabled = false;
	}

	public void unpause_sounds()
	{
		load_status ();
	}
}
