// Stand-in for the project's own AdSystemBannerPosition (absent from the first commit): where a banner sits on screen.
public enum AdSystemBannerPosition
{
	Top
}
