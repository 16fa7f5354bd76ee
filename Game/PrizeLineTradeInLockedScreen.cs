using UnityEngine;

public class PrizeLineTradeInLockedScreen : MonoBehaviour
{
   [SerializeField] private GameObject  m_scene_parent;
   [SerializeField] private TextMesh    m_scene_text;
   
   private PackedSprite m_scene_icon;
   
   private ShopScreen   m_shop_screen_ref;
   private bool         m_screen_active;
   
   /// init
   /// @param shop_screen - the shop screen this popup is shown over
   /// 
   /// This method handles the initialization of the popup screen.
   /// 
   public void init( ShopScreen shop_screen )
   {
       m_shop_screen_ref = shop_screen;
      
       // Scene starts inactive to avoid overlapping the popup screen.
       dismiss_screen();
   }
   
   /// show_screen
   /// 
   /// This method shows the popup screen.  Will set all dynamic art into place.
   /// Pauses all interactions with the shop screen. 
   /// 
   /// @param puzzle - a puzzle object, used to extract puzzle number icon to show
   /// 
   public void show_screen( Puzzle puzzle )
   {       
      // A repeat call while shown is ignored, so the icon is not replaced until dismissed.
      if (!m_screen_active)
      {
        m_screen_active = true;
        this.gameObject.SetActiveRecursively( true );

        if ( m_shop_screen_ref )
        {
            m_shop_screen_ref.set_display_pop_up_screen(true);
        }
        
        // If we're passed a valid puzzle, set up and show the puzzle icon
        if ( puzzle)
        {    
          if (m_scene_icon != null)
          {
             // The old icon is destroyed before a new one is made, so only one instance sits under
             // the scene parent.
             Destroy(m_scene_icon.gameObject);
          }
          
          if (m_scene_parent != null)
          {
              // The cast assumes the puzzle's scene icon is a PackedSprite; the local reset
              // centres it at unit scale under the parent.
              m_scene_icon = (PackedSprite)Instantiate(puzzle.get_scene_icon());
              m_scene_icon.transform.parent = m_scene_parent.transform ;
              m_scene_icon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
              m_scene_icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
          }
          
          if (m_scene_text != null)
          {
              // Show the scene number name
              m_scene_text.text = puzzle.get_scene_number_text();
          }
        }
      }      
   }
   
   /// dismiss_screen
   /// 
   /// This method hides the popup screen.
   /// Allows interactions with the shop screen.
   ///  
   public void dismiss_screen()
   {         
     // Runs from init too, so the shop gets told no pop-up is shown even before one was shown.
     if ( m_shop_screen_ref )
     {
        m_shop_screen_ref.set_display_pop_up_screen(false);
     }
     
     if (m_scene_icon != null)
     {
        Destroy( m_scene_icon.gameObject );
        m_scene_icon = null;
     }
     
     m_screen_active = false;
     this.gameObject.SetActiveRecursively(false);
   }

   /// is_screen_active
   /// 
   /// Is this popup screen currently active.
   /// 
   public bool is_screen_active()
   {
      return m_screen_active;
   }
}
