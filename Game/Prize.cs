using UnityEngine;

/// <summary>
/// Holds information about a single prize to be placed in a Prize Line (or CollectionSet).
/// </summary>
public class Prize : MonoBehaviour
{
    [SerializeField]
    private CollectionSetManager.RarityTypes m_rarity;

    [SerializeField]
    private string m_name = "Default Prize Name";

    [SerializeField]
    private string m_description = "Default Prize Description";

    [SerializeField]
    private ItemBase m_item_base;

    private CollectionSet m_parent_collection;

    private int m_prize_index;
    private float m_current_chance;
    private int m_num_collected = 0;
    private int m_total_ever_collected = 0;

    private event GameBase.IntValueChangedDelegate m_num_collected_changed;

    /// <summary>
    /// Initializes values in this class, should only be called once.
    /// </summary>
    /// <param name="parent_collection_set">a reference to the parent CollectionSet</param>
    public void init(CollectionSet parent_collection_set)
    {
        // The prize index equals its rarity value, so save keys are unique only if a set has one
        // prize per rarity.
        m_prize_index = (int)m_rarity;
        m_parent_collection = parent_collection_set;
    }

    public int get_num_collected()
    {
        return m_num_collected;
    }

    public int get_total_ever_collected()
    {
        return m_total_ever_collected;
    }

    public float get_current_chance()
    {
        return m_current_chance;
    }

    public void set_current_chance(float chance)
    {
        m_current_chance = chance;
    }

    /// <summary>
    /// Register a handler for a change to the number of this prize that have been collected.
    /// </summary>
    public void register_num_collected_changed_handler(GameBase.IntValueChangedDelegate handler)
    {
        m_num_collected_changed += handler;
    }

    /// <summary>
    /// Adds the number of prizes collected to our running total.
    /// WARNING - PLEASE DO NOT CALL THIS WITH NEGATIVES!!!!  IF FUNCTIONALITY IS NEEDED TO REMOVE PLEASE DO SO IN A NEW FUNCTION.
    /// </summary>
    /// <param name="increment_number">A positive number to be added to this prize.</param>
    /// <param name="wait">Whether to wait for any celebration animations to finish before proceeding.</param>
    public void increment_num_collected(int increment_number, bool wait)
    {
        // a negative number here has a lot of other behaviors that need dissecting before allowing it to reduce prizes colelcted
        if (increment_number > 0)
        {
            m_num_collected += increment_number;
            // The current count can be lowered by trade-ins, but the lifetime total only ever
            // grows. The lifetime total drives spawn weighting.
            m_total_ever_collected += increment_number;

            if (m_num_collected_changed != null)
            {
                m_num_collected_changed(m_num_collected);
            }

            // The parent must be set by init before any increment, or this throws.
            m_parent_collection.refresh_tier(wait);

            // Each change is saved right away using the current scene's keys.
            save_instance_data(GameBase.get_scene_number_static());
        }
    }

    public void decrement_num_collected(int decrement_number)
    {
        if (decrement_number > 0)
        {
            m_num_collected -= decrement_number;

            // Clamped so that trading more than is held cannot make the count negative. The
            // lifetime total is left unchanged.
            m_num_collected = Mathf.Max(0, m_num_collected);

            if (m_num_collected_changed != null)
            {
                m_num_collected_changed(m_num_collected);
            }
            m_parent_collection.refresh_tier(false);

            save_instance_data(GameBase.get_scene_number_static());
        }
    }

    /// <summary>
    /// Returns this prize rarity type.
    /// </summary>
    public CollectionSetManager.RarityTypes get_rarity_type()
    {
        return m_rarity;
    }

    /// <summary>
    /// Returns the display name of this prize.
    /// </summary>
    public string get_name()
    {
        return m_name;
    }

    public ItemBase get_item()
    {
        return m_item_base;
    }

    public string get_prize_description()
    {
        return m_description;
    }

    /// <summary>
    /// Returns the id of this prize's parent collection set.
    /// </summary>
    public int get_collection_id()
    {
        return m_parent_collection.get_identifier();
    }

    public CollectionSet get_collection_set()
    {
        return m_parent_collection;
    }

    public int get_index_in_collection_set()
    {
        return m_prize_index;
    }

    public void load_instance_data(int scene_number)
    {
        // The key is built from scene number, set internal name and rarity index. Renaming a set's
        // internal name orphans its saved counts.
        m_num_collected = SaveSystem.GetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::m_num", 0);
        m_total_ever_collected = SaveSystem.GetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::tot", 0);
    }

    public void save_instance_data(int scene_number)
    {
        SaveSystem.SetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::m_num", m_num_collected);
        SaveSystem.SetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::tot", m_total_ever_collected);
    }
}
