/*
 * Holds, in the scene, a table of face animation groups; each group names the sprite and object
 * animation for a ball state such as idle, peg hit, redeem, miss or leaving the bucket. The first
 * instance to wake becomes the static instance, and get_animation_info looks up a group by index.
 */
using UnityEngine;

public class PaplinkoBallAnimationInfo : MonoBehaviour
{
    [System.Serializable]
    public class FaceAnimationInfoGroup
    {
        [System.Serializable]
        public class FaceAnimationInfo
        {
            public string sprite_animation_name = string.Empty;
            public string object_animation_name = string.Empty;
        }

        public FaceAnimationInfo idle_animation = null;
        public FaceAnimationInfo peggle_hit_animation = null;
        public FaceAnimationInfo redeem_from_idle_animation = null;
        public FaceAnimationInfo redeem_from_hit_animation = null;
        public FaceAnimationInfo miss_from_idle_animation = null;
        public FaceAnimationInfo miss_from_hit_animation = null;
        public FaceAnimationInfo leave_bucket_animation = null;
        public FaceAnimationInfo leave_bucket_from_miss_animation = null;
    }

    static protected PaplinkoBallAnimationInfo s_instance = null;

    [SerializeField]
    protected FaceAnimationInfoGroup[] m_animations = null;

    public void Awake()
    {
        // Only the first instance is kept; later instances never replace it.
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    static public FaceAnimationInfoGroup get_animation_info(int animation_id)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Returns null for an id at or past the end, for example id 3 when three groups are set.
        if (animation_id < s_instance.m_animations.Length)
        {
            return s_instance.m_animations[animation_id];
        }

        return null;
    }
}
