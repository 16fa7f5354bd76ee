using UnityEngine;

/// <summary>
/// Random sound item. This sound item randomly chooses between the given sound files to play. Useful for having some form of
/// variety with sounds
/// </summary>
public class RandomSoundItemPaplinko : SoundItemPaplinko
{
	[SerializeField] private AudioClip[] m_sound_files;

	AudioClip m_current_sound;

	/// <summary>
	/// Each call picks a new clip and remembers it for get_sound_file_current. An empty array
	/// returns null and keeps the previous pick.
	/// </summary>
	public override AudioClip get_sound_file ()
	{
		// Choose a random index
		if (m_sound_files.Length > 0) {
			m_current_sound = m_sound_files [Random.Range (0, m_sound_files.Length)];
			return m_current_sound;
		} else {
			return null;		
		}
	}
	
	public override AudioClip get_sound_file_current ()
	{
		return m_current_sound;
	}
}
