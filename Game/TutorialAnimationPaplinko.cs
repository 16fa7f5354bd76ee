/*
 * While the background's renderer is enabled, reveals one more dot every
 * m_animating_dots_delta_time seconds; after all are visible, the next tick hides them all and the
 * count starts again from none. With two dots and one second, the ticks show one dot, then two,
 * then none, then one.
 */
using UnityEngine;

public class TutorialAnimationPaplinko : MonoBehaviour
{
	[SerializeField] GameObject m_background = null;
	
	private int m_number_of_dots = 0;
	private float m_animating_dots_time = 0.0f;
	[SerializeField] GameObject[] m_animating_dots = new GameObject[2];
	[SerializeField] float m_animating_dots_delta_time = 1.0f;
	
	void Start ()
	{
		m_animating_dots_time = m_animating_dots_delta_time;
		
		reset_dots ();
	}
	
	void Update ()
	{
		if(m_background)
		{
			if(m_background.renderer.enabled)
			{
				m_animating_dots_time -= Time.deltaTime;
				if(m_animating_dots_time < 0.0f)
				{
					m_animating_dots_time = m_animating_dots_delta_time;
					
					m_number_of_dots++;
					if(m_number_of_dots > m_animating_dots.Length)
					{
						m_number_of_dots = 0;
						reset_dots ();
					}
					
					for(int i=0; i<m_number_of_dots; i++)
					{
						if(m_animating_dots[i] && m_animating_dots[i].renderer)
						{
							m_animating_dots[i].renderer.enabled = true;
						}
					}
				}
			}
		}
	}
	
	public void reset_dots()
	{
		foreach(GameObject go in m_animating_dots)
		{
			if(go && go.renderer)
			{
				go.renderer.enabled = false;
			}
		}
	}
}
