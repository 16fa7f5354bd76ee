/*
 * On Start, removes its object by platform: Amazon_Only objects survive only on Amazon, and
 * Amazon_Destroy objects are removed there.
 */
using UnityEngine;

public class PlatformAmazon : MonoBehaviour {

	enum AmazonState
	{
		Amazon_Only = 0,
		Amazon_Destroy = 1,
	}

	[SerializeField]
	AmazonState m_state;
	
	public void Start()
	{
		if (Platforms.IsAmazon && m_state == AmazonState.Amazon_Destroy)
		{
			Destroy(gameObject);
        }
        if (!Platforms.IsAmazon && m_state == AmazonState.Amazon_Only)
        {
            Destroy(gameObject);
        }
	}
}
