/*
 * Tracks balls that land in buckets holding prize items with identifier 3, and runs a slowed-time
 * camera zoom that follows the oldest tracked ball. m_balls and m_buckets are parallel lists in
 * which entry i pairs a ball with its bucket. init wires the spawner's enter, redeem and exit
 * callbacks and the popup-destroyed callback. update must be called by the owner: it starts a zoom
 * on m_balls[0] once the previous event is done, and redeeming that head ball ends the event and
 * resets the zoom.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZoomManagerPaplinko : MonoBehaviour
{
    /// <summary>
    /// Tuning passed to the camera zoom. m_slow_time_scale is written to Time.timeScale while a
    /// zoom is running, so 1 means no slowdown.
    /// </summary>
    [System.Serializable]
    private class ZoomEffectInfo
    {
        public float m_zoom_duration;
        public float m_zoom_amount = 0.6f;
        public float m_time_to_zoom_in = 1.0f;
        public float m_time_to_zoom_out = 1.0f;
        public float m_slow_time_scale = 1f;
    }

    [SerializeField]
    private ZoomEffectInfo m_rare_prize_effect;

    [SerializeField]
    private PopUpManager m_popup_mgr;

    // Camera Effect Manager
    private CameraEffectManager m_cam_effect_mgr;
    private PaplinkoManager m_paplinko_mgr;

    private List<GameObject> m_balls = new List<GameObject>();
    private List<GameObject> m_buckets = new List<GameObject>();
    /// <summary>
    /// Holds the first child of each bucket whose ball was redeemed. A ball entering is ignored
    /// while its item's GameObject is listed here, and entries leave only when the popup manager
    /// reports that object destroyed.
    /// </summary>
    private List<GameObject> m_busy_items = new List<GameObject>();  

    /// <summary>
    /// False from the start of a zoom until the head ball is redeemed, so only one zoom runs at a
    /// time.
    /// </summary>
    private bool m_last_event_complete = true;

    public void init(SpawnerPaplinko spawner, CameraEffectManager cam_effect_mgr, PaplinkoManager paplinko_mgr)
    {
        if (cam_effect_mgr == null)
        {
            Debug.LogError("Camera effect Manager not passed into zoom manager");
        }
        else
        {
            m_cam_effect_mgr = cam_effect_mgr;
        }
        spawner.register_on_ball_enter_bucket_delegate(on_ball_enter_bucket);
        spawner.register_on_ball_redeemed_delegate(on_ball_redeemed);
        spawner.register_on_ball_exit_bucket_delegate(on_ball_leave_bucket);
        if (m_popup_mgr != null)
        {
            m_popup_mgr.register_popup_object_destroyed_delegate(new PopUpManager.PopupObjectDestroyed(on_popup_destroyed));
        }
        else
        {
            Debug.LogError("Popup Manager not hooked up on zoom manager");
        }
        if (paplinko_mgr == null)
        {
            Debug.LogError("Paplinko Manager not passed into zoom manager");
        }
        else
        {
            m_paplinko_mgr = paplinko_mgr;
        }
    }

    private void on_popup_destroyed(GameObject popup_obj)
    {
        if( m_busy_items.Contains( popup_obj ) )
        {
            m_busy_items.Remove( popup_obj );
        }
    }

    private void on_ball_enter_bucket(ItemBase item, GameObject bucket, GameObject ball)
    {
        ItemPaplinko item_p = (item as ItemPaplinko);
        if (item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE &&
            item_p.get_item_identifier() == 3 &&
            !m_busy_items.Contains(item.gameObject))
        {
            // Adding to both lists together keeps the ball and bucket indices paired.
            m_balls.Add(ball);
            m_buckets.Add(bucket);

            SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_RARE_PRIZE_COLLECTED);
        }
    }

    private void on_ball_redeemed(GameObject ball)
    {
        int index = -1;
        for (int i = 0; i < m_balls.Count; i++)
        {
            if (ball == m_balls[i])
            {
                index = i;
                break;
            }
        }
        // index stays -1 when the ball is not tracked, and this range check keeps that case out.
        if (MathHelper.within(index, 0, m_balls.Count))
        {
            m_busy_items.Add(m_buckets[index].transform.GetChild(0).gameObject);
            // Drops later entries that share the redeemed bucket, and i-- rechecks the slot that
            // shifted down. For buckets [A, B, A] and index 0, slot 2 goes here and slot 0 below,
            // leaving [B].
            for (int i = index+1; i < m_buckets.Count; i++)
            {
                if (m_buckets[i] == m_buckets[index])
                {
                    m_balls.RemoveAt(i);
                    m_buckets.RemoveAt(i);
                    i--;
                }

            }
            m_balls.RemoveAt(index);
            m_buckets.RemoveAt(index);
        }

        // Only the head ball is the one being followed, so only its redemption completes the event
        // and resets the zoom.
        if (index == 0)
        {
            m_last_event_complete = true;
            if (m_cam_effect_mgr != null)
            {
                m_cam_effect_mgr.reset_zoom();
            }
        }
    }

    private void on_ball_leave_bucket(GameObject ball)
    {
        for (int i = 0; i < m_balls.Count; i++)
        {
            if (ball == m_balls[i])
            {
                // Pushes only tracked balls downward as they leave a bucket; other balls are not
                // touched.
                ball.rigidbody.AddForce(Vector3.down * 10);
                return;
            }
        }


    }

    /// <summary>
    /// Unity does not call this lowercase method by itself, so the owner has to call it.
    /// </summary>
    public void update()
    {
        if (m_balls.Count > 0 && !m_paplinko_mgr.is_dragging())
        {
            if (m_cam_effect_mgr != null &&
                m_cam_effect_mgr.get_zoom_comlete() &&
                m_last_event_complete)
            {
                // The slowdown is applied once per event and set back to 1 below when no balls are
                // tracked or the player is dragging.
                Time.timeScale = m_rare_prize_effect.m_slow_time_scale;
                m_last_event_complete = false;
                m_cam_effect_mgr.zoom_and_follow_object_for_duration(
                    m_balls[0],
                    m_rare_prize_effect.m_zoom_amount,
                    m_rare_prize_effect.m_zoom_duration,
                    m_rare_prize_effect.m_time_to_zoom_in,
                    m_rare_prize_effect.m_time_to_zoom_out
                    );
            }
        }
        else if (Time.timeScale < 1)
        {
            Time.timeScale = 1;
        }
    }

}
