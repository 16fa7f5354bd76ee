/*
 * Hands out its clips in order and wraps around. Each call returns the next clip, and an empty
 * array gives null.
 */
using UnityEngine;

public class SequentialSoundItem : SoundItem
{
	UnityEngine.AudioClip m_current_sound;
	int i = 0;
	
	[SerializeField] private AudioClip[] m_sound_files;
	
	public override UnityEngine.AudioClip get_sound_file()
	{
		// The wrap happens before the read, so with three clips the calls return 0, 1, 2, 0.
		if(i >= m_sound_files.Length)
			i = 0;
		
		if( m_sound_files.Length > 0 )
		{
			m_current_sound = m_sound_files[i++];	// Play through the sound file array sequentially.
			return m_current_sound;
		}
		return null;
	}
	
	public override UnityEngine.AudioClip get_sound_file_current()
	{
		return m_current_sound;
	}
}
