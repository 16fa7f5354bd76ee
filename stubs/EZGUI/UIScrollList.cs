// Replaces EZ GUI's UIScrollList and its list items: a small working replacement written for this project.
// The list holds its items in order, parented under it, with each item's Index kept equal to its
// place. Scrolling is immediate: ScrollPosition runs from 0 (first item) to 1 (last item).
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject : IUIObject
{
	int Index { get; set; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }
}

public class UIListItem : UIButton, IUIListObject
{
	public int Index { get; set; }
}

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public enum ALIGNMENT
	{
		LEFT_TOP,
		CENTER,
		RIGHT_BOTTOM
	}

	public delegate void ItemSnappedDelegate(IUIListObject item);

	public Vector2 viewableArea;
	public ORIENTATION orientation = ORIENTATION.HORIZONTAL;
	public ALIGNMENT alignment = ALIGNMENT.CENTER;
	public bool snap;

	private List<IUIListObject> m_items = new List<IUIListObject>();
	private float m_scrollPos;
	private IUIListObject m_snappedItem;
	private ItemSnappedDelegate m_itemSnappedDelegate;

	public int Count
	{
		get { return m_items.Count; }
	}

	public float ScrollPosition
	{
		get { return m_scrollPos; }
		set { m_scrollPos = Math.Max(0f, Math.Min(1f, value)); }
	}

	public IUIListObject SnappedItem
	{
		get { return m_snappedItem; }
	}

	public void AddItem(IUIListObject item)
	{
		InsertItem(item, m_items.Count);
	}

	public void AddItem(GameObject itemGO)
	{
		IUIListObject item = ListObjectOf(itemGO);
		if (item != null)
		{
			AddItem(item);
		}
	}

	public void InsertItem(IUIListObject item, int position)
	{
		m_items.Insert(Math.Max(0, Math.Min(position, m_items.Count)), item);
		item.gameObject.transform.parent = transform;
		Reindex();
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject itemGO = (GameObject)Instantiate(prefab);
		AddItem(itemGO);
		return ListObjectOf(itemGO);
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < m_items.Count ? m_items[index] : null;
	}

	// An item that is not destroyed is taken out from under the list and kept.
	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= m_items.Count)
		{
			return;
		}
		IUIListObject item = m_items[index];
		m_items.RemoveAt(index);
		if (m_snappedItem == item)
		{
			m_snappedItem = null;
		}
		if (destroy)
		{
			Destroy(item.gameObject);
		}
		else
		{
			item.gameObject.transform.parent = null;
		}
		Reindex();
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		RemoveItem(m_items.IndexOf(item), destroy);
	}

	public void ClearList(bool destroy)
	{
		while (m_items.Count > 0)
		{
			RemoveItem(m_items.Count - 1, destroy);
		}
		m_scrollPos = 0f;
	}

	// Scrolls at once (the time is not waited), then tells the item-snapped delegates.
	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= m_items.Count)
		{
			return;
		}
		m_snappedItem = m_items[index];
		m_scrollPos = m_items.Count > 1 ? (float)index / (m_items.Count - 1) : 0f;
		if (m_itemSnappedDelegate != null)
		{
			m_itemSnappedDelegate(m_snappedItem);
		}
	}

	// A selection only shows; nothing reads it here.
	public void SetSelectedItem(int index)
	{
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		m_itemSnappedDelegate += del;
	}

	private void Reindex()
	{
		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].Index = i;
		}
	}

	private static IUIListObject ListObjectOf(GameObject itemGO)
	{
		UIListItemContainer container = itemGO.GetComponent<UIListItemContainer>();
		if (container != null)
		{
			return container;
		}
		UIListItem listItem = itemGO.GetComponent<UIListItem>();
		if (listItem != null)
		{
			return listItem;
		}
		return null;
	}
}
