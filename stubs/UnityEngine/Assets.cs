// Stand-in for the Unity engine (UnityEngine): the asset types the scripts use (materials,
// textures, sounds, meshes, text assets, animation clips); they hold values only.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }
	}

	public class Texture : Object
	{
		internal int m_width, m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
		}
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class AnimationClip : Object
	{
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void RecalculateNormals() { }
	}

	// A text asset; none are in this build (Resources holds nothing).
	public class TextAsset : Object
	{
		public string text { get { return ""; } }
	}
}
