// Replaces SpriteManager 2's SpriteBase (used by EZ GUI): a small working replacement written for this project.
// A sprite can be hidden and plays named animations. Nothing is drawn, so an animation has no frames
// to show: one that is playing ends on the next frame, then the complete delegate is called and the
// animation's onAnimEnd action applies.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class SpriteBase : MonoBehaviour
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	public UVAnimation[] animations = new UVAnimation[0];

	[SerializeField]
	protected bool m_hidden;

	private UVAnimation m_curAnim;
	private bool m_animating;
	private float m_animStartTime;
	private AnimCompleteDelegate m_animCompleteDelegate;

	public void Hide(bool tf)
	{
		m_hidden = tf;
		if (renderer != null)
		{
			renderer.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public void PlayAnim(int index)
	{
		if (index >= 0 && index < animations.Length)
		{
			Play(animations[index]);
		}
	}

	public void PlayAnim(string name)
	{
		UVAnimation anim = GetAnim(name);
		if (anim != null)
		{
			Play(anim);
		}
	}

	// Plays the animation unless it is already playing.
	public void DoAnim(int index)
	{
		if (index >= 0 && index < animations.Length && !(m_animating && m_curAnim == animations[index]))
		{
			Play(animations[index]);
		}
	}

	// With no frames, playing backwards from a frame is the same as playing.
	public void PlayAnimInReverse(int index, int frame)
	{
		PlayAnim(index);
	}

	// Stops where it is: the current animation is kept.
	public void PauseAnim()
	{
		m_animating = false;
	}

	public void StopAnim()
	{
		RevertToStatic();
	}

	public void RevertToStatic()
	{
		m_animating = false;
		m_curAnim = null;
	}

	public bool IsAnimating()
	{
		return m_animating;
	}

	public UVAnimation GetAnim(string name)
	{
		foreach (UVAnimation anim in animations)
		{
			if (anim != null && anim.name == name)
			{
				return anim;
			}
		}
		return null;
	}

	public UVAnimation GetCurAnim()
	{
		return m_curAnim;
	}

	public void SetCurFrame(int index)
	{
		// There are no frames to show, so there is nothing to move to.
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		m_animCompleteDelegate = del;
	}

	public void SetTexture(Texture2D tex)
	{
		if (renderer != null && renderer.material != null)
		{
			renderer.material.mainTexture = tex;
		}
	}

	public void SetUVs(Rect uv)
	{
		// Nothing is drawn, so the texture area has no use here.
	}

	// Unity messages that the game's subclasses extend.
	protected virtual void OnEnable()
	{
	}

	public virtual void OnDestroy()
	{
	}

	private void Play(UVAnimation anim)
	{
		m_curAnim = anim;
		m_animating = true;
		m_animStartTime = Time.realtimeSinceStartup;
	}

	// The clock moves once per frame, so a later time means a later frame.
	private void Update()
	{
		if (!m_animating || Time.realtimeSinceStartup <= m_animStartTime)
		{
			return;
		}
		UVAnimation ended = m_curAnim;
		m_animating = false;
		if (m_animCompleteDelegate != null)
		{
			m_animCompleteDelegate(this);
		}
		if (m_animating || m_curAnim != ended)
		{
			return;	// the delegate moved the sprite on
		}
		switch (ended.onAnimEnd)
		{
			case UVAnimation.ANIM_END_ACTION.Revert_To_Static:
				RevertToStatic();
				break;
			case UVAnimation.ANIM_END_ACTION.Play_Default_Anim:
				PlayAnim(0);	// the default animation is the first one
				break;
			case UVAnimation.ANIM_END_ACTION.Hide:
				Hide(true);
				break;
			case UVAnimation.ANIM_END_ACTION.Deactivate:
				gameObject.SetActive(false);
				break;
			case UVAnimation.ANIM_END_ACTION.Destroy:
				Destroy(gameObject);
				break;
		}
	}
}
