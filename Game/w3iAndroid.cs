/*
 * Forwards calls to a Java plugin on Android only; the static constructor fetches the plugin
 * object before init first uses it.
 */
using UnityEngine;

public class w3iAndroid {
    static AndroidJavaObject _plugin;
    public static void init(int appId, bool enableLogging) {
        if(Application.platform != RuntimePlatform.Android)
            return;
        
        _plugin.Call("init", new object[] { appId, enableLogging });
    }

    static w3iAndroid() {
        if(Application.platform != RuntimePlatform.Android)
            return;
        
        // The class handle is released once the instance is fetched, while _plugin keeps the
        // returned object.
        using (var pluginClass = new AndroidJavaClass("com.dalratec.w3iAdvertiserPlugin"))
            _plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
    }
}
