/*
 * Sets the attached camera's orthographic size once at start from the aspect ratio reported by
 * AspectRatios. The first matching ratio wins, and any ratio not listed leaves the size already
 * set on the camera unchanged.
 */
using UnityEngine;

public class OrthoCamSizePerAspectRatio : MonoBehaviour
{	
	// Use this for initialization
	public void Start ()
	{
		if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_480_800 )
		{
			this.camera.orthographicSize = 14.78f;
		}
		else if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_9_16 )
		{
			this.camera.orthographicSize = 15.97f;	
		}
		else if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_600_1024 )
		{
			this.camera.orthographicSize = 15.47f;
		}
		else if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_10_16 )
		{
			this.camera.orthographicSize = 14.47f;
		}
		else if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_3_4 )
		{
			// The 3:4 and 4:5 ratios use the same size.
			this.camera.orthographicSize = 13.30f;
		}
		else if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_4_5 )
		{
			this.camera.orthographicSize = 13.3f;
		}
		else if ( AspectRatios.GetAspectRatio() == AspectRatio.AR_800_1232)
		{
			this.camera.orthographicSize = 13.69f;
		}
	}
}
