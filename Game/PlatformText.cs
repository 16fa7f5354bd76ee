/*
 * Sets this object's TextMesh at start to the Amazon text on Amazon builds, and to the Google text
 * on every other build.
 */
using UnityEngine;

public class PlatformText : MonoBehaviour {

	[SerializeField]
	private string m_google_text;
	
	[SerializeField]
	private string m_amazon_text;
	
	[SerializeField]
	private string m_ios_text;

	public void Start () 
	{
		if (Platforms.isAmazon()) 
		{
			gameObject.GetComponent<TextMesh>().text = m_amazon_text;
		} 
		else 
		{
			gameObject.GetComponent<TextMesh>().text = m_google_text;
		}
	}
}
