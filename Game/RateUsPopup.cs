/*
 * Shows a prompt to rate the app, pausing the game, and keeps save data that decides whether it
 * appears again. show_popup shows it only when can_show_rate_us allows, marks a popup as open and
 * counts the showing. Rating saves a clicked flag and opens a URL from URLData; dismissing with
 * the don't-ask box ticked saves a don't-ask flag. Both paths end in dismiss, which reverses the
 * pause and UI state.
 */
using UnityEngine;
using System;

public class RateUsPopup : MonoBehaviour
{
	/// <summary>
	/// Save keys for the show count, the rated flag and the don't-ask flag, all read by
	/// can_show_rate_us.
	/// </summary>
	private const string TIMES_SHOWN_KEY = "RateUs::TimesShown";
	private const string POPUP_CLICKED_KEY = "RateUs::PopupClicked";
	private const string DONT_ASK_AGAIN_KEY = "RateUs::DontAskClicked";

	[SerializeField] private GameObject m_default_layout;
	[SerializeField] private GameObject m_dont_ask_again_layout;
	[SerializeField] private GameObject m_dont_ask_again_checkmark;

	public static event Action s_rate_us_dismissed_event;
	public static event Action s_rate_us_clicked_event;
	public static event Action s_rate_us_dont_ask_clicked_event;

	/// <summary>
	/// Checkbox state; it starts false and is saved only by dismiss_pressed.
	/// </summary>
	private bool m_dont_ask_again;


	/// <summary>
	/// Exactly one layout is active, picked by the A/B switch; only the don't-ask layout offers the
	/// checkbox.
	/// </summary>
	private void Awake()
	{
		if (m_default_layout != null)
		{
			m_default_layout.SetActive(!ABVariables.RATE_US_DONT_ASK_ENABLED.Value);
		}
		if (m_dont_ask_again_layout != null)
		{
			m_dont_ask_again_layout.SetActive(ABVariables.RATE_US_DONT_ASK_ENABLED.Value);
		}
	}


	public void show_popup()
	{
		if (can_show_rate_us())
		{
			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			if (game_paplinko != null)
			{
				game_paplinko.pause_game();
			}

			this.gameObject.SetActive(true);

			GameUIManagerPaplinko game_ui = GameUIManagerPaplinko.get_instance_paplinko();
			if (game_ui != null)
			{
				game_ui.set_consider_main_panel_active(false);
				game_ui.set_pop_up_open(true);
			}

			// Only showings that pass can_show_rate_us are counted, and the count feeds the
			// times-to-show cap.
			int times_shown = SaveSystem.GetInt(TIMES_SHOWN_KEY, 0);
			SaveSystem.SetInt(TIMES_SHOWN_KEY, ++times_shown);
		}
	}

	public static bool can_show_rate_us()
	{
		if (!NetworkStateManager.isConnected)
		{
			return false;
		}

		if (SaveSystem.GetBool(POPUP_CLICKED_KEY, false))
		{
			return false;
		}
		if (ABVariables.RATE_US_DONT_ASK_ENABLED.Value && SaveSystem.GetBool(DONT_ASK_AGAIN_KEY, false))
		{
			return false;
		}

		// With a cap of 3 and 3 showings this blocks; a negative cap never blocks.
		if (ABVariables.RATE_US_TIMES_TO_SHOW.Value >= 0
			&& ABVariables.RATE_US_TIMES_TO_SHOW.Value <= SaveSystem.GetInt(TIMES_SHOWN_KEY, 0))
		{
			return false;
		}

		// With no player instance the level check is skipped.
		Player player = Player.get_instance();
		if (player != null && player.get_current_level() < ABVariables.RATE_US_ACTIVATE_LEVEL.Value)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The saved don't-ask flag blocks later showings only while RATE_US_DONT_ASK_ENABLED is true.
	/// </summary>
	public void dismiss_pressed()
	{
		if (!m_dont_ask_again)
		{
			if (s_rate_us_dismissed_event != null)
			{
				s_rate_us_dismissed_event.Invoke();
			}
		}
		else
		{
			if (s_rate_us_dont_ask_clicked_event != null)
			{
				s_rate_us_dont_ask_clicked_event.Invoke();
			}
			SaveSystem.SetBool(DONT_ASK_AGAIN_KEY, true);
		}
		dismiss();
	}

	public void rate_us_pressed()
	{
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		// When the connection check returns true, the popup closes without setting the rated flag,
		// so it can appear again.
		if (game_ui_manager != null && game_ui_manager.check_and_display_no_internet_connection_message())
		{
			dismiss();
			return;
		}
		// Once set, can_show_rate_us always returns false.
		SaveSystem.SetBool(POPUP_CLICKED_KEY, true);
		if (s_rate_us_clicked_event != null)
		{
			s_rate_us_clicked_event.Invoke();
		}
		Application.OpenURL(URLData.Instance.get_url_by_app_type(AppType.UNIVERSAL));
		dismiss();
	}

	public void dont_ask_again_pressed()
	{
		m_dont_ask_again = !m_dont_ask_again;
		if (m_dont_ask_again_checkmark != null)
		{
			m_dont_ask_again_checkmark.SetActive(m_dont_ask_again);
		}
	}

	/// <summary>
	/// Also called directly to close without recording any choice.
	/// </summary>
	public void dismiss()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.unpause_game();
		}

		this.gameObject.SetActive(false);

		GameUIManagerPaplinko game_ui = GameUIManagerPaplinko.get_instance_paplinko();
		if (game_ui != null)
		{
			game_ui.set_consider_main_panel_active(true);
			game_ui.set_pop_up_open(false);
		}
	}
}
