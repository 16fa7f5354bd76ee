/*
 * Holds inspector settings for cross promotion; start_cross_promo is static and has an empty body.
 */
using UnityEngine;

public class CrossPromo : MonoBehaviour
{
    [SerializeField]
    private int MAX_LOOPS = 50;

    [SerializeField]
    private int m_this_app_ID_iphone = 29;
    [SerializeField]
    private int m_this_app_ID_ipad = 30;
    [SerializeField]
    private float m_crosspromo_featured_app_poll_rate = 20f;

    public static void start_cross_promo()
    {

    }
}
