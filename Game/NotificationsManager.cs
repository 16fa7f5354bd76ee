/*
 * Holds a static on/off switch for notifications, which toggle_notifications flips and saves
 * through SaveSystem under a fixed key. The scheduling and lifecycle methods have empty bodies,
 * and quitting is routed through the pause handler.
 */
using UnityEngine;


public class NotificationsManager : MonoBehaviour
{
    private static bool s_notifications_enabled = true;

    public void Start()
    {}

    public static bool are_notifications_on()
	{
		return s_notifications_enabled;
	}
	
	public static void toggle_notifications()
	{
		s_notifications_enabled = !s_notifications_enabled;
		
		SaveSystem.SetBool("NotificationsManager::notifications_enabled",
			s_notifications_enabled);
	}
    
	public void process_local_notifications()
    {
	}      

    public void schedule_max_regen_notification()
    {      
    }

    public void schedule_reengagement_notification()
    {
    }

    public void OnApplicationPause(bool paused)
    {   
    }

    public void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }
}
