/*
 * Keeps a scene's set of puzzles and tracks two of them: the current puzzle, which is played,
 * spawns pieces and is saved, and the display puzzle, which the player browses. init sorts the
 * puzzle prefabs by id, gathers and name-sorts the pieces under m_puzzle_parent, clones each
 * prefab with those pieces, then gives every clone the full array for lock checks. Browsing moves
 * only the display index; switch_puzzles promotes the display puzzle to current and saves. A
 * completion raised by any puzzle runs current_puzzle_completed, which logs, notifies delegates,
 * shows a popup and advances. init must run before load_instance_data, and saving does nothing
 * until a load has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleManager : MonoBehaviour
{
	/// <summary>
	/// Orders GameObjects by name with string.CompareTo, which compares text rather than numbers,
	/// so "piece10" sorts before "piece2".
	/// </summary>
	public class IndexComparer : IComparer<GameObject>
	{
		public int Compare( GameObject a, GameObject b )
		{
			return a.name.CompareTo( b.name );
		}
	}
	
	/// <summary>
	/// Returns a new comparer on every call; init uses it to sort the piece list.
	/// </summary>
	public static IComparer<GameObject> get_name_comparer()
	{
		return new IndexComparer();
	}

    /// <summary>
    /// The direct children of this object become the shared piece list, and spring_coroutine slides
    /// this same object sideways.
    /// </summary>
    [SerializeField] GameObject m_puzzle_parent;
    /// <summary>
    /// Sorted in place by puzzle id in init, so slot order in m_instantiated_puzzles follows id
    /// order, not the order set in the inspector.
    /// </summary>
    [SerializeField] Puzzle[] m_puzzles;
    /// <summary>
    /// Used as the starting index when no saved index exists, and by switch_puzzles when the stored
    /// index fails MathHelper.within.
    /// </summary>
    [SerializeField] int m_default_puzzle_index;
    [SerializeField] Material m_empty_puzzle_material;
    [SerializeField] PuzzleUIManager m_puzzle_ui_manager;
    [SerializeField] AudioSource m_panel_change_audio;

    /// <summary>
    /// Filled in init and handed, as the same array, to every puzzle's init.
    /// </summary>
    GameObject[] m_puzzle_piece_list;

    static PuzzleManager s_instance = null;

    /// <summary>
    /// Runs parallel to m_puzzles; a slot stays null when its prefab slot is empty.
    /// </summary>
    Puzzle[] m_instantiated_puzzles;
    /// <summary>
    /// Stays null until switch_puzzles first runs, normally from load_instance_data.
    /// </summary>
    Puzzle m_current_puzzle;
    /// <summary>
    /// Stays null until a browse or switch sets it, which is why many getters below fall back to
    /// m_current_puzzle.
    /// </summary>
    Puzzle m_current_display_puzzle;

    int m_current_story_number;
    int m_current_puzzle_index;
    /// <summary>
    /// Written by switch_puzzles when it leaves a puzzle whose completion ratio is below 1, and
    /// read by switch_to_previously_selected_uncompleted_puzzle.
    /// </summary>
    int m_previously_selected_uncompleted_puzzle_index;
    int m_current_display_puzzle_index;
    /// <summary>
    /// Set by current_puzzle_completed before it advances, so goto_last_puzzle_completed can bring
    /// the display back to the finished puzzle.
    /// </summary>
    int m_last_puzzle_completed_index;

    int m_times_gone_to_help_screen;
    bool m_puzzle_piece_redeemed;

    System.Action m_display_puzzle_changed;
    System.Action m_puzzle_progress_changed;
    /// <summary>
    /// Multicast delegate; init adds check_puzzle_completed to it.
    /// </summary>
    GameBase.IntValueChangedWithBoolDelegate m_puzzle_completed_delegate;

    /// <summary>
    /// Blocks save_instance_data until load_instance_data has run, so values still at their
    /// defaults are not written over stored ones.
    /// </summary>
    bool m_has_loaded;

    [SerializeField] AchievementSystem.AchievementCallDescription m_puzzle_completion_achievements;
    [SerializeField] AchievementSystem.AchievementCallDescription m_puzzle_stories_completed_achievements;

    /// <summary>
    /// The first instance becomes the singleton; a later one only logs an error and keeps running
    /// with its own state, and s_instance is not cleared here.
    /// </summary>
    public void Awake() 
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one PuzzleManager in scene");
        }
    }

    public static PuzzleManager get_instance()
    {
        return s_instance;
    }

	public void init() 
	{
        // Array.Sort with a comparison is not stable, so two puzzles with the same id may land in
        // either order.
        System.Array.Sort(
            m_puzzles,
            (puzz1, puzz2) => puzz1.get_puzzle_id().CompareTo(puzz2.get_puzzle_id())
        );

        // Each call to init adds one more subscription.
        register_delegate_puzzle_completed(check_puzzle_completed);

        if (m_puzzle_parent)
        {
            // Transform enumeration yields only direct children, in sibling order; the name sort
            // below replaces that order.
            m_puzzle_piece_list = new GameObject[m_puzzle_parent.transform.childCount];
            int index = 0;
            foreach (Transform child in m_puzzle_parent.transform)
            {
                m_puzzle_piece_list[index] = child.gameObject;
                index++;
            }
        }

        // Sorting by name makes piece order independent of hierarchy order.
        System.Array.Sort(m_puzzle_piece_list, get_name_comparer());

        m_instantiated_puzzles = new Puzzle[m_puzzles.Length];
        for (int item_index = 0; item_index < m_puzzles.Length; item_index++)
        {
            if (m_puzzles[item_index])
            {
                // The clone is parented under this object so it lives and dies with the manager.
                m_instantiated_puzzles[item_index] = (Puzzle)Instantiate(m_puzzles[item_index]);
                m_instantiated_puzzles[item_index].transform.parent = this.transform;
                m_instantiated_puzzles[item_index].init(m_puzzle_piece_list);
                // Every clone reports to current_puzzle_completed, not only the current puzzle.
                m_instantiated_puzzles[item_index].register_times_completed_changed_handler(current_puzzle_completed);
            }
        }

        // Runs as a second pass so each puzzle gets the array only after all clones exist.
        for (int item_index = 0; item_index < m_instantiated_puzzles.Length; item_index++)
        {
            if (m_instantiated_puzzles[item_index])
            {
                m_instantiated_puzzles[item_index].set_puzzle_for_lock(m_instantiated_puzzles);
            }
        }
	}

    public void save_instance_data(int scene)
    {
        if (m_has_loaded)
        {
            // Save current puzzle's state
            if (m_current_puzzle)
            {
                m_current_puzzle.save_instance_data(scene);
            }

            // Only the current index is stored per scene, e.g. scene 3 uses "S3PzlMgr:cur_pzl";
            // the redeemed flag, help count and achievement keys below are shared by every scene.
            SaveSystem.SetInt("S" + scene + "PzlMgr:cur_pzl", m_current_puzzle_index);

            // Save puzzle state
            SaveSystem.SetInt("PzlMgr::first_pzl", (m_puzzle_piece_redeemed) ? 1 : 0);
            SaveSystem.SetInt("PzlMgr::went_to_help", m_times_gone_to_help_screen);

            m_puzzle_completion_achievements.save_instance_data("PzlMgr::fin");
            m_puzzle_stories_completed_achievements.save_instance_data("PzlMgr::story_fin");
        }
    }

    public void load_instance_data(int scene)
    {
        // A missing key yields m_default_puzzle_index; the clamp then forces the value into range,
        // e.g. a saved 7 with 5 puzzles becomes 4.
        m_current_puzzle_index = SaveSystem.GetInt("S" + scene + "PzlMgr:cur_pzl", m_default_puzzle_index);
        m_current_puzzle_index = Mathf.Clamp(m_current_puzzle_index, 0, m_instantiated_puzzles.Length - 1);

        foreach (Puzzle instantiated_puzzle in m_instantiated_puzzles)
        {
            instantiated_puzzle.load_instance_data(scene);
        }

        // On the first load m_current_puzzle is null, so switch_puzzles takes the index branch;
        // its save is skipped because m_has_loaded is still false.
        switch_puzzles();

        // Load puzzle state
        m_puzzle_piece_redeemed = (SaveSystem.GetInt("PzlMgr::first_pzl", 0) != 0) ? true : false;
        // When no key exists, the count already in memory is kept.
        m_times_gone_to_help_screen = SaveSystem.GetInt("PzlMgr::went_to_help", m_times_gone_to_help_screen);

        m_puzzle_completion_achievements.load_instance_data("PzlMgr::fin", 0);
        m_puzzle_stories_completed_achievements.load_instance_data("PzlMgr::story_fin", 0);

        // Set before the completion check because that check can reach switch_puzzles, whose save
        // must now go through.
        m_has_loaded = true;
        check_current_puzzle_completed();
    }

    /// <summary>
    /// Moves only the display puzzle, wrapping past the end to 0; the current puzzle is unchanged
    /// until switch_puzzles runs.
    /// </summary>
    public void goto_next_display_puzzle()
    {
        m_current_display_puzzle_index++;
        if (m_current_display_puzzle_index >= m_instantiated_puzzles.Length)
        {
            m_current_display_puzzle_index = 0;
        }

        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }
        // With delta -18 the parent starts at x = 18 and springs to 0, so the new panel slides in
        // from the right; the previous-puzzle methods use 18 and slide in from the left.
        StartCoroutine(spring_coroutine(-18, 0.4f));
    }

    public void goto_last_display_puzzle()
    {
        m_current_display_puzzle_index--;
        if (m_current_display_puzzle_index < 0)
        {
            m_current_display_puzzle_index = m_instantiated_puzzles.Length - 1;
        }

        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }
        StartCoroutine(spring_coroutine(18, 0.4f));
    }


    public void goto_next_display_puzzle_in_story()
    {
        m_current_display_puzzle_index = get_next_display_story_index();
        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }
        StartCoroutine(spring_coroutine(-18, 0.4f));
    }

    /// <summary>
    /// Steps forward one slot; if that slot is past the end or in a story other than
    /// m_current_story_number, it steps back three from there. This wrap treats a story as three
    /// adjacent slots, e.g. current 5 with slot 6 in another story gives 3.
    /// </summary>
    public int get_next_display_story_index()
    {
        int index = m_current_display_puzzle_index + 1;
        // Compares with the current puzzle's story, not the displayed puzzle's story.
        if (index >= m_instantiated_puzzles.Length || m_instantiated_puzzles[index].get_story_number() != m_current_story_number)
        {
            index -= 3;
        }
        return index;
    }

    public void goto_last_display_puzzle_in_story()
    {
        m_current_display_puzzle_index = get_last_display_story_index();
        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }
        StartCoroutine(spring_coroutine(18, 0.4f));
    }

    /// <summary>
    /// Mirror of get_next_display_story_index: e.g. current 3 with slot 2 in another story gives 5.
    /// </summary>
    public int get_last_display_story_index()
    {
        int index = m_current_display_puzzle_index - 1;
        if (index < 0 || m_instantiated_puzzles[index].get_story_number() != m_current_story_number)
        {
            index += 3;
        }
        return index;
    }

    /// <summary>
    /// Like goto_next_display_puzzle, but it also makes the new display puzzle current and plays no
    /// slide.
    /// </summary>
    public void goto_next_puzzle()
    {
        m_current_display_puzzle_index++;
        if (m_current_display_puzzle_index >= m_instantiated_puzzles.Length)
        {
            m_current_display_puzzle_index = 0;
        }

        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }

        switch_puzzles();
    }

    public void goto_last_puzzle()
    {
        m_current_display_puzzle_index--;
        if (m_current_display_puzzle_index < 0)
        {
            m_current_display_puzzle_index = m_instantiated_puzzles.Length - 1;
        }

        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }

        switch_puzzles();
    }

    /// <summary>
    /// Brings the display back to the current puzzle without switching, saving or sliding.
    /// </summary>
    public void goto_current_puzzle()
    {
        m_current_display_puzzle_index = m_current_puzzle_index;
        instantiate_display_puzzle(m_current_display_puzzle_index);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }
    }


    public void goto_last_puzzle_completed()
    {
        switch_to_display_puzzle(m_last_puzzle_completed_index);
    }

    /// <summary>
    /// Multicast: adding the same handler twice makes it run twice, and each unregister removes one
    /// occurrence.
    /// </summary>
    public void register_delegate_puzzle_completed(GameBase.IntValueChangedWithBoolDelegate puzzle_completed_delegate)
    {
        m_puzzle_completed_delegate += puzzle_completed_delegate;
    }

    public void unregister_delegate_puzzle_completed(GameBase.IntValueChangedWithBoolDelegate puzzle_completed_delegate)
    {
        m_puzzle_completed_delegate -= puzzle_completed_delegate;
    }

    public void register_delegate_display_puzzle_changed(System.Action display_puzzle_changed_delegate)
    {
        m_display_puzzle_changed += display_puzzle_changed_delegate;
    }

    public void unregister_delegate_display_puzzle_changed(System.Action display_puzzle_changed_delegate)
    {
        m_display_puzzle_changed -= display_puzzle_changed_delegate;
    }

    public void register_delegate_puzzle_progress_changed(System.Action puzzle_progress_changed_delegate)
    {
        m_puzzle_progress_changed += puzzle_progress_changed_delegate;
    }

    public void unregister_delegate_puzzle_progress_changed(System.Action puzzle_progress_changed_delegate)
    {
        m_puzzle_progress_changed -= puzzle_progress_changed_delegate;
    }

    /// <summary>
    /// Eases from start to start + delta with an overshoot. t is the clamped fraction of duration,
    /// a decaying sine is added to it, and the sum is scaled by a factor that falls from 2.2 to 1.
    /// At t = 0 the factor is 0, giving start; at t = 1 it is 1, giving start + delta. At t = 0.5
    /// it is about 1.05, so delta -18 from 18 reaches about -0.9, just past the target.
    /// </summary>
    public float spring(float time, float start, float delta, float duration)
    {
        float t = time / duration;
        t = Mathf.Clamp01(t);
        t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1.0f - t, 2.2f) + t) * (1.0f + 1.2f * (1.0f - t));
        return start + delta * t;
    }

    public IEnumerator spring_coroutine(float delta, float duration)
    {
        float time = 0;
        while (time <= duration)
        {
            // Only x changes; y and z are read back each frame so they are kept.
            m_puzzle_parent.transform.localPosition = new Vector3(spring(time, -delta, delta, duration), m_puzzle_parent.transform.localPosition.y, m_puzzle_parent.transform.localPosition.z);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Picks an existing clone rather than creating one. When MathHelper.within rejects index, the
    /// display reference is left unchanged, even though callers have already written
    /// m_current_display_puzzle_index.
    /// </summary>
    void instantiate_display_puzzle(int index)
    {
        if (MathHelper.within(index, 0, m_instantiated_puzzles.Length))
        {
            m_current_display_puzzle = m_instantiated_puzzles[index];
            m_current_display_puzzle.set_puzzle_materials(m_empty_puzzle_material);
        }
    }

    /// <summary>
    /// If the player is browsing another puzzle, this snaps the display back to the current one and
    /// refreshes its materials; otherwise reset_view_display_puzzle does the material refresh.
    /// </summary>
    public void reset_display_puzzle_variables()
    {
        if (m_current_puzzle != m_current_display_puzzle)
        {
            m_current_display_puzzle = m_current_puzzle;
            m_current_display_puzzle_index = m_current_puzzle_index;

            m_current_puzzle.set_puzzle_materials(m_empty_puzzle_material);
        }
        else
        {
            reset_view_display_puzzle();
        }
    }

    public void reset_current_puzzle()
    {
        m_current_puzzle.reset_puzzle(m_empty_puzzle_material);
    }

    /// <summary>
    /// Falls back to the current puzzle while no display puzzle has been chosen yet.
    /// </summary>
    public void reset_display_puzzle()
    {
        if (m_current_display_puzzle != null)
        {
            m_current_display_puzzle.reset_puzzle(m_empty_puzzle_material);
        }
        else
        {
            m_current_puzzle.reset_puzzle(m_empty_puzzle_material);
        }
    }

    /// <summary>
    /// Has three cases. With no current puzzle yet, it takes the stored index, replaced by the
    /// default if out of range, and syncs only the display index, not the display reference. With a
    /// different display puzzle, it retires the outgoing puzzle and promotes the display one.
    /// Otherwise nothing changes, but the materials refresh, event and save below still run.
    /// </summary>
    public void switch_puzzles()
    {
        if (!m_current_puzzle)
        {
            if (!MathHelper.within(m_current_puzzle_index, 0, m_instantiated_puzzles.Length))
            {
                m_current_puzzle_index = m_default_puzzle_index;
            }

            m_current_puzzle = m_instantiated_puzzles[m_current_puzzle_index];
            m_current_display_puzzle_index = m_current_puzzle_index;
            m_current_story_number = m_current_puzzle.get_story_number();
        }
        else if (m_current_display_puzzle != null && m_current_puzzle != m_current_display_puzzle)
        {
            // The outgoing puzzle is saved with scene argument 0 before it stops being current.
            m_current_puzzle.save_instance_data(0);

            // A spawned piece belongs to the outgoing puzzle, so it is cleared before the switch.
            if (m_current_puzzle.has_puzzle_chosen_piece())
            {
                SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
                if (spawner_paplinko.is_puzzle_piece_spawned())
                {
                    spawner_paplinko.destroy_all(false, false, false, true);
                }
            }

            // Only an unfinished puzzle is remembered, so
            // switch_to_previously_selected_uncompleted_puzzle returns to work in progress.
            if (m_current_puzzle.get_completion_ratio() < 1)
            {
                m_previously_selected_uncompleted_puzzle_index = m_current_puzzle_index;
            }

            m_current_puzzle = m_current_display_puzzle;
            m_current_puzzle_index = m_current_display_puzzle_index;
            m_current_story_number = m_current_display_puzzle.get_story_number();
        }
        m_current_puzzle.set_puzzle_materials(m_empty_puzzle_material);
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }

        // Skipped until the first load completes, because save_instance_data checks m_has_loaded.
        save_instance_data(GameBase.get_scene_number_static());
    }

    public void switch_to_current_puzzle()
    {
        m_current_display_puzzle_index = m_current_puzzle_index;
        instantiate_display_puzzle(m_current_display_puzzle_index);
        switch_puzzles();
    }

    /// <summary>
    /// Changes only the display; nothing becomes current or is saved.
    /// </summary>
    public void switch_to_display_puzzle(int index)
    {
        m_current_display_puzzle_index = index;
        instantiate_display_puzzle(m_current_display_puzzle_index);
    }

    public void switch_to_puzzle(int index)
    {
        m_current_display_puzzle_index = index;
        instantiate_display_puzzle(m_current_display_puzzle_index);
        switch_puzzles();
    }

    public void switch_to_previously_selected_uncompleted_puzzle()
    {
        m_current_display_puzzle_index = m_previously_selected_uncompleted_puzzle_index;
        instantiate_display_puzzle(m_current_display_puzzle_index);
        switch_puzzles();
    }

    /// <summary>
    /// Scans in id order for the first puzzle in story_number that is unfinished and unlocked,
    /// refreshing its lock state first. If none qualifies, nothing changes.
    /// </summary>
    public void switch_to_next_incomplete_puzzle_in_story(int story_number)
    {
        for (int item_index = 0; item_index < m_instantiated_puzzles.Length; item_index++)
        {
            if (m_instantiated_puzzles[item_index].get_story_number() == story_number &&
                 m_instantiated_puzzles[item_index].get_completion_ratio() < 1)
            {
                m_instantiated_puzzles[item_index].check_puzzle_locked();
                if (!m_instantiated_puzzles[item_index].is_puzzle_locked())
                {
                    switch_to_puzzle(item_index);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reached after loading, so a save whose current puzzle is already finished moves on to the
    /// next one.
    /// </summary>
    public void check_current_puzzle_completed()
    {
        if (m_current_puzzle.get_completion_ratio() >= 1.0f)
        {
            set_next_uncompleted_puzzle_as_current();
        }
    }

    /// <summary>
    /// These four getters read by index, not by reference, and do no bounds check.
    /// </summary>
    public int get_current_puzzle_id()
    {
        return m_instantiated_puzzles[m_current_puzzle_index].get_puzzle_id();
    }

    public Puzzle get_current_puzzle()
    {
        return m_instantiated_puzzles[m_current_puzzle_index];
    }

    public int get_display_puzzle_id()
    {
        return m_instantiated_puzzles[m_current_display_puzzle_index].get_puzzle_id();
    }

    public Puzzle get_display_puzzle()
    {
        return m_instantiated_puzzles[m_current_display_puzzle_index];
    }

    /// <summary>
    /// Counts distinct story numbers, e.g. stories 1,1,1,2,2,2 give 2.
    /// </summary>
    public int get_puzzle_story_count()
    {
        List<int> story_indices = new List<int>();
        for (int item_index = 0; item_index < m_instantiated_puzzles.Length; item_index++)
        {
            if (!story_indices.Contains(m_instantiated_puzzles[item_index].get_story_number()))
            {
                story_indices.Add(m_instantiated_puzzles[item_index].get_story_number());
            }
        }
        return story_indices.Count;
    }

    public Puzzle get_puzzle(int index)
    {
        if (MathHelper.within(index, 0, m_instantiated_puzzles.Length))
        {
            return m_instantiated_puzzles[index];
        }
        return null;
    }

    /// <summary>
    /// Returns null when no manager has run Awake.
    /// </summary>
    public static Puzzle get_puzzle_static(int index)
    {
        if (s_instance)
        {
            return s_instance.get_puzzle(index);
        }
        return null;
    }

    public Puzzle[] get_puzzles_in_story(int story_number)
    {
        List<Puzzle> puzzles_in_story = new List<Puzzle>();
        for (int item_index = 0; item_index < m_instantiated_puzzles.Length; item_index++)
        {
            if (m_instantiated_puzzles[item_index].get_story_number() == story_number)
            {
                puzzles_in_story.Add(m_instantiated_puzzles[item_index]);
            }
        }
        return puzzles_in_story.ToArray();
    }

    public int get_current_story_number()
    {
        return m_current_story_number;
    }

    public void calculate_current_puzzle_piece()
    {
        if (m_current_puzzle)
        {
            m_current_puzzle.calculate_current_puzzle_piece();
        }
    }

    /// <summary>
    /// Prefers the display puzzle, then the current one, then 0 when neither is set.
    /// </summary>
    public float get_completion_ratio()
    {
        if (m_current_display_puzzle)
        {
            return m_current_display_puzzle.get_completion_ratio();
        }
        else if (m_current_puzzle)
        {
            return m_current_puzzle.get_completion_ratio();
        }
        return 0.0f;
    }

    /// <summary>
    /// Compares indices, so it can be true before the display reference is set.
    /// </summary>
    public bool is_current_puzzle_selected()
    {
        return m_current_puzzle_index == m_current_display_puzzle_index;
    }

    /// <summary>
    /// Refreshes the lock state before reading it.
    /// </summary>
    public bool is_current_puzzle_locked()
    {
        if (m_current_display_puzzle)
        {
            m_current_display_puzzle.check_puzzle_locked();
            return m_current_display_puzzle.is_puzzle_locked();
        }
        return false;
    }

    public bool has_display_puzzle_been_completed()
    {
        if (m_current_display_puzzle)
        {
            return (m_current_display_puzzle.get_times_completed_puzzle() > 0);
        }
        else if (m_current_puzzle)
        {
            return (m_current_puzzle.get_times_completed_puzzle() > 0);
        }
        return false;
    }

    public void set_puzzle_locked(int index, bool locked)
    {
        if (MathHelper.within(index, 0, m_instantiated_puzzles.Length))
        {
            m_instantiated_puzzles[index].set_puzzle_locked(locked);
        }
    }

    /// <summary>
    /// Picks by index equality: the current puzzle when the indices match, else the display puzzle,
    /// and null when the chosen one is unset.
    /// </summary>
    public PackedSprite get_display_puzzle_reward_icon()
    {
        if (is_current_puzzle_selected())
        {
            if (m_current_puzzle != null)
            {
                return m_current_puzzle.get_reward_icon();
            }
        }
        else
        {
            if (m_current_display_puzzle != null)
            {
                return m_current_display_puzzle.get_reward_icon();
            }
        }
        return null;
    }

    public PackedSprite get_display_puzzle_scene_icon()
    {
        if (m_current_display_puzzle != null)
        {
            return m_current_display_puzzle.get_scene_icon();
        }
        return null;
    }

    public string get_display_puzzle_scene_number_text()
    {
        if (m_current_display_puzzle != null)
        {
            return m_current_display_puzzle.get_scene_number_text();
        }
        return string.Empty;
    }

    /// <summary>
    /// Fills the display from the current puzzle when none is set, so view_puzzle always has a
    /// target.
    /// </summary>
    public void view_current_display_puzzle()
    {
        if (!m_current_display_puzzle)
        {
            m_current_display_puzzle = m_current_puzzle;
            m_current_display_puzzle_index = m_current_puzzle_index;
        }
        m_current_display_puzzle.view_puzzle();
    }

    public void reset_view_display_puzzle()
    {
        if (!m_current_display_puzzle)
        {
            m_current_display_puzzle = m_current_puzzle;
            m_current_display_puzzle_index = m_current_puzzle_index;
        }

        m_current_display_puzzle.set_puzzle_materials(m_empty_puzzle_material);
    }

    public bool is_viewing_display_puzzle()
    {
        if (m_current_display_puzzle)
        {
            return m_current_display_puzzle.is_viewing_puzzle();
        }
        return false;
    }

    public string get_display_puzzle_name()
    {
        if (m_current_display_puzzle)
        {
            return m_current_display_puzzle.get_name();
        }
        else if (m_current_puzzle)
        {
            return m_current_puzzle.get_name();
        }
        return string.Empty;
    }

    public int get_times_display_puzzle_completed()
    {
        if (m_current_display_puzzle)
        {
            return m_current_display_puzzle.get_times_completed_puzzle();
        }
        else if (m_current_puzzle)
        {
            return m_current_puzzle.get_times_completed_puzzle();
        }
        return 0;
    }

    public ItemBase spawn_puzzle_piece(SpawnerBase spawner_base)
    {
        if (m_current_puzzle)
        {
            return m_current_puzzle.spawn_puzzle_piece(spawner_base);
        }
        return null;
    }

    public bool has_puzzle_chosen_piece()
    {
        if (m_current_puzzle)
        {
            return m_current_puzzle.has_puzzle_chosen_piece();
        }
        return false;
    }

    public void increment_times_gone_to_help_screen()
    {
        m_times_gone_to_help_screen++;
    }

    public int get_times_gone_to_help_screen()
    {
        return m_times_gone_to_help_screen;
    }

    public bool has_puzzle_piece_been_redeemed()
    {
        return m_puzzle_piece_redeemed;
    }

    /// <summary>
    /// The redeemed flag only ever turns true here; the save and progress event follow the
    /// redemption so listeners see the new state.
    /// </summary>
    public void redeem_current_puzzle_piece()
    {
        if (m_current_puzzle)
        {
            if (!m_puzzle_piece_redeemed)
            {
                m_puzzle_piece_redeemed = true;
            }

            m_current_puzzle.redeem_current_puzzle_piece();
            save_instance_data(GameBase.get_scene_number_static());

            if (m_puzzle_progress_changed != null)
            {
                m_puzzle_progress_changed.Invoke();
            }

        }
    }

    /// <summary>
    /// Searches in three tiers: the first unfinished, unlocked puzzle in the current story, then
    /// the first anywhere, and if every puzzle is finished or locked, the slot after the current
    /// one. For example, with 6 puzzles all finished and current 5, it wraps to 0 and resets that
    /// puzzle so it can be replayed.
    /// </summary>
    public void set_next_uncompleted_puzzle_as_current()
    {
        int completed_puzzle_index = -1;
        for (int item_index = 0; item_index < m_instantiated_puzzles.Length; item_index++)
        {
            if (m_instantiated_puzzles[item_index].get_story_number() == m_current_story_number &&
                 m_instantiated_puzzles[item_index].get_completion_ratio() < 1)
            {
                // Lock state is refreshed only for unfinished candidates, just before it is read.
                m_instantiated_puzzles[item_index].check_puzzle_locked();
                if (!m_instantiated_puzzles[item_index].is_puzzle_locked())
                {
                    completed_puzzle_index = item_index;
                    break;
                }
            }
        }

        if (completed_puzzle_index < 0)
        {
            for (int item_index = 0; item_index < m_instantiated_puzzles.Length; item_index++)
            {
                if (m_instantiated_puzzles[item_index].get_completion_ratio() < 1)
                {
                    m_instantiated_puzzles[item_index].check_puzzle_locked();
                    if (!m_instantiated_puzzles[item_index].is_puzzle_locked())
                    {
                        completed_puzzle_index = item_index;
                        break;
                    }
                }
            }
        }

        if (completed_puzzle_index < 0)
        {
            completed_puzzle_index = m_current_puzzle_index + 1;
            if (completed_puzzle_index > m_instantiated_puzzles.Length - 1)
            {
                completed_puzzle_index = 0;
            }
            switch_to_puzzle(completed_puzzle_index);
            // Runs after the switch, so it resets the newly current puzzle.
            reset_current_puzzle();

            if (m_puzzle_progress_changed != null)
            {
                m_puzzle_progress_changed.Invoke();
            }
        }
        else
        {
            switch_to_puzzle(completed_puzzle_index);

            if (m_puzzle_progress_changed != null)
            {
                m_puzzle_progress_changed.Invoke();
            }
        }
    }

    /// <summary>
    /// Runs when any clone's completion count changes, but logs and checks the shop using
    /// m_current_puzzle, so it expects the sender to be the current puzzle.
    /// </summary>
    void current_puzzle_completed(int times_completed, bool final_puzzle_in_story)
    {
        string current_level_string = string.Empty;
        Player player = Player.get_instance();
        if (player)
        {
            // Stays empty when no Player instance exists.
            current_level_string = string.Empty + player.get_current_level();
        }

        MetricsManager.log_event_with_parameters(
            "Puzzle::CompletePuzzle",
            "PuzzleName", m_current_puzzle.get_name(),
            "TimesCompleted", string.Empty + times_completed,
            "CurrentLevel", current_level_string
        );

        if (m_puzzle_completed_delegate != null)
        {
            // Listeners include check_puzzle_completed, added in init, which handles achievements.
            m_puzzle_completed_delegate.Invoke(times_completed, final_puzzle_in_story);
        }

        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager != null)
        {

            if (GameUIManagerPaplinko.get_instance_paplinko() != null)
            {
                // popup_reached_destination runs as the popup's callback and opens the puzzle
                // panel.
                GameUIManagerPaplinko.get_instance_paplinko().popup_event(
                    PopUpManager.PopUpEvent.Puzzle_Complete, 
                    null,
                    popup_reached_destination
                );
            }

            if (game_ui_manager.get_shop_screen() != null)
            {
                game_ui_manager.get_shop_screen().check_shop_unlocked_pop_ups(-1, m_current_puzzle.get_puzzle_id());
            }
        }

        // Recorded before advancing, because set_next_uncompleted_puzzle_as_current changes
        // m_current_puzzle_index.
        m_last_puzzle_completed_index = m_current_puzzle_index;

        set_next_uncompleted_puzzle_as_current();
        // Afterwards the display shows the finished puzzle while the current puzzle has already
        // moved on.
        goto_last_puzzle_completed();
        if (m_display_puzzle_changed != null)
        {
            m_display_puzzle_changed.Invoke();
        }
    }

    /// <summary>
    /// A story achievement is counted only on the first completion of the story's final puzzle;
    /// each later completion still counts toward the puzzle achievement.
    /// </summary>
    void check_puzzle_completed(int times_completed, bool final_puzzle_in_story)
    {
        // Puzzle completed achievement
        AchievementSystem.check_achievement(1, m_puzzle_completion_achievements);

        // When story completed... 
        if (final_puzzle_in_story && (times_completed == 1))
        {
            AchievementSystem.check_achievement(1, m_puzzle_stories_completed_achievements);
        }
    }

    /// <summary>
    /// Closes pop-ups, plays the panel sound if set, brings in the puzzle panel and starts the
    /// change to the current puzzle. It returns true in every case, including when no UI manager
    /// exists.
    /// </summary>
    bool popup_reached_destination(GameObject popup)
    {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager != null)
        {
            game_ui_manager.close_pop_ups();

            if (m_panel_change_audio != null)
            {
                m_panel_change_audio.Play();
            }

            game_ui_manager.BringIn("PuzzlePanel");
            m_puzzle_ui_manager.hide_reset_and_reward();
            m_puzzle_ui_manager.start_change_to_current_puzzle_coroutine();
        }
        return true;
    }
}
