using UnityEngine;

public class GCLoadTestHandlerAndroid
{
	// The native-side plugin
	private static AndroidJavaObject _plugin;

	/// <summary>
	/// Initializes the <see cref="GCLoadTestHandlerAndroid"/> class.
	/// </summary>
	static GCLoadTestHandlerAndroid()
	{
		// although this class will only be called on android, we can define an initializer
		// for this class on any platform - in this case we'll only initialize on android.
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.dalratec.GCLoadTestHandler"))
		{
			// Only the returned instance is kept; the class handle is disposed when the using
			// block ends.
			_plugin = cls_UnityPlayer.CallStatic<AndroidJavaObject>("instance");
		}
	}
	
	/// <summary>
	/// Finisheds the loading.
	/// </summary>
	public static void finished_loading()
	{
		// _plugin stays null off Android, so this check must come before the call.
		if (Application.platform != RuntimePlatform.Android)
			return;
		
		// Call the native function "finished_loading"
		_plugin.Call("finished_loading");
	}
}
