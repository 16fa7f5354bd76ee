/*
 * Logs the game time and object name when this object is destroyed.
 */
using UnityEngine;

public class LogDestroy : MonoBehaviour {

	void OnDestroy()
	{
		Debug.Log(Time.time + ": destroying " + name);
	}
}
