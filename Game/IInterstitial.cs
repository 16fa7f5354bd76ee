// The project's own IInterstitial, absent from the first commit, written from its callers: an adapter that shows full-screen ads.
public interface IInterstitial
{
	void show(string placement_alias);
	void cache(string placement_alias);
	void on_pause();
	void on_unpause();
	void on_quit();
}
