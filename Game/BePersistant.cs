/*
 * Keeps this GameObject alive across scene loads via DontDestroyOnLoad.
 */
using UnityEngine;

public class BePersistant : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
