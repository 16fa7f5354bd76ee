/*
 * Power-up that spawns a row of balls high on the board, each with random vertical jitter and an
 * explosion push, and can give each ball a shield. It logs a metrics event first. The game's use
 * of current spawnable consumables is turned off during the spawn loop and turned back on after
 * it.
 */
using UnityEngine;

public class BonusItemBallSpill : BonusItem
{
    [SerializeField]
    private int m_number_of_balls_to_spill = 1;
    [SerializeField]
    private float m_spacing = 1.2f;
	[SerializeField]
	private float m_vertical_variation = 1.0f;
    [SerializeField]
    private Vector3 m_spawn_position = new Vector3(0.5f, 12.0f, 13.0f);
	[SerializeField]
	private float m_launch_force = 200.0f;

    [SerializeField]
    private bool m_shielded_balls = false;

    [SerializeField]
    private GameObject m_shield_prefab = null;

    [SerializeField]
    private bool m_destroy_slime = false;

    protected override void activate_bonus_logic()
    {
        MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "BallSpill", m_number_of_balls_to_spill);

        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
        if (spawner != null)
        {
            GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
            if (paplinko_game != null)
            {
                paplinko_game.set_using_current_spawnable_consumables(false);

                Vector3 spawn_position = m_spawn_position;
                // The row starts half of count times spacing left of the set x; for 5 balls with
                // spacing 1.2 it starts at 0.5 - 3.0 = -2.5, and the balls sit at -2.5, -1.3,
                // -0.1, 1.1 and 2.3.
                spawn_position.x -= (m_number_of_balls_to_spill / 2.0f) * m_spacing;

                for (int i = 0; i < m_number_of_balls_to_spill; ++i)
                {
				    Vector3 random_spawn_position = spawn_position + new Vector3(0.0f, Random.Range(-m_vertical_variation, m_vertical_variation), 0.0f);
					PaplinkoBallBase paplinko_ball = spawner.spawn_consumable(random_spawn_position, false, true, true);

                    // The blast centre is 2 units above the configured spawn position, not above
                    // each ball, and its radius is 5.
                    paplinko_ball.rigidbody.AddExplosionForce(m_launch_force, m_spawn_position + new Vector3(0.0f, 2.0f, 0.0f), 5.0f);
					
					spawn_position.x += m_spacing;

                    if (m_shielded_balls)
                    {
                        if (m_shield_prefab != null)
                        {
                            GameObject shield = GameObject.Instantiate(m_shield_prefab) as GameObject;
                            shield.transform.parent = paplinko_ball.transform;
                            // The shield becomes a child of the ball, offset 1.5 toward -z. Miss
                            // and slime settings change only when a shield prefab exists.
                            shield.transform.localPosition = new Vector3(0, 0, -1.5f);

                            paplinko_ball.set_affected_by_miss(false);
                            paplinko_ball.set_destroy_slime(m_destroy_slime);
                        }
                        else
                        {
                            Debug.Log("m_shield_prefab not hooked up to BonusItemBallSpill");
                        }
                    }
                }

                paplinko_game.set_using_current_spawnable_consumables(true);
                if (paplinko_game.is_paused())
                {
                    paplinko_game.pause_game();
                }

                PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
                if(paplinko_manager != null)
                {
                    // Hides the spawn help image after the spill.
                    paplinko_manager.turn_off_spawn_help_image();
                }
            }
        }
    }
}
