// The game scene, as the scene file would hold it: Main and every manager it fetches, the peg board,
// the buckets, the user interface with its panels and screens, and the prefabs the game clones. Only
// the values a job needs are set; art is left to the engine stand-in's blank placeholders. Each area
// of the game builds its part in its own file (GameScene.<Area>.cs).
using System.Collections.Generic;
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	public const string NAME = "Main";

	// The panels the UI manager switches between, by name.
	private static readonly string[] PANELS =
	{
		"MainPanel", "ShopPanel", "PrizesPanel", "PuzzlePanel", "PuzzleMenuPanel", "AchievementPanel",
		"SocialPanel", "HelpPanel", "OptionsPanel",
	};

	private static GameObject s_managers;
	private static GameUIManagerPaplinko s_ui_manager;
	private static readonly Dictionary<string, GameObject> s_panels = new Dictionary<string, GameObject>();

	public static void build()
	{
		// The UI manager starts before Main, so its current panel is set when Main loads the game.
		build_ui();
		build_managers();
		build_core();
		build_progress();
		build_collections();
		build_shop();
		build_menus();
	}

	// The manager of type T, on its own object under "Managers".
	private static T manager<T>() where T : Component
	{
		return s_managers.GetComponentInChildren<T>();
	}

	private static GameObject panel(string name)
	{
		return s_panels[name];
	}

	private static void build_managers()
	{
		s_managers = obj("Managers");
		comp<Main>("Main", s_managers);
		comp<Player>("Player", s_managers);
		comp<LevelManager>("LevelManager", s_managers);
		comp<CollectionSetManager>("CollectionSetManager", s_managers);
		comp<BonusManagerPaplinko>("BonusManager", s_managers);
		comp<SpawnerPaplinko>("Spawner", s_managers);
		comp<GamePaplinko>("Game", s_managers);
		comp<PaplinkoManager>("PaplinkoManager", s_managers);
		comp<BackgroundManager>("BackgroundManager", s_managers);
		comp<PeggleManager>("PeggleManager", s_managers);
		comp<PuzzleManager>("PuzzleManager", s_managers);
		comp<CameraEffectManager>("CameraEffectManager", s_managers);
		comp<ParticleSystemManager>("ParticleSystemManager", s_managers);
		comp<MissionSystemPaplinko>("MissionSystem", s_managers);
		comp<SoundManager>("SoundManager", s_managers);
		comp<PurchaseManager>("PurchaseManager", s_managers);
		comp<MetricsManager>("MetricsManager", s_managers);
		comp<DeviceSpecificsManager>("DeviceSpecificsManager", s_managers);
		comp<ScalabilityManager>("ScalabilityManager", s_managers);
		comp<MessageManager>("MessageManager", s_managers);

		GameObject plugins = obj("Plugins", s_managers);
		GameObject play_haven = prefab("PlayHavenManager");
		add<PlayHavenManager>(play_haven);
		add<PluginManager>(plugins, new
		{
			m_ad_mob = add<AdMob>(plugins),
			m_chart_boost = add<ChartBoost>(plugins),
			m_tapjoy = add<Tapjoy>(plugins),
			m_play_haven_manager_prefab = play_haven.GetComponent<PlayHavenManager>(),
		});
	}

	// The UI manager and its panels; the main panel is the one shown first.
	private static void build_ui()
	{
		s_panels.Clear();
		GameObject ui = obj("UI");
		foreach (string name in PANELS)
			s_panels[name] = add<UIPanel>(obj(name, ui)).gameObject;
		s_ui_manager = add<GameUIManagerPaplinko>(ui, new { initialPanel = panel("MainPanel").GetComponent<UIPanel>() });
	}
}
