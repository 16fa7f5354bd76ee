// The project's own Bucket component, absent from the first commit, written from its callers: one bucket of the board.
using UnityEngine;

/// <summary>
/// One bucket at the bottom of the board. It holds the item the spawner placed in it, or null when
/// the bucket is empty; the item's object is a child of the bucket.
/// </summary>
public class Bucket : MonoBehaviour
{
	private ItemBase m_item = null;

	public ItemBase get_item()
	{
		return m_item;
	}

	public void update_item(ItemBase item)
	{
		m_item = item;
	}
}
