/*
 * Sets the viewable area of the UIScrollList on the same GameObject from inspector tables keyed by
 * platform and, on aspect-based platforms, by screen aspect ratio. Awake finds the list, replaces
 * null tables with empty arrays through Init, then applies the entries for the current platform.
 * Width and height are handled separately, each first by platform and then by aspect ratio. A
 * matching aspect entry therefore overrides the platform entry.
 */
using System;
using UnityEngine;

public class ScrollViewResize : MonoBehaviour
{
	/// <summary>
	/// Maps one platform to a viewable width. The other three entry classes follow the same pattern
	/// for aspect ratio and height.
	/// </summary>
	[Serializable]
	public class ViewableXPerPlatform
	{
		public Platform				platform;
		public int					x;

		public ViewableXPerPlatform(Platform _platform, int _x)
		{
			platform = _platform;
			x = _x;
		}
	}
	
	[Serializable]
	public class ViewableXPerAspectRatio
	{
		public AspectRatio			aspectRatio;
		public int					x;

		public ViewableXPerAspectRatio(AspectRatio _aspectRatio, int _x)
		{
			aspectRatio = _aspectRatio;
			x = _x;
		}
	}

	[Serializable]
	public class ViewableYPerPlatform
	{
		public Platform				platform;
		public int					y;

		public ViewableYPerPlatform(Platform _platform, int _y)
		{
			platform = _platform;
			y = _y;
		}
	}
	
	[Serializable]
	public class ViewableYPerAspectRatio
	{
		public AspectRatio			aspectRatio;
		public int					y;

		public ViewableYPerAspectRatio(AspectRatio _aspectRatio, int _y)
		{
			aspectRatio = _aspectRatio;
			y = _y;
		}
	}

	[SerializeField]
	private int					X								= 19;
	[SerializeField]
	private int					Y								= 19;
	public Platform[]			restrictPlatform				= null;

	private UIScrollList		scroll_list						= null;
	public ViewableXPerPlatform[] viewableXPerPlatform			= null;
	public ViewableXPerAspectRatio[] viewableXPerAspectRatio	= null;
	public ViewableYPerPlatform[] viewableYPerPlatform			= null;
	public ViewableYPerAspectRatio[] viewableYPerAspectRatio	= null;
	
	void Awake()
	{
		// The apply methods write to this list directly, so a UIScrollList must be on this
		// GameObject.
		scroll_list = this.gameObject.GetComponent<UIScrollList>();
		Init();
		ApplySpecifics(Platforms.platform);
	}
	
	public void Init()
	{
		if (viewableXPerPlatform == null)
		{
			viewableXPerPlatform = new ViewableXPerPlatform[0];
		}
		if (viewableXPerAspectRatio == null)
		{
			viewableXPerAspectRatio = new ViewableXPerAspectRatio[0];
		}
		if (viewableYPerPlatform == null)
		{
			viewableYPerPlatform = new ViewableYPerPlatform[0];
		}
		if (viewableYPerAspectRatio == null)
		{
			viewableYPerAspectRatio = new ViewableYPerAspectRatio[0];
		}
	}

	public void ApplySpecifics(Platform platform)
	{
		ApplySpecifics(platform, true);
	}
	
	public void ApplySpecifics(Platform platform, bool applyPlatformRestriction)
	{
		ApplyViewableX(platform);
		ApplyViewableY(platform);
	}

	public void ApplyViewableX(Platform platform)
	{
		if (viewableXPerPlatform != null)
		{
			for (int i = 0; i < viewableXPerPlatform.Length; i++)
			{
				if (platform == viewableXPerPlatform[i].platform)
				{
					// Only the first entry for a platform is applied, and later duplicates are
					// ignored.
					scroll_list.viewableArea.x = (float)viewableXPerPlatform[i].x;
					break;
				}
			}
		}
		
		// Aspect entries are checked after the platform entry, so a match here replaces the width
		// just set. With no match, the platform value or the list's existing width remains.
		if (Platforms.IsPlatformAspectBased(platform.ToString()))
		{
			if (viewableXPerAspectRatio != null)
			{
				for (int i = 0; i < viewableXPerAspectRatio.Length; i++)
				{
					if (AspectRatios.GetAspectRatio() == viewableXPerAspectRatio[i].aspectRatio)
					{
						scroll_list.viewableArea.x = (float)viewableXPerAspectRatio[i].x;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors ApplyViewableX for the height, using the same order of platform first and aspect
	/// ratio second.
	/// </summary>
	public void ApplyViewableY(Platform platform)
	{
		if (viewableYPerPlatform != null)
		{
			for (int i = 0; i < viewableYPerPlatform.Length; i++)
			{
				if (platform == viewableYPerPlatform[i].platform)
				{
					scroll_list.viewableArea.y = (float)viewableYPerPlatform[i].y;
					break;
				}
			}
		}
		
		if (Platforms.IsPlatformAspectBased(platform.ToString()))
		{
			if (viewableYPerAspectRatio != null)
			{
				for (int i = 0; i < viewableYPerAspectRatio.Length; i++)
				{
					if (AspectRatios.GetAspectRatio() == viewableYPerAspectRatio[i].aspectRatio)
					{
						scroll_list.viewableArea.y = (float)viewableYPerAspectRatio[i].y;
						break;
					}
				}
			}
		}
	}
}
