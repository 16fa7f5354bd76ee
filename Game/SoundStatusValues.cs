// The project's own SoundStatusValues, absent from the first commit, written from its callers: SoundManager's saved on/off bits.
[System.Flags]
public enum SoundStatusValues
{
	NONE = 0,
	MUSIC_ON = 1,
	SOUND_ON = 2
}
