using UnityEngine;

/// <summary>
/// Normal sound item which has 1 unique audio clip to play
/// </summary>
public class NormalSoundItemPaplinko : SoundItemPaplinko
{
	[SerializeField] private AudioClip m_sound_file;

	public override AudioClip get_sound_file ()
	{
		return m_sound_file;
	}
	
	/// <summary>
	/// Both getters return the same clip, since there is only one.
	/// </summary>
	public override AudioClip get_sound_file_current ()
	{
		return m_sound_file;
	}

}
