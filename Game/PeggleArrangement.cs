/*
 * Lets a peg record whether it belongs to the default board layout, and lets that flag be changed
 * afterwards.
 */
using UnityEngine;

public class PeggleArrangement : PeggleBase
{
	[SerializeField] private bool m_default_board_peggle = true;

	public bool is_default_board_peggle()
	{
		return m_default_board_peggle;
	}

	public void set_default_board_peggle(bool is_default)
	{
		m_default_board_peggle = is_default;
	}
}
