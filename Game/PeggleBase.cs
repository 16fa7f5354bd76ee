/*
 * Implements one peg. When a ball leaves contact with it, the peg adds to the score multiplier,
 * shows score pop-ups, plays collision effects and counts the hit. A destructible peg that reaches
 * its hit limit asks the PeggleManager singleton to remove it. init stores the board slot id, an
 * optional pool and the score text colour, and starts any looping sound. The manager later calls
 * destroy, which stops the loop sound and fires the registered destroyed callbacks. destroy then
 * either resets hit state and returns the object to its pool, or destroys it outright. Subclasses
 * hook in through do_hit_logic and turn_off_peggle.
 */
using UnityEngine;

public class PeggleBase : MonoBehaviour
{
	/// <summary>
	/// Pairs a collision effect prefab with where it spawns: at the collision point in world space,
	/// or parented to the peg itself.
	/// </summary>
	[System.Serializable]
	protected class CollisionDescriptions
	{
		public enum SpawnPoint
		{
			COLLISION_CENTER,
			PEGGLE
		};
		public SpawnPoint m_spawn_point;
		public GameObject m_collision_fx_prefab;
	}

	[SerializeField] protected CollisionDescriptions[] m_collision_fx_prefabs = null;
	[SerializeField] protected GameObject m_peg_disappear_effect = null;

    /// <summary>
    /// Applies on every hit except the last hit of a destructible peg, which uses
    /// m_final_hit_score_value instead; both go through the game's score multiplier.
    /// </summary>
    [SerializeField]
	protected int m_score_value = 100;
    [SerializeField]
    protected int m_final_hit_score_value = 200;
    [SerializeField]
    protected bool m_display_score_on_hit = true;

    /// <summary>
    /// Added to the game's score multiplier on each hit; zero or less skips the multiplier pop-up
    /// entirely.
    /// </summary>
    [SerializeField]
	protected float m_multiplier_addition = 0.0f;
    [SerializeField]
    protected PopUpManager.FontColors m_score_font_color = PopUpManager.FontColors.NONE;
    /// <summary>
    /// The colour actually used for score pop-ups: a forced board colour when one is given,
    /// otherwise m_score_font_color.
    /// </summary>
    protected PopUpManager.FontColors m_score_font_color_used = PopUpManager.FontColors.NONE;

    /// <summary>
    /// Number of hits after which a destructible peg is turned off; the hit that reaches it scores
    /// m_final_hit_score_value.
    /// </summary>
    [SerializeField]
    protected int m_hits_to_disappear = 1;

    [SerializeField]
    protected bool m_is_destructible = true;
    /// <summary>
    /// Counts processed hits and indexes the manager's healthy-to-broken materials; reset to zero
    /// only on the pooled destroy path.
    /// </summary>
    private int m_hits_so_far = 0;

	[SerializeField]
	private SoundItem.SoundEnum m_hit_sound = SoundItem.SoundEnum.SOUND_PEGGLE_HIT;
	[SerializeField]
	private SoundItem.SoundEnum m_indestructible_hit_sound = SoundItem.SoundEnum.SOUND_PEGGLE_HIT;

	[SerializeField]
	private SoundItem.SoundEnum m_loop_sound = SoundItem.SoundEnum.SOUND_NONE;

    /// <summary>
    /// Set by special subclasses before base init runs; special pegs keep their own material
    /// instead of the indestructible or broken ones.
    /// </summary>
    protected bool m_special_peg = false;
    /// <summary>
    /// Stops turn_off_peggle from handing the same peg to the manager twice; destroy clears it
    /// again only when the peg goes back to a pool.
    /// </summary>
    protected bool m_destroyed = false;

	private byte m_peggle_id = byte.MaxValue;
	/// <summary>
	/// Null means destroy removes the GameObject instead of returning it to a pool.
	/// </summary>
	private GameObjectPool m_pool = null;
	private GameBase.NoArgumentDelegate m_peggle_destroyed_delegate = null;
	private GameBase.NoArgumentDelegate m_peggle_hit_delegate = null;

	/// <summary>
	/// A null pool leaves any earlier pool in place. The shared indestructible material goes only
	/// to normal pegs that cannot be destroyed. A forced font_color wins over the prefab colour,
	/// and NONE falls back to m_score_font_color.
	/// </summary>
	public virtual void init(int peggle_id, PopUpManager.FontColors font_color, GameObjectPool pool)
	{
		//save off id
		m_peggle_id = (byte)peggle_id;

		//save off the pool
		if(pool)
		{
			m_pool = pool;
		}

		//set indestructable material
		if(m_special_peg == false && m_is_destructible == false)
		{
			PeggleManager peggle_manager = PeggleManager.get_instance();
			if(peggle_manager)
			{
            	renderer.sharedMaterial = peggle_manager.get_indestructable_material();
			}
		}

        //color
        m_score_font_color_used = (font_color == PopUpManager.FontColors.NONE) ? m_score_font_color : font_color;

		if(m_loop_sound != SoundItem.SoundEnum.SOUND_NONE && SoundManager.get_instance() != null)
		{
			SoundManager.get_instance().play_sound(m_loop_sound);
		}
	}

    /// <summary>
    /// Scoring happens when a Ball-tagged body leaves the peg, not on impact. bounce_left is true
    /// when the peg's x is less than the ball's x and steers the pop-up direction. The manager-wide
    /// hit delegate and this peg's hit callback fire even if the ball has no PaplinkoBallBase.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
			PaplinkoBallBase paplinko_ball = collision.gameObject.GetComponent<PaplinkoBallBase>();
			if(paplinko_ball)
			{
				do_ball_collision(collision.transform.position, 
				                  gameObject.transform.position.x < collision.gameObject.transform.position.x,
				                  paplinko_ball);
			}

			//call peggle hit delegate
			PeggleManager peggle_manager = PeggleManager.get_instance();
			if(peggle_manager)
			{
				peggle_manager.call_peggle_hit_delegate();
			}
			if(m_peggle_hit_delegate != null)
			{
				m_peggle_hit_delegate();
			}
        }
    }

    /// <summary>
    /// Also callable directly with any position and side. It applies the multiplier, then the
    /// score, then the effects, and only then do_hit_logic, so the final-hit test below sees the
    /// hit count from before this hit.
    /// </summary>
    public void do_ball_collision(Vector3 position, bool bounce_left, PaplinkoBallBase paplinko_ball)
    {
        if (paplinko_ball)
        {
			//points and multiplier
			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			GameUIManagerPaplinko game_ui_paplinko = GameUIManagerPaplinko.get_instance_paplinko();

			//this should not happen, but just in case...
			if(game_paplinko && game_ui_paplinko)
			{
				// The multiplier pop-up flies to the multiplier display, and only when it arrives
				// does pop_up_complete refresh the shown multiplier.
				if(get_score_multiplier() > 0)
				{
					game_paplinko.add_to_score_multiplier(get_score_multiplier(), false);
					PopUpDescriptions.PopUpMotions motion = bounce_left ?
						PopUpDescriptions.PopUpMotions.BOUNCE_BOTTOM_LEFT :
						PopUpDescriptions.PopUpMotions.BOUNCE_BOTTOM_RIGHT;

					game_ui_paplinko.display_text_pop_up(
						"x " + get_score_multiplier().ToString("0.00"), 
						PopUpManager.FontColors.ORANGE, 
						gameObject.transform.position, 
						motion,
						PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
						PopUpDescriptions.DestinationLocations.MULTIPLIER,
						pop_up_complete);
				}

				if(get_score_value() > 0 && m_display_score_on_hit)
				{
                    float new_score = 0;
                    // With m_hits_to_disappear = 3, the first two hits score the base value. The
                    // third hit is seen here as m_hits_so_far == 2 and scores
                    // m_final_hit_score_value. Indestructible pegs always use the base value.
                    if (m_is_destructible && m_hits_so_far == m_hits_to_disappear - 1)
                    {
                        new_score = game_paplinko.get_multiplied_score(m_final_hit_score_value);
                    }
                    else
                    {
                        new_score = game_paplinko.get_multiplied_score(get_score_value());
                    }
					if(paplinko_ball)
					{
						paplinko_ball.register_points_earned(new_score);
					}

					PopUpDescriptions.PopUpMotions motion = bounce_left ?
						PopUpDescriptions.PopUpMotions.BOUNCE_TOP_LEFT :
							PopUpDescriptions.PopUpMotions.BOUNCE_TOP_RIGHT;
					// The multiplied score is floored for display, e.g. 150.7 shows as 150, while
					// the ball is credited with the unrounded value.
					game_ui_paplinko.display_text_pop_up(
						"" + Mathf.FloorToInt(new_score), 
						m_score_font_color_used, 
						gameObject.transform.position, 
						motion);
				}
			}

			//effects
			if (gameObject.active)
			{
				// COLLISION_CENTER effects spawn at the hit position offset by the prefab's own
				// local position. PEGGLE effects use that local position under this peg's
				// transform. Effects play only while the GameObject is active.
				for(int i = 0; i < m_collision_fx_prefabs.Length; ++i)
				{
					if(m_collision_fx_prefabs[i].m_spawn_point == CollisionDescriptions.SpawnPoint.COLLISION_CENTER)
		            	ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, position + m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, null);
					else
						ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, transform);
				}
			}

            //hit logic here
            do_hit_logic(paplinko_ball);
        }
    }

    private void pop_up_complete()
    {
        //update multiplier
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if(game_paplinko != null)
		{
            game_paplinko.update_multiplier_display();
		}
    }

	public byte get_peggle_id()
	{
		return m_peggle_id;
	}

    /// <summary>
    /// Override point for subclasses; the default applies only the shared destructible behaviour.
    /// </summary>
    protected virtual void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        do_hit_logic_base(paplinko_ball);
    }

    /// <summary>
    /// The broken material is picked from the count before this hit, so the first hit uses index 0
    /// and the second uses index 1; the manager clamps the index. The count then rises, and
    /// reaching m_hits_to_disappear turns the peg off. Indestructible pegs never change material or
    /// count hits.
    /// </summary>
    protected void do_hit_logic_base(PaplinkoBallBase paplinko_ball)
    {
        //peg disappearing logic
        if (m_is_destructible)
        {
            if (!m_special_peg)
            {
                //change color
				PeggleManager peggle_manager = PeggleManager.get_instance();
				if(peggle_manager)
				{
					Material new_color = peggle_manager.get_broken_material_at_hit_number(m_hits_so_far);
					if(new_color)
					{
						renderer.sharedMaterial = new_color;
					}
				}
            }

            if (++m_hits_so_far >= m_hits_to_disappear)
            {
                //call delegate to replace with a normal peggle
                turn_off_peggle();
            }
        }
    }

    /// <summary>
    /// Proceeds only for a destructible peg not yet destroyed. Without a manager nothing happens
    /// and m_destroyed stays false, so the next hit tries again. The manager clears the board slot
    /// and calls destroy.
    /// </summary>
    protected virtual void turn_off_peggle()
    {
        if (m_is_destructible && m_destroyed == false)
        {
			PeggleManager peggle_manager = PeggleManager.get_instance();
			if(peggle_manager)
			{
				if (m_peg_disappear_effect)
				{
					ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
				}

				m_destroyed = true;
				peggle_manager.destroy_peggle_base(this);
			}
        }
    }

	/// <summary>
	/// NONE restores the prefab colour, following the same rule as init.
	/// </summary>
	public void set_peggle_score_text_color(PopUpManager.FontColors new_color)
	{
		if(new_color != PopUpManager.FontColors.NONE)
		{
			m_score_font_color_used = new_color;
		}
		else
		{
			m_score_font_color_used = m_score_font_color;
		}
	}

    /// <summary>
    /// Callbacks accumulate and fire in destroy; the pooled path clears them so a reused peg starts
    /// with none.
    /// </summary>
    public void register_peggle_destroyed_callback(GameBase.NoArgumentDelegate peggle_destroyed_callback)
    {
		m_peggle_destroyed_delegate += peggle_destroyed_callback;
    }

	public void register_peggle_hit_callback(GameBase.NoArgumentDelegate peggle_hit_callback)
	{
		// Plain assignment keeps only the latest hit callback, unlike the destroyed callbacks,
		// which accumulate.
		m_peggle_hit_delegate = peggle_hit_callback;
	}

    /// <summary>
    /// The loop sound stops and the callbacks run before the peg is reset or leaves the scene. A
    /// pooled peg gets its hit count, destroyed flag and destroyed callbacks reset, and the index-0
    /// broken material, before it returns to the pool.
    /// </summary>
    public void destroy()
	{
		if(m_loop_sound != SoundItem.SoundEnum.SOUND_NONE && SoundManager.get_instance() != null)
		{
			SoundManager.get_instance().stop_sound(m_loop_sound);
		}

		//tell parent if it wants to do something too
		if(m_peggle_destroyed_delegate != null)
		{
			m_peggle_destroyed_delegate();
		}

		//die (from the pool)
		if(m_pool)
		{
			//reset
			m_hits_so_far = 0;
			m_destroyed = false;
			m_peggle_destroyed_delegate = null;

			//reset sprite
			PeggleManager peggle_manager = PeggleManager.get_instance();
			if(peggle_manager)
			{
				Material new_color = peggle_manager.get_broken_material_at_hit_number(m_hits_so_far);
				if(new_color)
				{
					renderer.sharedMaterial = new_color;
				}
			}

			m_pool.return_object(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

    public int get_hits_until_destruction()
    {
        return m_hits_to_disappear;
    }

	public int get_score_value()
	{
		return m_score_value;
	}

	public float get_score_multiplier()
	{
		return m_multiplier_addition;
	}

    /// <summary>
    /// Destructible pegs report m_hit_sound and all others m_indestructible_hit_sound.
    /// </summary>
    public SoundItem.SoundEnum get_hit_sound()
    {
        if (m_is_destructible == true)
        {
            return m_hit_sound;
        }
        return m_indestructible_hit_sound;
    }

    public bool is_special_peg()
    {
        return m_special_peg;
    }

    public bool is_destructible_peggle()
    {
        return m_is_destructible;
    }

    public void set_destructible_peggle(bool destructible)
    {
        m_is_destructible = destructible;
    }
}
