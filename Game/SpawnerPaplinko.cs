/*
 * Manages a peg board's buckets and the balls dropped into them: each bucket holds at most one
 * item, and balls come from a pool and are scored when they land. init fills the per-type prefab
 * tables and the list of free bucket indexes, and get_item_spawn_parent hands out a random free
 * bucket when the base spawner places an item. spawn_consumable takes a ball from the pool and
 * wires its trigger callbacks into this spawner's events. destroy_consumable resolves whatever
 * sits in the ball's bucket, adds score and shrinks the ball back into the pool, while
 * clear_bucket frees buckets and fires the prize and bucket-cleared events. Bucket contents
 * persist in a per-scene binary file and ball occupancy in a SaveSystem string; init and
 * populate_ball_pool must run before any ball is spawned, including by load_from_file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SpawnerPaplinko : SpawnerBase 
{
	#region Serialized Variables
	/// <summary>
	/// Item prefabs for each type; init copies these four arrays into the base class's spawnable
	/// table, indexed by ItemBase.ItemType, and add_item_to_spawnable_items_array can grow them
	/// later.
	/// </summary>
	[SerializeField]
	private ItemBase [] m_prizes_normal;
	
	[SerializeField]
	private ItemBase [] m_currency_normal;
	
	[SerializeField]
	private ItemBase [] m_puzzle_pieces;
	
	[SerializeField]
	private ItemBase [] m_special_items;
	
	/// <summary>
	/// Per-type caps copied into m_max_item_count by init; currency is not capped here but by the
	/// number of buckets.
	/// </summary>
	[SerializeField]
	private int m_max_num_of_prizes = 5;
	
	[SerializeField]
	private int m_max_num_of_puzzle_pieces = 1;
	
	[SerializeField]
	private int m_max_num_of_special_items = 5;

	/// <summary>
	/// Upper bound on m_current_consumables enforced by spawn_consumable unless ignore_can_spawn is
	/// set.
	/// </summary>
	[SerializeField]
	private int m_max_consumables = 10;

	/// <summary>
	/// Every live ball is parented here, so pausing, hiding, saving ball occupancy and
	/// is_bucket_empty all work by scanning its children.
	/// </summary>
	[SerializeField]
	private Transform m_consumable_parent;

	[SerializeField]
	private Transform m_pooled_consumable_parent;

	/// <summary>
	/// Buckets in a fixed order; a bucket's array index is the number used by the free list, the
	/// save file, the occupancy string and the bucket-cleared and prize events.
	/// </summary>
	[SerializeField]
	private Bucket[] m_spawning_locations;

	/// <summary>
	/// Returned by get_item_spawn_location for every item type.
	/// </summary>
	[SerializeField]
	private Vector3 m_spawning_displacement;

	/// <summary>
	/// Attached as a child to balls restored with the 's' marker in load_from_file.
	/// </summary>
	[SerializeField]
	GameObject m_shield_prefab;
	#endregion

	#region Local Variables
	/// <summary>
	/// Raised once per ball in spawn_consumable and lowered only in return_to_pool, so a ball that
	/// is still shrinking still counts; destroy_consumable also compares it with 3.
	/// </summary>
	private int m_current_consumables = 0;

	private bool m_consumable_spawning_paused = false;

	/// <summary>
	/// Bucket indexes with no item. init fills it with 0 to n-1, get_item_spawn_parent and
	/// load_from_file remove entries, and clear_bucket adds an index back only if it is not already
	/// present.
	/// </summary>
	private List<int> m_available_spawning_indexes = new List<int>();

	private ConsumableSpawnedDelegate m_consumable_spawned_delegate = null;

	private GameBase.NoArgumentDelegate m_empty_bucket_hit_delegate = null;

	private GameBase.NoArgumentDelegate m_consumable_collected_delegate = null;

	private System.Action<int> m_bucket_cleared_delegate = null;
	
	/// <summary>
	/// Indexed by a prize's item identifier when logging a collection, so identifier 3 gives
	/// "Rare".
	/// </summary>
	private string [] m_prize_rarity_names = {"VeryCommon", "Common", "Uncommon", "Rare"};

	private GameObjectPool m_ball_pool = null;

	private PaplinkoManager m_paplinko_manager = null;
	
	/// <summary>
	/// Stays false until load_from_file has finished; save_to_file writes nothing while it is
	/// false.
	/// </summary>
	private bool m_has_loaded = false;
	#endregion

	#region Events and Delegates

	//delegates

	public delegate void ConsumableSpawnedDelegate(PaplinkoBallBase paplinko_ball);
	public delegate void OnBallEnterBucketDelegate(ItemBase item_in_bucket, GameObject bucket, GameObject ball);
	public delegate void OnBallExitBucketDelegate(GameObject ball);
	public delegate void OnBallRedeemedDelegate(GameObject ball);
	/// <summary>
	/// Raised from clear_bucket with the prize's item identifier cast to a rarity and the bucket
	/// index.
	/// </summary>
	public delegate void PrizeCollectedDelegate(CollectionSetManager.RarityTypes types, int bucket);
	
	//events
	event PrizeCollectedDelegate m_prize_collected_delegate;
	
	/// <summary>
	/// Raised by on_ball_enter_bucket and on_ball_leave_bucket, which every spawned ball registers
	/// as its trigger callbacks.
	/// </summary>
	public event OnBallEnterBucketDelegate m_on_ball_enter_bucket_delegate;
	public event OnBallExitBucketDelegate m_on_ball_exit_bucket_delegate;
	public event OnBallRedeemedDelegate m_on_ball_redeemed_delegate;

	#endregion

	#region Static Accessors
	//accessors
	public static SpawnerPaplinko get_instance_paplinko()
	{
		// The as cast yields null when the shared base instance is not this subclass.
		return get_instance() as SpawnerPaplinko;
	}
	#endregion
	
	/////////All Level Data///////////////////////////
	#region All Level Data

	public void init(PaplinkoManager paplinko_manager)
	{
		// initialize base
		base.init();

		m_paplinko_manager = paplinko_manager;
		m_use_game_object_for_spawning = true;
		
		//there is a 1 to 1 correlation between spawn locations and item instantiated
		m_max_num_of_spawns = m_spawning_locations.Length;
		
		// With four buckets the free list becomes {0, 1, 2, 3}; every bucket starts out free.
		for (int i = 0; i < m_spawning_locations.Length; i++)
		{
			m_available_spawning_indexes.Add(i);
		}
		//initialize spawnable items
		m_spawnable_items[(int)ItemBase.ItemType.ITEM_CURRENCY] = m_currency_normal;
		m_spawnable_items[(int)ItemBase.ItemType.ITEM_PRIZE] = m_prizes_normal;
		m_spawnable_items[(int)ItemBase.ItemType.ITEM_PUZZLE] = m_puzzle_pieces;
		m_spawnable_items[(int)ItemBase.ItemType.ITEM_BONUS] = m_special_items;
		
		//initialize max item count
		m_max_item_count[(int)ItemBase.ItemType.ITEM_CURRENCY] = m_max_num_of_spawns;
		m_max_item_count[(int)ItemBase.ItemType.ITEM_PRIZE] = m_max_num_of_prizes;
		m_max_item_count[(int)ItemBase.ItemType.ITEM_PUZZLE] = m_max_num_of_puzzle_pieces;
		m_max_item_count[(int)ItemBase.ItemType.ITEM_BONUS] = m_max_num_of_special_items;
		
		// Runs only after both per-type tables have been filled.
		post_init();
	}

	/// <summary>
	/// Replaces the type's array with a new one holding the old entries followed by the new ones;
	/// with 3 existing and 2 added, the result has 5 entries and the added items sit at indexes 3
	/// and 4. ITEM_NONE is ignored, and the type's array must already exist, as init ensures for
	/// the four types.
	/// </summary>
	public void add_item_to_spawnable_items_array(ItemBase.ItemType item_type, ItemBase [] items)
	{
		if (item_type != ItemBase.ItemType.ITEM_NONE)
		{
			ItemBase [] temp = new ItemBase [m_spawnable_items[(int)item_type].Length + items.Length];
			
			int index = 0;
			
			//original array
			for (int i = 0; i < m_spawnable_items[(int)item_type].Length; i++)
			{
				temp[index] = m_spawnable_items[(int)item_type][i];
				index++;
			}
			
			//newly added items
			for (int i = 0; i < items.Length; i++)
			{
				temp[index] = items[i];
				index++;
			}
			
			m_spawnable_items[(int)item_type] = temp;
		}
	}
	
	/// <summary>
	/// On the first call this adds a GameObjectPool component built from the manager's current ball
	/// prefab; later calls repopulate the same pool with whatever prefab is current. Nothing
	/// happens without a manager, and spawn_consumable relies on this having run.
	/// </summary>
	public void populate_ball_pool()
	{
		if (m_paplinko_manager != null)
		{
			if (m_ball_pool != null)
			{
				m_ball_pool.repopulate(m_paplinko_manager.get_current_prefab());
			}
			else
			{
				m_ball_pool = gameObject.AddComponent(typeof(GameObjectPool)) as GameObjectPool;
				m_ball_pool.init(15, 15, m_paplinko_manager.get_current_prefab(), m_pooled_consumable_parent);
			}
		}
	}

	/// <summary>
	/// Shorthand that uses one of the player's balls and honours every spawn check.
	/// </summary>
	public PaplinkoBallBase spawn_consumable(Vector3 position, bool set_has_dropped)
	{
		return spawn_consumable(position, true, false, set_has_dropped);
	}

	/// <summary>
	/// Returns the new ball, or null when the player or manager is missing or a spawn check fails.
	/// </summary>
	public PaplinkoBallBase spawn_consumable(Vector3 position, bool decrement_consumable, bool ignore_can_spawn, bool set_has_dropped)
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();

		Player player = Player.get_instance();
		if (player && m_paplinko_manager)
		{
			// ignore_can_spawn skips the pause flag, the game's own check, the live-ball cap and
			// the stock check; the player's stock is required only when a ball is to be taken from
			// it.
			if (ignore_can_spawn || (!m_consumable_spawning_paused && game_paplinko && game_paplinko.can_spawn_consumable() && m_current_consumables < m_max_consumables && (!decrement_consumable || player.has_consumables())))
			{
				//spawn one
				PaplinkoBallBase consumable = m_ball_pool.get_component<PaplinkoBallBase>();
				consumable.transform.parent = m_consumable_parent;
				consumable.transform.position = position;

				// Counted before any callback runs so listeners see the new total.
				m_current_consumables++;
				
				if (decrement_consumable)
				{
					player.decrement_current_consumable(1);
				}
				
				// Spawn listeners run before the ball's init and collider setup.
				if (m_consumable_spawned_delegate != null)
				{
					m_consumable_spawned_delegate(consumable);
				}
			
				consumable.init();
				// The collider is enabled only for balls that start out as already dropped.
				consumable.set_collider_enabled(set_has_dropped);
			
				// These forwarders are removed again in destroy_consumable and
				// return_ball_to_pool, so a recycled ball doesn't call them twice.
				consumable.register_on_trigger_enter_delegate(on_ball_enter_bucket);
				consumable.register_on_trigger_exit_delegate(on_ball_leave_bucket);
				
				if (set_has_dropped)
				{
					consumable.set_has_dropped();
				}

				return consumable;
			}
		}
		
		// Reached only on failure; the out-of-balls sound plays whenever the player's stock is
		// empty, whatever check actually failed.
		if (player != null && !player.has_consumables())
		{
			SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_NO_CONSUMABLES);
		}
		
		return null;
	}
	
	#endregion

	#region Base Class Overrides and Item Init

	// begin SpawnerBase overrides
	protected override void init_item_base(LinkedListNode<ItemBase> nref, ItemBase item_base)
	{
		// Searches for the bucket whose transform is the item's parent; if none matches, i ends
		// equal to the bucket count and the item is left uninitialised.
		int i = 0;
		for (; i < m_spawning_locations.Length; i++)
		{
			if (m_spawning_locations[i].transform == item_base.transform.parent)
			{
				break;
			}
		}
		
		if (i < m_spawning_locations.Length)
		{
			ItemPaplinko item = item_base as ItemPaplinko;
			m_spawning_locations[i].update_item(item_base);
			// The item learns the index of the bucket it sits in.
			item.init(nref, i);
			//if we're going to check if it's a BonusItem all over the place, we should do it here.
			if (item.GetComponent<BonusItem>() != null)
			{
				item.GetComponent<BonusItem>().init(null);
			}
		}
	}
	// end SpawnerBase overrides

	public bool is_puzzle_piece_spawned()
	{
		// The count is kept by the base spawner and rebuilt by destroy_all.
		return m_spawnable_item_count[(int)ItemBase.ItemType.ITEM_PUZZLE] > 0;
	}
	
	public void update(GamePaplinko game_paplinko)
	{
	}

	/// <summary>
	/// While paused, spawn_consumable refuses balls unless it is called with ignore_can_spawn.
	/// </summary>
	public void set_consumable_spawning_paused(bool paused)
	{
		m_consumable_spawning_paused = paused;
	}

	public override void pause_game_object_simulation(bool pause)
	{
		if (m_consumable_parent)
		{
			// Only active balls under the consumable parent are found, since
			// GetComponentsInChildren skips inactive objects by default.
			PaplinkoBallBase[] balls = m_consumable_parent.GetComponentsInChildren<PaplinkoBallBase>();
			foreach (PaplinkoBallBase ball in balls)
			{
				ball.pause_simulation(pause);
			}
		}
	}

	/// <summary>
	/// Toggles renderers on "Ball"-tagged direct children of the consumable parent and on their
	/// direct children only; deeper descendants are not touched.
	/// </summary>
	public override void hide_game_objects(bool hide)
	{
		foreach (Transform child in m_consumable_parent)
		{
			if (child.CompareTag("Ball"))
			{
				child.gameObject.renderer.enabled = !hide;
				foreach (Transform grand_child in child)
				{
					if (grand_child.gameObject.renderer)
					{
						grand_child.gameObject.renderer.enabled = !hide;
					}
				}
			}
		}
	}

	/// <summary>
	/// Called by each ball's trigger; it relays to this spawner's subscribers.
	/// </summary>
	public void on_ball_enter_bucket(ItemBase item, GameObject bucket, GameObject ball)
	{
		if (m_on_ball_enter_bucket_delegate != null)
		{
			m_on_ball_enter_bucket_delegate(item, bucket, ball);
		}
	}

	public void on_ball_leave_bucket(GameObject ball)
	{
		if (m_on_ball_exit_bucket_delegate != null)
		{
			m_on_ball_exit_bucket_delegate(ball );
		}
	}
	
	public void register_on_ball_enter_bucket_delegate(OnBallEnterBucketDelegate on_ball_enter_bucket_delegate)
	{
		m_on_ball_enter_bucket_delegate += on_ball_enter_bucket_delegate;
	}

	public void unregister_on_ball_enter_bucket_delegate(OnBallEnterBucketDelegate on_ball_enter_bucket_delegate)
	{
		m_on_ball_enter_bucket_delegate -= on_ball_enter_bucket_delegate;
	}

	public void register_on_ball_exit_bucket_delegate(OnBallExitBucketDelegate on_ball_exit_bucket_delegate)
	{
		m_on_ball_exit_bucket_delegate += on_ball_exit_bucket_delegate;
	}
	
	public void unregister_on_ball_exit_bucket_delegate(OnBallExitBucketDelegate on_ball_exit_bucket_delegate)
	{
		m_on_ball_exit_bucket_delegate -= on_ball_exit_bucket_delegate;
	}
	
	public void register_on_ball_redeemed_delegate(OnBallRedeemedDelegate on_ball_redeemed_delegate)
	{
		m_on_ball_redeemed_delegate += on_ball_redeemed_delegate;
	}
	
	public void unregister_on_ball_redeemed_delegate(OnBallRedeemedDelegate on_ball_redeemed_delegate)
	{
		m_on_ball_redeemed_delegate -= on_ball_redeemed_delegate;
	}

	public void register_empty_bucket_hit_delegate(GameBase.NoArgumentDelegate empty_bucket_hit_delegate)
	{
		m_empty_bucket_hit_delegate += empty_bucket_hit_delegate;
	}

	public void register_delegate_consumable_spawned(ConsumableSpawnedDelegate consumable_spawned_delegate)
	{
		m_consumable_spawned_delegate += consumable_spawned_delegate;
	}
	
	public void unregister_delegate_consumable_spawned(ConsumableSpawnedDelegate consumable_spawned_delegate)
	{
		// The null check makes unregistering a no-op when nothing was registered.
		if (m_consumable_spawned_delegate != null)
		{
			m_consumable_spawned_delegate -= consumable_spawned_delegate;
		}
	}

	public void register_delegate_consumable_collected(GameBase.NoArgumentDelegate consumable_collected_delegate)
	{
		m_consumable_collected_delegate += consumable_collected_delegate;
	}
	
	public void unregister_delegate_consumable_collected(GameBase.NoArgumentDelegate consumable_collected_delegate)
	{
		if (m_consumable_collected_delegate != null)
		{
			m_consumable_collected_delegate -= consumable_collected_delegate;
		}
	}

	public void register_delegate_prize_collected(PrizeCollectedDelegate prize_collected_delegate)
	{
		m_prize_collected_delegate += prize_collected_delegate;
	}

	public void unregister_delegate_prize_collected(PrizeCollectedDelegate prize_collected_delegate)
	{
		if (m_prize_collected_delegate != null)
		{
			m_prize_collected_delegate -= prize_collected_delegate;
		}
	}

	public void register_delegate_bucket_cleared(System.Action<int> bucket_cleared_delegate)
	{
		m_bucket_cleared_delegate += bucket_cleared_delegate;
	}
	
	public void unregister_delegate_bucket_cleared(System.Action<int> bucket_cleared_delegate)
	{
		if (m_bucket_cleared_delegate != null)
		{
			m_bucket_cleared_delegate -= bucket_cleared_delegate;
		}
	}

	/// <summary>
	/// Resolves the item in the bucket the ball landed in, adds the ball's score, tells listeners,
	/// then shrinks the ball and returns it to the pool.
	/// </summary>
	public void destroy_consumable(PaplinkoBallBase consumable, GameObject bucket)
	{
		// last_consumable postpones the collected callback by five seconds; collected_bucket_10 is
		// passed to the item's resolve_object.
		bool last_consumable = false;
		bool collected_bucket_10 = false;
		
		// The redeemed event fires first, before any item or score handling.
		if (m_on_ball_redeemed_delegate != null)
		{
			m_on_ball_redeemed_delegate(consumable.gameObject);
		}
		
		// Defaults to true, so a ball in a bucket with no item, or in a bucket outside the list,
		// still scores.
		bool score_display_on_collect = true;
		
		// A bucket with a child holds an item; the loop finds its index i by matching the
		// GameObject.
		if (bucket.transform.childCount > 0)
		{
			for (int i = 0; i < m_spawning_locations.Length; i++)
			{
				if (bucket == m_spawning_locations[i].gameObject)
				{
					ItemBase item = m_spawning_locations[i].get_item();
					
					// Logged for every matched bucket, whether or not its item can be collected.
					MetricsManager.log_aggregate_event("Bucket::Bucket10Hits", "BucketNumber", 10, "Bucket " + i.ToString(), 1);
					
					if (item && item.can_be_collected())
					{
						string rarity = string.Empty;
						
						// A prize's identifier picks its rarity name; identifier 3 marks
						// collected_bucket_10 and, with fewer than 3 balls live, postpones the
						// collected callback.
						if (item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE)
						{
							rarity = m_prize_rarity_names[item.get_item_identifier()];
							
							//collecting an Epic needs these checks based off design
							if (item.get_item_identifier() == 3)
							{
								if (m_current_consumables < 3)
								{
									last_consumable = true;
								}
								
								collected_bucket_10 = true;
							}
							
							MetricsManager.log_event_with_parameters("Prize::Collect", 
							                                         "Rarity", rarity,
							                                         "PrizeName", item.name);
						}
						else if (item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE)
						{
							MetricsManager.log_event("Puzzle::CollectPiece");
						}
						else if (item.get_item_type() == ItemBase.ItemType.ITEM_BONUS)
						{
							// Bonus items whose GameObject name contains "Random" also postpone
							// the callback when fewer than 3 balls are live.
							if (item.gameObject.name.Contains("Random"))
							{
								if (m_current_consumables < 3)
								{
									last_consumable = true;
								}
							}
						}
						
						// The slime branch runs only for a slime item and a ball not affected by
						// misses: a slime-destroying ball melts it and frees the bucket, and any
						// other ball just plays the failed animation. Slimes hit by ordinary balls
						// fall through to the general branch and are resolved like any item.
						BonusItemMiss miss = item.GetComponent<BonusItemMiss>();
						if (miss != null && !consumable.is_affected_by_miss())
						{
							//if it is supposed to destroy the slime on collection, do it
							if (consumable.does_destroy_slime())
							{
								miss.stop_idle_animation();
								miss.play_miss_destroyed_animation();
								
								destroy_object_and_clear_bucket(item, false);
								
								//update visuals
								GamePaplinko gameObj = GamePaplinko.get_instance_paplinko();
								if (gameObj != null)
									gameObj.miss_destroyed();
							}
							else
							{
								miss.play_miss_failed_animation();
							}
						}
						else
						{
							// Destruction behaviours ordered before DO_NOTHING free the bucket;
							// DO_NOTHING and later ones leave the item registered in it.
							if (item.get_destruction_behavior() < ItemBase.DestroyBehavior.DO_NOTHING)
							{
								clear_bucket(i);
							}
							
							if (miss != null)
							{
								// Mirrors the item's x scale: with a reset-multiplier slime in
								// bucket 3 or higher, or with a reset-score slime in bucket 4 or
								// higher. A reset-score slime in bucket 3 is therefore left
								// unflipped.
								if (miss.get_reset_multiplier() && i > 2)
								{
									Transform scalee = item.transform;
									scalee.localScale = new Vector3(-1.0f * scalee.localScale.x, scalee.localScale.y, scalee.localScale.z);
								}
								else if (miss.get_reset_score() && i > 3)
								{	
									Transform scalee = item.transform;
									scalee.localScale = new Vector3(-1.0f * scalee.localScale.x, scalee.localScale.y, scalee.localScale.z);
								}
							}
							
							item.resolve_object(collected_bucket_10);
							
							ItemPaplinko item_paplinko = item as ItemPaplinko;
							if (item_paplinko)
							{
								// An item may turn off the score pop-up and the score gain for
								// this ball.
								score_display_on_collect = item_paplinko.get_does_let_score_display_on_collect();
								
								if (item_paplinko.get_item_type() == ItemBase.ItemType.ITEM_CURRENCY)
								{
									SoundManager.play_sound_static(consumable.get_currency_collected_sound());
								}
							}
						}
					}
					// Stops at the first matching bucket.
					break;
				}
			}
		}
		
		// Adds the ball's score now and starts a pop-up that flies to the score; pop_up_complete
		// refreshes the displayed score when it arrives.
		if (score_display_on_collect)
		{
			GameUIManagerPaplinko game_ui_manager_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			
			int ball_score = consumable.get_ball_score();
			
			if (game_paplinko)
			{
				game_paplinko.add_to_score(ball_score, false);
			}
					
			if (game_ui_manager_paplinko)
			{
				game_ui_manager_paplinko.display_text_pop_up("+" + ball_score, PopUpManager.FontColors.GREEN, consumable.transform.position, PopUpDescriptions.PopUpMotions.BOUNCE_TOP_RIGHT, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.SCORE, pop_up_complete);
			}
		}
		
		//set that the consumable has been redeemed
		consumable.set_has_been_redeemed();
		
		if (m_consumable_collected_delegate != null)
		{
			// With last_consumable set, the callback waits five seconds in a coroutine; otherwise
			// it fires at once.
			if (!last_consumable)
			{
				m_consumable_collected_delegate();
			}
			else
			{
				StartCoroutine(wait_to_fire_last_consumable_collected());
			}
		}
		
		// Removed before shrinking so the shrinking ball raises no further bucket events.
		consumable.unregister_on_trigger_enter_delegate(on_ball_enter_bucket);
		consumable.unregister_on_trigger_exit_delegate(on_ball_leave_bucket);
		
		// Shrinks the ball to 5% of its size over 0.25 seconds, then returns it to the pool.
		StartCoroutine(shrink_and_return_to_pool(consumable, 0.25f, 0.05f));
	}

	/// <summary>
	/// Sends a ball back without scoring or shrinking; the live-ball count drops in return_to_pool.
	/// </summary>
	public void return_ball_to_pool(PaplinkoBallBase paplinko_ball)
	{
		paplinko_ball.unregister_on_trigger_enter_delegate(on_ball_enter_bucket);
		paplinko_ball.unregister_on_trigger_exit_delegate(on_ball_leave_bucket);
		StartCoroutine(return_to_pool(paplinko_ball));
	}

	private void pop_up_complete()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if (game != null)
		{
			game.update_score_display();
		}
	}

	/// <summary>
	/// The delegate is checked again after the wait, since listeners may have unregistered in the
	/// meantime.
	/// </summary>
	private IEnumerator wait_to_fire_last_consumable_collected()
	{
		yield return new WaitForSeconds(5.0f);
		
		if (m_consumable_collected_delegate != null)
		{
			m_consumable_collected_delegate();
		}
	}

	/// <summary>
	/// t rises by deltaTime / time each frame; with time 0.25 at 60 frames per second it grows
	/// about 0.067 per frame, so the lerp from full size to start * 0.05 lasts about 15 frames. The
	/// loop stops early if the ball is destroyed.
	/// </summary>
	private IEnumerator shrink_and_return_to_pool(PaplinkoBallBase ball, float time, float end_scale_scalar)
	{
		Vector3 start_scale = ball.transform.localScale;
		Vector3 end_scale = start_scale * end_scale_scalar;
		
		float inv_time = 1.0f / time;
		float t = 0.0f;
		
		while (t < 1.0f && ball != null)
		{
			ball.transform.localScale = Vector3.Lerp(start_scale, end_scale, t);
			
			yield return new WaitForEndOfFrame();

			t += Time.deltaTime * inv_time;
		}
		
		StartCoroutine(return_to_pool(ball));
	}

	/// <summary>
	/// The ball is moved away and waits one frame before being reset. Only here does the live-ball
	/// count drop, for every return path; balls that did not come from the pool are destroyed
	/// instead of returned.
	/// </summary>
	private IEnumerator return_to_pool(PaplinkoBallBase ball)
	{
		//move the ball back to origin
		ball.transform.position = new Vector3(-30.0f, 0.0f, 50.0f); //move it away so it does not hit stuff
		
		yield return new WaitForEndOfFrame();
		
		m_current_consumables--;
		ball.reset();
		
		if (m_ball_pool.is_object_prefab_instance(ball))
		{
			m_ball_pool.return_object(ball);
		}
		else
		{
			Destroy(ball.gameObject);
		}
	}
	
	/// <summary>
	/// Same shrink curve as shrink_and_return_to_pool, but ends by destroying the object.
	/// </summary>
	private IEnumerator shrink_and_destroy(GameObject obj, float time, float end_scale_scalar)
	{
		Vector3 start_scale = obj.transform.localScale;
		Vector3 end_scale = start_scale * end_scale_scalar;
		
		float inv_time = 1.0f / time;
		float t = 0.0f;
		
		while (t < 1.0f && obj != null)
		{
			obj.transform.localScale = Vector3.Lerp(start_scale, end_scale, t);
			
			yield return new WaitForEndOfFrame();
			
			t += Time.deltaTime * inv_time;
		}
		
		Destroy(obj);
	}

	/// <summary>
	/// Rebuilds the instantiated list from the items that survive the flags; counts are zeroed
	/// first and recounted only for kept items. Items of any type outside the four named ones are
	/// always destroyed.
	/// </summary>
	public void destroy_all(bool destroy_currency, bool destroy_special_gems, bool destroy_prizes, bool destroy_puzzle_pieces)
	{
		//create a new linked list that only contains the items you don't want to destroy
		LinkedList<ItemBase> items_to_preserve = new LinkedList<ItemBase>();
		
		//update our current spawn numbers
		m_current_spawns = 0;
		for (int i = 0; i < m_spawnable_item_count.Length; i++)
		{
			m_spawnable_item_count[i] = 0;
		}
		
		foreach (ItemBase item_base in m_instantiated_objects)
		{
			ItemBase.ItemType type = item_base.get_item_type();

			// && binds tighter than ||, so each line tests one type against its own flag.
			if (type == ItemBase.ItemType.ITEM_CURRENCY && !destroy_currency ||
			    type == ItemBase.ItemType.ITEM_PRIZE && !destroy_prizes ||
			    type == ItemBase.ItemType.ITEM_PUZZLE && !destroy_puzzle_pieces ||
			    type == ItemBase.ItemType.ITEM_BONUS && !destroy_special_gems)
			{
				//this object can stay
				item_base.set_reference(items_to_preserve.AddLast(item_base));
				
				//update our stats
				m_current_spawns++;
				m_spawnable_item_count[(int)type]++;
			}
			else
			{
				// Frees the bucket first, which also fires the prize and bucket-cleared events,
				// then destroys the item.
				clear_bucket_with_item(item_base);
				Destroy(item_base.gameObject);
			}
		}
		
		m_instantiated_objects = items_to_preserve;
	}

	/// <summary>
	/// Resolves every collectable item with collected set to false, except slimes, which are melted
	/// and freed without penalty.
	/// </summary>
	public void collect_all_no_miss_penalty()
	{
		for (int i = 0; i < m_spawning_locations.Length; i++)
		{
			ItemBase obj = m_spawning_locations[i].get_item();
			if (obj && obj.can_be_collected())
			{
				BonusItemMiss miss = obj.GetComponent<BonusItemMiss>();
				if (miss == null)
				{
					clear_bucket(i);
					obj.resolve_object(false);
				}
				else
				{
					miss.stop_idle_animation();
					miss.play_miss_destroyed_animation();
					
					destroy_object_and_clear_bucket(obj, false);
					
					//update visuals
					GamePaplinko gameObj = GamePaplinko.get_instance_paplinko();
					if (gameObj != null)
						gameObj.miss_destroyed();
				}
			}
		}
	}

	/// <summary>
	/// Melts every slime (miss item) in the buckets, as a slime-destroying ball does, and frees its
	/// bucket.
	/// </summary>
	public void clear_bucket_of_slimes()
	{
		for (int i = 0; i < m_spawning_locations.Length; i++)
		{
			ItemBase obj = m_spawning_locations[i].get_item();
			// Unlike collect_all_no_miss_penalty, this does not ask whether the slime can be
			// collected.
			BonusItemMiss miss = obj ? obj.GetComponent<BonusItemMiss>() : null;
			if (miss != null)
			{
				miss.stop_idle_animation();
				miss.play_miss_destroyed_animation();
				
				destroy_object_and_clear_bucket(obj, false);
				
				//update visuals
				GamePaplinko gameObj = GamePaplinko.get_instance_paplinko();
				if (gameObj != null)
					gameObj.miss_destroyed();
			}
		}
	}
	
	/// <summary>
	/// The bucket is freed before the base class destroys or releases the item.
	/// </summary>
	public void destroy_object_and_clear_bucket(ItemBase item, bool destroy)
	{
		clear_bucket_with_item(item);
		destroy_object(item, destroy);
	}

	/// <summary>
	/// Matches only direct children of each bucket; an item parented elsewhere frees no bucket.
	/// </summary>
	private void clear_bucket_with_item(ItemBase item)
	{
		for (int i = 0; i < m_spawning_locations.Length; i++)
		{
			foreach (Transform t in m_spawning_locations[i].transform)
			{
				if (t.gameObject == item.gameObject)
				{
					clear_bucket(i);
				}
			}
		}
	}

	private void clear_bucket(int index)
	{
		// Reports a prize before the bucket is emptied, then offers the bucket again for spawning
		// and notifies listeners. An index already in the free list is not added again.
		ItemBase item = m_spawning_locations[index].get_item();
		//if item has been collected and it is a prize the delegate is added to deliver
		if (item && item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE && m_prize_collected_delegate != null)
		{
			// The prize's item identifier is passed as a RarityTypes value.
			m_prize_collected_delegate((CollectionSetManager.RarityTypes)item.get_item_identifier(), index);
		}
		
		// The bucket is already empty by the time listeners are notified.
		m_spawning_locations[index].update_item(null);
		if (!m_available_spawning_indexes.Contains(index))
		{
			m_available_spawning_indexes.Add(index);
		}

		if (m_bucket_cleared_delegate != null)
		{
			m_bucket_cleared_delegate(index);
		}
	}

	/// <summary>
	/// The item is read before clear_bucket, which empties the bucket's record; a rare prize
	/// resolves with true, anything else with false.
	/// </summary>
	public void collect_item_in_bucket(int index)
	{
		ItemBase item = m_spawning_locations[index].get_item();
		clear_bucket(index);
		if (item != null && item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE && item.get_item_identifier() == (int)CollectionSetManager.RarityTypes.RARE)
		{
			item.resolve_object(true);
		}
		else if (item != null)
		{
			item.resolve_object(false);
		}
	}

	#endregion

	#region Save and Load
	/// <summary>
	/// Writes the int 1, then one record per bucket in order: -1 for an empty bucket, otherwise the
	/// type, then the collection id for prizes only, then the identifier. Buckets holding a prize,
	/// nothing and a currency item produce seven ints: 1, prize type, collection id, identifier,
	/// -1, currency type, identifier.
	/// </summary>
	protected override void save_to_file(int scene_number)
	{
		//don't save if we haven't loaded, or else we're going to wipe ourselves
		if (m_has_loaded)
		{
			string path = GetDocumentsPath() + "/save" + scene_number + ".dat";
			
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			
			BinaryWriter writer = new BinaryWriter(File.Create(path));
			
			writer.Write(1);
			
			for (int i = 0; i < m_spawning_locations.Length; i++)
			{
				ItemBase item = m_spawning_locations[i].get_item();
				if (item)
				{
					writer.Write((int)item.get_item_type());
					
					//we only care about the collection id for prizes. For others, the identifier is the same thing
					if (does_item_type_use_collection_id(item.get_item_type()))
					{
						writer.Write(item.get_collection_identifier());
					}
					writer.Write(item.get_item_identifier());
				}
				else
				{
					writer.Write((int)-1);
				}
			}
			
			writer.Close();
			
			// Balls are activated so that GetComponentsInChildren, which skips inactive objects by
			// default, finds them all.
			m_consumable_parent.gameObject.SetActiveRecursively(true);
			
			PaplinkoBallBase [] balls = m_consumable_parent.gameObject.GetComponentsInChildren<PaplinkoBallBase>();
			
			//this is to help store the balls in the buckets
			int[] bucket_includes_ball = new int[m_spawning_locations.Length];
			for (int i = 0; i < m_spawning_locations.Length; i++)
			{
				//default to not including any ball
				bucket_includes_ball[i] = 0;
			}
			
			foreach (PaplinkoBallBase ball in balls)
			{
				GameObject bucket = ball.get_bucket_currently_in();
				
				if (bucket != null)
				{
					for (int i = 0; i < m_spawning_locations.Length; i++)
					{
						if (m_spawning_locations[i].gameObject == bucket)
						{
							//if it does destroy slime, that means it can clear misses.
							if (ball.does_destroy_slime() && !ball.is_affected_by_miss())
							{
								bucket_includes_ball[i] = 2; //destroy slime
							}
							else
							{
								bucket_includes_ball[i] = 1; //non destroy slime
							}
							break;
						}
					}
				}
			}
			
			//now save them
			string bucket_includes_ball_char = string.Empty;
			// One character per bucket; four buckets with a normal ball in bucket 1 and a slime
			// destroyer in bucket 3 give "oxos".
			for (int i = 0; i < m_spawning_locations.Length; i++)
			{
				//1, x bucket has a normal ball
				if (bucket_includes_ball[i] == 1)
				{
					bucket_includes_ball_char += "x";
				}
				//0, o bucket doesn't have any ball
				else if (bucket_includes_ball[i] == 0)
				{
					bucket_includes_ball_char += "o";
				}
				//2, s bucket has destroy slime
				else
				{
					bucket_includes_ball_char += "s";
				}
			}
			
			// Kept apart from the binary file, under a key shared by all scenes.
			SaveSystem.SetString("SP::bucket_has_ball", bucket_includes_ball_char);
		}
	}

	/// <summary>
	/// A missing file or an unknown version leaves the board empty but still marks loading as done,
	/// so saving can resume. Any exception is logged, and balls are still restored afterwards.
	/// </summary>
	protected override void load_from_file(int scene_number)
	{
		string path = GetDocumentsPath() + "/save" + scene_number + ".dat";
		
		if (!File.Exists(path))
		{
			m_has_loaded = true;
			return;
		}
		
		//saving info
		ItemBase.ItemType item_type;
		int collection_id;
		int item_identifier;

		try
		{
			BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open));
			int version = reader.ReadInt32();
			
			if (version != 1)
			{
				reader.Close();
				m_has_loaded = true;
				return;
			}
			
			for (int item_index = 0; item_index < m_spawning_locations.Length; item_index++)
			{
				item_type = (ItemBase.ItemType)reader.ReadInt32();
				
				//there is an item to spawn
				if (item_type != ItemBase.ItemType.ITEM_NONE)
				{
					// Only prizes carry a collection id, so the read pattern must match
					// save_to_file record by record.
					if (does_item_type_use_collection_id(item_type))
					{
						collection_id = reader.ReadInt32();
					}
					else
					{
						collection_id = 0;
					}
					
					item_identifier = reader.ReadInt32();
					
					// An out-of-range type means the stream is out of step; the loop stops and
					// later buckets stay empty.
					if (MathHelper.within((int)item_type, 0, 4))
					{
						foreach (ItemBase item_base in m_spawnable_items[(int)item_type])
						{
							if (item_base.is_correct_item(item_type, collection_id, item_identifier))
							{
								// The first prefab whose type, collection id and identifier match
								// is created inside this bucket.
								create_object(item_base, get_item_spawn_location(item_type), m_spawning_locations[item_index].gameObject, false);
								
								// Taken off the free list so random spawning will not place a
								// second item here.
								m_available_spawning_indexes.Remove(item_index);
								break;
							}
						}
					}
					else
					{
						UnityEngine.Debug.LogError("Error Loading from file");
						break;
					}
				}
			}
			
			reader.Close();
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogWarning(e.ToString());
		}
		
		// Each character other than 'o' spawns a ball just above its bucket, bypassing spawn
		// checks and the player's stock, and pauses it. The ball pool must already exist for this
		// to succeed.
		string bucket_includes_ball_char = SaveSystem.GetString("SP::bucket_has_ball", string.Empty);
		//spawn balls
		//which buckets do we need to spawn balls?
		for (int i = 0; i < bucket_includes_ball_char.Length; i++)
		{
			if (bucket_includes_ball_char[i] != 'o')
			{
				//stay in the hold
				PaplinkoBallBase ball = spawn_consumable(m_spawning_locations[i].transform.position + Vector3.up, false, true, true);
				
				ball.pause_simulation(true);
				
				//if it destroys slime, it is an invincible ball
				if (m_shield_prefab != null && bucket_includes_ball_char[i] == 's')
				{
					GameObject shield = Instantiate(m_shield_prefab) as GameObject;
					
					shield.transform.parent = ball.transform;
					shield.transform.localPosition = new Vector3(0.0f, 0.0f, 0.05f);
					
					ball.set_affected_by_miss(false);
					ball.set_destroy_slime(true);
				}
			}
		}
		
		m_has_loaded = true;
	}

	/// <summary>
	/// Walks the same record layout without spawning, returning true at the first puzzle piece; a
	/// missing file, a wrong version or an exception gives false.
	/// </summary>
	public bool is_puzzle_piece_in_scene(int scene_number)
	{
		string path = GetDocumentsPath() + "/save" + scene_number + ".dat";
		
		if (!File.Exists(path))
		{
			//do nothing
			return false;
		}
		
		//saving info
		ItemBase.ItemType item_type;

		try
		{
			BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open));
			int version = reader.ReadInt32();
			
			if (version == 1)
			{
				for (int item_index = 0; item_index < m_spawning_locations.Length; item_index++)
				{
					item_type = (ItemBase.ItemType)reader.ReadInt32();
					
					if (item_type == ItemBase.ItemType.ITEM_PUZZLE)
					{
						reader.Close();
						return true;
					}
					else if (item_type != ItemBase.ItemType.ITEM_NONE)
					{
						//need to advance
						if (does_item_type_use_collection_id(item_type))
						{
							// Prize records carry an extra int, which has to be skipped to stay
							// aligned.
							reader.ReadInt32();
						}

						//need to advance
						reader.ReadInt32();
					}
				}
			}
			
			reader.Close();
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogWarning(e.ToString());
		}
		
		return false;
	}
	#endregion

	#region Misc helper functions

	public int get_current_consumables()
	{
		return m_current_consumables;
	}

	public GameObject get_consumable_parent()
	{
		return m_consumable_parent.gameObject;
	}

	// begin SpawnerBase overrides
	protected override int get_count_of_non_counted_items()
	{
		return 0;
	}

	protected override Vector3 get_item_spawn_location(ItemBase.ItemType item_type)
	{
		return m_spawning_displacement;
	}
	
	/// <summary>
	/// Picks a random free bucket and removes it from the list; with none free it logs a warning
	/// and returns null.
	/// </summary>
	protected override GameObject get_item_spawn_parent(ItemBase.ItemType item_type)
	{
		//random
		if (m_available_spawning_indexes.Count > 0)
		{
			int random_index = Random.Range(0, m_available_spawning_indexes.Count);

			//get the bucket index
			int bucket_index = m_available_spawning_indexes[random_index];
			
			//remove it from the available spawning indexes
			m_available_spawning_indexes.Remove(bucket_index);

			return m_spawning_locations[bucket_index].gameObject;
		}
		else
		{
			Debug.LogWarning("trying to spawn with no available spots");
		}
		
		return null;
	}

	/// <summary>
	/// Claims one bucket by index; if it is not free, a warning is logged and the spawner's own
	/// GameObject is returned instead.
	/// </summary>
	public GameObject get_item_spawn_parent(int idx) 
	{
		//get a specific one	
		if (m_available_spawning_indexes.Exists(i => i == idx))
		{
			m_available_spawning_indexes.Remove(idx);
			return m_spawning_locations[idx].gameObject;
		}
		
		Debug.LogWarning("trying to spawn with in a parent with an existing child");
		
		return gameObject;
	}

	public Bucket get_bucket(int index)
	{
		return m_spawning_locations[index];
	}

	/// <summary>
	/// Lists the buckets whose current item has a component of type BonusType; the result is empty
	/// when none do.
	/// </summary>
	public GameObject [] get_spawning_location_parents_by_bonus_type<BonusType>() where BonusType : Component
	{
		List<GameObject> spawning_locations = new List<GameObject>();
		
		for (int i = 0; i < m_spawning_locations.Length; i++)
		{
			ItemBase item = m_spawning_locations[i].get_item();
			
			if (item && (item.GetComponent<BonusType>() != null))
			{
				spawning_locations.Add(m_spawning_locations[i].gameObject);
			}
		}
		
		return spawning_locations.ToArray();
	}
	
	/// <summary>
	/// Save, load and the puzzle scan all consult this to decide whether a record has a collection
	/// id.
	/// </summary>
	protected override bool does_item_type_use_collection_id(ItemBase.ItemType item_type)
	{
		return item_type == ItemBase.ItemType.ITEM_PRIZE;
	}

	/// <summary>
	/// Checks only for balls, not items: a bucket counts as empty when no ball under the consumable
	/// parent reports being in it. Every child there must carry a PaplinkoBallBase.
	/// </summary>
	public bool is_bucket_empty(GameObject bucket)
	{
		foreach (Transform t in m_consumable_parent)
		{
			PaplinkoBallBase ball = t.GetComponent<PaplinkoBallBase>();
			if (ball.get_bucket_currently_in() == bucket)
			{
				return false;
			}
		}

		return true;
	}
	// end SpawnerBase overrides
	#endregion
}
