/*
 * Shop item whose icon shows a custom texture. init keeps the icon's original texture and hides
 * the renderer. textureLoaded applies a loaded texture and shows the icon. add_texture selects the
 * item once through the base group toggle. reset_texture restores the original texture and clears
 * the selection.
 */
using UnityEngine;

public class UnlockedShopItemCustomImage : UnlockedShopItem
{
    [SerializeField]
    private GameObject m_custom_icon;
    
    private Texture m_original_texture;
    private bool m_added_texture = false;

    private string m_chosen_texture_string = string.Empty;
        
    public override void init(string product_name)
    {
        base.init(product_name);
        if (m_custom_icon)
        {
            // The original texture is kept so reset_texture can put it back.
            m_original_texture = m_custom_icon.renderer.material.mainTexture;
            m_custom_icon.renderer.enabled = false;
        }
    }

    public override void turn_on_off_item()
    {
        if (m_chosen_texture_string.Length <= 0)
        {
        }
    }

    /// <summary>
    /// This is true only between add_texture and reset_texture, so check_checkbox marks the item
    /// selected only in that window.
    /// </summary>
    protected override bool is_on()
    {
        return m_added_texture;
    }

    public void reset_texture()   
    {
        m_chosen_texture_string = string.Empty;
        if (m_custom_icon)
        {
            m_custom_icon.renderer.material.mainTexture = m_original_texture;
            m_custom_icon.renderer.enabled = false;
        }

        m_added_texture = false;
        set_icons_active(false);
    }

    public void add_texture()
    {
        // The base toggle is run only once until reset_texture clears the flag.
        if( m_added_texture == false )
        {
            base.turn_on_off_item();
            m_added_texture = true;
        }
    }
    
    public void textureLoaded(Texture2D texture)
    {
        if (m_custom_icon)
        {
            m_custom_icon.renderer.material.mainTexture = texture;
            m_custom_icon.renderer.enabled = true;
        }
    }

    public void textureLoadFailed(string error)
    {
    }

    private void imagePickerChoseImage(string imagePath)
    {
    }
}
