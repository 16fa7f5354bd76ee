using UnityEngine;

/// <summary>
/// Sequential sound item. Just cycles through the audio clips to play
/// </summary>
public class SequentialSoundItemPaplinko : SoundItemPaplinko
{
    [SerializeField] private AudioClip[] m_sound_files;

    AudioClip m_current_sound;
    int i;

    /// <summary>
    /// The index wraps before use, so with 3 clips the calls give 0,1,2,0 and so on. An empty array
    /// returns null.
    /// </summary>
    public override AudioClip get_sound_file()
    {
        if (i >= m_sound_files.Length)
        {
            i = 0;		// Reset.. default
        }
        if (m_sound_files.Length > 0)
        {
            m_current_sound = m_sound_files[i++];
            return m_current_sound;
        }
        return null;
    }

    public override AudioClip get_sound_file_current()
    {
        return m_current_sound;
    }
}
