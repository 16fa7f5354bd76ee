/*
 * One friend row in a Facebook friend list. init takes a GCFacebook friend, shows the name and a
 * line that depends on whether the friend has the game installed, and shows or requests the
 * picture. It highlights the background when the friend is the logged-in user. The getters return
 * empty or false defaults before init, and button_press sends an invite only to friends without
 * the game.
 */
using UnityEngine;

public class SocialComponent : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_name;
    
    [SerializeField]
    private TextMesh m_description_one;
    
    [SerializeField]
    private TextMesh m_description_two;

    [SerializeField]
    private PackedSprite m_picture;

    [SerializeField]
    private PackedSprite m_background;

    private GCFacebook.FacebookFriend m_friend = null;

    public void init(GCFacebook.FacebookFriend friend)
    {
        if (friend == null)
        {
            Debug.LogError("friend is null");
        }

        m_friend = friend;
        m_name.text = m_friend.name;
        
        if (m_friend.installed == true)
        {
            // The score is converted to an int only to decide what to show. For example, a score
            // of "0" gives empty text and "120" gives "Got a high score of 120".
            if (System.Convert.ToInt32(m_friend.score) > 0)
            {
                m_description_one.text = "Got a high score of " + m_friend.score;
            }
            else
            {
                m_description_one.text = string.Empty;
            }
        }
        else
        {
            m_description_one.text = "Invite to play now!";
        }

        m_description_two.text = string.Empty;

        if (m_friend.picture != null)
        {
            load_picture();
        }
        else
        {
            // When there is no picture yet, one is requested by friend id and the sprite stays
            // hidden. load_picture is public and shows the picture once m_friend.picture has been
            // set.
            GCFacebook.get_user_picture(m_friend.id);
            m_picture.Hide(true);
        }

        // The object is activated only around the background change, and then restored to its
        // earlier active state.
        bool old_active = this.gameObject.active;

        this.gameObject.SetActiveRecursively(true);

        // The row of the logged-in user plays background animation 0; every other row shows the
        // static frame.
        if (m_friend.id == GCFacebook.get_user_id())
        {
            m_background.DoAnim(0);
        }
        else
        {
            m_background.RevertToStatic();
        }

        this.gameObject.SetActiveRecursively(old_active);
    }

    public string get_id()
    {
        if (m_friend != null)
        {
            return m_friend.id;
        }

        return string.Empty;
    }

    public string get_name()
    {
        if (m_friend != null)
        {
            return m_friend.name;
        }

        return string.Empty;
    }

    public bool is_installed()
    {
        if (m_friend != null)
        {
            return m_friend.installed;
        }

        return false;
    }

    public void load_picture()
    {
        if (m_friend != null && m_friend.picture != null)
        {
            m_picture.SetTexture(m_friend.picture);
            m_picture.SetUVs(new Rect(0, 0, 1, 1));
            m_picture.Hide(false);
        }
        else
        {
            m_picture.Hide(true);
        }
    }

    /// <summary>
    /// Friends who already have the game installed do nothing when pressed.
    /// </summary>
    public void button_press()
    {
        if (m_friend != null && m_friend.installed == false)
        {
            MetricsManager.log_event("Social::FacebookInvite");
            GCFacebook.send_request_to_user(m_friend.id);
        }
    }
}
