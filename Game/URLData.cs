// The project's own URLData, absent from the first commit, written from its callers: the app's store page addresses.
using UnityEngine;

/// <summary>
/// Scene component holding the store page address of each app listing, set in the scene.
/// </summary>
public class URLData : MonoBehaviour
{
	/// <summary>
	/// One address per AppType value, in enum order.
	/// </summary>
	[SerializeField] private string[] m_urls;

	private static URLData s_instance = null;

	public static URLData Instance
	{
		get { return s_instance; }
	}

	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one URLData in scene");
		}
	}

	/// <summary>
	/// An app type with no address set gives an empty string.
	/// </summary>
	public string get_url_by_app_type(AppType app_type)
	{
		if (MathHelper.within((int)app_type, 0, m_urls.Length))
		{
			return m_urls[(int)app_type];
		}
		return string.Empty;
	}
}
