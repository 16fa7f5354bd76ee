/*
 * Spawns, tracks, saves and restores the item objects of a scene, with one instance reachable
 * through a static accessor. A subclass calls init, fills m_spawnable_items with one prefab array
 * per item type, then calls post_init so that the weighted random picks have their totals. Every
 * spawn request, whether random, weighted, by identifier, from a prefab or from a save file, ends
 * in create_object. That method instantiates the prefab, updates the running counters, appends the
 * new item to m_instantiated_objects and fires the per-type callbacks. destroy_object undoes that
 * bookkeeping, and the binary save file stores each tracked object's type, identifiers and world
 * position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public abstract class SpawnerBase : MonoBehaviour
{
	/// <summary>
	/// Written first in each save file; load_from_file gives up on any file whose first int
	/// differs.
	/// </summary>
	protected const int FILE_VERSION_NUMBER = 1;
	
	/// <summary>
	/// Per-device spawn caps set in the inspector; init copies one of them into
	/// m_max_num_of_spawns.
	/// </summary>
	[SerializeField] private int m_max_num_of_spawns_low = 5;
	[SerializeField] private int m_max_num_of_spawns_medium = 5;
	[SerializeField] private int m_max_num_of_spawns_high = 5;
	
	/// <summary>
	/// Every live spawned item in creation order; the node for each is handed to init_item_base so
	/// the item can later be removed in constant time.
	/// </summary>
	protected LinkedList<ItemBase> m_instantiated_objects = new LinkedList<ItemBase>();
	/// <summary>
	/// Indexed by ItemType; each slot holds the prefabs that can be spawned for that type, or null
	/// until a subclass fills it after init.
	/// </summary>
	protected List<ItemBase[]> m_spawnable_items;
	/// <summary>
	/// Live count per type, raised in create_object and lowered in destroy_object.
	/// </summary>
	protected int[] m_spawnable_item_count = new int[(int)ItemBase.ItemType.NUM_OF_ITEM_TYPES];
	/// <summary>
	/// Per-type cap read by can_spawn_item_of_type; init zeroes it, so unless a subclass raises an
	/// entry, the type check refuses that type because count &lt; 0 is never true.
	/// </summary>
	protected int[] m_max_item_count = new int[(int)ItemBase.ItemType.NUM_OF_ITEM_TYPES];
	
	/// <summary>
	/// Counts every live object, including those excluded by get_count_of_non_counted_items.
	/// </summary>
	protected int m_current_spawns = 0;
	protected int m_max_num_of_spawns = 0;
	/// <summary>
	/// Lifetime spawn count persisted through SaveSystem; objects recreated from a save file do not
	/// raise it.
	/// </summary>
	private int m_total_number_of_spawns;
	
	/// <summary>
	/// Sum of get_percent_chance over each type's prefabs, computed in post_init; it is the
	/// exclusive upper bound of the weighted roll.
	/// </summary>
	protected int[] m_random_chance_for_item_type = new int[(int)ItemBase.ItemType.NUM_OF_ITEM_TYPES];
	
	protected bool m_use_game_object_for_spawning = false;

	protected bool m_spawning_paused = false;
	
	protected abstract int get_count_of_non_counted_items();
	protected abstract bool does_item_type_use_collection_id(ItemBase.ItemType item_type);
	protected abstract void init_item_base(LinkedListNode<ItemBase> nref, ItemBase item_base);
	
	/// <summary>
	/// The first SpawnerBase to run Awake is kept; later ones only log an error and are never
	/// returned by get_instance.
	/// </summary>
	private static SpawnerBase s_instance = null;
	public void Awake()
	{
		if (!s_instance)
			s_instance = this;
		else
			Debug.LogError("More than one SpawnerBase in scene");
	}
	public static SpawnerBase get_instance()
	{
		return s_instance;
	}
	
	public virtual void init()
	{
		// If the category matches none of the three branches, m_max_num_of_spawns stays 0, and
		// every spawn that checks the spawn limit is then refused.
		ScalabilityManager.DeviceCategories device_cat = ScalabilityManager.get_current_device_category_static();
		if (device_cat == ScalabilityManager.DeviceCategories.DEVICE_LOW)
			m_max_num_of_spawns = m_max_num_of_spawns_low;
		else if (device_cat == ScalabilityManager.DeviceCategories.DEVICE_MEDIUM)
			m_max_num_of_spawns = m_max_num_of_spawns_medium;
		else if (device_cat == ScalabilityManager.DeviceCategories.DEVICE_HIGH)
			m_max_num_of_spawns = m_max_num_of_spawns_high;
		
		// Adds one null per type so later code can assign m_spawnable_items[type] by index; the
		// capacity argument alone would leave the list empty.
		m_spawnable_items = new List<ItemBase[]>((int)ItemBase.ItemType.NUM_OF_ITEM_TYPES);
		for (int i=0; i<(int)ItemBase.ItemType.NUM_OF_ITEM_TYPES; ++i)
		{
			m_spawnable_items.Add(null);
			m_spawnable_item_count[i] = 0;
			m_max_item_count[i] = 0;
		}
	}
	
	/// <summary>
	/// Must run after the subclass has filled m_spawnable_items; types left null get a total chance
	/// of 0.
	/// </summary>
	protected void post_init()
	{
		for (int i=0; i<(int)ItemBase.ItemType.NUM_OF_ITEM_TYPES; ++i)
		{
			m_random_chance_for_item_type[i] = 0;
			ItemBase[] items = get_item_base_array_of_type((ItemBase.ItemType)i);
			if (items != null)
			{
				foreach (ItemBase item in items)
				{
					m_random_chance_for_item_type[i] += item.get_percent_chance();
				}
			}
		}
	}
	
	protected ItemBase.ItemCallback[] m_item_spawned_delegate = new ItemBase.ItemCallback[(int)ItemBase.ItemType.NUM_OF_ITEM_TYPES];

	public void register_delegate_for_item_spawned(ItemBase.ItemType item_type, ItemBase.ItemCallback item_type_spawned_logic)
	{
		// Out-of-range types are ignored instead of throwing on the array index.
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
			m_item_spawned_delegate[(int)item_type] += item_type_spawned_logic;
	}
	
	public void unregister_delegate_for_item_spawned(ItemBase.ItemType item_type, ItemBase.ItemCallback item_type_spawned_logic)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
			m_item_spawned_delegate[(int)item_type] -= item_type_spawned_logic;
	}

	public void pause_spawning(bool pause)
	{
		m_spawning_paused = pause;
	}
	
	/// <summary>
	/// Only counted objects are compared against the cap in spawn_item, so excluded items never
	/// block new spawns there.
	/// </summary>
	public int get_number_of_spawns()
	{
		return (m_current_spawns - get_count_of_non_counted_items());
	}

	public int get_max_number_of_spawns()
	{
		return m_max_num_of_spawns;
	}
	
	/// <summary>
	/// Unlike spawn_item, this compares the raw m_current_spawns, including the non-counted items.
	/// </summary>
	public bool can_spawn_anything()
	{
		return !m_spawning_paused && (m_current_spawns < m_max_num_of_spawns);
	}

	public bool is_spawning_paused()
	{
		return m_spawning_paused;
	}

	public ItemBase spawn_from_prefab(ItemBase item)
	{
		if (!item)
			return null;

		return create_object(item, this.get_item_spawn_location(item.get_item_type()), get_item_spawn_parent(item.get_item_type()), true);
	}
	
	public ItemBase spawn_random_item_of_type(ItemBase.ItemType type)
	{
		return spawn_random_item_of_type(type, true, true, true);
	}

	/// <summary>
	/// The three flags switch the global cap, the per-type cap and the per-prefab limit on or off
	/// independently; they are passed straight to spawn_item.
	/// </summary>
	public ItemBase spawn_random_item_of_type(ItemBase.ItemType item_type, bool uses_spawn_limit, bool uses_type_limit, bool uses_item_limit)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
		{
			// Collects only the prefabs whose live copies are still under their own limit, so the
			// pick prefers items that can still appear.
			List<ItemBase> items = new List<ItemBase>();
			for (int i=0; i < m_spawnable_items[(int)item_type].Length; ++i)
			{
				if (get_item_count(m_spawnable_items[(int)item_type][i]) < m_spawnable_items[(int)item_type][i].get_limit())
					items.Add(m_spawnable_items[(int)item_type][i]);
			}
			
			int index = Random.Range(0, items.Count);
			// When every prefab is at its limit, Random.Range(0, 0) yields 0 and the first prefab
			// of the full array is chosen instead; spawn_item may still refuse it if
			// uses_item_limit is set.
			ItemBase random_item = (items.Count > 0) ? items[index] : m_spawnable_items[(int)item_type][index];
			// Rather than creating the chosen prefab directly, it looks the prefab up again by its
			// identifiers, so all the limit checks in spawn_item still apply.
			return spawn_item(random_item.get_item_type(), random_item.get_collection_identifier(), random_item.get_item_identifier(), uses_spawn_limit, uses_type_limit, uses_item_limit);
		}
		return null;
	}
	
	public ItemBase spawn_random_item_of_type_using_percent_chance(ItemBase.ItemType item_type, bool uses_spawn_limit = true, bool uses_type_limit = true, bool uses_item_limit = true)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
		{
			// Weighted roll: with chances 30, 50 and 20 the total is 100. A roll of 60 fails the
			// first item (60 ≥ 30) and drops to 30, which is below 50, so the second item is
			// spawned.
			int random_chance = Random.Range(0, m_random_chance_for_item_type[(int)item_type]);
			ItemBase[] items = get_item_base_array_of_type(item_type);
			if (items != null)
			{
				foreach (ItemBase item in items)
				{
					// A prefab already at its limit has its share subtracted and is skipped, so
					// its roll range falls through to the next prefab. If no later prefab catches
					// the roll, null is returned.
					if ((random_chance < item.get_percent_chance()) && (get_item_count(item) < item.get_limit()))
						return spawn_item(item.get_item_type(), item.get_collection_identifier(), item.get_item_identifier(), uses_spawn_limit, uses_type_limit, uses_item_limit);
					else
						random_chance -= item.get_percent_chance();
				}
			}
		}	
		return null;
	}

	public void reset_object_position(GameObject game_object)
	{
		// Clears kinematic mode and velocity before moving the object, so it drops from the
		// ITEM_NONE spawn point with no leftover motion.
		game_object.rigidbody.isKinematic = false;
		game_object.rigidbody.velocity = Vector3.zero;
		game_object.transform.position = this.get_item_spawn_location(ItemBase.ItemType.ITEM_NONE);
	}

	public ItemBase spawn_item(ItemBase.ItemType item_type, int identifier, bool uses_spawn_limit = true, bool uses_type_limit = false, bool uses_item_limit = false)
	{
		// Passes -1 as the collection id, which is the value load_from_file also uses for types
		// without collections.
		return spawn_item(item_type, -1, identifier, uses_spawn_limit, uses_type_limit, uses_item_limit);
	}

	public ItemBase spawn_item(ItemBase.ItemType item_type, int collection_identifier, int item_identifier, bool uses_spawn_limit = true, bool uses_type_limit = false, bool uses_item_limit = false)
	{
		// The checks run in order: global cap, per-type cap, valid type, prefab lookup, per-prefab
		// limit. Failing either of the first two returns null silently; the later failures log a
		// warning.
		if (!uses_spawn_limit || get_number_of_spawns() < m_max_num_of_spawns)
		{
			if (!uses_type_limit || can_spawn_item_of_type(item_type))
			{
				if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
				{
					ItemBase item_base = find_item_base_in_array(item_type, collection_identifier, item_identifier);
					if (item_base != null)
					{
						if (!uses_item_limit || get_item_count(item_base) < item_base.get_limit())
							return create_object(item_base, this.get_item_spawn_location(item_type), this.get_item_spawn_parent(item_type), true);
						else
							Debug.LogWarning("Item limit reached");
					}
				}
				// Reached also after the "Item limit reached" warning, so that case logs both
				// messages.
				Debug.LogWarning("Item not found: "+item_type+" ("+collection_identifier + ", "+ item_identifier + ")");
			}
		}
		return null;
	}

	protected ItemBase create_object(ItemBase item, Vector3 location, bool increment_total)
	{
		// Parents the new object to the spawner itself.
		return create_object(item, location, this.gameObject, increment_total);
	}
	
	protected ItemBase create_object(ItemBase item, Vector3 location, GameObject object_parent, bool increment_total)
	{
		return create_object(item, location, Quaternion.identity, object_parent, increment_total);
	}

	protected ItemBase create_object(ItemBase item, Vector3 location, Quaternion rotation, GameObject object_parent, bool increment_total)
	{
		// A null parent returns null without instantiating or touching any counter.
		if (object_parent != null)
		{
			GameObject new_object = (GameObject)Instantiate((Object)(item.gameObject));
			
			ItemBase item_base = new_object.GetComponent<ItemBase>();
			
			// Since not all the spawnable objects are parsed, the center of gravity is off.  Add the center of mass
			Vector3 center_mass = new_object.transform.localPosition;
			
			new_object.transform.parent = object_parent.transform;
			// The location is treated as local to object_parent, offset by the prefab's own local
			// position.
			new_object.transform.localPosition = location + center_mass;
			new_object.transform.rotation = rotation;
			
			// m_current_spawns rises even for types outside the valid range, but only valid types
			// are tracked in the list, counted per type and announced to the callbacks.
			++m_current_spawns;
			if (increment_total)
				++m_total_number_of_spawns;
			
			// Adding to array to keep track of what is on the field
			if (MathHelper.within((int)item.get_item_type(), 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
			{
				++m_spawnable_item_count[(int)item.get_item_type()];
				// The item is added to the list and initialised before the callbacks run, so any
				// callback already sees it counted and tracked.
				this.init_item_base(m_instantiated_objects.AddLast(item_base), item_base);
				
				if (m_item_spawned_delegate[(int)item.get_item_type()] != null)
					m_item_spawned_delegate[(int)item.get_item_type()](item_base);				
			}
			
			return item_base;
		}
		return null;
	}
	
	protected ItemBase find_item_base_in_array(ItemBase.ItemType item_type, int collection_id, int item_id)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
		{
			// Types with collections match on collection and item id together; other types match
			// on the item id alone.
			if (this.does_item_type_use_collection_id(item_type))
			{
				foreach (ItemBase item in m_spawnable_items[(int)item_type])
				{
					if (item.is_correct_item(item_type, collection_id, item_id))
					{
						return item;
					}
				}
			}
			else
			{
				foreach (ItemBase item in m_spawnable_items[(int)item_type])
				{
					if (item.is_correct_item(item_type, item_id))
					{
						return item;
					}
				}
			}
		}
		return null;
	}
	
	public bool can_spawn_item_of_type(ItemBase.ItemType item_type)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
		{
			return (m_spawnable_item_count[(int)item_type] < m_max_item_count[(int)item_type]);
		}
		
		Debug.LogError("SpawnerBase::can_spawn_item_of_type - No objects of type: "+item_type);	
		return false;
	}
	
	public ItemBase[] get_item_base_array_of_type(ItemBase.ItemType item_type)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
			return m_spawnable_items[(int)item_type];
		
		return null;
	}
	
	/// <summary>
	/// Requires an item created by create_object; its node removes it from the list, and the
	/// counters are lowered to match. Pass destroy = false to keep the GameObject while dropping
	/// its tracking.
	/// </summary>
	public void destroy_object(ItemBase item, bool destroy)
	{
		m_instantiated_objects.Remove(item.get_node_reference());
		
		if (MathHelper.within((int)item.get_item_type(), 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
			--m_spawnable_item_count[(int)item.get_item_type()];
		
		--m_current_spawns;
		
		if (destroy)
			Object.Destroy(item.gameObject);
	}

	protected static string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}
	
	public void save_instance_data(int scene_number)
	{
		// Save level information
		SaveSystem.SetInt("SB::total_spawns", m_total_number_of_spawns);
		
		save_to_file(scene_number);
	}
	
	public void load_instance_data(int scene_number)
	{
		// Load level information
		m_total_number_of_spawns = SaveSystem.GetInt("SB::total_spawns", m_total_number_of_spawns);
		
		load_from_file(scene_number);
	}
	
	protected virtual void save_to_file(int scene_number)
	{
		// One file per scene number under Application.persistentDataPath, for example save3.dat
		// for scene 3.
		string path_string = GetDocumentsPath() + "/save"+scene_number+".dat";
		
		// Check if file exists
		if (File.Exists(path_string))
		{
			File.Delete(path_string);
		}
		
		BinaryWriter bin_file = new BinaryWriter(File.Create(path_string));
		       
		// Write version number
		bin_file.Write(FILE_VERSION_NUMBER);
		
		// Save total objects
		int total_objects = m_instantiated_objects.Count;

		bin_file.Write(total_objects);

		// Save Each object
		foreach (ItemBase item in m_instantiated_objects)
		{
			// Unity's bool conversion is false for destroyed objects still in the list, so they
			// write nothing.
			if ((bool)item)
			{
				bin_file.Write((int)item.get_item_type());
				if (this.does_item_type_use_collection_id(item.get_item_type()))
					bin_file.Write(item.get_collection_identifier());
				bin_file.Write(item.get_item_identifier());
				
				// World position is saved and is reapplied as a world position on load, after
				// create_object.
				bin_file.Write(item.transform.position.x);
				bin_file.Write(item.transform.position.y);
				bin_file.Write(item.transform.position.z);
				item.save_game_specific_data(bin_file);
			}
		}
		
		bin_file.Close();
	}
	
	protected virtual void load_from_file(int scene_number)
	{
		string path_string = GetDocumentsPath() + "/save"+scene_number+".dat";
		if (!File.Exists(path_string)) 
		{
			return;
		}
		
		BinaryReader bin_file = null;
		try
		{
		    bin_file = new BinaryReader(File.Open(path_string, FileMode.Open));

			// Get the version number
			int version_number = bin_file.ReadInt32();

			// Check version number
			if (version_number != FILE_VERSION_NUMBER)
			{
				bin_file.Close();
				return;
			}
			
			// Get total objects
			int total_objects = bin_file.ReadInt32();
			
			for (int i=0; i<total_objects; ++i)
			{
				ItemBase.ItemType item_type = (ItemBase.ItemType)bin_file.ReadInt32();
				int collection_id;
				// Must mirror the writer exactly; a collection id is present only for types where
				// does_item_type_use_collection_id is true.
				if (this.does_item_type_use_collection_id(item_type))
					collection_id = bin_file.ReadInt32();
				else
					collection_id = -1;
				int item_id = bin_file.ReadInt32();
				
				Vector3 object_pos;
				object_pos.x = bin_file.ReadSingle();
				object_pos.y = bin_file.ReadSingle();
				object_pos.z = bin_file.ReadSingle();
				
				if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.NUM_OF_ITEM_TYPES))
				{
					foreach (ItemBase item in m_spawnable_items[(int)item_type])
					{
						if (item.is_correct_item(item_type, collection_id, item_id))
						{
							// false keeps reloaded objects from adding to
							// m_total_number_of_spawns, which is restored separately from
							// SaveSystem.
							ItemBase new_item = this.create_object(item, object_pos, false);
							
							if (new_item)
							{
								new_item.transform.position = object_pos;
								// The item reads its own trailing data here, in the same order
								// that save_game_specific_data wrote it.
								new_item.load_game_specific_data(bin_file);
							}
							else
								Debug.LogError ("Couldn't find ItemBase Script on object just created");
							break;
						}	
					}
				}
				else
				{
					Debug.LogError ("Error Loading from file");	
					// Setting i to total_objects also ends the outer loop, since break only leaves
					// the inner if/else path; reading stops at the first invalid type.
					i = total_objects;
					break;
				}
			}
			
			bin_file.Close();
		}
		catch (System.Exception e)
		{
			// Read errors, such as a truncated file, are logged as warnings; any objects already
			// created before the error stay in the scene.
			Debug.LogWarning(e.ToString());
		}
		finally
		{
			// Closes the reader on every path, including after an exception.
			if (bin_file != null)
				bin_file.Close();
		}
	}
	
	public bool is_item_in_scene(ItemBase item_base)
	{
		if (item_base)
		{
			foreach (ItemBase item in m_instantiated_objects)
			{
				// Destroyed entries are skipped by the Unity null test before the match.
				if (item && item_base.is_correct_item(item))
				{
					return true;
				}
			}			
		}
		return false;
	}
	
	public int get_total_number_of_spawns()
	{
		return m_total_number_of_spawns;
	}
	
	/// <summary>
	/// A linear scan over every live object; this runs once per prefab inside the random-pick
	/// loops.
	/// </summary>
	public int get_item_count(ItemBase item_to_count)
	{
		int count = 0;
		foreach (ItemBase item in m_instantiated_objects)
		{
			if (item_to_count.is_correct_item(item))
			{
				++count;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Counts live items carrying a component of the given type anywhere the GetComponent call
	/// finds it on the item's object.
	/// </summary>
	public int get_item_count_by_bonus_type<BonusType>() where BonusType : Component
	{
		int count = 0;
		foreach(ItemBase item in m_instantiated_objects)
		{
			if(item.GetComponent<BonusType>() != null)
			{
				++count;
			}
		}
		return count;
	}
	
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius) {
		cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, 0.0f, ForceMode.Force);
	}
	
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
		cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
	}
	
	/// <summary>
	/// Objects without a rigidbody, or already destroyed, are skipped.
	/// </summary>
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
		foreach(ItemBase item in m_instantiated_objects)
		{
			if(item && item.rigidbody) {
				item.rigidbody.AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, mode);
			}
		}
	}
	
	public void set_all_objects_interactive(bool interactive)
	{
		foreach(ItemBase item in m_instantiated_objects)
		{
			// Non-interactive items are frozen: kinematic, with gravity off, and not redeemable.
			item.rigidbody.isKinematic	= !interactive;
			item.rigidbody.useGravity	= interactive;
			item.set_can_be_redeemed(interactive);
		}
	}
	
	/// <summary>
	/// The default spawns at the parent's local origin; subclasses override this per type.
	/// </summary>
	protected virtual Vector3 get_item_spawn_location(ItemBase.ItemType item_type)
	{
		return Vector3.zero;
	}

	protected virtual GameObject get_item_spawn_parent(ItemBase.ItemType item_type)
	{
		return this.gameObject;
	}

    public virtual void pause_game_object_simulation(bool pause)
    {
    }

    public virtual void hide_game_objects(bool hide)
    {
    }

	/// <summary>
	/// Same path as spawn_from_prefab, without the null check and without returning the item.
	/// </summary>
	public void DEBUG_create_object(ItemBase item)
	{
		this.create_object(item, this.get_item_spawn_location(item.get_item_type()), this.get_item_spawn_parent(item.get_item_type()), true);
	}
}
