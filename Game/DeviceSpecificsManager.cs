/*
 * A single scene-wide instance set in Awake; init, called separately, hands the serialized device
 * list to SaveSystem's corruption check, then runs its data-cleared check.
 */
using UnityEngine;

public class DeviceSpecificsManager : MonoBehaviour
{
	[SerializeField] private string[] m_save_file_devices;
		
	static private DeviceSpecificsManager s_instance = null;

	public static DeviceSpecificsManager get_instance()
	{
		return s_instance;
	}
	
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one DeviceSpecificsManager in scene");
		}		
	}
		
	public void init()
	{
		SaveSystem.CheckSaveCorruption(m_save_file_devices);
		SaveSystem.CheckDataCleared();
	}
}
