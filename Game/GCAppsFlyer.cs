using UnityEngine;

public class GCAppsFlyer : MonoBehaviour
{
	void Start () 
	{
		// Tracker setup waits until an advertiser ID arrives; that ID becomes the customer user
		// ID.
		DeviceUtilities.OnAdvertiserIDObtained += (string id) => { init(id); };
	}

	void init(string device_id)
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setCustomerUserID(device_id);

		// The Apple app ID is set on every platform except Amazon.
		if (Platforms.platform != Platform.AMAZON)
			AppsFlyer.setAppID(AppIDs.AppleID);

		report_open();

		// Resumes are only listened for after setup, so earlier resumes are never reported.
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	void report_open()
	{
		// Launches are dropped, not queued, when offline or in the editor.
		if (NetworkStateManager.isConnected && !Application.isEditor)
            AppsFlyer.trackAppLaunch();
	}

	public static void track_event(string event_name, string parameter)
	{
		// Unlike report_open, events are also sent from the editor.
		if (NetworkStateManager.isConnected)
			AppsFlyer.trackEvent(event_name, parameter);
	}

	void on_application_resume_listener(bool new_session_started)
	{
		// Only a resume that starts a new session counts as another app open.
		if (new_session_started)
            report_open();
	}
}
