/*
 * Tracks numeric progress toward unlockable achievements, builds paged UI entries for them and
 * saves which ones are unlocked. init must run first: it spawns a UI component for each described
 * achievement whose type has a prefab, lays the components out on scroll-list pages, and sets the
 * static instance that every static call here depends on. Until init runs, those static calls do
 * nothing. The static calls also index the unlocked bit array, which only exists after
 * load_instance_data. Game code holds AchievementCallDescription counters whose changes push
 * progress to the matching entries, and check_achievement unlocks any entry whose threshold is
 * reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementSystem : MonoBehaviour
{
	/// <summary>
	/// One achievement set up in the inspector. Its index in m_achievement_descriptions is also its
	/// bit in m_achievements_unlocked, and title_string is the key every lookup matches on.
	/// page_number chooses the scroll page its UI goes on.
	/// </summary>
	[System.Serializable]
    private class AchievementInfo
    {
        public string title_string = String.Empty;
        public string pre_unlock_description = String.Empty;
        public string post_unlock_description = String.Empty;
        public int points = 5;
        public string game_center_id = String.Empty;
        public AchievementType achievement_type;
        public int page_number = 0;
		
        /// <summary>
        /// Set by init only when the achievement's type has a prefab, so it can stay null; every
        /// use checks it first.
        /// </summary>
        [System.NonSerialized]
        public AchievementUIComponent ui_component = null;
    }
	
    /// <summary>
    /// Maps one achievement type to the UI prefab init instantiates for it.
    /// </summary>
    [System.Serializable]
    private class AchievementPrefabInfo
    {
        public AchievementType achievement_type;
        public AchievementUIComponent achievement_ui_prefab = null;
    }
	
    /// <summary>
    /// A counter shared by several achievements, each with its own threshold amount. Every change
    /// to the counter is forwarded to update_achievement_progress for each listed title.
    /// </summary>
    [System.Serializable]
    public class AchievementCallDescription
    {
        [System.Serializable]
        public class InternalAchievementCallDescription
        {
            public string title_string = String.Empty;

            public int amount = 0;

            /// <summary>
            /// Set once check_achievement has requested this unlock, so later increments don't
            /// request it again. It is not saved, so it starts false each session.
            /// </summary>
            [System.NonSerialized]
            public bool achievement_checked = false;
        }

        public InternalAchievementCallDescription[] achievements = null;

        [System.NonSerialized]
        private int current_amount = 0;

        /// <summary>
        /// Only the counter is stored under the caller's key; titles and thresholds come from the
        /// inspector.
        /// </summary>
        public void save_instance_data(string save_string)
        {
            SaveSystem.SetInt(save_string, current_amount);
        }

        public void load_instance_data(string save_string, int initial_amount)
        {
            // initial_amount is used when nothing is saved under save_string yet. The loop passes
            // true, so thresholds already met are unlocked again silently, because
            // update_achievement_progress unlocks with no popup.
            current_amount = SaveSystem.GetInt(save_string, initial_amount);

            for (int i = 0; i < achievements.Length; i++)
            {
                update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, true);
            }
        }

        /// <summary>
        /// Same as load_instance_data but takes the amount directly instead of reading a save.
        /// </summary>
        public void init(int amount)
        {
            current_amount = amount;

            for (int i = 0; i < achievements.Length; i++)
            {
                update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, true);
            }
        }

        /// <summary>
        /// Passes false, so progress bars update but nothing unlocks here; on these paths unlocking
        /// comes from check_achievement.
        /// </summary>
        public void set_current_amount(int amount)
        {
            current_amount = amount;

            for (int i = 0; i < achievements.Length; i++)
            {
                update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, false);
            }
        }

        public void increment_current_amount(int amount)
        {
            current_amount += amount;

            for (int i = 0; i < achievements.Length; i++)
            {
                update_achievement_progress(achievements[i].title_string, current_amount, achievements[i].amount, false);
            }
        }

        public int get_current_amount()
        {
            return current_amount;
        }
    }


    /// <summary>
    /// SIZE is a count, not a real type: it sizes the prefab table in init and is skipped there.
    /// </summary>
    private enum AchievementType
    {
        LEVEL = 0,
        MONEY,
        PEG,
        PRIZE,
        PUZZLE,
        SCORE,
        BALLS,
        MULTIPLIER,
        MISSION,
        SIZE
    }

    /// <summary>
    /// Compared with the saved version in load_instance_data; an older or missing save triggers
    /// update_version.
    /// </summary>
    private const float ACHIEVEMENT_VERSION = 1.0f;

    [SerializeField]
    private AchievementInfo[] m_achievement_descriptions = null;

    [SerializeField]
    private AchievementPrefabInfo[] m_achievement_ui_prefab_hookups = null;

    /// <summary>
    /// Vertical gap between entries on one page. The first entry sits at m_start_y and each later
    /// one sits this much lower.
    /// </summary>
    [SerializeField]
    private float m_delta_y = 3.9f;

    [SerializeField]
    private float m_start_y = 6f;

    [SerializeField]
    private UIListItemContainer m_page_prefab = null;

    [SerializeField]
    private UIScrollList m_achievement_scroll_list = null;

    [SerializeField]
    private TextMesh m_achievement_text_mesh = null;


    /// <summary>
    /// One bit per entry of m_achievement_descriptions, in the same order; stays null until
    /// load_instance_data.
    /// </summary>
    private System.Collections.BitArray m_achievements_unlocked = null;

    private int m_total_points = 0;
    private int m_unlocked_points = 0;

    /// <summary>
    /// Most recent achievement newly unlocked; go_to_latest_achievement reads it and clears it.
    /// </summary>
    private AchievementInfo m_latest_achievement = null;

    private ScrollListArrows m_scroll_list_arrows = null;

    /// <summary>
    /// Last popup made by create_pop_up, kept so the popup's own button can close it when opening
    /// the achievement panel.
    /// </summary>
    private static GameObject m_active_popup = null;


    private static AchievementSystem s_instance = null;
    /// <summary>
    /// Does nothing without a scroll list, and in that case s_instance is not set either.
    /// </summary>
    public void init()
    {
        if (m_achievement_scroll_list)
        {
            // Prefab lookup indexed by type. Types with no hookup stay null, and achievements of
            // those types get no UI and add no points.
            AchievementUIComponent[] prefabs = new AchievementUIComponent[(int)AchievementType.SIZE];

            foreach (AchievementPrefabInfo info in m_achievement_ui_prefab_hookups)
            {
                if (info.achievement_type != AchievementType.SIZE)
                {
                    prefabs[(int)info.achievement_type] = info.achievement_ui_prefab;
                }
            }

            //put them into the scroll list
            List<UIListItemContainer> pages = new List<UIListItemContainer>();
            foreach (AchievementInfo info in m_achievement_descriptions)
            {
                if (prefabs[(int)info.achievement_type])
                {
                    // The page list grows up to page_number, so pages can appear in any order; a
                    // first entry on page 3 makes four slots, and only page 3 gets a page object
                    // then.
                    while (info.page_number >= pages.Count)
                        pages.Add(null);
                    if (pages[info.page_number] == null)
                        pages[info.page_number] = GameObject.Instantiate(m_page_prefab) as UIListItemContainer;

                    AchievementUIComponent component = GameObject.Instantiate(prefabs[(int)info.achievement_type]) as AchievementUIComponent;
                    component.transform.parent = pages[info.page_number].transform;
                    // childCount already includes the component just parented, so minus one is its
                    // slot. With start 6 and delta 3.9, the third entry on a page sits at 6 -
                    // 3.9*2 = -1.8.
                    component.transform.localPosition = Vector3.up * (m_start_y - m_delta_y * (pages[info.page_number].transform.childCount - 1));

                    component.init(info.title_string, info.pre_unlock_description, info.post_unlock_description, info.points);
                    info.ui_component = component;

                    // Only achievements that received a UI component count toward the total.
                    m_total_points += info.points;
                }
            }

            for (int i = 0; i < pages.Count; ++i)
            {
                m_achievement_scroll_list.AddItem(pages[i] as IUIListObject);
            }

            m_scroll_list_arrows = m_achievement_scroll_list.gameObject.GetComponent<ScrollListArrows>();
            s_instance = this;
        }
    }

    /// <summary>
    /// Forwards to the registered instance, so it works even when called on another
    /// AchievementSystem component.
    /// </summary>
    public void go_to_latest_achievement_prefab()
    {
        if (s_instance)
        {
            s_instance.go_to_latest_achievement();
        }
    }

    public void go_to_latest_achievement_and_open_panel_prefab()
    {
        if (s_instance)
        {
            s_instance.go_to_latest_achievement();

            GameUIManagerPaplinko paplinko_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if (paplinko_manager)
            {
                // Closes the unlock popup before the achievement panel is brought in.
                paplinko_manager.destroy_active_popup(m_active_popup);
                paplinko_manager.BringIn("AchievementPanel");
            }
        }
    }

    public void go_to_latest_achievement()
    {
        if (m_latest_achievement != null)
        {
            m_scroll_list_arrows.go_to_page_number(m_latest_achievement.page_number, 0.0f);
            // Cleared so that a later call does nothing until another achievement unlocks.
            m_latest_achievement = null;
        }
    }

    /// <summary>
    /// Matches the first description with this title. A locked entry unlocks if unlock_if_over is
    /// set and current has reached total; otherwise it shows current/total on its UI, e.g. 3 of 10
    /// gives 0.3. Already unlocked entries are left alone. A title that isn't found logs an error.
    /// </summary>
    public static void update_achievement_progress(string title, int current, int total, bool unlock_if_over)
    {
        if (s_instance)
        {
			bool found_achievement = false;

			for (int i = 0; i < s_instance.m_achievement_descriptions.Length; ++i)
			{
				if (s_instance.m_achievement_descriptions[i].title_string == title)
				{
					if (s_instance.m_achievements_unlocked[i] == false)
					{
                        if (unlock_if_over && current >= total)
						{
							// No popup: this path runs from load and init, where earlier progress
							// is restored.
							unlock_achievement(title, false);
						}
						else if (s_instance.m_achievement_descriptions[i].ui_component)
						{
                            s_instance.m_achievement_descriptions[i].ui_component.set_achievement_progress(((float)current / (float)total));
						}
					}
					
					found_achievement = true;
					break;
				}
			}
			
			if (found_achievement == false)
			{
				Debug.LogError("Did not find achievement titled: " + title);
			}
        }
    }

    /// <summary>
    /// Clears m_latest_achievement first, so afterwards it points only at an achievement this call
    /// newly unlocked. Unlocking a title that is already unlocked leaves it null and changes no
    /// points.
    /// </summary>
    private static void unlock_achievement(string title, bool create_popup)
    {
        if (s_instance)
        {
            s_instance.m_latest_achievement = null;
			bool found_achievement = false;
			
			for (int i = 0; i < s_instance.m_achievement_descriptions.Length; ++i)
			{
				if (s_instance.m_achievement_descriptions[i].title_string == title)
				{
					if (s_instance.m_achievements_unlocked[i] == false)
					{
						s_instance.m_achievements_unlocked[i] = true;
						s_instance.m_latest_achievement = s_instance.m_achievement_descriptions[i];
						s_instance.m_unlocked_points += s_instance.m_achievement_descriptions[i].points;

						if (create_popup)
						{
							create_pop_up(s_instance.m_achievement_descriptions[i].title_string);
						}
						if (s_instance.m_achievement_descriptions[i].ui_component)
						{
                            s_instance.m_achievement_descriptions[i].ui_component.set_achievement_complete(true);
						}

                        // The level is turned into a string by concatenating it with an empty
                        // string.
                        MetricsManager.log_event_with_parameters("Achievement::Unlocked", "AchievementName", s_instance.m_achievement_descriptions[i].title_string, "Level", "" + Player.get_instance().get_current_level());
                    }

                    found_achievement = true;
					break;
				}
			}

			if (found_achievement)
			{
                // The points text is refreshed whenever the title is found, even if nothing new
                // unlocked.
                if (s_instance.m_achievement_text_mesh)
                {
                    s_instance.m_achievement_text_mesh.text = s_instance.m_unlocked_points.ToString();
                }
			}
			else
			{
				Debug.LogError("Did not find achievement titled: " + title);
			}
		}
    }

    /// <summary>
    /// Requests an achievement popup from the UI manager, passing show_trophy_in_menu as its
    /// callback. It then scans the popup's direct children: a child whose name contains "Title"
    /// receives the title text, and a child whose name contains "Button" is set to call
    /// go_to_latest_achievement_and_open_panel_prefab on the instance.
    /// </summary>
    private static void create_pop_up(string title_string)
    {
        GameUIManagerPaplinko paplinko_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (paplinko_manager)
        {
            GameObject popup_object = paplinko_manager.popup_event(PopUpManager.PopUpEvent.Achievement_Unlock, null, s_instance.show_trophy_in_menu, SoundItem.SoundEnum.SOUND_ACHIEVEMENT);
            m_active_popup = popup_object;
			
            if (popup_object)
            {
                TextMesh title_mesh = null;
                
                foreach (Transform child in popup_object.transform)
                {
                    if (child.name.Contains("Title"))
                    {
                        title_mesh = child.gameObject.GetComponent<TextMesh>();
                    }
                    else if (child.name.Contains("Button"))
                    {
                        UIButton button = child.gameObject.GetComponent<UIButton>();
                        if (button)
                        {
                            button.scriptWithMethodToInvoke = s_instance;
                            button.methodToInvoke = "go_to_latest_achievement_and_open_panel_prefab";
                        }
                    }
                }
				
                if (title_mesh)
                {
                    // Titles longer than 14 characters are wrapped: whenever the scan reaches a
                    // multiple of 14, the last space seen so far becomes a newline. For example,
                    // "Collect Many Big Coins" has spaces at 7 and 12; at index 14 the space at 12
                    // breaks, giving "Collect Many" and "Big Coins". The scan starts at 1, so
                    // index 0 is never a break.
                    char[] title = title_string.ToCharArray();
                    if (title_string.Length > 14)
                    {
                        int last_space = 1;
                        int pos_of_last_space = -1;
                        for (; last_space < title_string.Length; ++last_space)
                        {
                            if (title[last_space] == ' ')
                            {
                                pos_of_last_space = last_space;
                            }
							
                            if (last_space % 14 == 0 && pos_of_last_space > -1)
                            {
                                title[pos_of_last_space] = '\n';
                            }
                        }						
                    }
					
                    title_mesh.text = new string(title);
                }
            }
        }
    }
	
    private bool show_trophy_in_menu(GameObject message)
    {
        GameUIManagerPaplinko paplinko_manager = GameUIManagerPaplinko.get_instance_paplinko();
		
        if (paplinko_manager)
        {
            // Switches the top menu button to the achievements button when the popup calls back.
            paplinko_manager.swap_top_menu_button(GameUIManagerPaplinko.TopMenuButtonType.ACHIEVEMENTS, null);
        }
		
        return true;
    }
	
    /// <summary>
    /// Adds the increment to the caller's counter and sets the description to that total, so both
    /// hold the same value; e.g. amount 4 plus 2 becomes 6 in both.
    /// </summary>
    public static void check_achievement(ref int amount, int increment_amount, AchievementCallDescription description)
	{
        amount += increment_amount;

        description.set_current_amount(amount);
        check_achievement(description);
	}

    /// <summary>
    /// Uses the description's own counter instead of one held by the caller.
    /// </summary>
    public static void check_achievement(int increment_amount, AchievementCallDescription description)
    {
        description.increment_current_amount(increment_amount);
        check_achievement(description);
    }

    /// <summary>
    /// Unlocks each threshold now reached, with a popup, and flags it so it is handled once. Titles
    /// already unlocked from a save are skipped inside unlock_achievement, so they make no popup.
    /// </summary>
    private static void check_achievement(AchievementCallDescription description)
	{
        for (int i = 0; i < description.achievements.Length; ++i)
        {
            if (description.achievements[i].achievement_checked == false && description.get_current_amount() >= description.achievements[i].amount)
			{
                description.achievements[i].achievement_checked = true;
				
                unlock_achievement(description.achievements[i].title_string, true);
			}
        }
    }

    public void save_instance_data(int scene_number)
    {
        SaveSystem.SetFloat("Achvmnt::version", ACHIEVEMENT_VERSION);
        // Unlock bits are written only after a load has created the array; the version is always
        // written.
        if (m_achievements_unlocked != null)
        {
            UnityHelper.save_bitarray_with_prefix("Achvmnt::", m_achievements_unlocked);
        }
    }

    public void load_instance_data(int scene_number)
    {
        float save_version = SaveSystem.GetFloat("Achvmnt::version", 0f);

        if (save_version < ACHIEVEMENT_VERSION)
        {
           update_version(save_version);
        }

        // Read with one bit per description; a bit with no saved value defaults to false.
        m_achievements_unlocked = UnityHelper.load_bitarray_with_prefix("Achvmnt::", m_achievement_descriptions.Length, false);

        for (int i = 0; i < m_achievement_descriptions.Length; i++ )
        {
            // Points are added only for entries that have UI, which matches how init counts
            // m_total_points.
            if (m_achievements_unlocked[i] && m_achievement_descriptions[i].ui_component)
            {
                m_achievement_descriptions[i].ui_component.set_achievement_complete(true);
                m_unlocked_points += m_achievement_descriptions[i].points;
            }
        }

        if (m_achievement_text_mesh)
        {
            m_achievement_text_mesh.text = m_unlocked_points.ToString();
        }
    }

    /// <summary>
    /// Stamps the current version first. Only a save with no version (read as 0) is converted: that
    /// layout had one extra bit at index 2. It is read with length N+1 and copied while skipping
    /// index 2, so for N = 5 the new bits are the old bits 0, 1, 3, 4 and 5.
    /// </summary>
    private void update_version(float old_version)
    {
        SaveSystem.SetFloat("Achvmnt::version", ACHIEVEMENT_VERSION);

        if (old_version == 0f)
        {
            System.Collections.BitArray old_achievements_unlocked = UnityHelper.load_bitarray_with_prefix("Achvmnt::", m_achievement_descriptions.Length + 1, false);
            bool[] new_achievements_unlocked = new bool[m_achievement_descriptions.Length];
            int i = 0;
            int j = 0;
            for (; i < m_achievement_descriptions.Length + 1; ++i)
            {
                //skip the bonus chips 2 item
                if (i != 2)
                {
                    new_achievements_unlocked[j++] = old_achievements_unlocked[i];
                }
            }

            UnityHelper.save_bitarray_with_prefix("Achvmnt::", new System.Collections.BitArray(new_achievements_unlocked));
        }
    }
}
