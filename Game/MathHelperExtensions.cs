using UnityEngine;
using System;
using System.Collections.Generic;

public static class MathHelperExtensions
{
	const float DEFAULT_EPSILON = 0.001f;
	/// <summary>
	/// One generator is shared by all calls, so permutations made quickly in a row do not come from
	/// the same seed.
	/// </summary>
	static System.Random s_random_generator = new System.Random();

/// <summary>
/// Approxes the equal.
/// </summary>
/// <returns><c>true</c>, if equal was approxed, <c>false</c> otherwise.</returns>
/// <param name="to">To.</param>
/// <param name="val">Value.</param>
/// <param name="epsilon">Epsilon.</param>
	public static bool ApproxEqual(float to, float val, float epsilon)
	{
		float diff = (to - val);
		// The comparison is strict, so a difference exactly equal to epsilon counts as not equal.
		if (Mathf.Abs(diff) < epsilon)
		{
			return true;
		}
		return false;
	}

/// <summary>
/// Approxes the equal.
/// </summary>
/// <returns><c>true</c>, if equal was approxed, <c>false</c> otherwise.</returns>
/// <param name="to">To.</param>
/// <param name="val">Value.</param>
	public static bool ApproxEqual(float to, float val)
	{
		return ApproxEqual(to, val, DEFAULT_EPSILON);
	}

/// <summary>
/// Generates the random permutation.
/// </summary>
/// <returns>The random permutation.</returns>
/// <param name="size">Size.</param>
	public static int[] generate_random_permutation(int size)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < size; ++i)
		{
			list.Add(i);
		}
		return generate_random_permutation(ref list);
	}

/// <summary>
/// Generates the random permutation.
/// </summary>
/// <returns>The random permutation.</returns>
/// <param name="int_array">Int_array.</param>
	public static int[] generate_random_permutation(ref List<int> int_array)
	{
		if (int_array.Count <= 0)
		{
            Debug.Log("generate_random_permutation called with an array of Length 0");

			return null;
		}
		int[] random_permutation = new int[int_array.Count];
		int index = 0;
		for (int i = 0; i < random_permutation.Length; ++i)
		{
			// The upper bound of Next is exclusive, so this picks one of the elements still left
			// in the list.
			index = s_random_generator.Next(0, int_array.Count);
			random_permutation[i] = (int_array[index]);
			int_array.RemoveAt(index);
		}
		return random_permutation;
	}

/// <summary>
/// Gets the distance squared between objects.
/// </summary>
/// <returns>The distance squared between objects.</returns>
/// <param name="obj1">Object.</param>
/// <param name="obj2">Object.</param>
	public static float get_distance_squared_between_objects(GameObject obj1, GameObject obj2)
	{
		Vector3 diff = (obj1.transform.position - obj2.transform.position);
		return diff.sqrMagnitude;
	}
}
