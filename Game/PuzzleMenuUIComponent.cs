/*
 * Drives one menu entry that shows a group of three puzzles, their progress and lock state, and
 * which one is selected. init must run first: it stores the puzzles, the PuzzleManager and the
 * PuzzleMenuScreen, builds the icons, then calls update_progress and update_puzzle_selection.
 * Those two methods read m_puzzles and the manager's current puzzle, and can be called again to
 * refresh the display. Tapping a puzzle button runs puzzle_button_delegate, which switches the
 * manager to that puzzle and asks the menu screen to refresh its selection.
 */
using UnityEngine;

public class PuzzleMenuUIComponent : MonoBehaviour
{
    [SerializeField] private PackedSprite m_title_sprite;
    [SerializeField] private UIButton m_view_button;
    [SerializeField] private TextMesh m_button_text; 
    [SerializeField] private TextMesh m_coming_soon_text;

    [SerializeField] private Material m_progress_material;
    [SerializeField] private Material m_active_progress_material;

    /// <summary>
    /// Slot i shows m_puzzles[i]. Every loop indexes slots 0 to 2, so this array needs at least
    /// three views.
    /// </summary>
    [SerializeField] private PuzzleView[] m_puzzle_views;

    /// <summary>
    /// Either empty, for a locked group, or holding at least three puzzles, because the loops read
    /// indices 0 to 2 whenever the length is above zero.
    /// </summary>
    Puzzle[] m_puzzles;
	
	private PuzzleManager m_puzzle_manager;
	private PuzzleMenuScreen m_menu_screen;
	
	// Use this for initialization
    public void init(Puzzle[] puzzles, PuzzleManager puzzle_manager, PuzzleMenuScreen menu_screen)
	{
        m_puzzles = puzzles;
		m_puzzle_manager = puzzle_manager;
		m_menu_screen = menu_screen;
		
		SoundManager sound_manager = SoundManager.get_instance();
		if(sound_manager)
		{
			// Each button's click sound prefab is swapped for what the sound manager returns for
			// it. When there is no sound manager, the serialized prefabs are left as they are.
			m_view_button.soundOnClick = sound_manager.get_audio_source_from_prefab(m_view_button.soundOnClick);
			
			foreach(PuzzleView view in m_puzzle_views)
			{
				view.puzzle_button.soundOnClick = sound_manager.get_audio_source_from_prefab(view.puzzle_button.soundOnClick);
			}
		}
		
        if (m_puzzles.Length > 0)
        {
			// replace title icon
			PackedSprite new_title_icon = (PackedSprite)GameObject.Instantiate(m_puzzles[0].get_title_icon());
			new_title_icon.transform.parent = m_title_sprite.transform.parent;
			// The clone takes the original title's local position, moved by -1 on local z. The
			// original stays in the scene with its renderer off, and the field now points at the
			// clone.
			new_title_icon.transform.localPosition = m_title_sprite.transform.localPosition + new Vector3(0f, 0f, -1f);
			
			m_title_sprite.renderer.enabled = false;
			m_title_sprite = new_title_icon;
			
            m_coming_soon_text.text = string.Empty;
            m_button_text.text = string.Empty;
			
            // The view button stays hidden until update_puzzle_selection finds that this group's
            // story is the current one.
            m_view_button.Hide(true);

            for (int i = 0; i < 3; i++)
            {
                // Each menu icon clone becomes a child of its button at local z -0.5. Its
                // visibility is set later by update_progress.
                m_puzzle_views[i].puzzle_icon = (PackedSprite)GameObject.Instantiate(m_puzzles[i].get_menu_icon());
                m_puzzle_views[i].puzzle_icon.transform.parent = m_puzzle_views[i].puzzle_button.transform;
                m_puzzle_views[i].puzzle_icon.transform.localPosition = new Vector3(0f, 0f, -0.5f);
				
                // All buttons start disabled. update_progress sets the unlocked ones back to
                // NORMAL.
                m_puzzle_views[i].puzzle_button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }
        else
        {
            // An empty group shows "Locked" and clears every slot. update_progress and
            // update_puzzle_selection then do nothing because the array is empty.
            m_view_button.controlIsEnabled = false;
            m_button_text.text = "Locked";

            for (int i = 0; i < 3; i++)
            {
                m_puzzle_views[i].number_text.text = string.Empty;

                m_puzzle_views[i].progress_circle.renderer.enabled = false;
                m_puzzle_views[i].progress_circle_background.renderer.enabled = false;

                m_puzzle_views[i].progress_text.text = string.Empty;

                m_puzzle_views[i].puzzle_button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }

        update_progress();
		update_puzzle_selection();
    }

    public void update_progress()
    {
        if (m_puzzles.Length > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                // Set the puzzle number.
                m_puzzle_views[i].number_text.text = m_puzzles[i].get_story_number() + "-" + (i + 1);

                // Set the progress
                float p = m_puzzles[i].get_completion_ratio();
                // A finished puzzle shows only its icon, with no progress circle or percentage.
                if (p >= 1f)
                {
                    // Show the icon.
                    if (m_puzzle_views[i].puzzle_icon != null)
                    {
                        m_puzzle_views[i].puzzle_icon.renderer.enabled = true;
                    }

                    m_puzzle_views[i].progress_circle.renderer.enabled = false;
                    m_puzzle_views[i].progress_circle_background.renderer.enabled = false;

                    m_puzzle_views[i].progress_text.text = string.Empty;
                }
                else
                {
                    // Hide the icon.
                    if (m_puzzle_views[i].puzzle_icon != null && m_puzzles[i].get_times_completed_puzzle() < 1)
                    {
                        m_puzzle_views[i].puzzle_icon.renderer.enabled = false;
                    }

                    m_puzzle_views[i].progress_circle.renderer.enabled = true;
                    m_puzzle_views[i].progress_circle_background.renderer.enabled = true;

                    m_puzzle_views[i].progress_circle.set_percent_complete(p);
                    // The percentage is rounded down and padded to two digits. For example, p =
                    // 0.456 gives "45%", and p = 0.05 gives "05%".
                    m_puzzle_views[i].progress_text.text = (Mathf.FloorToInt(p * 100f).ToString("00")) + "%";
                }
				
                // This is called right before is_puzzle_locked, in the same order the tap handler
                // uses.
                m_puzzles[i].check_puzzle_locked();
				
                // Set the locked status
                if (!m_puzzles[i].is_puzzle_locked())
                {
                	m_puzzle_views[i].locked_icon.renderer.enabled = false;
                    m_puzzle_views[i].puzzle_button.enabled = true;
                    m_puzzle_views[i].puzzle_button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                else
                {
                    // A locked slot is left in whatever control state it already had, which is
                    // DISABLED from init. The progress circle itself stays visible when p is below
                    // 1.
                    m_puzzle_views[i].locked_icon.renderer.enabled = true;
                    m_puzzle_views[i].progress_text.text = string.Empty;
                    m_puzzle_views[i].progress_circle_background.renderer.enabled = false;
                }

                // The tap handler is attached on every call, whether the slot is locked or not.
                // The handler checks the lock again itself.
                m_puzzle_views[i].puzzle_button.AddInputDelegate(puzzle_button_delegate);
            }
        }
    }
	
	public void update_puzzle_selection()
	{
        if (m_puzzles.Length > 0)
        {
            Puzzle current_puzzle = m_puzzle_manager.get_current_puzzle();
		
    		// update selection state
            for (int i = 0; i < 3; i++)
    		{
                // The slots are compared to the manager's current puzzle by reference.
                if (m_puzzles[i] == current_puzzle)
    			{	
    				// Selected puzzle
                    m_puzzle_views[i].number_tab.gameObject.active = true;
                    // The selected slot has its tab, background and circle background activated
                    // and animation 0 played, and its circle gets the active material. Every other
                    // slot reverts to static with the normal material.
                    m_puzzle_views[i].number_tab.PlayAnim(0);
				
                    m_puzzle_views[i].background.gameObject.active = true;
                    m_puzzle_views[i].background.PlayAnim(0);
				
                    m_puzzle_views[i].progress_circle.renderer.material = m_active_progress_material;

                    m_puzzle_views[i].progress_circle_background.gameObject.active = true;
                    m_puzzle_views[i].progress_circle_background.PlayAnim(0);
    			}
    			else
    			{
    				// Not selected puzzle
                    m_puzzle_views[i].number_tab.RevertToStatic();
                    m_puzzle_views[i].background.RevertToStatic();

                    m_puzzle_views[i].progress_circle.renderer.material = m_progress_material;
                    m_puzzle_views[i].progress_circle_background.RevertToStatic();
    			}
    		}
		
            // The whole group counts as the current story when its first puzzle's story number
            // matches the manager's.
            if (m_puzzles[0].get_story_number() == m_puzzle_manager.get_current_story_number())
            {
                m_view_button.Hide(false);
                m_button_text.text = "Current";
            }
            else
            {
                m_view_button.Hide(true);
                m_button_text.text = string.Empty;
            }
        }
	}
	
	public void puzzle_button_delegate(ref POINTER_INFO ptr)
	{
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
            if (m_puzzles.Length > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    // The tapped slot is found by matching the target GameObject against each
                    // button.
                    if (ptr.targetObj.gameObject == m_puzzle_views[i].puzzle_button.gameObject)
                    {
                        m_puzzles[i].check_puzzle_locked();
                        // A switch happens only when the puzzle is unlocked and not already
                        // current. Tapping the selected puzzle does nothing.
                        if (!m_puzzles[i].is_puzzle_locked() && m_puzzle_manager.get_current_puzzle_id() != m_puzzles[i].get_puzzle_id())
                        {
                            MetricsManager.log_event_with_parameters("UI::PuzzleChanged", "PuzzleName", m_puzzles[i].get_name());
                            m_puzzle_manager.switch_to_puzzle(m_puzzles[i].get_puzzle_id());
                            // The menu screen is told after the switch, so it reads the new
                            // current puzzle.
                            m_menu_screen.update_selection();

                            break;
                        }
                    }
                }
            }
		}
	}

	public void view_current_puzzle()
	{
        // If there is no GameUIManagerPaplinko instance, nothing happens and the puzzle is not
        // switched.
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if(game_ui_manager != null)
		{
            game_ui_manager.BringIn("PuzzlePanel");
			m_puzzle_manager.switch_to_current_puzzle();
		}
	}

    [System.Serializable]
    private class PuzzleView
    {
        public PackedSprite puzzle_icon;
        public UIButton puzzle_button;
        public PackedSprite number_tab;
        public TextMesh number_text;
        public CircleMesh progress_circle;
        public PackedSprite progress_circle_background;
        public TextMesh progress_text;
        public PackedSprite locked_icon;
        public PackedSprite background;
    }
}
