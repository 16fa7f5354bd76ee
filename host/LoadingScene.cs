// The loading scene, as the game's first scene holds it: the loading screen and the prefab of the
// objects that live through every scene load (the save system among them).
using UnityEngine;
using static SceneBuild;

public static class LoadingScene
{
	public const string NAME = "Loading";

	public static void build()
	{
		GameObject persistent = prefab("PersistantObjects");
		add<BePersistant>(persistent);
		add<SaveSystem>(persistent);

		comp<LoadingScreen>("LoadingScreen", null, new
		{
			m_initial_scene_to_load = GameScene.NAME,
			m_default_scene_to_load = GameScene.NAME,
			m_persistant_objects_prefab = persistent,
			m_hint_strings = new[] { "Tap above the pegs to drop a ball.", "Drag a ball back and let go to fling it." },
			m_max_line_length = 30,
			dot_text = new[] { ".", "..", "..." },
			m_blink_interval = 0.5f,
			m_target_frame_rate = 30,
		});
	}
}
