// The project's own IBanner, absent from the first commit, written from its callers: an adapter that shows banner ads.
/// <summary>
/// enable returns false when the network cannot make a banner, so the next provider is tried.
/// </summary>
public interface IBanner
{
	bool enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in);
	void disable();
	void show();
	void hide();
	void next();
}
