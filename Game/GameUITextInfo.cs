/*
 * Builds label text from a template made of a prefix, a token and a postfix, and fills the token
 * with a value pulled from a delegate each time update_text_mesh is called. The base class holds
 * the target mesh and the template, and each subclass supplies an int, string or float value.
 */
using UnityEngine;

public abstract class GameUITextInfo
{
	public abstract class TextInfoBase
	{
		/// <summary>
		/// Replace swaps every occurrence, so a prefix or postfix that also contains this token
		/// gets filled with the value too.
		/// </summary>
		public const string TOKEN_STR = "#TOKEN";
		protected TextMesh m_text_mesh;
		protected string m_string;
		
		protected void init( TextMesh text_mesh, string str_data )
		{
			m_text_mesh = text_mesh;
			m_string = str_data;
		}
		
		/// <summary>
		/// Retargets output to another mesh and keeps the existing template.
		/// </summary>
		protected void update_text_mesh( TextMesh text_mesh)
		{
			m_text_mesh = text_mesh;
		}
		
		public abstract void update_text_mesh();
	}
	
	public class TextInfoInt: TextInfoBase
	{
		private GameBase.GetIntDelegate m_get_int_delegate;
		
		public TextInfoInt( TextMesh text_mesh, string prefix, string postfix, GameBase.GetIntDelegate get_int_delegate )
		{
			init( text_mesh, prefix + TOKEN_STR + postfix );
			m_get_int_delegate = get_int_delegate;
		}

		public override void update_text_mesh()
		{
			if( m_text_mesh != null && m_get_int_delegate != null )
			{
				// With prefix "Score: ", an empty postfix and a delegate returning 42, the text
				// becomes "Score: 42". A null mesh or delegate leaves the old text unchanged.
				m_text_mesh.text = m_string.Replace( TOKEN_STR, m_get_int_delegate().ToString() );
			}
		}
	}
	
	public class TextInfoString: TextInfoBase
	{
		private GameBase.GetStringDelegate m_get_string_delegate;
		
		public TextInfoString( TextMesh text_mesh, string prefix, string postfix, GameBase.GetStringDelegate get_string_delegate )
		{
			init( text_mesh, prefix + TOKEN_STR + postfix );
			m_get_string_delegate = get_string_delegate;
		}

		public override void update_text_mesh()
		{
			if( m_text_mesh != null && m_get_string_delegate != null )
			{
				m_text_mesh.text = m_string.Replace( TOKEN_STR, m_get_string_delegate() );
			}
		}
	}
	
	public class TextInfoFloat: TextInfoBase
	{
		private GameBase.GetFloatDelegate m_get_float_delegate;
		
		public TextInfoFloat( TextMesh text_mesh, string prefix, string postfix, GameBase.GetFloatDelegate get_float_delegate)
		{
			init( text_mesh, prefix + TOKEN_STR + postfix );
			m_get_float_delegate = get_float_delegate;
		}

		public override void update_text_mesh()
		{
			if( m_text_mesh != null && m_get_float_delegate != null )
			{
				// Always shows two decimals, so 1.5 becomes "1.50".
				m_text_mesh.text = m_string.Replace( TOKEN_STR, m_get_float_delegate().ToString("0.00") );
			}
		}
	}
}
