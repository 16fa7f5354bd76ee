// Stand-in for the Unity engine (UnityEngine): the enums the scripts use (the members they name,
// with Unity's values).
namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum RuntimePlatform { Android = 11 }
	public enum KeyCode { Escape = 27, Menu = 319 }
	public enum TouchPhase { Began = 0, Ended = 3 }
	public enum ForceMode { Force = 0 }
	public enum PlayMode { StopAll = 4 }
	public enum ScreenOrientation { Portrait = 1 }
	public enum TextureFormat { RGB24 = 3 }
	public enum FullScreenMovieControlMode { Hidden = 3 }
	public enum FullScreenMovieScalingMode { AspectFit = 1 }
	public enum iPhoneGeneration { }
}
