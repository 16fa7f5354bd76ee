using UnityEngine;

/// <summary>
/// Builds a flat fan of m_num_divisions slices around a centre vertex and draws only the leading
/// fraction of slices as a progress pie.
/// </summary>
[RequireComponent( typeof( MeshRenderer ))]
[RequireComponent( typeof( MeshFilter ))]
public class CircleMesh : MonoBehaviour
{
	#region members

	[SerializeField] int m_num_divisions = 60;
	[SerializeField] float m_radius = 1.0f;
	float m_percent_complete = 1.0f;
	int m_num_active_divisions;

	Vector3[] m_vertices;
	Vector2[] m_uvs;
	int[] m_triangles;


	Mesh m_mesh;

	#endregion


	#region monobehaviour

	public void Start()
	{
		// get mesh componenet on game object or make sure there is one
		MeshFilter mesh_filter = GetComponent<MeshFilter>();
		if( mesh_filter != null )
		{
			// Reading .mesh gives this object its own mesh instance, so the edits below do not
			// alter a shared asset.
			m_mesh = GetComponent<MeshFilter>().mesh;
			create_circle();
		}
		
		update_percent_complete();
	}
	#endregion
	

	#region public

	/// <summary>
	/// Input is clamped to 0-1; before Start builds the mesh the value is only stored, and Start
	/// applies it.
	/// </summary>
	public void set_percent_complete( float percent )
	{
		// Set the percent complete and reset number of active divisions
		m_percent_complete = Mathf.Clamp( percent, 0.0f, 1.0f );
	

		if( m_mesh != null )
			update_percent_complete();
	}

	#endregion

	#region private
	
	void create_circle()
	{
		// Clear all vertices and total divisions
		m_mesh.Clear();

		// One rim vertex per division plus the centre, stored last: 60 divisions give 61 vertices,
		// with the centre at index 60.
		m_vertices = new Vector3[ m_num_divisions + 1 ];
		m_uvs = new Vector2[m_vertices.Length ];

		// generate the vertex positions.
		const float FULL_CIRCLE_RADIANS = 2.0f * Mathf.PI;
		float angle_delta = FULL_CIRCLE_RADIANS / m_num_divisions;

		for( int i = 0; i < m_num_divisions; ++ i )
		{
			// while we're setting up vertex positions set up uvs
			// so we can pick out a section of a circle from it a
			// texture map to fill it

			// get sine/cosine pair for each vertex. Z is constant
			float sine = Mathf.Sin( i * angle_delta );
			float cosine = Mathf.Cos( i * angle_delta );
			// Sine for x and cosine for y put vertex 0 at the top (0, radius), and later vertices
			// move towards +x.
			m_vertices[i] = new Vector3( sine, cosine, 0.0f ) * m_radius;

			// scale sine/cosine to 0-1 range to get uvs. Z is constant
			m_uvs[i] = new Vector2( 0.5f * sine + 0.5f, 0.5f * cosine + 0.5f );
		}

		// finally set up the centre point
		m_vertices[ m_vertices.Length - 1 ] = new Vector3(0.0f, 0.0f, 0.0f );
		m_uvs[ m_uvs.Length - 1] = new Vector2(0.5f, 0.5f);

		// just set it once since the vertices are constant and
		// ignore the results of update_percent_compelte
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uvs;
	}


	void update_percent_complete()
	{
		// Truncates: 60 divisions at 0.5 give 30 triangles, and at 0.99 give 59.
		m_num_active_divisions = (int)(m_num_divisions * m_percent_complete);

		int triangle_vertex = 0;
		m_triangles = new int[ m_num_active_divisions * 3 ];
		for( int i = 0; i < m_num_active_divisions * 3; i+=3)
		{
			// The last vertex is the centre pivot vertex
			m_triangles[i  ] = m_vertices.Length - 1;

			// the next two entries are the outer vertices for that triangle
			m_triangles[i+1] = triangle_vertex;
			// Each triangle is centre, rim i, rim i+1; at full progress the last rim i+1 would be
			// the centre, so it is redirected to vertex 0 to close the circle.
			m_triangles[i+2] = triangle_vertex + 1;
			triangle_vertex++;
		}
		
		// If we have the full amount of divisions active, make sure the last triangle connects back to the first vertex
		if( m_num_active_divisions == m_num_divisions )
		{
			m_triangles[m_triangles.Length - 1] = 0;
		}


		m_mesh.triangles = m_triangles;
		m_mesh.RecalculateNormals();
	}
	#endregion
}
