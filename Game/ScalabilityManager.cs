using UnityEngine;

public class ScalabilityManager : MonoBehaviour {
	
	[System.Serializable]
	private class DeviceMappings
	{
		public iPhoneGeneration iphone_gen;
		
		public DeviceCategories device_category;
		
		public bool device_is_iphone = true;
	}
	
	public enum DeviceCategories
	{
		DEVICE_LOW,
		DEVICE_MEDIUM,
		DEVICE_HIGH, 
	}
	
	private DeviceCategories m_current_device_category;

	[SerializeField]
	private DeviceCategories m_treat_unknown_as= DeviceCategories.DEVICE_HIGH;

	[SerializeField]
	private DeviceMappings[] m_device_mappings = new DeviceMappings[1];

	private static ScalabilityManager s_instance = null;
	
	// Use this for initialization
	public void Awake () 
	{
		// Only the first instance registers; later ones log an error but still set their own
		// category.
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one ScalabilityManager in scene");
		}
		
		// The category always starts as the unknown fallback; the mappings array is never read
		// here.
		m_current_device_category = m_treat_unknown_as;
		
	}

	public static ScalabilityManager get_instance()
	{
		return s_instance;
	}

	public DeviceCategories get_current_device_category()
	{
		return m_current_device_category;
	}

	/// <summary>
	/// Returns the current device category or device low if no scalability manager available
    /// This is usefull for quick particle systems that can be called from anywhere
	/// </summary>
	/// <returns>
	/// The current_device_category_static.
	/// </returns>
	public static DeviceCategories get_current_device_category_static()
	{
		// Without a manager the static getter returns DEVICE_LOW, so effects default to the
		// cheapest tier.
		if (s_instance)
		{
			return s_instance.get_current_device_category();
		}
		return DeviceCategories.DEVICE_LOW;
	}
}
