/*
 * Switches the scene backdrop between background sets from the inspector, each a material for the
 * background and header objects plus prefabs instantiated with it, and remembers the chosen index
 * between sessions. One instance registers itself in Awake and is reached through get_instance.
 * switch_background destroys the current set's instances before building the new set, and index -1
 * means no set, which restores the default material. Each change saves the index, but only after
 * load_instance_data has run once, so switches made before loading don't overwrite the stored
 * value.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
    [System.Serializable]
    private class Background
    {
        //NOTE: Ensure that the first entry in the array is always the "core" of the background
        public GameObject[] background_prefabs = new GameObject[1];

        [System.NonSerialized]
        public GameObject[] instantiated_background_prefabs = null;

        public Material background_material = null;
    }


    [SerializeField]
    private GameObject m_background_object = null;
    [SerializeField]
    private GameObject m_background_header_object = null;
    [SerializeField]
    private Material m_default_background_material = null;
    [SerializeField]
    private Background[] m_backgrounds = null;
    
    //State
    private int m_current_background_index = -1;
    /// <summary>
    /// Blocks saving until the first load has finished.
    /// </summary>
    private bool m_has_loaded = false;
        
    private static BackgroundManager s_instance = null;
    public void Awake()
    {
        // A second instance logs an error and is not registered; the first one stays.
        if(!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one BackgroundManager in scene");
        }
    }

    public static BackgroundManager get_instance()
    {
        return s_instance;
    }


    /// <summary>
    /// Asking for the current index does nothing, not even a save. An index that MathHelper.within
    /// rejects, or a null entry, leaves the current background in place, but the save below still
    /// runs.
    /// </summary>
    public void switch_background(int index)
    {
        if (index != m_current_background_index)
        {
            if (index != -1)
            {
                if (MathHelper.within(index, 0, m_backgrounds.Length) && m_backgrounds[index] != null)
                {
                    //Destroy the old Background
                    destroy_background();

                    //Instantiate the new background
                    set_up_background(index);
                }
            }
            else
            {
                destroy_background();
                m_current_background_index = -1;

                if (m_background_object)
                {
                    m_background_object.renderer.material = m_default_background_material;
                }
                
                if (m_background_header_object)
                {
                    m_background_header_object.renderer.material = m_default_background_material;
                }
            }

            save_instance_data(GameBase.get_scene_number_static());
        }
    }

    /// <summary>
    /// Does not destroy the previous set; switch_background calls destroy_background before this.
    /// Applies the set's material, instantiates one copy of each prefab in order, then records the
    /// index.
    /// </summary>
    public void set_up_background(int index)
    {
        Background new_background = m_backgrounds[index];

        //Instantiate Prefabs
        new_background.instantiated_background_prefabs = new GameObject[new_background.background_prefabs.Length];

        if (m_background_object)
        {
            m_background_object.renderer.material = new_background.background_material;
        }

        if (m_background_header_object)
        {
            m_background_header_object.renderer.material = new_background.background_material;
        }
        
        int i = 0;
        foreach (GameObject prefab in new_background.background_prefabs)
        {
            new_background.instantiated_background_prefabs[i] = GameObject.Instantiate(prefab) as GameObject;
            ++i;
        }

        m_current_background_index = index;
    }

    /// <summary>
    /// Destroys the current set's instances but leaves m_current_background_index alone; callers
    /// set it afterwards.
    /// </summary>
    public void destroy_background()
    {
        //destroy the old Background

        if (m_current_background_index != -1)
        {
            Background current_background = m_backgrounds[m_current_background_index];

            foreach (GameObject instantiated_background_prefab in current_background.instantiated_background_prefabs)
            {
                GameObject.Destroy(instantiated_background_prefab);
            }

            current_background.instantiated_background_prefabs = null;
        }
    }

    public int get_current_index()
    {
        return m_current_background_index;
    }

    public void save_instance_data(int scene)
    {
        if (m_has_loaded)
        {
            SaveSystem.SetInt("BkgM::curr", m_current_background_index);
        }
    }

    public void load_instance_data(int scene)
    {
        // Falls back to the current index, so with no saved value switch_background gets the same
        // index and changes nothing.
        int loaded_index = SaveSystem.GetInt("BkgM::curr", m_current_background_index);
        switch_background(loaded_index);

        // Set after the switch, so the save that the switch triggers is skipped and loading never
        // writes back.
        m_has_loaded = true;
    }
}
