/*
 * When collected, this bucket hazard wipes the player's score, the score multiplier or both, as
 * m_miss_type sets. It then sends a slime popup toward the matching display. init runs a help-tip
 * check once per reset kind per session and starts a looping idle animation; activate_bonus_logic
 * stops that loop. On activation the game values are reset at once. The score and multiplier
 * displays are refreshed only in pop_up_complete, which is passed as the popup's second callback.
 */
using System.Collections;
using UnityEngine;

public class BonusItemMiss : BonusItem
{
    public enum MissType
    {
        RESET_SCORE = 0,
        RESET_MULTIPLIER = 1,
        RESET_BOTH = 2
    }

	[SerializeField]
    private MissType m_miss_type = MissType.RESET_SCORE;

	[SerializeField]
    private float m_idle_animation_interval = 10f;
	
    [SerializeField]
    private PackedSprite m_miss_sprite = null;

    [SerializeField]
    private PackedSprite m_slime_prefab = null;

    /// <summary>
    /// Shared by all instances for the life of the program. They are set whether or not a tip is
    /// actually shown, so each reset kind runs the saved-flag check at most once per session.
    /// </summary>
    private static bool s_checked_for_first_score_appearance = false;
    private static bool s_checked_for_first_multiplier_appearance = false;

    /// <summary>
    /// Cleared by stop_idle_animation. The idle loop tests it only before each wait, so the loop
    /// ends at its next wake-up.
    /// </summary>
    private bool m_play_idle_animation = true;

    public override void init(BonusManagerBase bonus_mgr)
    {
        // Without the sprite, init returns before the tip checks and before starting the idle
        // coroutine, so neither runs for this item.
        if (m_miss_sprite == null)
        {
            Debug.LogWarning("m_miss_sprite is not hooked up");
            return;
        }

        // A RESET_BOTH item passes both checks, so it can show both tips in one init.
        if (!s_checked_for_first_score_appearance && get_reset_score())
        {
            do_first_init_check(HelpTipManager.HelpItemTypes.COMBO_BREAKER);
            s_checked_for_first_score_appearance = true;
        }

        if (!s_checked_for_first_multiplier_appearance && get_reset_multiplier())
        {
            do_first_init_check(HelpTipManager.HelpItemTypes.MULTIPLIER_BREAKER);
            s_checked_for_first_multiplier_appearance = true;
        }

        StartCoroutine(idle_animation_coroutine());       
    }

    protected void do_first_init_check(HelpTipManager.HelpItemTypes help_item_type)
    {
        // The key is the enum member's name plus a fixed suffix, for example
        // "COMBO_BREAKER::hlp_disp". The default 0, used when nothing is saved, means the tip has
        // not been shown.
        int hlp_disp = SaveSystem.GetInt(help_item_type.ToString() + "::hlp_disp", 0);
        if (hlp_disp == 0)
        {
            GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if (ui_manager != null && ui_manager.helptips_enabled())
            {
                // The flag is written only when the tip is actually displayed. With no UI manager
                // or with tips disabled, a later session can still show it.
                SaveSystem.SetInt(help_item_type.ToString() + "::hlp_disp", 1);
                ui_manager.display_help_message(help_item_type, false);

                switch (help_item_type)
                {
                    case HelpTipManager.HelpItemTypes.COMBO_BREAKER:
                        MetricsManager.log_event("HelperStar::GreenSlimeTip");
                        break;
                    case HelpTipManager.HelpItemTypes.MULTIPLIER_BREAKER:
                        MetricsManager.log_event("HelperStar::PurpleSlimeTip");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// RESET_BOTH makes both getters true; RESET_SCORE and RESET_MULTIPLIER each make exactly one
    /// true.
    /// </summary>
    public bool get_reset_score()
    {
        return m_miss_type == MissType.RESET_SCORE || m_miss_type == MissType.RESET_BOTH;
    }

    public bool get_reset_multiplier()
    {
        return m_miss_type == MissType.RESET_MULTIPLIER || m_miss_type == MissType.RESET_BOTH;
    }

    protected override void activate_bonus_logic()
    {
        stop_idle_animation();
        m_miss_sprite.PlayAnim(2);
        
        // create slime
        PackedSprite slime = (PackedSprite)Instantiate(m_slime_prefab);
        // Parenting the slime to the item with a zero local offset starts it at the item's
        // position.
        slime.transform.parent = transform;
        slime.transform.localPosition = Vector3.zero;        
        
        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        if (game_paplinko)
        {
            // The game value is reset here, before the popup starts, but the number on screen
            // changes only when pop_up_complete calls the display update.
            if (get_reset_score())
            {
                game_paplinko.reset_score();
                GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                if (game_ui_manager != null)
                {
                    game_ui_manager.make_object_into_popup(slime.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                        PopUpDescriptions.DestinationLocations.SCORE_NO_SHRINK, play_splat_animation, pop_up_complete);
                }                
            }

            if (get_reset_multiplier())
            {
                game_paplinko.reset_multiplier();
                GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                if (game_ui_manager != null)
                {
                    game_ui_manager.make_object_into_popup(slime.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                        PopUpDescriptions.DestinationLocations.MULTIPLIER_NO_SHRINK, play_splat_animation, pop_up_complete);
                }
                
            }

            // Runs even without a UI manager. It passes the enum's integer value: 0, 1 or 2 for
            // RESET_SCORE, RESET_MULTIPLIER and RESET_BOTH.
            game_paplinko.miss_collected((int)m_miss_type);
        }
    }

    /// <summary>
    /// Refreshes only the displays that this item's type reset, using the same getters as
    /// activate_bonus_logic.
    /// </summary>
    private void pop_up_complete()
    {
        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        if (game_paplinko != null)
        {
            if (get_reset_score())
                game_paplinko.update_score_display();

            if (get_reset_multiplier())
                game_paplinko.update_multiplier_display();
        }
    }

    public void stop_idle_animation()
    {
        m_play_idle_animation = false;
        m_miss_sprite.StopAnim();
    }

    public void play_miss_failed_animation()
    {
        m_miss_sprite.DoAnim(1);
    }

    public void play_miss_destroyed_animation()
    {
        SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_SLIME_MELT);
        m_miss_sprite.DoAnim(3);
    }

    /// <summary>
    /// Used as the popup callback. It plays animation 0 on the popup's PackedSprite if there is
    /// one, and returns false in every case.
    /// </summary>
    public bool play_splat_animation(GameObject popup)
    {
        PackedSprite ps = popup.GetComponent<PackedSprite>();
        if (ps != null)
        {
            ps.DoAnim(0);
        }
        
        return false;
    }

    /// <summary>
    /// Replays animation 0 every m_idle_animation_interval seconds (10 by default) until
    /// m_play_idle_animation is cleared.
    /// </summary>
    public IEnumerator idle_animation_coroutine()
    {
        while (m_play_idle_animation)
        {
            m_miss_sprite.DoAnim(0);
            yield return new WaitForSeconds(m_idle_animation_interval);
        }        
    }
}
