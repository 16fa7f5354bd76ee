/*
 * Plays a chain of timed animations on this object: each AnimationInfo entry can start a
 * PackedSprite animation and a legacy Animation clip by name, then a coroutine waits anim_length
 * seconds before playing the entry at next_anim_index. Start begins the chain at
 * m_start_animation_index, and the chain ends at any index that MathHelper.within rejects.
 */
using UnityEngine;
using System.Collections;

public class AnimatedBackgroundHelper : MonoBehaviour
{
	[SerializeField] private int m_start_animation_index;
	[SerializeField] private AnimationInfo[] m_animations;
	
	private PackedSprite m_animated_obj;
	
	[System.Serializable] private class AnimationInfo
	{
		public float anim_length;
		public string sprite_anim_name = string.Empty;
		public string unity_anim_name = string.Empty;
		public int next_anim_index = -1;
	}
	
	void Start()
	{
		m_animated_obj = gameObject.GetComponent<PackedSprite>();
		
		if(m_animations.Length > 0)
			play_animation(m_start_animation_index);
	}
	
	void play_animation(int anim_index)
	{
		if(MathHelper.within(anim_index, 0, m_animations.Length))
		{
			if(m_animated_obj && m_animated_obj.GetAnim(m_animations[anim_index].sprite_anim_name) != null)
				m_animated_obj.PlayAnim(m_animations[anim_index].sprite_anim_name);
			if(animation && animation.GetClip(m_animations[anim_index].unity_anim_name) != null)
				animation.Play(m_animations[anim_index].unity_anim_name);
			// This runs even when neither name matched, so such an entry acts as a plain delay
			// before the next one.
			StartCoroutine(wait_to_play_animations_coroutine(m_animations[anim_index]));
		}
	}
	
	IEnumerator wait_to_play_animations_coroutine(AnimationInfo anim)
	{
		yield return new WaitForSeconds(anim.anim_length);
		play_animation(anim.next_anim_index);
	}
}
