/*
 * Base for special pegs, which PeggleManager spawns, counts and removes. The manager calls the
 * type-based init. The id-based override marks the peg special and passes no pool, so destroy
 * removes the GameObject. Subclasses add behaviour in do_init_logic. Turning off routes back to
 * the manager so its type counts, cooldowns and collected delegates stay in step.
 */
using UnityEngine;

public class PeggleSpecialBase : PeggleBase
{
	/// <summary>
	/// Copied into the type's wait_to_spawn when this peg is turned off, so that many unique spawn
	/// passes skip the type.
	/// </summary>
	[SerializeField] private int m_spawn_cool_down = 0;
	protected PeggleManager.SpecialPeggleTypes m_peggle_type;
	protected PeggleBase m_parent_peggle = null;
    [SerializeField] private HelpTipManager.HelpItemTypes m_help_item_type = HelpTipManager.HelpItemTypes.NONE;
    [SerializeField] private int m_level_unlocked = 2;
    /// <summary>
    /// Relative weight in the manager's random pick; it is summed with the other unlocked weights
    /// rather than read as a percentage.
    /// </summary>
    [SerializeField] private float m_chance_to_spawn = 10;

	/// <summary>
	/// do_init_logic runs after the type is stored so overrides can read it; the help check runs
	/// only on the type's first appearance since the manager's init.
	/// </summary>
	public void init(PeggleManager.SpecialPeggleTypes peggle_type, bool first_appearance)
	{
		m_peggle_type = peggle_type;

		//do after set type
		do_init_logic();

		if(first_appearance)
		{
			do_first_init_check();
		}
	}

	public override void init(int peggle_id, PopUpManager.FontColors font_color, GameObjectPool pool)
	{
        m_special_peg = true;
		base.init(peggle_id, font_color, null);
	}

	/// <summary>
	/// The saved count is written only when the tip is actually shown, so with help tips disabled a
	/// later first appearance can still show it.
	/// </summary>
	protected void do_first_init_check()
	{
		if(m_help_item_type != HelpTipManager.HelpItemTypes.NONE)
		{
			//only auto display help message the first time
			int times_displayed = SaveSystem.GetInt(m_help_item_type + "::hlp_disp", 0);

			if(times_displayed == 0)
			{
				GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
				if(game_ui_manager != null)
				{
					if(game_ui_manager.helptips_enabled())
					{
						SaveSystem.SetInt(m_help_item_type + "::hlp_disp", 1);
						game_ui_manager.display_help_message(m_help_item_type, false);
					}
				}
			}
		}
	}

	protected virtual void do_init_logic()
	{

	}

    /// <summary>
    /// Bypasses the base destructible and m_destroyed checks. The manager finds this peg among its
    /// tracked ones, sets the type's cooldown and destroys it.
    /// </summary>
    protected override void turn_off_peggle()
    {
		PeggleManager peggle_manager = PeggleManager.get_instance();

		//show effect
		if (m_peg_disappear_effect)
		{
			ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
		}

		//ask manager to destroy
		if(peggle_manager)
		{
			peggle_manager.turn_off_peggle(this);
		}
    }

	public HelpTipManager.HelpItemTypes get_help_item_type()
	{
		return m_help_item_type;
	}

	public PeggleManager.SpecialPeggleTypes get_peggle_type()
	{
		return m_peggle_type;
	}

	public float get_chance_to_spawn()
	{
		return m_chance_to_spawn;
	}

	public int get_level_unlocked()
	{
		return m_level_unlocked;
	}

	public int get_spawn_cool_down()
	{
		return m_spawn_cool_down;
	}

	public PeggleBase get_parent()
	{
		return m_parent_peggle;
	}
}
