/*
 * On turn-off, only a destructible peggle not yet destroyed is removed: it plays its disappear
 * effect and hands itself to the peggle manager.
 */
using UnityEngine;

public class PeggleSpecialMission : PeggleSpecialBase
{
    protected override void turn_off_peggle()
    {
        if (m_is_destructible && !m_destroyed)
        {
            PeggleManager peggle_manager = PeggleManager.get_instance();
            if (peggle_manager)
            {
                if (m_peg_disappear_effect)
                {
                    ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
                }

                // Set before the manager call, so a repeated turn-off does nothing.
                m_destroyed = true;
                peggle_manager.destroy_peggle_base(this);
            }
        }
    }
}
