/*
 * Holds what every collectible item shares: its editor-set type and identifiers, spawn tuning
 * values and the linked-list node it is stored in, which init or set_reference assigns.
 * is_correct_item compares items by type and identifiers. ItemDescription carries the same key,
 * saves it under a string prefix and compares it. scale_over_time is a coroutine that a later call
 * can retarget while it runs. resolve_object, which subclasses override, hands the item to the
 * spawner singleton according to its destruction behavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ItemBase : MonoBehaviour
{
    /// <summary>
    /// The member order matters: resolve_object sends every value below DO_NOTHING to the spawner,
    /// so DO_NOTHING must stay last.
    /// </summary>
    public enum DestroyBehavior
    {
        DESTROY_ON_COLLECTION,
        REMOVE_FROM_SPAWNER,
        DO_NOTHING
    }
    
    public enum ItemType
    {
        /// <summary>
        /// The -1 sentinel lets the real types start at 0, so NUM_OF_ITEM_TYPES equals the count of
        /// real types, 4.
        /// </summary>
        ITEM_NONE = -1,

        ITEM_CURRENCY,
        ITEM_PRIZE,
        ITEM_BONUS,
        ITEM_PUZZLE,

        //Used to track the size of the enum
        NUM_OF_ITEM_TYPES
    }

    //------------------------------
    [SerializeField]protected ItemType  m_item_type         = ItemType.ITEM_NONE;
    //------------------------------
    [SerializeField]protected int       m_collection_identifier = -1;
    [SerializeField]protected int       m_item_identifier       = -1;
    [SerializeField]protected int       m_xp_value              = 1;
    [SerializeField]protected int       m_percent_chance        = 100;
    [SerializeField]protected int       m_limit                 = 5;

    [SerializeField]    protected DestroyBehavior   m_destruction_behavior;

    [SerializeField]    protected bool              m_does_not_spawn_normally;
    [SerializeField]    protected bool              m_bad_effect_item;

    [SerializeField]    protected GameBase.GameVersion  m_version_specific_spawn;

    protected LinkedListNode<ItemBase>  m_node_ref;

    protected Quaternion    m_initial_rotation  = Quaternion.Euler(-90.0f,200.0f,0.0f);
    /// <summary>
    /// Captured from the transform in init, so it holds whatever scale the item had when it was
    /// first initialised.
    /// </summary>
    protected Vector3       m_original_scale;

    protected bool          m_can_be_redeemed   = true;
    private float           m_scale_over_time_duration  = 1.0f;
    private Vector3         m_scale_over_time_end       = Vector3.one;
    /// <summary>
    /// These flags are shared between overlapping scale_over_time calls: a running call reads the
    /// reset flag and the new target that a later call stores.
    /// </summary>
    private bool            m_scale_over_time_running;
    private bool            m_scale_over_time_reset;
    private bool            m_scaling_canceled;

    //-----------------------------------------

    public delegate void ItemCallback(ItemBase item);

    //-----------------------------------------

    private static event ItemCallback s_item_acquired = null;

    public static void register_item_acquired_handler(ItemCallback cb)
    {
        // Because the event is static, a handler added here is shared by every item and stays
        // attached until the matching unregister call removes it.
        s_item_acquired += cb;
    }

    public static void unregister_item_acquired_handler(ItemCallback cb)
    {
        s_item_acquired -= cb;
    }


    /// <summary>
    /// Must run before the item is used, because it records the list node and snapshots the current
    /// local scale.
    /// </summary>
    public void init(LinkedListNode<ItemBase> nref) 
    {
        m_node_ref = nref;
        m_original_scale = transform.localScale;
    }

    public bool     is_correct_item(ItemBase other_item)            { return m_item_type == other_item.get_item_type() &&
                                                                             m_collection_identifier == other_item.get_collection_identifier() &&
                                                                             m_item_identifier == other_item.get_item_identifier(); }

    /// <summary>
    /// Unlike the other overloads, this one ignores the collection identifier, so items with the
    /// same type and item id match across collections.
    /// </summary>
    public bool     is_correct_item(ItemType item_type, int item_id){ return m_item_type == item_type &&
                                                                             m_item_identifier == item_id; }

    public bool     is_correct_item(ItemType item_type, int collection_id, int item_id)     { return m_item_type == item_type &&
                                                                                                     m_collection_identifier == collection_id &&
                                                                                                     m_item_identifier == item_id; }


    public GameBase.GameVersion get_game_spawn_version()            { return m_version_specific_spawn; }
    public LinkedListNode<ItemBase> get_node_reference()            { return m_node_ref; }

    public ItemType         get_item_type()                         { return m_item_type; }
    public int              get_collection_identifier()             { return m_collection_identifier; }
    public int              get_item_identifier()                   { return m_item_identifier; }
    public int              get_xp_value()                          { return m_xp_value; }
    public int              get_percent_chance()                    { return m_percent_chance; }
    public int              get_limit()                             { return m_limit; }

    public bool             does_not_spawn_normally()               { return m_does_not_spawn_normally; }
    public bool             is_bad_effect_item()                    { return m_bad_effect_item; }

    public abstract bool    can_be_collected();

    public virtual void     save_game_specific_data(System.IO.BinaryWriter writer)  {}
    public virtual void     load_game_specific_data(System.IO.BinaryReader reader)  {}

    public void             set_reference(LinkedListNode<ItemBase> nref) { m_node_ref = nref; }

    /// <summary>
    /// If a scale is already running, a second call only stores the new target and duration, raises
    /// the reset flag and exits. The running loop picks these up after its next frame and restarts
    /// from the current scale with t at 0. Example: a duration of 0.5 gives an inverse of 2, so t
    /// reaches 1 after about 0.5 s of accumulated real delta time.
    /// </summary>
    protected IEnumerator scale_over_time(Vector3 end, float duration)
    {

        if(m_scale_over_time_running) 
        {
            m_scale_over_time_reset    = true;
            m_scale_over_time_duration = duration;
            m_scale_over_time_end      = end;
            
            yield break;
        }
        
        m_scale_over_time_running  = true;
        m_scale_over_time_duration = duration;
        m_scale_over_time_end      = end;
        
        Vector3     start               = transform.localScale;
        float       inverse_scale_duration  = 1.0f/m_scale_over_time_duration;
        float       t                   = 0.0f;
                
        while(t < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            
            // A set cancel flag ends the loop early and leaves the scale where the last frame put
            // it; the flags are cleared below so the next call starts fresh.
            if(m_scaling_canceled)
            {
                break;
            }
            
            if(m_scale_over_time_reset)
            {
                m_scale_over_time_reset = false;
                start = transform.localScale;
                t     = 0.0f;
            }
            
            // The lerp runs before t advances, so the first frame after the start applies t = 0.
            transform.localScale = Vector3.Lerp(start, m_scale_over_time_end, t );
            t += (GameBase.get_real_delta_time() * inverse_scale_duration );
        }
        
        m_scaling_canceled          = false;
        m_scale_over_time_running   = false;
    }

    /// <summary>
    /// Marks the item unredeemable. For DESTROY_ON_COLLECTION it calls the spawner with true, for
    /// REMOVE_FROM_SPAWNER with false, and for DO_NOTHING it makes no spawner call.
    /// </summary>
    public virtual void resolve_object(bool wait)
    {
        m_can_be_redeemed = false;
        if(m_destruction_behavior < DestroyBehavior.DO_NOTHING)
        {
            SpawnerBase.get_instance().destroy_object(this, m_destruction_behavior != DestroyBehavior.REMOVE_FROM_SPAWNER);
        }
    }

    public void set_destruction_behavior(DestroyBehavior behavior)              { m_destruction_behavior = behavior; }
    public DestroyBehavior get_destruction_behavior()                           { return m_destruction_behavior; }

    public void set_can_be_redeemed(bool can_be_redeemed)                       { m_can_be_redeemed = can_be_redeemed; }

    //---------------------------------------------------
    //This item description works for items that come from a collection set
    public class ItemDescription
    {
        public ItemType     item_type = ItemType.ITEM_NONE;
        public int          collection_identifier;
        public int          item_identifier;
        /// <summary>
        /// When it is true on the description whose Equals is called, only the item type is
        /// compared; it is neither saved nor loaded.
        /// </summary>
        public bool         block_type;

        public ItemDescription(){}

        /// <summary>
        /// Writes three ints under the prefix with the _type, _cid and _itid suffixes, so
        /// load_instance_data must be given the same prefix.
        /// </summary>
        public void         save_instance_data(string save_string)
        {
            SaveSystem.SetInt   (save_string+"_type",   (int)item_type);
            SaveSystem.SetInt   (save_string+"_cid",    collection_identifier);
            SaveSystem.SetInt   (save_string+"_itid",   item_identifier);
        }

        /// <summary>
        /// The current field values serve as defaults, so a missing key leaves that field
        /// unchanged.
        /// </summary>
        public void         load_instance_data(string save_string)
        {
            item_type               = (ItemType)SaveSystem.GetInt (save_string+"_type", (int)item_type  );
            collection_identifier   =           SaveSystem.GetInt (save_string+"_cid",  collection_identifier);
            item_identifier         =           SaveSystem.GetInt (save_string+"_itid", item_identifier );
        }

        public override bool Equals(object obj)                 { return Equals((ItemDescription) obj); }

        public bool Equals(ItemDescription other)
        {
            if(block_type)
                return item_type == other.item_type;
                
            return (item_type == other.item_type && 
                    collection_identifier == other.collection_identifier && 
                    item_identifier == other.item_identifier);
        }

        /// <summary>
        /// Packs the type into the high bits, the collection id from bit 12 up and the item id into
        /// the low bits. Example: ITEM_PRIZE (1), collection 2, item 3 gives 16777216 + 8192 + 3 =
        /// 16785411.
        /// </summary>
        public override int GetHashCode()
        {
            return (((int)item_type<<24) + (collection_identifier<<12) + (item_identifier)).GetHashCode();
        }
    }


}
