/*
 * Shows a modal screen for trading in single copies of one prize from a collection set.
 * show_screen stores the set and prize, clones the prize icon under an anchor and calls
 * set_up_screen, which uses the prize's collected count to switch the button, texts and sprites
 * between the tradable and untradable states. display_confirm either opens a confirmation screen
 * when exactly one copy is left or trades at once. trade_in removes one copy through the set,
 * pulses the count text, refreshes the screen, and dismisses it when the count reaches zero.
 * m_screen_active gates show_screen and OnEnable, and init should run first so the count text's
 * authored scale is captured.
 */
using UnityEngine;
using System.Collections;

public class PrizeTradeInScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds for each half of the count pulse: the text grows for this long, then shrinks for
    /// this long, so 0.25 gives about half a second in all.
    /// </summary>
    private const float c_time_to_pulse = 0.25f;

    [SerializeField] PackedSprite m_number_tab;
    [SerializeField] TextMesh m_number_text_mesh;
    [SerializeField] TextMesh m_description_text_mesh;
    [SerializeField] UIButton m_trade_in_button;
    [SerializeField] GameObject m_prize_icon_location;
    [SerializeField] GameObject m_trade_in_icon_location;
    [SerializeField] string m_can_trade_in_message = "do you wish to\ntrade in?";
    [SerializeField] string m_cannot_trade_in_message = "No Prize to\ntrade in";
    [SerializeField] TextMesh m_number_to_trade_in_text_mesh;
    [SerializeField] TextMesh m_reward_text_mesh;
    [SerializeField] PackedSprite m_number_to_trade_in_packed_sprite;
    
	[SerializeField] AudioSource m_button_ok_sound;
	[SerializeField] AudioSource m_button_purchase_sound;
	
    [SerializeField] GameObject m_confirmation_screen;

    Prize m_prize;
    CollectionSet m_collection_set;
    /// <summary>
    /// Ignores repeat calls to show_screen while set, and lets OnEnable re-hide the object whenever
    /// it is enabled without going through show_screen.
    /// </summary>
    bool m_screen_active = false;
    GameObject m_prize_icon;
    /// <summary>
    /// Reward for one prize, refreshed by set_up_screen from CollectionSetManager; it stays at its
    /// last value if the manager or the reward text is missing.
    /// </summary>
    int m_trade_in_value_per_prize = 0;

    /// <summary>
    /// Base scale of the count text. The pulse animates away from it and back, and set_up_screen
    /// restores it; it stays Vector3.one if init never ran.
    /// </summary>
    private Vector3 m_number_text_mesh_scale = Vector3.one;
    /// <summary>
    /// Names for the metrics event, indexed by the prize item's identifier in trade_in.
    /// </summary>
    private string[] rarity = new string[4]{"VeryCommon", "Common", "Uncommon", "Rare"};

    // Use this for initialization
    public void init()
    {
        // Starts the screen closed, with the flag cleared and the confirmation hidden.
        dismiss_screen();
        hide_confirm();
        if(m_number_text_mesh)
        {
            m_number_text_mesh_scale = m_number_text_mesh.transform.localScale;
        }
    }

    public void show_screen(CollectionSet collection_set, Prize prize, GameObject prize_icon)
    {
        // While the screen is open, a second call is ignored, so the first prize and icon stay.
        if(!m_screen_active)
        {
            m_screen_active = true;
            gameObject.SetActiveRecursively(true);
            m_collection_set = collection_set;
            m_prize = prize;
            if (prize_icon)
            {
                // The icon is a clone, so the caller's object is not reparented. dismiss_screen
                // destroys this clone.
                m_prize_icon = (GameObject)GameObject.Instantiate(prize_icon);
                m_prize_icon.transform.parent = m_prize_icon_location.transform;
                m_prize_icon.transform.localPosition = Vector3.back*0.5f;
                m_prize_icon.transform.localScale = Vector3.one;
            }
            set_up_screen();
        }
    }

    void set_up_screen()
    {
        if (m_prize)
        {
            // At least one copy gives the tradable state. Each trade removes exactly one copy, so
            // the amount shown is always 1.
            if (m_prize.get_num_collected() > 0)
            {
                if (m_number_to_trade_in_text_mesh)
                {
                    m_number_to_trade_in_text_mesh.text = "1";
                }
                if (m_number_tab)
                {
                    m_number_tab.PlayAnim(0);
                }
                if (m_trade_in_button)
                {
                    m_trade_in_button.controlIsEnabled = true;
                }
                if (m_description_text_mesh)
                {
                    m_description_text_mesh.text = m_can_trade_in_message;
                }
                if (m_number_to_trade_in_packed_sprite)
                {
                    // Animation 0 marks that this trade would use the last copy. With more copies
                    // the sprite goes static.
                    if (m_prize.get_num_collected() == 1)
                    {
                        m_number_to_trade_in_packed_sprite.PlayAnim(0);
                    }
                    else
                    {
                        m_number_to_trade_in_packed_sprite.RevertToStatic();
                    }
                }
            }
            else
            {
                // Zero copies: the button is disabled, the cannot-trade message is shown and the
                // sprite plays animation 1.
                if (m_number_to_trade_in_text_mesh)
                {
                    m_number_to_trade_in_text_mesh.text = "0";
                }
                if (m_number_tab)
                {
                    m_number_tab.RevertToStatic();
                }
                if (m_trade_in_button)
                {
                    m_trade_in_button.controlIsEnabled = false;
                }
                if (m_description_text_mesh)
                {
                    m_description_text_mesh.text = m_cannot_trade_in_message;
                }
                if (m_number_to_trade_in_packed_sprite)
                {
                    m_number_to_trade_in_packed_sprite.PlayAnim(1);
                }
            }
            if (m_number_text_mesh)
            {
                // Restores the base scale before writing the count, so the count text starts at
                // normal size. For example, 3 copies shows "3".
                m_number_text_mesh.transform.localScale = m_number_text_mesh_scale;
                m_number_text_mesh.text = m_prize.get_num_collected().ToString();
            }

            CollectionSetManager manager = CollectionSetManager.get_instance();
            if(manager && m_reward_text_mesh)
            {
                // The value depends only on the prize's rarity type, as the manager reports it.
                m_trade_in_value_per_prize = manager.get_prize_trade_in_value(m_prize.get_rarity_type());
                m_reward_text_mesh.text = m_trade_in_value_per_prize.ToString();
            }
        }
    }

    public void display_confirm()
    {
        // With exactly one copy, only the confirmation screen opens, with the ok sound. If the
        // confirmation screen is not assigned, nothing happens. Any other count plays the purchase
        // sound and trades straight away; with zero copies, trade_in only logs and dismisses.
        if (m_prize && m_prize.get_num_collected() == 1)
        {
            if (m_confirmation_screen)
            {
				if(m_button_ok_sound != null)
				{
					m_button_ok_sound.Play();
				}
                m_confirmation_screen.SetActiveRecursively(true);
            }
        }
        else
        {
			if(m_button_purchase_sound != null)
			{
				m_button_purchase_sound.Play();
			}
            trade_in();
        }
    }

    public void hide_confirm()
    {
        if (m_confirmation_screen)
        {
            m_confirmation_screen.SetActiveRecursively(false);
        }
    }

    public void trade_in()
    {
        if (m_prize)
        {
			string rarity_string = string.Empty;
			// The rarity name stays empty unless the identifier passes the range check, so the
			// event may log an empty rarity.
			if(MathHelper.within(m_prize.get_item().get_item_identifier(), 0, 4))
			{
				rarity_string = rarity[m_prize.get_item().get_item_identifier()];
			}
			MetricsManager.log_event_with_parameters("Prize::Trade", "Rarity", rarity_string, "Name", m_prize.get_name());
            if (m_prize.get_num_collected() > 0)
            {
                // Removes one copy of this rarity from the set. The count text is pulsed and the
                // screen refreshed, so its values change to the new count.
                m_collection_set.trade_in_prize(m_prize.get_rarity_type(), 1);
                StartCoroutine(pulse_number_text_mesh());
                set_up_screen();
            }
            // Checked after the trade, so the last copy closes the screen. For example, 1 copy is
            // traded, leaving 0, and the screen is dismissed.
            if (m_prize.get_num_collected() == 0)
            {
                dismiss_screen();
            }
        }
    }

    public void dismiss_screen()
    {
        if (m_prize_icon)
        {
            Destroy(m_prize_icon);
            m_prize_icon = null;
        }
        // Clearing the flag before deactivating lets the next show_screen run.
        m_screen_active = false;
        gameObject.SetActiveRecursively(false);
        // Also hides the confirmation, so the next show starts without it.
        hide_confirm();
    }

    public bool is_screen_active()
    {
        return m_screen_active;
    }

    public void OnEnable()
    {
        // Only in play mode. An enable that does not come from show_screen turns the object
        // straight back off.
        if (Application.isPlaying && !m_screen_active)
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    public IEnumerator pulse_number_text_mesh()
    {
        if(m_number_text_mesh)
        {
            // Grows to twice the base scale, then shrinks back. t rises by deltaTime/0.25 each
            // frame; at 60 fps that is about 0.067, so each half takes about 15 frames.
            Vector3 final_scale = m_number_text_mesh_scale*2.0f;
            float inverse_time = 1.0f/c_time_to_pulse;
            for(float t=0.0f;t<1.0f;t+=Time.deltaTime*inverse_time)
            {
                m_number_text_mesh.transform.localScale = Vector3.Lerp(m_number_text_mesh_scale, final_scale, t);
                yield return new WaitForEndOfFrame();
            }
            for(float t=0.0f;t<1.0f;t+=Time.deltaTime*inverse_time)
            {
                m_number_text_mesh.transform.localScale = Vector3.Lerp(final_scale, m_number_text_mesh_scale, t);
                yield return new WaitForEndOfFrame();
            }
            // Snaps to the exact base scale, because the loop exits before t reaches 1.
            m_number_text_mesh.transform.localScale = m_number_text_mesh_scale;
        }
    }
}
