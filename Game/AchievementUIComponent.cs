/*
 * Shows one achievement entry using text meshes, an icon, a progress circle and animated sprites.
 * init stores the locked and unlocked descriptions and fills in the title, value and locked
 * description. set_achievement_complete later shows those stored descriptions, so init is expected
 * to run first. Any missing optional reference is null-checked, and that part of the display is
 * skipped.
 */
using UnityEngine;

public class AchievementUIComponent : MonoBehaviour
{

	#region members

	[SerializeField] TextMesh m_title_text_mesh;
	[SerializeField] TextMesh m_description_text_mesh;
	[SerializeField] TextMesh m_value_text_mesh;
	[SerializeField] TextMesh m_percent_text_mesh;

	[SerializeField] GameObject m_icon;
	[SerializeField] CircleMesh m_progress_circle;

	[SerializeField] PackedSprite[] m_sprite_list;

	// we never copy these so strings are fine
	string m_pre_unlocked_description;
	string m_post_unlocked_description;

	#endregion

	#region public

	public void init( string title, string pre_unlock_description,
		              string post_unlock_description, int achievement_value )
	{
		m_pre_unlocked_description = pre_unlock_description;
		m_post_unlocked_description = post_unlock_description;

		if( m_title_text_mesh )
			m_title_text_mesh.text = title;

		if( m_value_text_mesh )
			m_value_text_mesh.text = achievement_value.ToString();

		if( m_description_text_mesh )
			m_description_text_mesh.text = m_pre_unlocked_description;
	}


	/// <summary>
	/// Progress above zero hides the icon and shows a floored two-digit percentage, so 0.256 gives
	/// 25% and 0.05 gives 05%. Zero or less shows the icon and blanks the text. The circle gets the
	/// raw value either way.
	/// </summary>
	public void set_achievement_progress( float progress )
	{
		// If we've made some progess show the progress circle, if not show the icon
		if( progress > 0.0f )
		{
			if( m_icon != null )
				m_icon.renderer.enabled = false;

			if( m_percent_text_mesh != null )
				m_percent_text_mesh.text = Mathf.FloorToInt( progress * 100.0f ).ToString( "00" ) + "%";
		}
		else
		{
			if( m_icon != null )
				m_icon.renderer.enabled = true;

			if( m_percent_text_mesh != null )
				m_percent_text_mesh.text = string.Empty;
		}

		// Show the progress as a percentage
		if( m_progress_circle != null )
		{
			m_progress_circle.set_percent_complete( progress );
		}
	}



	/// <summary>
	/// On completion the circle is hidden, the icon is shown and each sprite plays its first
	/// animation. Otherwise each sprite reverts to static and the locked description returns, while
	/// the icon and circle stay as progress left them.
	/// </summary>
	public void set_achievement_complete( bool completed )
	{
		if( completed )
		{
			foreach( PackedSprite sprite in m_sprite_list )
			{
				sprite.gameObject.active = true;
				sprite.PlayAnim( 0 );
			}

			if( m_description_text_mesh )
				m_description_text_mesh.text = m_post_unlocked_description;

			// Hide cirlce and icon and percentage
			if( m_progress_circle != null )
				m_progress_circle.renderer.enabled = false;

			if( m_icon != null )
				m_icon.renderer.enabled = true;

			if( m_percent_text_mesh != null )
				m_percent_text_mesh.text = string.Empty;

		}
		else
		{
			foreach( PackedSprite sprite in m_sprite_list )
			{
				sprite.gameObject.active = true;
				sprite.RevertToStatic();
			}

			if( m_description_text_mesh )
				m_description_text_mesh.text = m_pre_unlocked_description;
		}
	}

	#endregion
}
