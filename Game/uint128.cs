/*
 * Serializable 128-bit flag set held in four uints; bit n lives in element n/32 at position n%32.
 */
using UnityEngine;

[System.Serializable]
public class uint128
{
	public uint[]	value_array	= new uint[4];
	
	public void	set_index(int index, bool on_off)
	{
		// For index 70: int_index 2 and bit_index 6, so indices 0 to 127 fit the array.
		int int_index = index/32;
		int bit_index = index - int_index*32;
		if (on_off)
		{
			value_array[int_index] |= ((uint)1 << (bit_index&31));
		}
		else
		{
			value_array[int_index] &= ~((uint)1 << (bit_index&31));
		}
	}
	
	public bool	get_index(int index)
	{
		int int_index = index/32;
		int bit_index = index - int_index*32;
		return (value_array[int_index]&((uint)1 << bit_index)) != 0;
	}
}
