/*
 * Tracks one player's level and experience, consumable count and limit, and two currencies,
 * persisting changes through SaveSystem under keys that join the scene number with a field name,
 * while currencies use global keys. Awake registers the first instance as the static singleton;
 * init then wires UI text meshes, starting amounts and internal callbacks, and load_instance_data
 * restores saved values and enables save_instance_data. Each change updates the true amount at
 * once while coroutines ease the matching display value toward it over fixed-update steps. Events
 * let other code react to XP, level and currency gains and spends.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Receives the level after the gain, the XP just added, the XP carried into that level and the
	/// XP needed to finish it.
	/// </summary>
	public delegate void LevelCallback(int cur_lvl, float exp_gained, float cur_exp, float max_exp);
	
	private const float PREMIUM_CONSUMABLE_MODIFIER = 0.65f;

	private GameBase.NoArgumentDelegate m_last_consumable_used_delegate;
	
	private LevelManager m_level_manager;

	/// <summary>
	/// Scene number used as the prefix of per-scene save keys; set by load_instance_data.
	/// </summary>
	private int m_current_scene;
	private int m_current_level = 1;
	private float m_current_xp = 0;
	private int m_current_consumables_count = 40;
	private int m_premium_consumables_count = 0;
	private int m_consumable_limit = 0;
	private int m_num_consumables_regened_offline = 0;
	/// <summary>
	/// Persisted flag separating the first time the count hits zero from later times, which are
	/// logged as different metrics.
	/// </summary>
	private bool m_has_run_out_of_consumables;

	/// <summary>
	/// Used by init and as the default when no saved bonus currency exists.
	/// </summary>
	[SerializeField]
	private int m_starting_bonus_currency_amounts = 30;
	private int m_bonus_currency = 30;
	/// <summary>
	/// Target read by the running bonus display animation; -1 until the first animation starts.
	/// </summary>
	private int m_bonus_currency_target_val = -1;
	/// <summary>
	/// Fraction of the remaining gap the bonus display covers on each fixed update, e.g. 0.05 moves
	/// 5 of a 100 gap.
	/// </summary>
	[SerializeField]
	private float m_change_bonus_currency_delta_value = .05f;
	
	[SerializeField]
	private int m_starting_premium_currency_amounts = 0;
	
	
	private int m_premium_currency = 0;
	private int m_premium_currency_target_val = -1;
	[SerializeField]
	private float m_change_premium_currency_delta_value = .05f;

	private int m_consumable_amount_target_val = -1;
	[SerializeField]
	private float m_change_consumable_amount_delta_value = .05f;
	
	// Holds the display values which might not match the true values due to animation.
	// These start at the player's pre-determined starting values before the real values are set.
	private float m_current_consumable_display_count = 0;
	private float m_bonus_display_currency = 0;
	private float m_premium_display_currency = 0;

	private bool m_cross_promo_lock = false;
	

	/// <summary>
	/// Set at the end of load_instance_data; until then save_instance_data writes nothing, so
	/// defaults cannot overwrite stored values.
	/// </summary>
	private bool m_has_loaded = false;

	private static bool s_gained_xp_guard = false;//guard against calls to gain_xp being reentrant
	/// <summary>
	/// Each flag marks a running display coroutine, so a second request only retargets the running
	/// one instead of starting another loop.
	/// </summary>
	private bool m_changing_bonus_currency = false;
	private bool m_changing_premium_currency = false;
	private bool m_changing_consumable_amount = false;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_coin_achievements;

	private event LevelCallback m_exp_gained;
	private event GameBase.IntValueChangedDelegate m_level_gained;
	private event GameBase.IntValueChangedWithBoolDelegate m_bonus_currency_gained;
	private event GameBase.IntValueChangedDelegate m_premium_currency_gained;
	private event GameBase.IntValueChangedDelegate m_premium_currency_spent;

	private static Player s_instance = null;

	/// <summary>
	/// The first Player to wake becomes the singleton; later ones log an error and leave it
	/// unchanged. Unity's bool conversion treats a destroyed instance as absent.
	/// </summary>
	public void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one Player in scene");
		}
	}

	public static Player get_instance()
	{
		return s_instance;
	}

	public void init(GameUIManager game_ui_manager, LevelManager level_manager, GameBase game_base)
	{
		// The flag is stored as an int, 1 meaning true.
		m_has_run_out_of_consumables = SaveSystem.GetInt("HasRunOutOfConsumables::", 0) == 1;
		
		// Without a GameBase the consumable count keeps its field default and the limit stays 0.
		if (game_base)
		{
			m_current_consumables_count = game_base.get_consumable_start();
			m_current_consumable_display_count = m_current_consumables_count;
			m_consumable_limit = game_base.get_consumable_limit();
		}
		
		m_bonus_currency = m_starting_bonus_currency_amounts;
		m_premium_currency = m_starting_premium_currency_amounts;
		m_level_manager = level_manager;

		// The UI pulls values through these getters, which floor the animated display floats
		// rather than reading the true amounts.
		if (game_ui_manager)
		{
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.CONSUMABLE_COUNT,      get_current_consumable_display_count);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.CURRENCY_COUNT,        get_current_bonus_display_currency);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.PREMIUM_CURRENCY_COUNT, get_current_premium_display_currency);
		}
		
		// Every positive bonus gain now feeds the coin achievements, and each level gain is
		// checked for the one-time level-4 action.
		register_bonus_currency_gained_callback(check_coin_achievement);
		register_level_gain_handler(check_tapjoy_level_completed);
	}

	public void update()
	{
	}

	public bool has_consumables()
	{
		return m_current_consumables_count > 0;
	}

	public int get_current_consumable_count()
	{
		return m_current_consumables_count;
	}

	public int get_current_consumable_display_count()
	{
		return Mathf.FloorToInt(m_current_consumable_display_count);
	}

	public int get_current_bonus_currency()
	{
		return m_bonus_currency;
	}

	public int get_current_premium_currency()
	{
		return m_premium_currency;
	}

	public int get_current_bonus_display_currency()
	{
		return Mathf.FloorToInt(m_bonus_display_currency);
	}

	public int get_current_premium_display_currency()
	{
		return Mathf.FloorToInt(m_premium_display_currency);
	}

	/// <summary>
	/// Clamps at zero, so taking 5 from 3 leaves 0. Ending at zero, even from an already empty
	/// count, logs a first-time or repeat metric, persists the flag and runs the last-consumable
	/// delegate; the display snaps without animation.
	/// </summary>
	public void decrement_current_consumable(int amount)
	{
		m_current_consumables_count -= amount;
		if (m_current_consumables_count < 0)
		{
			m_current_consumables_count = 0;
		}
		
		if(0 == m_current_consumables_count)
		{
			if(m_has_run_out_of_consumables)
			{
				MetricsManager.log_event("PaplinkoBall::RanOut");
			}
			else if(!m_has_run_out_of_consumables)
			{
				MetricsManager.log_event_with_parameters("PaplinkoBall::RanOutFirstTime", "CurrentLevel", "" + m_current_level);
				m_has_run_out_of_consumables = true;
				SaveSystem.SetInt ("HasRunOutOfConsumables::", 1);
			}
			
			if(null != m_last_consumable_used_delegate)
			{
				m_last_consumable_used_delegate();
			}	
		}
		
		m_current_consumable_display_count = m_current_consumables_count;
		
		// Writes the key directly, independent of m_has_loaded.
		SaveSystem.SetInt("scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count);
	}

	private IEnumerator start_cross_promo()
	{
		if (m_cross_promo_lock) yield break;
		m_cross_promo_lock = true;

		yield return new WaitForSeconds(5);
		
		GameBase game = GameBase.get_instance();
		if (game && !game.is_first_run() && game.get_consumable_timer() > 25)
		{
		}
		m_cross_promo_lock = false;
	}

	/// <summary>
	/// With use_limit the amount is cut to the room left: count 38, limit 40 and amount 5 adds 2
	/// and returns true; at or above the limit it adds 0 and returns false but still saves.
	/// Non-positive amounts return false with no change.
	/// </summary>
	public bool increment_current_consumable(int amount, bool use_limit, bool update_display)
	{
		if (amount <= 0) return false;

		if (use_limit)
		{
			if (m_current_consumables_count + amount > m_consumable_limit)
			{
				amount = Mathf.Max(0, m_consumable_limit-m_current_consumables_count);
			}
		}

		m_current_consumables_count += amount;

		if (update_display)
		{
			// Gains above one animate the display; a gain of exactly one sets it directly.
			if (amount > Mathf.Abs(1))
			{
				StartCoroutine(change_consumable_amount(m_current_consumables_count));
			}
			else
			{
				m_current_consumable_display_count = m_current_consumables_count;
			}
		}

		SaveSystem.SetInt("scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count);

		return amount > 0;
	}

	public void update_consumable_display()
	{
		StartCoroutine(change_consumable_amount(m_current_consumables_count));
	}

	/// <summary>
	/// Adds to the premium count; only with increment_total_consumables does it also raise the
	/// total, update the display and save both counts, so with false nothing is written here.
	/// </summary>
	public void increment_premium_consumables(int amount, bool increment_total_consumables)
	{
		if (amount > 0)
		{
			if (m_premium_consumables_count <= 0)
			{
			}

			m_premium_consumables_count += amount;

			if (increment_total_consumables)
			{
				m_current_consumables_count += amount;
				if(amount > Mathf.Abs(1))
				{
					StartCoroutine(change_consumable_amount(m_current_consumables_count));
				}
				else
				{
					m_current_consumable_display_count = m_current_consumables_count;
				}
				
				SaveSystem.SetInt("scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count);
				SaveSystem.SetInt("scene" + m_current_scene + "::m_premium_consumable_count", m_premium_consumables_count);
			}
		}
	}

	private void decrement_premium_consumable()
	{
		if (m_premium_consumables_count > 0)
		{
			if (--m_premium_consumables_count <= 0)
			{
			}
		}
	}

	public int get_max_consumable_limit()
	{
		return m_consumable_limit;
	}

	public void increment_max_consumable_limit(int increment_amount)
	{
		m_consumable_limit += increment_amount;
		SaveSystem.SetInt("scene" + m_current_scene + "::max_consumables", m_consumable_limit);
	}

	/// <summary>
	/// Skipped until load_instance_data has finished, so an early call cannot replace stored
	/// progress with defaults. Currency keys are global while XP, level and consumable keys belong
	/// to the given scene.
	/// </summary>
	public void save_instance_data(int scene)
	{
		if (!m_has_loaded) return;

		SaveSystem.SetFloat("scene" + scene + "::m_current_xp", m_current_xp);
		SaveSystem.SetInt("scene" + scene + "::m_current_level", m_current_level);
		SaveSystem.SetInt("scene" + scene + "::m_current_consumable_count", m_current_consumables_count);
		SaveSystem.SetInt("scene" + scene + "::m_premium_consumable_count", m_premium_consumables_count);
		SaveSystem.SetInt("scene" + scene + "::max_consumables", m_consumable_limit);
		SaveSystem.SetInt("Player::bonus_currency", m_bonus_currency);
		SaveSystem.SetInt("Player::premium_currency", m_premium_currency);

		m_coin_achievements.save_instance_data("Player::tot_cur");
	}

	public void load_instance_data(int scene)
	{
		m_current_scene = scene;

		m_current_xp = SaveSystem.GetFloat("scene" + scene + "::m_current_xp", m_current_xp);
		// The level is never restored below 1.
		m_current_level = Mathf.Max(SaveSystem.GetInt("scene" + scene + "::m_current_level", m_current_level), 1);
		// The larger of the saved limit and the current one wins, so a limit set in init from
		// GameBase is kept even if a smaller value was saved.
		m_consumable_limit = Mathf.Max(SaveSystem.GetInt("scene" + m_current_scene + "::max_consumables", m_consumable_limit), m_consumable_limit);
		m_current_consumables_count = SaveSystem.GetInt("scene" + scene + "::m_current_consumable_count", m_current_consumables_count);
		m_current_consumable_display_count = m_current_consumables_count;
		int prem_count = SaveSystem.GetInt("scene" + scene + "::m_premium_consumable_count", m_premium_consumables_count);
		prem_count = Mathf.Max(prem_count,0);
		// Passes false, so the saved premium count is added to the in-memory one while the total
		// loaded above is left as saved.
		increment_premium_consumables(prem_count,false);

		//load currency value
		m_bonus_currency = SaveSystem.GetInt("Player::bonus_currency", m_starting_bonus_currency_amounts);
		m_bonus_display_currency = m_bonus_currency;

		m_coin_achievements.load_instance_data("Player::tot_cur", m_starting_bonus_currency_amounts);

		m_premium_currency = SaveSystem.GetInt("Player::premium_currency", m_starting_premium_currency_amounts);
		m_premium_display_currency = m_premium_currency;
		
		// Pending bonus XP stored for the scene is applied once and cleared. gain_xp's own save
		// does nothing here because m_has_loaded is still false, and gain_xp needs init to have
		// set the level manager first.
		int added_xp = SaveSystem.GetInt("scene" + scene + "::bonus_xp", 0);
		if (added_xp > 0)
		{
			gain_xp(added_xp, false);
			SaveSystem.SetInt("scene" + scene + "::bonus_xp", 0);
		}

		if (LevelManager.get_instance())
		{
			// Keeps LevelManager's level in step with the restored one.
			LevelManager.get_instance().set_current_level(m_current_level);
		}

		m_has_loaded = true;
	}

	/// <summary>
	/// Acts once the level reaches 4: completes the platform's action unless the saved flag says it
	/// was done, then unsubscribes itself whether or not a PluginManager existed.
	/// </summary>
	public void check_tapjoy_level_completed(int current_level)
	{
		if(current_level >= 4)
		{
			if(!SaveSystem.GetBool("tapjoy_level_complete", false))
			{
				//fire off tapjoy shows a level 3 completed
				PluginManager pm = PluginManager.get_instance();
				if(pm != null)
				{
					if(Platforms.isAmazon())
					{
						pm.complete_tapjoy_action("TAPJOY_AMAZON_ACTION_ID");
					}
					else
					{
						pm.complete_tapjoy_action("TAPJOY_ACTION_ID");
					}
					SaveSystem.SetBool("tapjoy_level_complete", true);
				}
			}
			unregister_level_gain_handler(check_tapjoy_level_completed);//don't check any more. (they gotta go back to the list)
		}
	}
	
	/// <summary>
	/// The static guard rejects nested calls, for example from a level effect or level-gain
	/// handler, returning 0 with an error; each return path resets it.
	/// </summary>
	public int gain_xp(float gained_xp, bool can_be_double)
	{
		if (s_gained_xp_guard)
		{
			Debug.LogError("gain_xp called while guard was active");
			return 0;
		}

		s_gained_xp_guard = true;

		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly");
			s_gained_xp_guard = false;
			return 0;
		}

		m_current_xp += gained_xp;
		
		float current_xp_needed = m_level_manager.get_xp_to_next(m_current_level);

		// A requirement of zero stops here after the XP has been added, with no UI update, level
		// check, event or save.
		if(current_xp_needed == 0f)
		{
			s_gained_xp_guard = false;
			return 0;
		}

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		
		game_ui_manager.gain_xp(gained_xp, m_level_manager, m_current_level);

		int level_gain_amount = 0;

		// Can cross several levels in one call: level 3 holding 80 XP and gaining 50 against a
		// need of 100 becomes level 4 with 30 left, and continues only if 30 covers level 4's
		// need. Each effect is activated for the level being left, before the increment.
		while (current_xp_needed > 0f && m_current_xp >= current_xp_needed)
		{
			//apply effect.
			m_level_manager.activate_level_effect(this, m_current_level);

			m_current_level++;
			m_current_xp -= current_xp_needed;

			level_gain_amount++;

			//log a metric!
			MetricsManager.log_event_with_parameters("Levels::LevelUp", "CurrentLevel", "" + m_current_level);

			current_xp_needed = m_level_manager.get_xp_to_next(m_current_level);
		}

		// Fires once with the final level even when several levels were gained.
		if (level_gain_amount > 0 && m_level_gained != null)
		{
			m_level_gained(m_current_level);
		}

		// Released before the XP event so its handlers may call gain_xp again.
		s_gained_xp_guard = false;

		if (m_exp_gained != null)
		{
			m_exp_gained(m_current_level, gained_xp, m_current_xp, current_xp_needed);
		}

		// Saves on every successful call; this does nothing before load_instance_data completes.
		save_instance_data(m_current_scene);

		return 0;
	}

	public int get_current_level()
	{
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly.");
			return 0;
		}

		return m_current_level;
	}

	public float get_current_xp()
	{
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly.");
			return 0f;
		}

		return m_current_xp;
	}

	public float get_xp_to_next()
	{
		if (!m_level_manager)
		{
			Debug.LogError("LevelManager not set up properly.");
			return 0f;
		}

		return m_level_manager.get_xp_to_next(m_current_level);
	}

	/// <summary>
	/// Ratio of XP held to XP needed for the next level, e.g. 30 of 150 gives 0.2; 0 when the need
	/// is 0.
	/// </summary>
	public float get_xp_ratio()
	{
		float prev_xp_threshold = get_xp_to_next();
		if (prev_xp_threshold == 0f) return 0f;

		return get_current_xp() / prev_xp_threshold;
	}

	public void register_xp_gain_handler(LevelCallback cb) { m_exp_gained += cb; }
	public void unregister_xp_gain_handler(LevelCallback cb) { m_exp_gained -= cb; }

	public void register_level_gain_handler(GameBase.IntValueChangedDelegate cb) { m_level_gained += cb; }
	public void unregister_level_gain_handler(GameBase.IntValueChangedDelegate cb) { m_level_gained -= cb; }

	/// <summary>
	/// Multicast, so registering the same delegate twice makes it run twice.
	/// </summary>
	public void register_m_last_consumable_used_delegate(GameBase.NoArgumentDelegate last_consumable_used_delegate)
	{
		m_last_consumable_used_delegate += last_consumable_used_delegate;
	}

	public void unregister_m_last_consumable_used_delegate(GameBase.NoArgumentDelegate last_consumable_used_delegate)
	{
		m_last_consumable_used_delegate -= last_consumable_used_delegate;
	}

	public void process_logon_update(int scene)
	{
	}

	/// <summary>
	/// Static, so it runs without a Player instance; the time is saved as two int halves under
	/// per-scene keys.
	/// </summary>
	public static void set_log_off_time(int scene)
	{
		TimeHelper.TimeStruct current_time = TimeHelper.get_current_time_struct();

		SaveSystem.SetInt("scene" + scene + "::last_logoff_top", current_time.top_half);
		SaveSystem.SetInt("scene" + scene + "::last_logoff_bot", current_time.bottom_half);
	}

	public int get_num_consumables_regenerated_offline()
	{
		return m_num_consumables_regened_offline;
	}

	public void register_bonus_currency_gained_callback(GameBase.IntValueChangedWithBoolDelegate cb) { m_bonus_currency_gained += cb; }
	public void unregister_bonus_currency_gained_callback(GameBase.IntValueChangedWithBoolDelegate cb) { m_bonus_currency_gained -= cb; }
	public void register_premium_currency_gained_callback(GameBase.IntValueChangedDelegate cb) { m_premium_currency_gained += cb; }
	public void unregister_premium_currency_gained_callback(GameBase.IntValueChangedDelegate cb) { m_premium_currency_gained -= cb; }
	public void register_premium_currency_spent_callback(GameBase.IntValueChangedDelegate cb) { m_premium_currency_spent += cb; }
	public void unregister_premium_currency_spent_callback(GameBase.IntValueChangedDelegate cb) { m_premium_currency_spent -= cb; }
	/// <summary>
	/// Subscribes to both events, so the handler gets positive deltas for gains and negative ones
	/// for spends.
	/// </summary>
	public void register_premium_currency_changed_callback(GameBase.IntValueChangedDelegate cb) 
	{
		m_premium_currency_gained += cb;
		m_premium_currency_spent += cb;
	}
	public void unregister_premium_currency_changed_callback(GameBase.IntValueChangedDelegate cb) 
	{
		m_premium_currency_gained -= cb;
		m_premium_currency_spent -= cb;
	}

	/// <summary>
	/// Any delta that would make the balance negative is refused with no change and a false result.
	/// The gained event fires only for positive deltas, and the new balance is saved before the
	/// display animates.
	/// </summary>
	public bool change_current_bonus_currency(int delta, bool can_be_double, bool counts_for_mission, bool update_display)
	{
		if (m_bonus_currency + delta >= 0)
		{
			m_bonus_currency += delta;

			// if this is an increase, call the curr gained callback
			if (delta > 0 && m_bonus_currency_gained != null)
			{
				m_bonus_currency_gained(delta, counts_for_mission);
			}

			SaveSystem.SetInt("Player::bonus_currency", m_bonus_currency);
			if (update_display) StartCoroutine(change_bonus_currency(m_bonus_currency));
			return true;
		}

		return false;
	}

	public void update_bonus_currency_display()
	{
		StartCoroutine(change_bonus_currency(m_bonus_currency));
	}

	public bool can_spend_bonus_currency_amount(int amount)
	{
		if (amount > m_bonus_currency) return false;
		return true;
	}
	
	/// <summary>
	/// Does not check the balance itself: an amount above it is refused by
	/// change_current_bonus_currency with nothing reported, so can_spend_bonus_currency_amount
	/// tells beforehand whether it will succeed.
	/// </summary>
	public void actually_spend_bonus_amount(int amount)
	{
		change_current_bonus_currency(-amount, false, true, true);
	}

	/// <summary>
	/// Each call records the target first; if an animation is already running it exits and the
	/// running loop uses the new target on its next step. Each step closes the configured fraction
	/// of the remaining gap, e.g. with 0.05 from 0 toward 100 the display reads 5, then 9.75, and
	/// so on.
	/// </summary>
	IEnumerator change_bonus_currency(int target_val)
	{
		m_bonus_currency_target_val = target_val;

		if (m_changing_bonus_currency)
			yield break;

		m_changing_bonus_currency = true;

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.set_currency_sprite_animating(true);
		}

		while (true)
		{
			float delta = m_bonus_currency_target_val - m_bonus_display_currency;

			// Stops once rounding toward the target reaches it: for target 100, when the display
			// passes 99 going up or drops below 101 going down. When display and target are equal,
			// Mathf.Sign(0) is 1 and the ceiling test matches at once.
			if (Mathf.Sign(delta) < 0 && Mathf.FloorToInt(m_bonus_display_currency) == m_bonus_currency_target_val
				||
				Mathf.Sign(delta) > 0 && Mathf.CeilToInt(m_bonus_display_currency) == m_bonus_currency_target_val
				)
			{
				break;
			}

			m_bonus_display_currency += Mathf.Sign(delta) * Mathf.Min(m_change_bonus_currency_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));

			yield return new WaitForFixedUpdate();
		}

		// Snaps to the exact integer so the floored getter shows the true target.
		m_bonus_display_currency = m_bonus_currency_target_val;

		m_changing_bonus_currency = false;
	}

	/// <summary>
	/// Same non-negative rule as the bonus version; positive deltas raise the gained event,
	/// negative ones the spent event with the negative delta, and zero raises neither.
	/// </summary>
	public bool change_current_premium_currency(int delta, bool update_display)
	{
		if (m_premium_currency + delta >= 0)
		{
			m_premium_currency += delta;

			SaveSystem.SetInt("Player::premium_currency", m_premium_currency);
			if (delta > 0)
			{
				if (m_premium_currency_gained != null)
				{
					m_premium_currency_gained(delta);
				}
			}
			else if (delta < 0)
			{
				if (m_premium_currency_spent != null)
				{
					m_premium_currency_spent(delta);
				}
			}

			if (update_display) StartCoroutine(change_premium_currency(m_premium_currency));
			return true;
		}

		return false;
	}

	public bool can_spend_premium_currency_amount(int amount)
	{
		if (amount > m_premium_currency) return false;
		return true;
	}

	public void update_premium_currency_display()
	{
		StartCoroutine(change_premium_currency(m_premium_currency));
	}

	public void actually_spend_premium_amount(int amount)
	{
		change_current_premium_currency(-amount, true);
	}
 
	/// <summary>
	/// Same retargeting ease as change_bonus_currency, applied to the premium display.
	/// </summary>
	IEnumerator change_premium_currency(int target_val)
	{
		m_premium_currency_target_val = target_val;

		if (m_changing_premium_currency)
			yield break;

		m_changing_premium_currency = true;

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.set_currency_sprite_animating(true);
		}

		while (true)
		{
			float delta = m_premium_currency_target_val - m_premium_display_currency;

			if (Mathf.Sign(delta) < 0 && Mathf.FloorToInt(m_premium_display_currency) == m_premium_currency_target_val
				||
				Mathf.Sign(delta) > 0 && Mathf.CeilToInt(m_premium_display_currency) == m_premium_currency_target_val
				)
			{
				break;
			}

			m_premium_display_currency += Mathf.Sign(delta) * Mathf.Min(m_change_premium_currency_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));

			yield return new WaitForFixedUpdate();
		}

		m_premium_display_currency = m_premium_currency_target_val;

		m_changing_premium_currency = false;
	}

	/// <summary>
	/// Same ease for the consumable display, without touching the currency sprite.
	/// </summary>
	IEnumerator change_consumable_amount(int target_val)
	{
		m_consumable_amount_target_val = target_val;

		if (m_changing_consumable_amount)
			yield break;

		m_changing_consumable_amount = true;

		while (true)
		{
			float delta = m_consumable_amount_target_val - m_current_consumable_display_count;

			if (Mathf.Sign(delta) < 0 && Mathf.FloorToInt(m_current_consumable_display_count) == m_consumable_amount_target_val
				||
				Mathf.Sign(delta) > 0 && Mathf.CeilToInt(m_current_consumable_display_count) == m_consumable_amount_target_val
				)
			{
				break;
			}

			m_current_consumable_display_count += Mathf.Sign(delta) * Mathf.Min(m_change_consumable_amount_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));

			yield return new WaitForFixedUpdate();
		}

		m_current_consumable_display_count = m_consumable_amount_target_val;

		m_changing_consumable_amount = false;
	}

	/// <summary>
	/// Passes only the gained amount and the serialized achievement description to the achievement
	/// check.
	/// </summary>
	private void check_coin_achievement(int added_amount, bool counts_for_mission)
	{
		AchievementSystem.check_achievement(added_amount, m_coin_achievements);
	}

	/// <summary>
	/// Refreshes the consumable and bonus currency displays; the premium display is not included.
	/// </summary>
	public void update_all_display_values()
	{
		update_consumable_display();		
		update_bonus_currency_display();
	}

	/// <summary>
	/// points is a running total: with 30 stored as used and 50 passed, 20 are credited and 50
	/// stored. A total below the stored one credits nothing and still replaces the stored value.
	/// </summary>
	public void redeem_crosspromo_points(int points)
	{
		const string cross_promo_key = "CrossPromo Points Used";
		int points_used = SaveSystem.GetInt(cross_promo_key, 0);

		int new_points = Mathf.Max(points - points_used, 0);

		increment_current_consumable(new_points, false, true);

		SaveSystem.SetInt(cross_promo_key, points);
	}

	/// <summary>
	/// Credits the full amount with no limit and no record of past redemptions.
	/// </summary>
	public void redeem_adColony_points(int points)
	{
		increment_current_consumable(points, false, true);
	}

}
