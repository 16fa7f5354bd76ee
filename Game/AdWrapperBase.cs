// The project's own AdWrapperBase, absent from the first commit, written from its callers: the base of every ad network adapter.
using System.Collections;

/// <summary>
/// An adapter answers to the provider name of its network and is set up by AdSystemCore with the
/// name of the object that receives its callbacks. Networks without incentivized ads ignore the
/// incentivized request.
/// </summary>
public abstract class AdWrapperBase
{
	public abstract string get_identity();

	public abstract void initialize(string callback_handler);

	public abstract void shutdown();

	public abstract void enable_test_mode();

	public abstract void create_platform_banner(Hashtable value_table);

	public abstract void create_platform_interstitial(Hashtable value_table);

	public virtual void create_platform_incentivized(Hashtable value_table)
	{
	}
}
