// Panels and menus, options, help, Facebook, rate-us, the back key, cheats, analytics, device and
// store variants, played through the host as a player would.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class MenuTests
{
	// A later run opens with the welcome-back screen, then perhaps the daily bonus.
	private static readonly string[] AGAIN = { "tap WelcomeClose", "tap CloseDailyBonusButton" };

	// The puzzle screen opens once a puzzle piece is found, with its first-visit help.
	[Fact]
	public void Panel_buttons_and_the_pop_out_menu_switch_screens_and_pause_the_game()
	{
		string output = new HostRun().Play(HostRun.FirstRun(
			"menu", "tap DropArea", "state",
			"tap PopoutMenuPanel/Achievements", "state", "tap AchievementPanel/Back",
			"menu", "tap PuzzleButton", "state", "menu", "tap CheatMenu", "tap Add_Puzzle_Piece", "tap CheatMenu",
			"menu", "tap PuzzleButton", "state", "tap PuzzleHelp(Clone)/Dismiss", "back",
			"menu", "tap PrizesButton", "state", "back",
			"press Menu", "release Menu", "tap HelpButton", "state", "tap HelpPanel/Back",
			"tap DropArea", "state", "wait 1"));
		// The states come in the order the "state" lines were typed. s[0] follows a DropArea tap
		// made while the menu was up, so no ball is in play. s[6] follows a tap made after the
		// help panel closed, so one ball is in play.
		string[] s = HostRun.Lines(output, "state: ");
		Assert.Contains("in-play=0", s[0]);
		Assert.Contains("panel=AchievementPanel", s[1]);
		Assert.Contains("panel=MainPanel", s[2]);
		Assert.Contains("panel=PuzzlePanel", s[3]);
		// The help overlay's Dismiss button must be found; otherwise the host prints "nothing to
		// touch".
		Assert.DoesNotContain("nothing to touch at PuzzleHelp", output);
		Assert.Contains("panel=PrizesPanel", s[4]);
		Assert.Contains("panel=HelpPanel", s[5]);
		// The menu is opened several times in this script, but only one printed line may log
		// UI::MenuButtonPressed.
		Assert.Single(output.Split('\n'), l => l.Contains("UI::MenuButtonPressed"));
		Assert.Contains("in-play=1", s[6]);
		Assert.Contains("panel=MainPanel", s[6]);
	}

	[Fact]
	public void Options_toggle_sound_help_tips_and_notifications_and_keep_them()
	{
		HostRun run = new HostRun();
		// The same toggle lines run in both runs, so the second run flips each switch back. That
		// is why the second run's Sounds and HelperStar events log True.
		string[] toggle = { "menu", "tap OptionsButton", "tap SoundSwitch", "tap HelpSwitch", "tap NotificationsSwitch", "tap Close", "wait 1" };
		string first = run.Play(HostRun.FirstRun(toggle));
		// EditSavedInts is used here only to read the saved flag. The callback asserts and changes
		// nothing, so the file is written back as parsed.
		run.EditSavedInts(ints => Assert.Equal(0, (int)ints["NotificationsManager::notifications_enabled"]));
		string second = run.Play(AGAIN.Concat(toggle).ToArray());
		Assert.Contains("[Flurry] logEvent Options::Sounds {Activated=False}", first);
		Assert.Contains("[Flurry] logEvent Options::HelperStar {Activated=False}", first);
		Assert.Contains("[Flurry] logEvent Options::Notifications {Activated=True}", first);
		Assert.Contains("[Flurry] logEvent Options::Sounds {Activated=True}", second);
		Assert.Contains("[Flurry] logEvent Options::HelperStar {Activated=True}", second);
	}

	[Fact]
	public void Help_pages_open_from_the_menu_and_tips_show_where_the_star_is_tapped()
	{
		string output = new HostRun().Play(HostRun.FirstRun(
			"menu", "tap HelpButton", "tap Pg_Pegs", "tap HelpMenuButton", "tap HelpPanel/Back", "wait 1",
			"state", "tap StarButton", "state", "tap MULTIPLIER_PEG/Dismiss", "tap TREASURE_PEG/Dismiss", "state"));
		Assert.Contains("[Flurry] logEvent UI::HelpButtonPressed", output);
		Assert.Contains("[Flurry] logEvent UI::HelpPageRead {PageName=Pg_Pegs}", output);
		Assert.Contains("[Flurry] logEvent UI::HelpMenuButtonPressed", output);
		// A special peg's tip waits for the star, shows when it is tapped, and goes when dismissed.
		string[] s = HostRun.Lines(output, "state: ");
		Assert.DoesNotContain("_PEG", s[0]);
		// Either special peg's tip may be the one showing after the star is tapped.
		Assert.Matches("showing=.*(TREASURE|MULTIPLIER)_PEG", s[1]);
		Assert.DoesNotContain("_PEG", s[2]);
	}

	[Fact]
	public void Facebook_sign_in_lists_friends_shares_invites_and_logout_clears_the_lists()
	{
		HostRun run = new HostRun();
		// Entries with a score appear as playing friends, highest score first (Bob 900, Ann 500,
		// Pat 300). The other two entries appear only on the invite list (t[1]).
		run.Env["GAME_FACEBOOK_FRIENDS"] = "Pat Lee=300, Ann Moss=500, Bob Ray=900, Cy Dunn+, Di Fox";
		string first = run.Play(HostRun.FirstRun(
			"menu", "tap SocialButton", "tap Login", "wait 2", "state", "tap InviteFriends", "state", "tap Cy_Dunn", "tap Share"));
		// A later start is still signed in; after logout the next start's welcome screen signs in
		// again, and the panel shows no friends until they come.
		string second = run.Play(AGAIN.Concat(new[] { "wait 2", "menu", "tap SocialButton", "state", "back",
			"menu", "tap OptionsButton", "tap FacebookLogout", "wait 1", "tap Close" }).ToArray());
		string third = run.Play(new[] { "tap WelcomeScreen/FacebookLogin", "frames 2" }.Concat(AGAIN).Concat(new[] { "menu", "tap SocialButton", "state", "wait 2", "state" }).ToArray());
		// The SocialPanel text lines of all three runs, in order: t[0] after login, t[1] the
		// invite list, t[2] the second run's panel, t[3] the third run before its friends come,
		// t[4] after the 2 s wait.
		string[] t = new[] { first, second, third }.SelectMany(output => HostRun.Lines(output, "texts: ")).Where(line => line.Contains("SocialPanel")).ToArray();
		string playing = "SocialPanel: Name=\"Bob Ray\" Description=\"Got a high score of 900\" Name=\"Ann Moss\" Description=\"Got a high score of 500\" Name=\"Pat Lee\" Description=\"Got a high score of 300\"";
		Assert.Contains(playing, t[0]);
		Assert.Contains("SocialPanel: Name=\"Cy Dunn\" Description=\"Invite to play now!\" Name=\"Di Fox\" Description=\"Invite to play now!\"", t[1]);
		Assert.Contains("[Facebook] showDialog apprequests {title=Invite a Friend, message=Try to beat my high score in Paplinko!, to=4}", first);
		Assert.Contains("[Facebook] showDialog feed {link=", first);
		Assert.Contains("[Facebook] graphRequest DELETE request4", first);
		Assert.DoesNotContain("DELETE", second);
		Assert.Contains(playing, t[2]);
		Assert.Contains("[Facebook] logout", second);
		Assert.Contains("Social::FacebookLogin {Source=WelcomeBack}", third);
		Assert.Contains("SocialPanel: NoPlayingFriends=", t[3]);
		Assert.Contains(playing, t[4]);
	}

	[Fact]
	public void The_rate_us_prompt_comes_at_level_ten()
	{
		// Help tips off, so that the star is free to show each level-up.
		HostRun run = new HostRun();
		run.Play(HostRun.FirstRun("menu", "tap OptionsButton", "tap HelpSwitch", "tap Close"));
		// Eight Level_Up taps take the player to level 9, which s[0] checks; the next tap reaches
		// 10.
		string[] to_level_nine = Enumerable.Repeat("tap Level_Up", 8).ToArray();
		string output = run.Play(AGAIN.Append("tap CheatMenu").Concat(to_level_nine)
			.Concat(new[] { "wait 20", "state", "tap Level_Up", "wait 20", "state" }).ToArray());
		string[] s = HostRun.Lines(output, "state: ");
		Assert.Contains("level=9", s[0]);
		Assert.Contains("level=10", s[1]);
		// The review request must be printed after the level-9 state line, so it comes with the
		// step to level 10.
		Assert.True(output.IndexOf("[Etcetera] askForReviewNow") > output.IndexOf(s[0]));
		Assert.Contains("com.dalratec.Paplinko amazon=False", output);
	}

	[Fact]
	public void The_back_key_closes_pop_ups_returns_to_the_main_panel_and_quits_from_the_exit_pop_up()
	{
		string output = new HostRun().Play(HostRun.FirstRun(
			"menu", "tap PrizesButton", "back", "state",
			"menu", "tap OptionsButton", "state", "back", "state",
			"back", "state", "tap No", "back", "back", "state"));
		// Only four states print. After "tap No" closes the exit pop-up, the first back reopens it
		// and the second quits, so the final "state" line is never handled.
		string[] s = HostRun.Lines(output, "state: ");
		Assert.Contains("panel=MainPanel", s[0]);
		Assert.Contains("showing=Options", s[1]);
		Assert.DoesNotContain("showing", s[2]);
		Assert.Contains("showing=ExitPopup", s[3]);
		Assert.Contains("[Log] Application.Quit()", output);
		Assert.Equal(4, s.Length);
	}

	[Fact]
	public void The_back_key_first_closes_the_welcome_screen_and_the_exit_pop_up_waits_two_seconds()
	{
		HostRun run = new HostRun();
		run.Play(HostRun.FirstRun());
		// The second run opens on the welcome screen, and the first back only closes it. A back
		// right after that shows no exit pop-up; after a 2 s wait a back does.
		string[] s = HostRun.Lines(run.Play("back", "state", "back", "state", "wait 2", "back", "state"), "state: ");
		Assert.DoesNotContain("WelcomeScreen", s[0]);
		Assert.DoesNotContain("ExitPopup", s[1]);
		Assert.Contains("showing=ExitPopup", s[2]);
	}

	[Fact]
	public void Cheats_do_what_they_say()
	{
		HostRun run = new HostRun();
		// The cheat menu is opened once, then seven rare prizes are spawned before the other
		// cheats.
		string output = run.Play(HostRun.FirstRun(Enumerable.Repeat("tap Spawn_Rare_Prize", 7).Prepend("tap CheatMenu").Concat(new[] {
			"tap Add_1000_Coins", "tap Add_5_Paplinko_Bucks", "tap Increase_Multiplier", "tap Min_Consumables", "state",
			"tap Ball_Spill", "tap Point_Boost", "tap Peg_Explosion", "menu", "tap PrizesButton", "back", "state",
			"tap Max_Consumables", "tap Level_Up", "tap Fake_Save_Corrupt", "state", "tap CheatMenu", "tap Level_Up", "state" }).ToArray()));
		string[] s = HostRun.Lines(output, "state: ");
		// Each rare prize spawned (once a bucket, full or empty, is collected) is kept: in a bucket or collected.
		Assert.Equal(7, s[0].Split("GemsVeryRare").Length - 1 + int.Parse(Regex.Match(output, "collections: Gems=\\d+/\\d+/\\d+/(\\d+)").Groups[1].Value));
		Assert.Contains("balls=1/10", s[0]);
		// The starting 30 coins plus the 1000 cheat coins give 1030, and the multiplier rises from
		// 1 to 2.
		Assert.Contains("multiplier=2 coins=1030 bucks=5", s[0]);
		Assert.Contains("in-play=5", s[1]);
		Assert.Contains("timers=Point Boost 00:30,Special Pegs 00:30", s[1]);
		Assert.Contains("balls=10/10", s[2]);
		Assert.Contains("level=2", s[2]);
		// The Level_Up after the second CheatMenu tap comes once the menu is closed, so the level
		// stays 2.
		Assert.Contains("level=2", s[3]);
		// After Fake_Save_Corrupt, the next run opens on the startup tutorial as a first run does.
		Assert.Contains("showing=StartupTutorial", HostRun.Lines(run.Play("state"), "state: ")[0]);
	}

	// A shop tab disables itself when chosen: its press is logged, a second tap is refused. The main
	// panel's mission button logs its own press, not the mission pop-up's.
	[Fact]
	public void Analytics_events_go_to_flurry_and_counters_to_a_file()
	{
		HostRun run = new HostRun();
		string output = run.Play(HostRun.FirstRun("tap Mission", "tap CloseMissionButton", "menu", "tap PrizesButton", "back", "tap Shop", "tap Tab_07Effects", "tap Tab_07Effects",
			"pause", "resume", "wait 1"));
		Assert.Contains("[Flurry] logEvent UI::MissionButtonPressed", output);
		Assert.DoesNotContain("Mission::PopupInteraction", output);
		Assert.Contains("[Flurry] logEvent UI::PrizeButtonPressed", output);
		Assert.Single(output.Split('\n'), l => l.Contains("UI::PowerButtonPressed"));
		// The second tap on the tab finds nothing to touch, which shows the tab disabled itself
		// after the first.
		Assert.Single(output.Split('\n'), l => l == "nothing to touch at Tab_07Effects");
		Assert.Contains("[Flurry] logEvent Perf::AverageFramerate", output);
		Assert.True(File.Exists(Path.Combine(run.DataDir, "AggregateMetrics.dat")));
	}

	[Fact]
	public void A_listed_device_model_keeps_progress_in_the_save_file_too()
	{
		// One listed model and one unlisted model, each with its own data folder.
		foreach (string model in new[] { "Samsung GT-I9000", "Stand-in device" })
		{
			HostRun run = new HostRun();
			run.Env["GAME_DEVICE_MODEL"] = model;
			string first = run.Play(HostRun.FirstRun("tap CheatMenu", "tap Add_1000_Coins"));
			// Deleting PlayerPrefs leaves only what the game may have kept elsewhere in the data
			// folder.
			File.Delete(Path.Combine(run.DataDir, "PlayerPrefs.json"));
			string second = run.Play(AGAIN.Append("state").ToArray());
			bool listed = model.Contains("GT-I9000");
			Assert.Equal(listed, first.Contains("device with possible save file permission corruption detected"));
			// A listed device gets back its 1030 coins; any other restarts at 30. The trailing
			// space keeps "coins=30" from matching a larger number that begins with 30.
			Assert.Contains(listed ? "coins=1030" : "coins=30 ", HostRun.Lines(second, "state: ")[0]);
		}
	}

	[Fact]
	public void A_device_clock_off_from_the_time_server_is_reported_as_cheating()
	{
		// A server two days behind must trigger the cheat event; a server at the same time must
		// not.
		foreach (int days_off in new[] { 2, 0 })
		{
			// The server's time is fixed when it is built, so each answer carries the same Date.
			using (TimeServer server = new TimeServer(DateTime.UtcNow.AddDays(-days_off)))
			{
				HostRun run = new HostRun();
				run.Env["GAME_TIME_SERVER"] = server.Url;
				string output = run.Play(HostRun.FirstRun("pause", "resume", "wait 1"));
				Assert.Equal(days_off > 0, output.Contains("[Flurry] logEvent Cheats::TimeForwardCheat"));
			}
		}
	}

	// The Amazon build also names its products to the store, and adds a prize line and a ball.
	[Fact]
	public void The_store_picks_its_keys_and_objects()
	{
		string[] lines = { "menu", "tap MoreGames", "menu", "state", "tap Shop", "tap Tab_02Characters", "tap BuySilverBall(Clone)" };
		HostRun amazon = new HostRun();
		amazon.Env["GAME_STORE"] = "amazon";
		string on_amazon = amazon.Play(HostRun.FirstRun(lines));
		string on_google = new HostRun().Play(HostRun.FirstRun(lines));
		Assert.Contains("[Flurry] onStartSession FLURRY_API_KEY_AMAZON", on_amazon);
		Assert.Contains("nothing to touch at MoreGames", on_amazon);
		Assert.Contains("[AmazonIAP] initiateItemDataRequest coins_500,bucks_10,balls_50,remove_ads", on_amazon);
		Assert.Contains(" Shells=0/0/0/0 rank=Novice", on_amazon);
		Assert.DoesNotContain("nothing to touch at BuySilverBall", on_amazon);
		Assert.Contains("[Flurry] onStartSession FLURRY_API_KEY_GOOGLE", on_google);
		Assert.Contains("[PlayHaven] ContentRequest more_games", on_google);
		Assert.Contains(" Shells=0/0/0/0 locked", on_google);
		Assert.Contains("nothing to touch at BuySilverBall", on_google);
	}

	[Fact]
	public void A_squarer_screen_has_no_banner_on_the_main_panel()
	{
		HostRun run = new HostRun();
		run.Env["GAME_SCREEN_SIZE"] = "768x1024";
		string output = run.Play(HostRun.FirstRun("wait 1", "tap InHouseAd_PegQuest", "tap InHouseAd_BubbleBay"));
		Assert.DoesNotContain("[AdMob] createBanner", output);
		Assert.Contains("nothing to touch at InHouseAd_PegQuest", output);
		Assert.Contains("nothing to touch at InHouseAd_BubbleBay", output);
	}

	// A time server on this machine: it answers every request with the given time in its Date header.
	private sealed class TimeServer : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port; Url reads it back from LocalEndpoint.
		/// </summary>
		private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);

		public TimeServer(DateTime now)
		{
			m_listener.Start();
			Task.Run(() =>
			{
				try
				{
					// Connections are served one at a time until the listener stops.
					while (true)
					{
						using (TcpClient client = m_listener.AcceptTcpClient())
						using (NetworkStream stream = client.GetStream())
						{
							// The request is read once, up to 4096 bytes, and its contents are
							// ignored.
							stream.Read(new byte[4096], 0, 4096);
							// The "r" format writes the RFC 1123 form that an HTTP Date header
							// uses. Connection: close and a zero length end the reply with the
							// headers.
							byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: " + now.ToString("r") + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
							stream.Write(answer, 0, answer.Length);
						}
					}
				}
				catch (SocketException)
				{
				}
			});
		}

		public string Url
		{
			get { return "http://localhost:" + ((IPEndPoint)m_listener.LocalEndpoint).Port + "/"; }
		}

		public void Dispose()
		{
			// Stopping the listener makes the waiting AcceptTcpClient throw a SocketException,
			// which the accept loop catches, and the background task ends.
			m_listener.Stop();
		}
	}
}
