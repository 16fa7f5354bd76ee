// The host's input: each typed line stands in for the device (touches on EZ GUI controls, the Android
// keys, pause and resume) or for the physics engine (a ball's contact with a peg, a wall, a stopper,
// another ball or a bucket), or runs frames; `state` prints the player's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Commands
{
	private const float MAX_SECONDS_IN_BUCKET = 10f;

	// Balls on the board, oldest first; a contact line uses the newest.
	private static readonly List<PaplinkoBallBase> s_balls = new List<PaplinkoBallBase>();
	private static Vector3 s_pointer;

	public static void wait_for_game_scene()
	{
		for (int i = 0; i < 900 && !GameBase.get_instance(); i++)
			step(1);
		step(2);
		Console.WriteLine(GameBase.get_instance() ? "game scene ready" : "the game scene did not load");
	}

	// Runs one line; false when the player quits.
	public static bool run(string line)
	{
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "frames": step(w.Length > 1 ? (int)number(w[1]) : 1); break;
			case "wait": step(Mathf.CeilToInt((w.Length > 1 ? number(w[1]) : 1f) / EngineHost.FrameStep)); break;
			case "tap":
				if (touch(w, POINTER_INFO.INPUT_EVENT.PRESS, true))
					touch(w, POINTER_INFO.INPUT_EVENT.TAP, true);
				break;
			case "press": touch(w, POINTER_INFO.INPUT_EVENT.PRESS, true); break;
			case "drag": touch(w, POINTER_INFO.INPUT_EVENT.DRAG, false); break;
			case "release": touch(w, POINTER_INFO.INPUT_EVENT.RELEASE, false); break;
			case "hit": contact(w.Length > 1 ? find_active(w[1], newest_ball()) : null, line); break;
			case "wall": contact(find_active("Wall"), line); break;
			case "bucket": bucket(w.Length > 1 ? w[1] : ""); break;
			case "back": key(KeyCode.Escape); break;
			case "menu": key(KeyCode.Menu); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); step(1); break;
			case "state": print_state(); break;
			case "quit": return false;
			default: Console.WriteLine("unknown input: " + line); break;
		}
		return true;
	}

	private static float number(string s)
	{
		float value;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	private static void step(int frames)
	{
		for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Step();
			track_balls();
			watch_camera();
		}
	}

	private static float s_time_scale = 1f;
	private static bool s_camera_away;
	private static Transform s_camera_rig;
	private static Vector3 s_camera_home;

	// What the player sees of the camera: slow motion, and the camera leaving and coming back to
	// its place over the board.
	private static void watch_camera()
	{
		if (Time.timeScale != s_time_scale)
		{
			s_time_scale = Time.timeScale;
			Console.WriteLine(s_time_scale == 1f ? "slow motion ends" : "slow motion x" + s_time_scale.ToString(CultureInfo.InvariantCulture));
		}
		Camera camera = Camera.main;
		if (!camera)
			return;
		Transform rig = camera.transform.parent ? camera.transform.parent : camera.transform;
		if (rig != s_camera_rig)
		{
			s_camera_rig = rig;
			s_camera_home = rig.position;
		}
		bool away = Vector3.Distance(rig.position, s_camera_home) > 0.01f;
		if (away != s_camera_away)
		{
			s_camera_away = away;
			Console.WriteLine(away ? "camera zooms in" : "camera back");
		}
	}

	private static void track_balls()
	{
		s_balls.RemoveAll(b => !b || !b.gameObject.activeInHierarchy);
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			PaplinkoBallBase ball = g.GetComponent<PaplinkoBallBase>();
			if (ball && g.activeInHierarchy && !s_balls.Contains(ball))
				s_balls.Add(ball);
		}
	}

	private static PaplinkoBallBase newest_ball()
	{
		return s_balls.Count > 0 ? s_balls[s_balls.Count - 1] : null;
	}

	// A touch on the named control, as EZ GUI's input manager would deliver it: `tap NAME [X Y]`,
	// `press NAME [X Y]`, `drag NAME DX DY`, `release NAME`. A control that is inactive, hidden,
	// disabled or on a panel that is not showing cannot be touched. False when there was nothing to
	// touch.
	private static bool touch(string[] w, POINTER_INFO.INPUT_EVENT evt, bool at_point)
	{
		AutoSpriteControlBase control = find_control(w.Length > 1 ? w[1] : "");
		if (!control || !control.controlIsEnabled || control.IsHidden())
		{
			Console.WriteLine("nothing to touch at " + (w.Length > 1 ? w[1] : "?"));
			return false;
		}
		Vector3 delta = Vector3.zero;
		if (w.Length > 3)
		{
			Vector3 v = new Vector3(number(w[2]), number(w[3]), 0f);
			if (at_point)
				s_pointer = v;
			else
			{
				delta = v;
				s_pointer += v;
			}
		}
		else if (at_point)
		{
			s_pointer = control.transform.position;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = control;
		ptr.hitInfo.point = s_pointer;
		ptr.inputDelta = delta;
		ptr.isTap = at_point;
		ptr.active = evt != POINTER_INFO.INPUT_EVENT.RELEASE && evt != POINTER_INFO.INPUT_EVENT.TAP;
		try
		{
			control.OnInput(ref ptr);
		}
		catch (Exception e)
		{
			// EZ GUI's input manager runs in a frame: Unity logs the exception and the game goes on.
			Debug.LogException(e);
		}
		step(1);
		return true;
	}

	// NAME#N is the N-th (from 1) object that NAME names, in scene order (as in a list of like rows).
	private static AutoSpriteControlBase find_control(string name)
	{
		int hash = name.LastIndexOf('#'), nth;
		GameObject g = hash > 0 && int.TryParse(name.Substring(hash + 1), out nth) ? find_nth(name.Substring(0, hash), nth) : EngineHost.Find(name) ?? labelled(name);
		if (!g || !g.activeInHierarchy)
			return null;
		for (Transform t = g.transform; t; t = t.parent)
		{
			UIPanelBase panel = t.GetComponent<UIPanelBase>();
			if (panel && !panel.IsShowing)
				return null;
		}
		return g.GetComponent<AutoSpriteControlBase>();
	}

	// A control known by the text on it, "_" for a space: `tap Add_1000_Coins` taps the list item
	// labelled "Add 1000 Coins".
	private static GameObject labelled(string text)
	{
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			TextMesh label = g.GetComponent<TextMesh>();
			if (label && g.activeInHierarchy && g.transform.parent && label.text == text.Replace('_', ' '))
				return g.transform.parent.gameObject;
		}
		return null;
	}

	private static GameObject find_nth(string name, int nth)
	{
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			string path = g.name;
			for (Transform t = g.transform.parent; t; t = t.parent)
				path = t.name + "/" + path;
			if ((path == name || path.EndsWith("/" + name)) && --nth == 0)
				return g;
		}
		return null;
	}

	// The first active scene object of that name or path, other than `self` (a ball is never its own
	// contact); a clone answers to its prefab's name too ("Peg" finds "Peg(Clone)").
	private static GameObject find_active(string name, Component self = null)
	{
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			if (!g.activeInHierarchy || (self && g == self.gameObject))
				continue;
			string path = g.name;
			for (Transform t = g.transform.parent; t; t = t.parent)
				path = t.name + "/" + path;
			path = path.Replace("(Clone)", "");
			if (path == name || path.EndsWith("/" + name))
				return g;
		}
		return null;
	}

	// The newest ball's contact with a peg, a wall, a stopper or a ball, as the physics engine reports
	// it: it touches on one frame and leaves on the next. Only an object with a collider (its own, or
	// a child's as a ball has) is touched.
	private static void contact(GameObject other, string line)
	{
		PaplinkoBallBase ball = newest_ball();
		if (!ball || !other || !other.activeInHierarchy || !other.GetComponentInChildren<Collider>())
		{
			Console.WriteLine(ball ? "nothing to hit: " + line : "no ball in play");
			return;
		}
		EngineHost.SendCollision(ball.gameObject, other, "OnCollisionEnter");
		step(1);
		if (ball && other)
			EngineHost.SendCollision(ball.gameObject, other, "OnCollisionExit");
		step(1);
	}

	// The newest ball falls into bucket N (from 0, left to right), or into the bucket holding the
	// named item ("_" for a space: `bucket Extra_Balls_01`), and rests there until the game collects
	// it. A stopper over the bucket keeps it out.
	private static void bucket(string which)
	{
		PaplinkoBallBase ball = newest_ball();
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		Bucket target = null;
		for (int i = 0; spawner && i < spawner.get_max_number_of_spawns(); i++)
		{
			ItemBase item = spawner.get_bucket(i).get_item();
			if (which == i.ToString() || (item && item.name.Replace("(Clone)", "") == which.Replace('_', ' ')))
				target = spawner.get_bucket(i);
		}
		Collider trigger = target ? target.GetComponent<Collider>() : null;
		if (!ball || !trigger)
		{
			Console.WriteLine(ball ? "no bucket " + which : "no ball in play");
			return;
		}
		if (target.GetComponentInChildren<Stopper>())
		{
			Console.WriteLine("a stopper covers " + target.name);
			return;
		}
		EngineHost.SendTrigger(ball.gameObject, trigger, "OnTriggerEnter");
		step(1);
		for (float t = 0f; t < MAX_SECONDS_IN_BUCKET && ball && ball.gameObject.activeInHierarchy; t += EngineHost.FrameStep)
		{
			EngineHost.SendTrigger(ball.gameObject, trigger, "OnTriggerStay");
			step(1);
		}
	}

	private static void key(KeyCode code)
	{
		EngineHost.PressKey(code);
		step(1);
	}

	private static void print_state()
	{
		Player player = Player.get_instance();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		GameUIManager ui = GameUIManager.get_instance();
		if (!player || !game)
		{
			Console.WriteLine("state: no game");
			return;
		}
		UIPanelBase panel = ui ? ui.CurrentPanel : null;
		PaplinkoBallBase ball = PaplinkoManager.get_instance() ? PaplinkoManager.get_instance().get_current_prefab() : null;
		BackgroundManager backboard = BackgroundManager.get_instance();
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
			"state: balls={0}/{1} in-play={2} score={3} high={4} multiplier={5:0.##} coins={6} bucks={7} xp={8:0} level={9} panel={10} buckets={11} ball={12} backboard={13}",
			player.get_current_consumable_count(), player.get_max_consumable_limit(), s_balls.Count,
			game.get_current_score(), game.get_high_score(), game.get_current_score_multiplier(),
			player.get_current_bonus_currency(), player.get_current_premium_currency(),
			player.get_current_xp(), player.get_current_level(), panel ? panel.name : "none", buckets(),
			ball ? ball.name : "none", backboard ? backboard.get_current_index() : -1) + power_ups() + timers() + showing());
		Console.WriteLine(GameScene.collections_state());
		string said = texts(panel);
		if (said.Length > 0)
			Console.WriteLine("texts:" + said);
	}

	// The pop-ups, known by name, that are screens too: no script of their own shows them.
	private static readonly string[] s_named_screens = { "NoInternetPopup(Clone)", "FacebookDialog", "ItemUnlockPopUp(Clone)" };

	// The screens up over the board, in scene order.
	private static List<GameObject> screens()
	{
		List<GameObject> shown = new List<GameObject>();
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			if (g.activeInHierarchy && (g.GetComponent<WelcomeScreen>() || g.GetComponent<StartupTutorialPopUp>() || g.GetComponent<RespawnPopupScreen>()
				|| g.GetComponent<DailyBonusManager>() || g.GetComponent<MissionScreen>()
				|| g.GetComponent<ExitPopup>() || g.GetComponent<OptionsScreen>() || g.GetComponent<HelpTipItem>()
				|| System.Array.IndexOf(s_named_screens, g.name) >= 0))
				shown.Add(g);
		}
		return shown;
	}

	// " showing=WelcomeScreen,...".
	private static string showing()
	{
		List<string> shown = screens().ConvertAll(g => g.name.Replace("(Clone)", ""));
		return shown.Count > 0 ? " showing=" + string.Join(",", shown) : "";
	}

	// What the current panel (other than the main one, whose counts the state line gives), the
	// screens and the event pop-ups up say (a text whose renderer is off shows nothing):
	// " AchievementPanel: Title=\"Level 2\" ...; ...".
	private static string texts(UIPanelBase panel)
	{
		List<GameObject> up = screens();
		if (panel && panel.name != "MainPanel")
			up.Insert(0, panel.gameObject);
		GameUIManager ui = GameUIManager.get_instance();
		foreach (PopUpManager.EventPopUp row in ui ? (PopUpManager.EventPopUp[])SceneBuild.get(ui, "m_event_pop_ups") : new PopUpManager.EventPopUp[0])
		{
			foreach (GameObject g in EngineHost.SceneObjects)
			{
				if (g.activeInHierarchy && g.name == row.popup_prefab.name + "(Clone)" && !up.Contains(g))
					up.Add(g);
			}
		}
		List<string> said = new List<string>();
		foreach (GameObject screen in up)
		{
			List<string> lines = new List<string>();
			foreach (TextMesh text in screen.GetComponentsInChildren<TextMesh>())
			{
				if (!string.IsNullOrEmpty(text.text) && (!text.renderer || text.renderer.enabled))
					lines.Add(text.name + "=\"" + text.text.Replace('\n', ' ') + "\"");
			}
			if (lines.Count > 0)
				said.Add(" " + screen.name.Replace("(Clone)", "") + ": " + string.Join(" ", lines));
		}
		return string.Join(";", said);
	}

	// The power-ups at work (" power-ups=Shield,Rapid Fire") and what the newest ball in play carries
	// (" newest-ball=Shield,kinematic": its shields, and kinematic when physics does not move it).
	private static string power_ups()
	{
		List<string> active = new List<string>();
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			BonusItem bonus = g.GetComponent<BonusItem>();
			if (bonus && (bool)SceneBuild.get(bonus, "m_bonus_active"))
				active.Add(bonus.get_name());
		}
		List<string> marks = new List<string>();
		PaplinkoBallBase ball = newest_ball();
		if (ball)
		{
			foreach (Transform child in ball.transform)
			{
				if (child.name.Contains("Shield"))
					marks.Add(child.name.Replace("(Clone)", ""));
			}
			if (ball.rigidbody.isKinematic)
				marks.Add("kinematic");
		}
		return (active.Count > 0 ? " power-ups=" + string.Join(",", active) : "") + (marks.Count > 0 ? " newest-ball=" + string.Join(",", marks) : "");
	}

	// The power-up timers on the HUD, as the player reads them: " timers=Score Lock 00:59,...".
	private static string timers()
	{
		List<string> shown = new List<string>();
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			TimerItem timer = g.GetComponent<TimerItem>();
			if (timer && g.activeInHierarchy)
				shown.Add(g.name + " " + ((TextMesh)SceneBuild.get(timer, "m_timer_text_mesh")).text);
		}
		return shown.Count > 0 ? " timers=" + string.Join(",", shown) : "";
	}

	// What each bucket holds, from bucket 0: the item's name as `bucket` takes it ("_" for a space),
	// or "-" for an empty bucket; "+Stopper" when a stopper covers it.
	private static string buckets()
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		List<string> items = new List<string>();
		for (int i = 0; spawner && i < spawner.get_max_number_of_spawns(); i++)
		{
			ItemBase item = spawner.get_bucket(i).get_item();
			items.Add((item ? item.name.Replace("(Clone)", "").Replace(' ', '_') : "-") + (spawner.get_bucket(i).GetComponentInChildren<Stopper>() ? "+Stopper" : ""));
		}
		return string.Join(",", items);
	}
}
