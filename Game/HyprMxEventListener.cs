/*
 * Relays ad events from the private string-argument handlers to matching static Actions, calling
 * each only when a subscriber is set; the product string is ignored.
 */
using System;
using UnityEngine;

public class HyprMxEventListener : MonoBehaviour {
	public static Action s_on_video_failed_event;
	public static Action s_on_video_displayed_event;
	public static Action s_on_display_dismissed_event;
	public static Action<int> s_on_video_completed_event = null;

	void Awake() {
		// Keeps this object alive across scene loads so its handlers stay reachable.
		DontDestroyOnLoad(this.gameObject);
	}

	private void failedToLoadInterstitial(string product) {
		if(s_on_video_failed_event != null) {
			s_on_video_failed_event();
		}
	}

	private void displayedInterstitial(String product) {
		if(s_on_video_displayed_event != null) {
			s_on_video_displayed_event();
		}
	}

	private void dismissedInterstitial(String product) {
		if(s_on_display_dismissed_event != null) {
			s_on_display_dismissed_event();
		}
	}

	private void videoComplete(string reward) {
		int rewardInt;
		// On null or unparsable input, such as "abc", TryParse leaves rewardInt at 0, so
		// subscribers receive 0.
		Int32.TryParse(reward, out rewardInt);
		if(s_on_video_completed_event != null) {
			s_on_video_completed_event(rewardInt);
		}
	}
}
