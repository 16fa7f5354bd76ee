using UnityEngine;

public class ScrollListArrows : MonoBehaviour {

  [SerializeField]
  private UIScrollList m_scroll_list;

  [SerializeField]
	private UIButton m_left_arrow;

  [SerializeField]
	private UIButton m_right_arrow;

  [SerializeField]
	private bool m_skip_invisible_buffers;

  [SerializeField]
	private bool  m_loop_scrolling;

	[SerializeField]
	private bool  m_disable_arrows;

  [SerializeField]
	private GameObject[] m_additional_objects_to_disable;

  [SerializeField]
	private TextMesh m_page_text_mesh;

  [SerializeField]
  private string[] m_page_title_names;

  [SerializeField]
  private AudioSource m_button_sound;
  public AudioSource ButtonSound
  { get { return m_button_sound; } set { m_button_sound = value; } }

	/// <summary>
	/// Index of the first real page; it moves to 1 when the list has an invisible leading buffer
	/// item.
	/// </summary>
	private int  m_start_index = 0;

  [SerializeField]
	private float m_move_delta_time = 0.50f;	

  /// <summary>
  /// Subtracted from Count to get the last real page; with a trailing buffer it is 2, so 10 items
  /// end at index 8.
  /// </summary>
  private int m_end_index_modifier = 1;

	// Use this for initialization
	void Start () 
	{
		if (!m_left_arrow)
		{
			Debug.LogError("Left Arrow not hooked up to: " + this.name);
			return;
		}

		if (!m_right_arrow)
		{
			Debug.LogError("Right Arrow not hooked up to: " + this.name);
			return;
		}

		if (!m_scroll_list)
		{
			Debug.LogError("Scroll List not hooked up to: " + this.name);
			return;
		}

		if (!m_disable_arrows)
		{
			m_left_arrow.AddInputDelegate(push_left_button);
			m_right_arrow.AddInputDelegate(push_right_button);
		}
		else
		{
			// Disabling arrows instead of just rendering containing GameObject as inactive because 
      // we want to preserve the size of the containing object
			turn_off_arrow(m_right_arrow);
			foreach(GameObject go in m_additional_objects_to_disable)
			{
				if (go != null)
				{
					go.active = false;
				}
			}
		}

		// Snapping must be on for the snapped delegate to fire, which drives the arrows and page
		// text.
		m_scroll_list.snap = true;
		m_scroll_list.AddItemSnappedDelegate(move_scroll_list);

		if (m_skip_invisible_buffers)
		{
			m_start_index++;
			m_end_index_modifier++;
		}

		if (m_page_text_mesh)
		{
			if (m_page_title_names.Length > 0)
			{
       	// With title names set, this indexes by the start index, so the names array must cover it.
       	m_page_text_mesh.text = m_page_title_names[m_start_index];
			}
			else
			{
				m_page_text_mesh.text = "Page "+ (m_start_index +1);
			}
		}

		// Start left arrow disabled
		turn_off_arrow(m_left_arrow);
	}
	
  // Left Button Press
	private void push_left_button(ref POINTER_INFO ptr)
	{
    // if the pointer event is click
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
      int index;
      if (m_scroll_list.SnappedItem != null)
      {
        index = m_scroll_list.SnappedItem.Index;
      }
      else
      {
        index = m_start_index;
      }

      index -= 1;

      // Wrapping left from the first page goes to the last real page.
      if (m_loop_scrolling && index < m_start_index)
      {
        index = m_scroll_list.Count - m_end_index_modifier;
      }

      // clamp to index from 0 to minimum of max index
      go_to_page_number(Mathf.Min(index, m_scroll_list.Count - m_end_index_modifier), m_move_delta_time);
		}
	}
	
  // Right Button Press
	private void push_right_button(ref POINTER_INFO ptr)
	{
    // if the pointer event is click
    if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
    {
      int index;
      if (m_scroll_list.SnappedItem != null)
      {
        index = m_scroll_list.SnappedItem.Index;
      }
      else
      {
        index = m_start_index;
      }

      index += 1;

      // Wrapping right past the last real page returns to the first one.
      if (m_loop_scrolling && index > m_scroll_list.Count - m_end_index_modifier)
      {
        index = m_start_index;
      }

      // clamp to index minimum of start index
      go_to_page_number(Mathf.Max(index, m_start_index), m_move_delta_time);
    }
	}

  // moving scroll list to a specific page
  public void go_to_page_number(int page, float delta_time)
  {
    m_scroll_list.ScrollToItem(page, delta_time);
  }

  // Check Turn On Arrow - make sure the arrow is enabled
	private void check_turn_on_arrow(UIButton arrow)
	{
		// The renderer state tells whether the arrow is currently hidden, so a visible arrow is
		// left alone.
		if (!arrow.renderer.enabled)
		{
			arrow.gameObject.transform.set_renderer_recursively(true);
			arrow.controlIsEnabled = true;
			arrow.Hide(false);
		}
	}
	
  // Turn off Arrow - disable the arrow
	private void turn_off_arrow(UIButton arrow)
	{
    // With looping on the arrows are never hidden, since there is always a page in each direction.
    if (!m_loop_scrolling)
    {
  		// Disable the arrow
  		arrow.gameObject.transform.set_renderer_recursively(false);
  		arrow.controlIsEnabled = false;
  		arrow.Hide(true);
    }
	}

  // Move the scroll list
  private void move_scroll_list(IUIListObject item)
  {
    if (m_page_text_mesh)
    {
      // Pages beyond the title list fall back to a numbered label starting at 1.
      if (MathHelper.within(item.Index, 0, m_page_title_names.Length))
      {
        m_page_text_mesh.text = m_page_title_names[item.Index];
      } 
      else
      {
        m_page_text_mesh.text = "Page " + (item.Index + 1);
      }
    }
    
    if (m_button_sound)
    {
      m_button_sound.Play();
    }

		if (!m_disable_arrows)
		{
	    // Disable/Enable left arrow
	    if (!m_loop_scrolling && item.Index <= m_start_index)
	    {
	      turn_off_arrow(m_left_arrow);
	    }
	    else
	    {
	      check_turn_on_arrow(m_left_arrow);
	    }
	
	    // Disable/Enable right arrow
	    if (item.Index >= m_scroll_list.Count - m_end_index_modifier)
	    {
	      turn_off_arrow(m_right_arrow);
	    }
	    else
	    {
	      check_turn_on_arrow(m_right_arrow);
	    }
		}
  }
}
