// The project's own IIncentivized, absent from the first commit, written from its callers: an adapter that shows rewarded ads or offer walls.
public interface IIncentivized
{
	void show(string placement_alias);
	void cache(string placement_alias);
	void on_pause();
	void on_unpause();
	void on_quit();
}
