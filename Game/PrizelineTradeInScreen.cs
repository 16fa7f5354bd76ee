/*
 * Shows a modal screen that offers to trade a whole prizeline set for a reward icon. show_screen
 * clones the reward icon and each prize icon under their anchors, overlays the missing-prize
 * prefab on uncollected prizes, and enables the trade button only when the set's current_tier is
 * above zero. trade_in asks the set to trade its tier, logs a metric, hands the reward icon to
 * GameUIManager as a popup, raises m_prize_line_traded with the set's identifier, then dismisses
 * the screen. dismiss_screen destroys every remaining clone. m_screen_active works with OnEnable
 * so the object stays hidden unless opened through show_screen.
 */
using UnityEngine;

public class PrizelineTradeInScreen : MonoBehaviour
{
    /// <summary>
    /// Listeners receive the identifier of the collection set that was traded.
    /// </summary>
    public delegate void PrizelineTradedDelegate(int identifier);
    public event PrizelineTradedDelegate m_prize_line_traded;

    [SerializeField] TextMesh m_description_text_mesh;
    [SerializeField] UIButton m_trade_in_button;
    [SerializeField] string m_can_trade_in_message = "do you wish to\ntrade in prizeline\nset for:";
    [SerializeField] string m_cannot_trade_in_message = "You don't have 1\nof each prize to\ntrade set for";
    /// <summary>
    /// Anchors match prize icons by index. Icons past the last anchor are not cloned.
    /// </summary>
    [SerializeField] GameObject[] m_prize_icon_locations;
    [SerializeField] GameObject m_trade_in_icon_location;
    /// <summary>
    /// Multiplies the clone's own scale; a clone at scale 2 ends at 1.5.
    /// </summary>
    [SerializeField] float m_reward_icon_scale = 0.75f;
    [SerializeField] GameObject m_missing_prize_prefab;
    [SerializeField] Material m_tradable_text_material;
    [SerializeField] Material m_untradable_text_material;

    CollectionSet m_collection_set;
    bool m_screen_active = false;
    SpriteBase m_reward_icon;
    /// <summary>
    /// Holds one slot per passed icon. A slot stays null when its source icon is null or it has no
    /// anchor.
    /// </summary>
    GameObject[] m_prize_icons;
    // Use this for initialization
    public void init()
    {
        dismiss_screen();
    }

    public void show_screen(CollectionSet collection_set, ItemBase[] prize_icons, SpriteBase prizeline_icon)
    {
        // While the screen is open, repeat calls are ignored.
        if (!m_screen_active)
        {
            m_screen_active = true;
            gameObject.SetActiveRecursively(true);
            m_collection_set = collection_set;
            if (prizeline_icon)
            {
                m_reward_icon = (SpriteBase)GameObject.Instantiate(prizeline_icon);
                m_reward_icon.transform.parent = m_trade_in_icon_location.transform;
                // Reads the clone's local scale after reparenting, then scales it down by
                // m_reward_icon_scale.
                Vector3 local_scale = m_reward_icon.transform.localScale;
                m_reward_icon.transform.localPosition = Vector3.zero;
                m_reward_icon.transform.localScale = local_scale * m_reward_icon_scale;
            }

            if (prize_icons != null)
            {
                // Sized to the input, so check_for_missing_prizes can index slots by prize
                // position.
                m_prize_icons = new GameObject[prize_icons.Length];
                for (int i = 0; i < prize_icons.Length && i < m_prize_icon_locations.Length; ++i)
                {
                    if (prize_icons[i] == null)
                        continue;
                    m_prize_icons[i] = (GameObject)GameObject.Instantiate(prize_icons[i].gameObject);
                    m_prize_icons[i].transform.parent = m_prize_icon_locations[i].transform;
                    m_prize_icons[i].transform.localPosition = Vector3.back*0.5f;
                    m_prize_icons[i].transform.localScale = Vector3.one;
                }
                // The missing-prize check runs only when icons were passed in.
                check_for_missing_prizes(collection_set);
            }

            if (collection_set)
            {
                // Tradability here is only current_tier above zero. At zero or below, the button
                // is disabled and the cannot-trade message is shown.
                if ( collection_set.current_tier() > 0)
                {
                    if (m_trade_in_button)
                    {
                        m_trade_in_button.controlIsEnabled = true;
                        if (m_tradable_text_material)
                        {
                            // Swaps the material of the button's child text to show whether
                            // trading is possible.
                            m_trade_in_button.GetComponentInChildren<TextMesh>().renderer.material = m_tradable_text_material;
                        }
                    }
                    if (m_description_text_mesh)
                    {
                        m_description_text_mesh.text = m_can_trade_in_message;
                    }
                }
                else
                {
                    if (m_trade_in_button)
                    {
                        m_trade_in_button.controlIsEnabled = false;
                        if (m_untradable_text_material)
                        {
                            m_trade_in_button.GetComponentInChildren<TextMesh>().renderer.material = m_untradable_text_material;
                        }
                    }
                    if (m_description_text_mesh)
                    {
                        m_description_text_mesh.text = m_cannot_trade_in_message;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses +=, so each call adds a listener. Nothing here removes them.
    /// </summary>
    public void register_prizeline_traded_delegate(PrizelineTradedDelegate cb)
    {
        m_prize_line_traded += cb;
    }

    void check_for_missing_prizes(CollectionSet collection_set)
    {
        if(m_prize_icons!=null)
        {
            // Prize i maps to icon slot i. The loop expects m_prize_icons to have at least as many
            // slots as the set has prizes.
            Prize[] prizes = collection_set.get_prizes();
            for (int i = 0; i < prizes.Length; ++i)
            {
                if (prizes[i].get_num_collected() < 1 && m_prize_icons[i] != null)
                {
                    // The cross is parented to the icon clone, so destroying the clone in
                    // dismiss_screen also removes it.
                    GameObject cross = (GameObject)GameObject.Instantiate(m_missing_prize_prefab);
                    cross.transform.parent = m_prize_icons[i].transform;
                    cross.transform.localPosition = Vector3.back;
                }
            }
        }

    }

    public void trade_in()
    {
        if (m_collection_set)
        {
            m_collection_set.trade_in_tier(false);
        }
        MetricsManager.log_event_with_parameters("Prize::PrizelineTrade", "PrizelineName", m_collection_set.get_display_name());
        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if (game_ui_manager)
        {
            // Moves the icon 2 units along z before the popup takes it to the screen centre.
            m_reward_icon.gameObject.transform.localPosition += new Vector3(0.0f, 0.0f, 2.0f);
            game_ui_manager.make_object_into_popup(m_reward_icon.gameObject,
                                                    PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                                                    PopUpDescriptions.DestinationLocations.CENTER,
                                                    null, null, true, false);
            // The popup now owns the icon. Clearing the reference stops dismiss_screen from
            // destroying it.
            m_reward_icon = null;
        }
        if(m_prize_line_traded!=null)
        {
            // Raised after the trade and before dismissal, with the traded set's identifier.
            m_prize_line_traded(m_collection_set.get_identifier());
        }
        dismiss_screen();
    }

    public void dismiss_screen()
    {
        if (m_prize_icons != null)
        {
            // Destroys each prize icon clone along with any cross under it. Slots become null, but
            // the array itself is kept.
            for (int i = 0; i < m_prize_icons.Length; ++i )
            {
                if (m_prize_icons[i])
                {
                    Destroy(m_prize_icons[i]);
                    m_prize_icons[i] = null;
                }
            }
        }

        if (m_reward_icon)
        {
            Destroy(m_reward_icon.gameObject);
            m_reward_icon = null;
        }
        m_screen_active = false;
        gameObject.SetActiveRecursively(false);
    }

    public bool is_screen_active()
    {
        return m_screen_active;
    }

    public void OnEnable()
    {
        if (Application.isPlaying && !m_screen_active)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
}
