// The project's own AspectRatio enum, absent from the first commit, written from its callers: the screen shapes layouts are tuned for.
public enum AspectRatio
{
	AR_480_800,
	AR_9_16,
	AR_600_1024,
	AR_10_16,
	AR_3_4,
	AR_4_5,
	AR_800_1232
}
