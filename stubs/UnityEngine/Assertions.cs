// Stand-in for the Unity engine (UnityEngine.Assertions): the namespace is imported by the scripts
// and nothing in it is used, so it holds only the Assert class, empty.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
