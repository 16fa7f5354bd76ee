/*
 * Draws a line through a list of GameObjects by copying their world positions into the attached
 * LineRenderer every frame. One of the init overloads must run before the first Update, since it
 * stores the points and sets the vertex count.
 */
using UnityEngine;

[RequireComponent (typeof(LineRenderer))] 
public class RopeDraw : MonoBehaviour {

	private GameObject [] m_rope_points;

	private LineRenderer m_line_renderer;
	
	public void init(GameObject start, GameObject end)
	{
		m_rope_points = new GameObject[2];
		m_rope_points[0] = start;
		m_rope_points[1] = end;
		
		m_line_renderer = GetComponent<LineRenderer>(); 
		
		m_line_renderer.SetVertexCount (2);
	}
	
	public void init(GameObject[] points)
	{
		m_rope_points = new GameObject[points.Length];
		for (int i=0; i<points.Length; i++)
		{
			m_rope_points[i] = points[i];
		}
		
		m_line_renderer = GetComponent<LineRenderer>(); 
		
		m_line_renderer.SetVertexCount (points.Length);
	}
	
	// Update is called once per frame
	void Update () {
		for (int i=0; i<m_rope_points.Length; i++)
		{
			// A destroyed or missing point is skipped, so its vertex keeps the last position it
			// was given.
			if (m_rope_points[i])
			{
				m_line_renderer.SetPosition (i, m_rope_points[i].transform.position); 
			}
		}
	}
}
