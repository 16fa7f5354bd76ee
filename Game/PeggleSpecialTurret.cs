/*
 * Made indestructible on init and subscribed to the game's pause delegate, so its timers and spin
 * stop while paused. A hit absorbs the ball if there is room: the ball is frozen, parented to the
 * turret and its particle renderers hidden. A coroutine then fires it after m_shoot_delay seconds
 * of unpaused time. Firing reparents the ball to the spawner's consumable parent, pushes it out
 * along the turret's up axis, sets its velocity and awards the multiplied score. When no balls
 * remain, the turret unsubscribes and turns off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Turret will collect a specified number of balls upon collision and after some amount of time it
/// will shoot the balls outward in the direction the turret is facing.
/// </summary>
public class PeggleSpecialTurret : PeggleSpecialBase
{
    /// <summary>
    /// Overwritten in Update when m_random_rotation_speed is set; its sign gives the spin
    /// direction.
    /// </summary>
    [SerializeField]
    private float m_rotation_degrees_per_second = 20;

    [SerializeField]
    private float m_shoot_velocity = 20;

    [SerializeField]
    private float m_shoot_delay = 3f;

    /// <summary>
    /// Balls beyond this limit get only the base hit logic.
    /// </summary>
    [SerializeField]
    private int m_max_balls_absorbed = 1;
    

    [SerializeField]
    private bool m_only_show_arrow_when_loaded;

    [SerializeField]
    private PackedSprite m_arrow_sprite;

    [SerializeField]
    private GameObject m_center_object;

    [SerializeField]
    private float m_min_random_degrees_per_second = 20;

    [SerializeField]
    private float m_max_random_degrees_per_second = 180;

    [SerializeField]
    private float m_random_time = 1;

    [SerializeField]
    private bool m_random_direction;

    [SerializeField]
    private bool m_random_rotation_speed;

    [SerializeField]
    private SoundItem.SoundEnum m_shoot_sound = SoundItem.SoundEnum.SOUND_PEGGLE_HIT;

    /// <summary>
    /// Held in absorption order; shoot_ball_tap fires index 0, the oldest.
    /// </summary>
    private List<PaplinkoBallBase> m_absorbed_balls = new List<PaplinkoBallBase>();

    private float m_random_timer;

    private bool m_is_paused = false;

    protected override void do_init_logic()
    {
        set_destructible_peggle(false);

        if (m_arrow_sprite == null)
        {
            Debug.LogWarning("m_arrow_sprite not hooked up in PeggleSpecialTurret");
        }

        if (m_center_object == null)
        {
            Debug.LogWarning("m_center_object not hooked up in PeggleSpecialTurret");
        }

        if (m_only_show_arrow_when_loaded)
        {
            m_arrow_sprite.gameObject.active = false;
        }

        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        if (game_paplinko != null)
        {
            game_paplinko.register_paused_delegate(paused);
        }
    }
    
    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        if (m_absorbed_balls.Count < m_max_balls_absorbed)
        {
            paplinko_ball.gameObject.rigidbody.isKinematic = true;
            // Parenting at z -0.5 makes the waiting ball ride the turret's rotation.
            paplinko_ball.transform.parent = transform;
            paplinko_ball.transform.localPosition = new Vector3(0, 0, -0.5f);

            m_absorbed_balls.Add(paplinko_ball);

            m_arrow_sprite.gameObject.active = true;

            // Only direct children with a particle system are hidden; shoot_ball turns them back
            // on.
            foreach (Transform trans in paplinko_ball.transform)
            {
                if (trans.particleSystem)
                {
                    UnityHelper.set_renderer_recursively(trans, false);
                }
            }

            StartCoroutine(shoot_ball_with_delay(paplinko_ball, m_shoot_delay));
        }

        base.do_hit_logic(paplinko_ball);
    }

    IEnumerator shoot_ball_with_delay(PaplinkoBallBase ball, float delay)
    {
        float delay_timer = delay;
        // Time counts only while unpaused: a 3 s delay with 1 s of pause fires after about 4 s.
        while (delay_timer >= 0)
        {
            if (!m_is_paused)
            {
                delay_timer -= Time.deltaTime;
            }
            yield return new WaitForEndOfFrame();
        }

        // The ball may already have been fired by shoot_ball_tap, so only a ball still held is
        // shot.
        if (m_absorbed_balls.Contains(ball))
        {
            shoot_ball(ball);
        }
    }

    void shoot_ball_tap()
    {
        if (!m_is_paused &&  m_absorbed_balls.Count > 0)
        {
            shoot_ball(m_absorbed_balls[0]);
        }
    }

    void shoot_ball(PaplinkoBallBase ball)
    {
        m_absorbed_balls.Remove(ball);

        SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
        if (spawner_paplinko != null)
        {
            // Zeroing local position first puts the ball at the turret's origin; assigning the
            // parent keeps that world position.
            ball.transform.localPosition = Vector3.zero;
            ball.transform.parent = spawner_paplinko.get_consumable_parent().transform;
        }
        // Nudges the ball 1.15 units along the turret's up axis before physics resumes.
        move_ball_outside_collision(ball, 1.15f, transform.up);

        ball.gameObject.rigidbody.isKinematic = false;
        // Pointing straight up at the default speed of 20 gives a velocity of (0, 20, 0).
        ball.rigidbody.velocity = transform.up * m_shoot_velocity;

        SoundManager.play_sound_static(m_shoot_sound);

        foreach (Transform trans in ball.transform)
        {
            if (trans.particleSystem)
            {
                UnityHelper.set_renderer_recursively(trans, true);
            }
        }

        // With the default capacity of 1, the turret disappears after its first shot.
        if (m_absorbed_balls.Count <= 0)
        {
            GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
            if (game_paplinko != null)
            {
                game_paplinko.unregister_paused_delegate(paused);
            }

            turn_off_peggle();
        }

        // A turret facing right sends the score pop-up bouncing left, otherwise right.
        if (transform.up.x > 0.0f)
        {
            display_score(ball, true);
        }
        else
        {
            display_score(ball, false);
        }
    }

    void display_score(PaplinkoBallBase ball, bool bounce_left)
    {
        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        if (game_paplinko == null)
        {
            return;
        }

        // The same multiplied score goes to the ball's tally and, floored, to the pop-up: 12.7
        // shows as 12.
        float score = game_paplinko.get_multiplied_score(get_score_value());

        if (ball)
        {
            ball.register_points_earned(score);
        }

        PopUpDescriptions.PopUpMotions pop_up_motion;
        if (bounce_left)
        {
            pop_up_motion = PopUpDescriptions.PopUpMotions.BOUNCE_TOP_LEFT;
        }
        else
        {
            pop_up_motion = PopUpDescriptions.PopUpMotions.BOUNCE_TOP_RIGHT;
        }

        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager != null)
        {
            game_ui_manager.display_text_pop_up(Mathf.FloorToInt(score).ToString(), m_score_font_color, gameObject.transform.position, pop_up_motion);
        }
    }

    void move_ball_outside_collision(PaplinkoBallBase ball, float distance, Vector3 direction)
    {
        direction.Normalize();
        ball.transform.localPosition += direction * distance;
    }

    public void paused(bool paused)
    {
        m_is_paused = paused;
    }

    // Update is called once per frame
    public void Update()
    {
        if (!m_is_paused)
        {

            // Every m_random_time seconds, the speed may be re-rolled within the min and max and
            // its sign flipped at random, so a speed of 20 with a negative draw becomes -20.
            if (m_random_timer >= m_random_time)
            {
                if (m_random_rotation_speed)
                {
                    m_rotation_degrees_per_second = Random.Range(m_min_random_degrees_per_second, m_max_random_degrees_per_second);
                }

                if (m_random_direction)
                {
                    m_rotation_degrees_per_second *= Mathf.Sign(Random.Range(-1f, 1f));
                }

                m_random_timer = 0f;
            }
            m_random_timer += Time.deltaTime;

            // The pivot is the center object's local position, and the axis is z.
            transform.RotateAround(m_center_object.transform.localPosition, new Vector3(0, 0, 1), m_rotation_degrees_per_second * Time.deltaTime);
        }
    }
}
