/*
 * Turns touches on one spawn button into ball play. A tap or press-release inside the "spawn"
 * boundary drops a ball, and a tap below it makes a bubble. A drag that starts inside the "drag"
 * boundary spawns a kinematic ball, which the player pulls back like a slingshot while dotted
 * preview nodes show its path; releasing sends it back to the anchor and launches it with the last
 * computed force. Event delegates let other systems hear about drops, shots and bounces. init must
 * run before any input, because it creates the path nodes, rope and shadow that the input handlers
 * use. Saves are blocked until load_instance_data has run once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PaplinkoManager : MonoBehaviour
{
	/// <summary>
	/// Half-width of the random horizontal shift applied to a drop that lands almost on the
	/// previous tap's x.
	/// </summary>
	private const float SPAWN_VARIATION = 0.5f;
	/// <summary>
	/// Largest x difference from the previous tap that still counts as the same spot and triggers
	/// the random shift.
	/// </summary>
	private const float APPROXIMATION_VARIANCE = 0.10f;
	/// <summary>
	/// Distance the flung ball moves toward the anchor on each fixed update before physics takes
	/// over.
	/// </summary>
	private const float KINEMATIC_STEP_DELTA = 0.5f;
	/// <summary>
	/// Added to Time.fixedDeltaTime when the preview path scales the shoot force into a velocity.
	/// </summary>
	private const float PATH_DELTA_TIME_ADJUSTMENT = 0.01f;
	/// <summary>
	/// Time gap between preview dots; dot i is drawn at time (i+1) times this value.
	/// </summary>
	private const float PATH_TIME_STEP = 0.05f;

	[SerializeField]
	private UIButton m_tap_to_spawn_paplinko_button = null;

	[SerializeField]
	private GameObject m_tap_particle_emitter = null;

	[SerializeField]
	private PaplinkoBallBase[] m_paplinko_balls = null;

	[SerializeField]
	private GameObject[] m_ball_icon_prefabs = null;

	[SerializeField]
	private int m_default_paplinko_ball_index = 0;

	[SerializeField]
	private GameObject m_ball_drag_shadow = null;

	[SerializeField]
	private RopeDraw m_rope_prefab = null;

	[SerializeField]
	private GameObject m_path_node_prefab = null;

	[SerializeField]
	private int m_amount_of_dots = 8;

	[SerializeField]
	private float m_path_delta_from_center = 0.35f;

	[SerializeField]
	private float m_drag_distance = 5.0f;

	/// <summary>
	/// Has m_amount_of_dots entries, all created in init; calculate_path and set_path_nodes_enabled
	/// index every entry.
	/// </summary>
	private GameObject[] m_path_nodes = null;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_ball_dropped_achievements = null;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_ball_flung_achievements = null;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_total_balls_played_achievements = null;

	private GameBase.IntValueChangedDelegate m_peggles_hit_with_one_ball_delegate = null;
	private GameBase.IntValueChangedDelegate m_special_peggles_hit_with_one_ball_delegate = null;
	private GameBase.NoArgumentDelegate m_ball_dropped_delegate = null;
	private GameBase.NoArgumentDelegate m_ball_shot_delegate = null;
	private GameBase.NoArgumentDelegate m_ball_bounce_delegate = null;
	private GameBase.NoArgumentDelegate m_ball_wall_bounce_delegate = null;

	private PaplinkoBallBase m_current_paplinko_ball = null;
	private int m_current_paplinko_ball_index = 0;

	private Vector3 m_last_touch_point = Vector3.zero;
	private ButtonBoundaries.BoundaryPoints m_spawn_boundary = null;

	/// <summary>
	/// Both boundaries come from the button's ButtonBoundaries in init and stay null if that
	/// component or the button is absent.
	/// </summary>
	private ButtonBoundaries.BoundaryPoints m_drag_boundary = null;

	/// <summary>
	/// Anchor of the current press, with z forced to the button's z; drags are measured from it,
	/// shots fly back to it, and it is reset to zero after each drop or shot.
	/// </summary>
	private Vector3 m_start_drag_position = Vector3.zero;
	private bool m_dragging = false;
	private PaplinkoBallBase m_current_paplinko_ball_instance = null;
	private GameObject m_current_ball_shadow_instance = null;
	private RopeDraw m_current_rope_instance = null;
	/// <summary>
	/// Counts drag frames after the ball spawns; it is used only to reveal the shadow's child
	/// renderers on the first one.
	/// </summary>
	private int m_frames_dragging = 0;
	/// <summary>
	/// The two previous pointer positions, newest first, used to smooth the dragged ball's
	/// position.
	/// </summary>
	private Vector3[] m_last_frame_position = new Vector3[2];
	
	[SerializeField]
	private float m_strength_of_slingshot = 125.0f;

	[SerializeField]
	private float m_min_magnitude_of_slingshot = 450.0f;

	/// <summary>
	/// Written by calculate_path on every drag frame and applied by kinematically_move_to_origin
	/// when the ball is released.
	/// </summary>
	private Vector3 m_ball_shoot_force = Vector3.zero;
	private Vector3 m_ball_shoot_direction = Vector3.zero;
	/// <summary>
	/// True while the help image under the button is shown; the first press hides it.
	/// </summary>
	private bool m_button_enabled = true;

	/// <summary>
	/// Set only by load_instance_data, so switch_paplinko_balls cannot overwrite saved data with
	/// defaults before a load.
	/// </summary>
	private bool m_has_loaded = false;

	private static PaplinkoManager s_instance = null;

	/// <summary>
	/// The first instance becomes the singleton; any later one logs an error but stays alive, and
	/// get_instance keeps returning the first.
	/// </summary>
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one GameBase in scene");
		}
	}

	public static PaplinkoManager get_instance()
	{
		return s_instance;
	}

	public void init(GameUIManager game_ui_manager)
	{
		if (m_ball_icon_prefabs.Length != m_paplinko_balls.Length) Debug.LogWarning("Paplinko ball array size and Icon Prefab array size do not match on PaplinkoManager!");
		if (m_tap_to_spawn_paplinko_button != null)
		{
			m_tap_to_spawn_paplinko_button.AddInputDelegate(new EZInputDelegate(button_behavior));
			ButtonBoundaries boundaries = m_tap_to_spawn_paplinko_button.GetComponent<ButtonBoundaries>();
			if (boundaries != null)
			{
				m_spawn_boundary = boundaries.get_boundary_by_name("spawn");
				m_drag_boundary = boundaries.get_boundary_by_name("drag");
			}
		}
		// Runs before m_has_loaded is set, so the save inside switch_paplinko_balls writes nothing
		// here.
		switch_paplinko_balls(m_default_paplinko_ball_index);

		// The array is new, so every slot is null and each node is instantiated, parented to this
		// object and hidden.
		m_path_nodes = new GameObject[m_amount_of_dots];
		for (int i = 0; i < m_amount_of_dots; ++i)
		{
			if (m_path_nodes[i] == null)
			{
				m_path_nodes[i] = GameObject.Instantiate(m_path_node_prefab) as GameObject;
				m_path_nodes[i].transform.parent = this.transform;
				m_path_nodes[i].renderer.enabled = false;
			}
		}

		if (m_rope_prefab != null)
		{
			m_current_rope_instance = GameObject.Instantiate(m_rope_prefab) as RopeDraw;
			m_current_rope_instance.transform.parent = this.transform;
			m_current_rope_instance.gameObject.SetActiveRecursively(false);
		}

		if (m_ball_drag_shadow != null)
		{
			m_current_ball_shadow_instance = GameObject.Instantiate(m_ball_drag_shadow) as GameObject;
			m_current_ball_shadow_instance.transform.parent = this.transform;
			m_current_ball_shadow_instance.SetActiveRecursively(false);
		}

		// Whenever one of these panels opens, a ball still held in a drag is refunded and pooled
		// by return_ball.
		if (game_ui_manager != null)
		{
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_HELP);
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_OPTIONS);
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_PRIZE);
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_PUZZLE);
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_QUIT_TO_MAIN);
			game_ui_manager.register_panel_change_delegate(this.return_ball, GameUIManager.PanelChange.PANEL_SHOP);
		}
	}

	public void update()
	{
		
	}

	/// <summary>
	/// An index outside the ball array is ignored. Otherwise the current prefab is selected, the UI
	/// icon is swapped if that index is also valid for the icon array, the spawner pool is refilled
	/// and the choice is saved.
	/// </summary>
	public void switch_paplinko_balls(int index)
	{
		if (MathHelper.within(index, 0, m_paplinko_balls.Length))
		{
			m_current_paplinko_ball = m_paplinko_balls[index];
			m_current_paplinko_ball_index = index;

			GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if (ui_manager != null)
			{
				if (MathHelper.within(index,0,m_ball_icon_prefabs.Length))
				ui_manager.switch_ball_icons(m_ball_icon_prefabs[index]);
			}
			SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
			if (spawner != null)
			{
				spawner.populate_ball_pool();
			}
			save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	public PaplinkoBallBase get_current_prefab()
	{
		return m_current_paplinko_ball;
	}

	public int get_current_index()
	{
		return m_current_paplinko_ball_index;
	}

	public void save_instance_data(int scene)
	{
		if (m_has_loaded)
		{
			SaveSystem.SetInt("PapM::curr",m_current_paplinko_ball_index);
			m_ball_dropped_achievements.save_instance_data("PapM::drps");
			m_ball_flung_achievements.save_instance_data("PapM::flngs");
			m_total_balls_played_achievements.save_instance_data("PapM::plys");
		}
	}

	/// <summary>
	/// A missing key falls back to the current index. The ball switch happens while m_has_loaded is
	/// still false, so it does not save back, and only later changes are persisted.
	/// </summary>
	public void load_instance_data(int scene)
	{
		int index = SaveSystem.GetInt("PapM::curr",m_current_paplinko_ball_index);
	  m_ball_dropped_achievements.load_instance_data("PapM::drps", 0);
	  m_ball_flung_achievements.load_instance_data("PapM::flngs", 0);
	  m_total_balls_played_achievements.load_instance_data("PapM::plys", 0);

	  switch_paplinko_balls(index);
		m_has_loaded = true;
	}

	public void register_peggles_hit_with_one_ball_delegate(GameBase.IntValueChangedDelegate peggles_hit_with_one_ball_delegate)
	{
		// Delegates are multicast: registering the same handler twice makes it run twice, and each
		// unregister removes one copy.
		this.m_peggles_hit_with_one_ball_delegate += peggles_hit_with_one_ball_delegate;
	}
	
	public void unregister_peggles_hit_with_one_ball_delegate(GameBase.IntValueChangedDelegate peggles_hit_with_one_ball_delegate)
	{
		this.m_peggles_hit_with_one_ball_delegate -= peggles_hit_with_one_ball_delegate;
	}

	public void register_special_peggles_hit_with_one_ball_delegate(GameBase.IntValueChangedDelegate special_peggles_hit_with_one_ball_delegate)
	{
		this.m_special_peggles_hit_with_one_ball_delegate += special_peggles_hit_with_one_ball_delegate;
	}
	
	public void unregister_special_peggles_hit_with_one_ball_delegate(GameBase.IntValueChangedDelegate special_peggles_hit_with_one_ball_delegate)
	{
		this.m_special_peggles_hit_with_one_ball_delegate -= special_peggles_hit_with_one_ball_delegate;
	}

	public void register_ball_dropped_delegate(GameBase.NoArgumentDelegate ball_dropped_delegate)
	{
		this.m_ball_dropped_delegate += ball_dropped_delegate;
	}
	
	public void unregister_ball_dropped_delegate(GameBase.NoArgumentDelegate ball_dropped_delegate)
	{
		this.m_ball_dropped_delegate -= ball_dropped_delegate;
	}

	public void register_ball_shot_delegate(GameBase.NoArgumentDelegate ball_shot_delegate)
	{
		this.m_ball_shot_delegate += ball_shot_delegate;
	}
	
	public void unregister_ball_shot_delegate(GameBase.NoArgumentDelegate ball_shot_delegate)
	{
		this.m_ball_shot_delegate -= ball_shot_delegate;
	}

	public void register_ball_bounce_delegate(GameBase.NoArgumentDelegate ball_bounce_delegate)
	{
		this.m_ball_bounce_delegate += ball_bounce_delegate;
	}
	
	public void unregister_ball_bounce_delegate(GameBase.NoArgumentDelegate ball_bounce_delegate)
	{
		this.m_ball_bounce_delegate -= ball_bounce_delegate;
	}

	public void register_ball_wall_bounce_delegate(GameBase.NoArgumentDelegate ball_wall_bounce_delegate)
	{
		this.m_ball_wall_bounce_delegate += ball_wall_bounce_delegate;
	}
	
	public void unregister_ball_wall_bounce_delegate(GameBase.NoArgumentDelegate ball_wall_bounce_delegate)
	{
		this.m_ball_wall_bounce_delegate -= ball_wall_bounce_delegate;
	}

	/// <summary>
	/// All call_ methods do nothing when no handler is registered.
	/// </summary>
	public void call_peggles_hit_with_one_ball_delegate(int number_hit)
	{
		if (this.m_peggles_hit_with_one_ball_delegate != null)
		{
			this.m_peggles_hit_with_one_ball_delegate(number_hit);
		}
	}

	public void call_ball_bounce_delegate()
	{
		if (this.m_ball_bounce_delegate != null)
		{
			this.m_ball_bounce_delegate();
		}
	}

	public void call_ball_wall_bounce_delegate()
	{
		if (this.m_ball_wall_bounce_delegate != null)
		{
			this.m_ball_wall_bounce_delegate();
		}
	}

	public void call_special_peggles_hit_with_one_ball_delegate(int number_hit)
	{
		if (this.m_special_peggles_hit_with_one_ball_delegate != null)
		{
			this.m_special_peggles_hit_with_one_ball_delegate(number_hit);
		}
	}

	public bool is_dragging()
	{
		return m_dragging;
	}

	/// <summary>
	/// Shows every renderer under the button and then hides the button's own renderer, so only its
	/// child visuals appear.
	/// </summary>
	public void turn_on_spawn_help_image()
	{
		if (m_tap_to_spawn_paplinko_button != null)
		{
			m_button_enabled = true;
			UnityHelper.set_renderer_recursively(m_tap_to_spawn_paplinko_button.gameObject.transform, true);
			m_tap_to_spawn_paplinko_button.renderer.enabled = false;
		}
	}
	
	public void turn_off_spawn_help_image()
	{
		if (m_tap_to_spawn_paplinko_button != null)
		{
			m_button_enabled = false;
			UnityHelper.set_renderer_recursively(m_tap_to_spawn_paplinko_button.gameObject.transform, false);
		}
	}

	/// <summary>
	/// Handles the spawn button's pointer events. Only one held ball exists at a time, in
	/// m_current_paplinko_ball_instance; the drag, tap and release branches read and clear it,
	/// along with the m_dragging flag and the press anchor.
	/// </summary>
	private void button_behavior( ref POINTER_INFO ptr )
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
			// A press is ignored while a ball is still held, so the anchor of an ongoing drag is
			// not moved.
			if (m_current_paplinko_ball_instance == null)
			{
				m_dragging = false;
				m_start_drag_position = ptr.hitInfo.point;
				m_start_drag_position.z = m_tap_to_spawn_paplinko_button.transform.position.z;
				// Both smoothing slots start at the anchor, so the first drag frame does not pull
				// the ball toward stale positions.
				for (int i = 0; i < m_last_frame_position.Length; ++i)
				{
					m_last_frame_position[i] = m_start_drag_position;
				}
				if (m_button_enabled)
				{
					m_button_enabled = false;
					UnityHelper.set_renderer_recursively(m_tap_to_spawn_paplinko_button.gameObject.transform, false);
				}
			}
			break;
			
		case POINTER_INFO.INPUT_EVENT.DRAG:
			// Drags that started outside the drag boundary are ignored entirely.
			if (m_drag_boundary.is_within(m_start_drag_position))
			{
				if (!ptr.isTap && !m_dragging)
				{
					// spawn Ball
					SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
					if (spawner != null)
					{
						m_dragging = true;
						m_frames_dragging = 0;
						// The spawned ball and the anchor are clamped into the drag boundary, so
						// all later pull distances and the launch point are measured from there.
						m_start_drag_position = m_drag_boundary.clamp_within(m_start_drag_position);
						m_current_paplinko_ball_instance = spawner.spawn_consumable(m_start_drag_position, false);


						if (m_current_paplinko_ball_instance != null)
						{
							m_current_ball_shadow_instance.transform.position = m_start_drag_position;
							m_current_ball_shadow_instance.SetActiveRecursively(true);
							if (m_current_rope_instance != null)
							{
								m_current_rope_instance.init(m_current_ball_shadow_instance, m_current_paplinko_ball_instance.gameObject);
								m_current_rope_instance.gameObject.SetActiveRecursively(true);
							}
							// The ball stays kinematic while held, so the code sets its position
							// directly; physics resumes only at the end of
							// kinematically_move_to_origin.
							m_current_paplinko_ball_instance.rigidbody.isKinematic = true;
						}
					}
				}
				else if (m_current_paplinko_ball_instance != null)
				{
					Vector3 new_last_position = ptr.hitInfo.point;
					new_last_position.z = m_tap_to_spawn_paplinko_button.transform.position.z;
					// Weighted average that gives the new point double weight. Example: new x 4,
					// previous x 2 and 0 give (8+2+0)/4 = 2.5.
					Vector3 current_ball_position = (new_last_position * 2 + m_last_frame_position[0] + m_last_frame_position[1]) * .25f;
					// Shifts the history by one slot; slot 0 receives the new raw point after the
					// clamp below.
					for (int i = 1; i < m_last_frame_position.Length; ++i)
					{
						m_last_frame_position[i] = m_last_frame_position[i - 1];
					}
					Vector3 vector_between = current_ball_position - m_start_drag_position;
					float magnitude = vector_between.sqrMagnitude;
					// Squared lengths are compared to avoid a square root. With m_drag_distance 5,
					// a pull of (6,8) has length 10 and is clamped to (3,4).
					if (magnitude > m_drag_distance*m_drag_distance)
					{
						vector_between.Normalize();
						m_current_paplinko_ball_instance.transform.position = m_start_drag_position + vector_between * m_drag_distance;
					}
					else
						m_current_paplinko_ball_instance.transform.position = current_ball_position;

					m_last_frame_position[0] = new_last_position;

					adjust_shadow_rotation(m_current_paplinko_ball_instance.transform.position);
					calculate_path();

					// The shadow's child renderers are turned on only on the first drag frame,
					// once the shadow has been rotated toward the ball.
					if (++m_frames_dragging == 1)
					{
						foreach (Transform t in m_current_ball_shadow_instance.transform)
						{
							if (t.renderer != null && t.renderer.enabled == false) t.renderer.enabled = true;
						}
					}
				}
			}
			break;
			
		case POINTER_INFO.INPUT_EVENT.TAP:
			if (m_current_paplinko_ball_instance == null)
			{
				// Taps inside the spawn area drop a ball; taps below the area's bottom edge make a
				// bubble; any other tap does nothing.
				if (m_spawn_boundary.is_within(m_start_drag_position))
				{
					spawn_ball(ref ptr);
					m_start_drag_position = Vector3.zero;
				}
				else if (m_start_drag_position.y < m_spawn_boundary.bottom.transform.position.y)
				{
					spawn_bubble(m_start_drag_position);
				}
			}
			break;
			
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			// A press-release without a drag acts like a tap inside the spawn area. A release
			// after a drag fires the held ball.
			if (!m_dragging)
			{
				if (m_spawn_boundary.is_within(m_start_drag_position))
				{
					spawn_ball(ref ptr);
					m_start_drag_position = Vector3.zero;
				}
			}
			else if (m_current_paplinko_ball_instance != null)
			{
				shoot_ball();
				m_start_drag_position = Vector3.zero;
			}
			break;
			
		// Leaving the button while dragging also fires the ball, so it never stays stuck in hand.
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			if (m_dragging && m_current_paplinko_ball_instance != null)
			{
				shoot_ball();
				m_start_drag_position = Vector3.zero;
			}
			break;

		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			if (m_dragging && m_current_paplinko_ball_instance != null)
			{
				shoot_ball();
				m_start_drag_position = Vector3.zero;
			}
			break;
		}
	}

	/// <summary>
	/// Rotates the shadow about z to point from the anchor toward the ball. 57.29578 converts
	/// radians to degrees. A straight-down pull gives acos(1)=0, so -180; straight up gives 0; a
	/// pull to the right gives -90, and the sign flip for negative x makes a left pull +90.
	/// </summary>
	private void adjust_shadow_rotation( Vector3 current_drag_position )
	{
		if (m_current_ball_shadow_instance.active)
		{
			Vector3 direction = current_drag_position - m_start_drag_position;
			Vector3 normal_direction = direction.normalized;
			float angle_multiplier = Vector3.Dot(normal_direction, Vector3.down);
			float angle = 57.29578f * Mathf.Acos(angle_multiplier) - 180.0f;
			if (normal_direction.x < 0.0f)
			{
				angle = -angle;
			}
			m_current_ball_shadow_instance.transform.localEulerAngles = Vector3.forward * angle;
		}
	}

	/// <summary>
	/// Undoes a held ball: refunds one consumable to the player, sends the instance back to the
	/// pool, hides the shadow, rope and path, and clears the drag state. It does nothing when no
	/// ball is held.
	/// </summary>
	public void return_ball()
	{
		if (m_current_paplinko_ball_instance)
		{
			Player player = Player.get_instance();
			if (player != null)
			{
				player.increment_current_consumable(1, false, true);
			}
			SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
			if (spawner != null)
			{
				spawner.return_ball_to_pool(m_current_paplinko_ball_instance);
			}
			m_current_ball_shadow_instance.gameObject.SetActiveRecursively(false);
			m_current_rope_instance.gameObject.SetActiveRecursively(false);
			m_current_paplinko_ball_instance = null;
			m_start_drag_position = Vector3.zero;
			m_dragging = false;
			set_path_nodes_enabled(false);
		}
	}

	/// <summary>
	/// Fires the held ball. The coroutine runs up to its first yield inside StartCoroutine, so it
	/// reads the anchor before the caller resets m_start_drag_position to zero. The held reference
	/// is cleared at once, so a new press can begin while the ball is still flying back.
	/// </summary>
	private void shoot_ball()
	{
		if (m_current_paplinko_ball_instance != null)
		{
			MetricsManager.log_aggregate_event("PaplinkoBall::Drop10", "DropType", 10, "Aimed", 1);
			ParticleSystemManager.play_one_shot_effect_static(m_tap_particle_emitter, m_current_paplinko_ball_instance.transform.position, null);
			StartCoroutine(kinematically_move_to_origin(m_current_paplinko_ball_instance, m_ball_shoot_force));
			// Shadow and rope fade out after a short delay instead of at once;
			// hide_gameobject_after_time skips the hide if a new ball is being held by then.
			if (m_current_ball_shadow_instance.gameObject.active)
			{
				StartCoroutine(hide_gameobject_after_time(m_current_ball_shadow_instance, .25f));
			}
			if (m_current_rope_instance.gameObject.active)
			{
				StartCoroutine(hide_gameobject_after_time(m_current_rope_instance.gameObject, .25f));
			}
			m_current_paplinko_ball_instance.set_has_dropped();
			m_current_paplinko_ball_instance.set_collider_enabled(true);
			m_current_paplinko_ball_instance = null;
			m_dragging = false;
			set_path_nodes_enabled(false);

			AchievementSystem.check_achievement(1, m_ball_flung_achievements);
			AchievementSystem.check_achievement(1, m_total_balls_played_achievements);

			if (this.m_ball_shot_delegate != null)
			{
				this.m_ball_shot_delegate();
			}
		}
	}

	/// <summary>
	/// Slides the ball along the line from its position to the anchor, KINEMATIC_STEP_DELTA per
	/// fixed update, pausing while the game is paused. The loop ends once the ball reaches or
	/// passes the anchor, so it can overshoot by less than one step. Example: 3 units away gives
	/// six steps. The ball then becomes dynamic with gravity and receives end_force.
	/// </summary>
	private IEnumerator kinematically_move_to_origin(PaplinkoBallBase ball, Vector3 end_force)
	{
		Vector3 end_position = m_start_drag_position;
		Vector3 direction = (end_position - ball.transform.position).normalized;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();

		while (Vector3.Dot(end_position - ball.transform.position, direction) > 0.0f)
		{
			yield return new WaitForFixedUpdate();
			if (game_paplinko != null && game_paplinko.is_paused()) { }
			else ball.transform.position += direction * KINEMATIC_STEP_DELTA;
		}
		ball.rigidbody.isKinematic = false;
		ball.rigidbody.useGravity = true;
		ball.rigidbody.AddForce(end_force);
	}

	private void spawn_ball(ref POINTER_INFO ptr)
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		if (spawner != null)
		{
			// Taps within APPROXIMATION_VARIANCE in x of the last tap get a random x shift.
			// Example: last x 1.00 and now 1.05 differ by 0.05, so this drop moves by up to ±0.5.
			// The last touch point is recorded before the shift.
			if (Mathf.Abs((m_start_drag_position - m_last_touch_point).x) < APPROXIMATION_VARIANCE)
			{
				m_last_touch_point = m_start_drag_position;
				m_start_drag_position += Vector3.right * UnityEngine.Random.Range(-SPAWN_VARIATION, SPAWN_VARIATION);
			}
			else
			{
				m_last_touch_point = m_start_drag_position;
			}
			// Metrics, effects, achievements and the dropped delegate all fire only when the
			// spawner actually produced a ball.
			if (spawner.spawn_consumable(m_start_drag_position,true) != null)
			{
				MetricsManager.log_aggregate_event("PaplinkoBall::Drop10", "DropType", 10, "Dropped", 1);
				ParticleSystemManager.play_one_shot_effect_static(m_tap_particle_emitter, m_start_drag_position, null);
				AchievementSystem.check_achievement(1, m_ball_dropped_achievements);
				AchievementSystem.check_achievement(1, m_total_balls_played_achievements);

				if (this.m_ball_dropped_delegate != null)
				{
					this.m_ball_dropped_delegate();
				}
			}
			
		}
	}

	private void spawn_bubble(Vector3 spawn_position)
	{
		PeggleManager manager = PeggleManager.get_instance();
		if (manager != null)
		{
			manager.create_bubble_at(spawn_position);
		}
	}

	private IEnumerator hide_gameobject_after_time(GameObject game_object, float time)
	{
		yield return new WaitForSeconds(time);
		// Skips hiding when a new ball is held, because the shadow and rope are shared and may
		// have been reactivated for it.
		if (m_current_paplinko_ball_instance == null)
			game_object.SetActiveRecursively(false);
	}

	/// <summary>
	/// Recomputes the shoot force from the current pull and lays out the preview dots, stopping the
	/// path at the first non-Ball collider it meets.
	/// </summary>
	private void calculate_path()
	{
		// Step 1, Find direction vector
		m_ball_shoot_force = m_start_drag_position - m_current_paplinko_ball_instance.transform.position;
		m_ball_shoot_direction = m_ball_shoot_force.normalized;
		// Strength scales the pull, with a floor on the force's magnitude. Example: a 2-unit pull
		// at strength 125 gives 250, below 450, so the force becomes the direction times 450; a
		// 5-unit pull gives 625.
		if ((m_ball_shoot_force * m_strength_of_slingshot).magnitude < m_min_magnitude_of_slingshot)
		{
			m_ball_shoot_force = m_ball_shoot_direction * m_min_magnitude_of_slingshot;
		}
		else
		{
			m_ball_shoot_force *= m_strength_of_slingshot;
		}

		// Step 2, fill in nodes
		float path_time = PATH_TIME_STEP;
		bool no_more_dots = false;
		for (int i = 0; i < m_path_nodes.Length; ++i)
		{
			m_path_nodes[i].renderer.enabled = !no_more_dots;
			if (!no_more_dots)
			{
				m_path_nodes[i].transform.position = get_path_at_time(path_time);
				// The first dot is not tested; each later dot casts three rays along the segment
				// from the previous dot, at the left edge, the right edge and the center, to
				// approximate the ball's width.
				if (i > 0)
				{
					RaycastHit hit_info;
					Vector3 vector_between = m_path_nodes[i].transform.position - m_path_nodes[i-1].transform.position;
					float magnitude = vector_between.magnitude;
					vector_between.Normalize();
					// Perpendicular to the segment within the XY plane, used to offset the edge
					// rays by m_path_delta_from_center.
					Vector3 cross_vector = Vector3.Cross(Vector3.forward, vector_between);
					if (Physics.Raycast(m_path_nodes[i-1].transform.position + cross_vector * m_path_delta_from_center, vector_between, out hit_info, magnitude)
						&& !hit_info.transform.gameObject.CompareTag("Ball"))
					{
						// The dot moves to the hit point, pulled back to the path's centerline;
						// every later dot is then hidden.
						m_path_nodes[i].transform.position = hit_info.point - cross_vector * m_path_delta_from_center;
						no_more_dots = true;
					}
					else if (Physics.Raycast(m_path_nodes[i-1].transform.position - cross_vector * m_path_delta_from_center, vector_between, out hit_info, magnitude)
						&& !hit_info.transform.gameObject.CompareTag("Ball"))
					{
						m_path_nodes[i].transform.position = hit_info.point + cross_vector * m_path_delta_from_center;
						no_more_dots = true;
					}
					else if (Physics.Raycast(m_path_nodes[i-1].transform.position, vector_between, out hit_info, magnitude)
						&& !hit_info.transform.gameObject.CompareTag("Ball"))
					{
						m_path_nodes[i].transform.position = hit_info.point;
						no_more_dots = true;
					}
				}
				
				path_time += PATH_TIME_STEP;
			}
		}
		
	}
	
	/// <summary>
	/// Position = anchor + force*(fixedDeltaTime+0.01)*t + gravity*t². Example with fixedDeltaTime
	/// 0.02, gravity (0,-9.81,0), force (0,450,0) and t=0.1: 450*0.03*0.1 = 1.35, minus 0.0981,
	/// gives a y offset of 1.2519.
	/// </summary>
	private Vector3 get_path_at_time(float time)
	{
		Vector3 delta_time_pos = m_ball_shoot_force * (Time.fixedDeltaTime + PATH_DELTA_TIME_ADJUSTMENT) * time;
		Vector3 gravity_multiplier = Physics.gravity * time * time ;
		Vector3 next_position = m_start_drag_position + delta_time_pos + gravity_multiplier;
		return next_position;
	}

	private void set_path_nodes_enabled(bool enabled)
	{
		for (int i = 0; i < m_path_nodes.Length; ++i)
		{
			m_path_nodes[i].renderer.enabled = enabled;
		}
	}
}
