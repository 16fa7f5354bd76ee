using UnityEngine;
using System.Runtime.InteropServices;

public class HyprMxBindings : MonoBehaviour {
	#if UNITY_IOS
	
	[DllImport ("__Internal")]
	private static extern void _init_hypr_mx(string distributor_id, string property_id, string user_id);
	
	[DllImport ("__Internal")]
	private static extern void _show_ad_hypr_mx();
	
	#endif
	
	public static void init(string distributor_id, string property_id, string user_id) {
		
		#if UNITY_IOS
		
		_init_hypr_mx(distributor_id, property_id, user_id);
		
		#endif
		
	}
	
	public static void show_video_ad() {
		
		#if UNITY_IOS

		_show_ad_hypr_mx();
		
		#endif
		
	}
}
