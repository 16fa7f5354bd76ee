/*
 * Static helpers for range checks, approximate float comparison, time conversion, ordinals, random
 * permutations, rectangle and circle tests, angle wrapping and single-bit operations on 32-bit
 * values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class MathHelper
{
	const float SECONDS_PER_MINUTE = 60.0f;
	public const float NUM_SECONDS_IN_A_MINUTE = SECONDS_PER_MINUTE;
	const float SECONDS_PER_HOUR = 3600.0f;
	const float DEFAULT_EPSILON = 0.001f;
	
    /// <summary>
    /// Half-open range: max_var itself returns false; within_inclusive accepts it.
    /// </summary>
    public static bool within(this int index, int min_var, int max_var)
    {
        return (index >= min_var && index < max_var);
    }

    public static bool within(float index, float min_var, float max_var)
    {
        return (index >= min_var && index < max_var);
    }
    
    public static bool within_inclusive(int index, int min_var, int max_var)
    {
        return (index >= min_var && index <= max_var);
    }

    public static bool ApproxEqual(float to, float val, float epsilon)
    {
        float diff = to - val;
        // Strict comparison, so a difference equal to epsilon is not equal.
        if(Mathf.Abs(diff) < epsilon)
		{
			return true;
		}
		return false;
    }

    public static bool ApproxEqual(float to, float val)
    {
        return ApproxEqual(to, val, DEFAULT_EPSILON);
    }

    public static float compute_percent(float current_value, float current_max)
    {
        // Returns a fraction, not a percentage: 30 of 120 gives 0.25; a max of zero or below gives
        // 0.
        if (current_max > 0)
        {
            return current_value / current_max;
        }
        return 0.0f;
    }
    
	static System.Random s_random_generator = new System.Random();
		
	public static float hours_to_seconds(float hours)
	{
		return hours * SECONDS_PER_HOUR;
	}
	
	public static float minutes_to_seconds(float minutes)
	{
		return minutes * SECONDS_PER_MINUTE;
	}
	
	// Returns a number with its appropriate suffix (with st, nd, rd, th)
	public static string make_ordinal (int val)
	{
        int testVal = val;
        // Above 20 only the last digit decides, so 22 gives "22nd", while 11 to 13 fall to the
        // default "th".
        if (val > 20)
        {
            testVal = val % 10;
        }
		switch(testVal)
		{
			case 1:
				return val + "st";
			case 2:
				return val + "nd";
			case 3:
				return val + "rd";
			default:
				return val + "th";
		}
	}

	/** Returns an array of integers, randomly permuted ${size} **/
	public static int[] generate_random_permutation(int size)
	{
		List<int> my_array = new List<int>();
		for (int i = 0; i < size; ++i)
		{
			my_array.Add(i);
		}
		// A size of zero or less leaves the list empty, so null is returned.
		return generate_random_permutation(ref my_array);
	}
		
	public static int[] generate_random_permutation(ref List<int> int_array)
	{
		//the input shouldn't ever by of length 0;
		if (int_array.Count <= 0) 
		{
			MonoBehaviour.print("generate_random_permutation called with an array of Length 0");
			return null;
		}
		
		int[] permuted_array = new int[int_array.Count];
		
		for (int i = 0; i < permuted_array.Length; i++)
		{
			// Draws without replacement from the caller's list, which is empty afterwards.
			int index = s_random_generator.Next(0, int_array.Count);
			permuted_array[i] = int_array[index];
			int_array.RemoveAt(index);
		}
		
		return permuted_array;
	}

    public static bool aabb_intersection(Rect A, Rect B)
    {

		float[] extentsA = new float[2] { (A.width / 2.0f), (A.height / 2.0f) };
		float[] extentsB = new float[2] { (B.width / 2.0f), (B.height / 2.0f) };

		// Compares rectangle centers against summed half extents; strict, so rectangles that only
		// share an edge do not intersect.
		return ( System.Math.Abs(A.x - B.x + extentsA[0] - extentsB[0]) < extentsA[0] + extentsB[0] ) &&
				( System.Math.Abs(A.y - B.y + extentsA[1] - extentsB[1]) < extentsA[1] + extentsB[1] );
    }
	
	// Takes an arbitrary input angle and converts it to (-180, 180)
	public static float convert_360_degrees_to_180_degrees(float in_angle)
	{
		// C# % keeps the dividend's sign: 370 gives 10, 190 gives -170, -190 gives 170, and 180
		// gives -180.
		float temp = in_angle % 360.0f;
		if (temp < -180.0f)
		{
			temp += 360.0f;
		}
		return (temp < 180.0f) ? (temp) : (temp - 360.0f);
	}

    public static bool is_point_in_circle(float x1, float y1, float x2, float y2, float r)
    {
        float delta_x = x1 - x2;
        float delta_y = y1 - y2;
        float dist_sqr = delta_x * delta_x + delta_y * delta_y;

        // Compares squared distance to avoid a square root; points exactly on the circle count as
        // outside.
        return dist_sqr < (r*r);
    }
	
    public static uint bitwise_value_set(uint value, int index, bool on_off)
    {
        if (on_off)
        {
            // The index is masked to 0–31, so index 33 sets bit 1.
            value |= (uint)(1 << (index & 0x1F));
        }
        else
        {
            value &= ~((uint)(1 << (index & 0x1F)));
        }

        return value;
    }

    public static bool bitwise_value_get(uint value, int index)
    {
        return ((value & (1 << index)) != 0);
    }

	public static float get_distance_squared_between_objects(GameObject obj1, GameObject obj2) {
		// Squared distance skips the square root, for comparing distances.
		return ( obj1.transform.position - obj2.transform.position ).sqrMagnitude;
	}
}
