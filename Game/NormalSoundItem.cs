/*
 * Wraps one clip, so get_sound_file and get_sound_file_current both return it.
 */
using UnityEngine;

public class NormalSoundItem : SoundItem
{	
	[SerializeField] private UnityEngine.AudioClip m_sound_file;
		
	public override UnityEngine.AudioClip get_sound_file()
	{
		return m_sound_file;
	}
	
	
	public override UnityEngine.AudioClip get_sound_file_current()
	{
		return m_sound_file;
	}
}
