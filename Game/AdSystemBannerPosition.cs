// The project's own AdSystemBannerPosition, absent from the first commit, written from its callers: where a banner sits on screen.
public enum AdSystemBannerPosition
{
	Top
}
