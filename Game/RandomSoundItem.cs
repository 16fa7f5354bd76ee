/*
 * Each get_sound_file call picks a random clip and keeps it, so the current clip is that pick.
 */
using UnityEngine;

public class RandomSoundItem : SoundItem
{
	[SerializeField] private AudioClip[] m_sound_files;
	private UnityEngine.AudioClip m_current_sound;
	
	public override UnityEngine.AudioClip get_sound_file()
	{
		if( m_sound_files.Length > 0 )
		{
			// The integer Random.Range excludes the max, so the index stays in range.
			m_current_sound = m_sound_files[Random.Range(0, m_sound_files.Length)];
			return m_current_sound;
		}
		return null;
		
	}
	
	public override UnityEngine.AudioClip get_sound_file_current()
	{
		return m_current_sound;
	}
}
