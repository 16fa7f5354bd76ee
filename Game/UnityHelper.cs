// The project's own UnityHelper, absent from the first commit, written from its callers: static helpers over the engine.
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

public static class UnityHelper
{
	/// <summary>
	/// Shows or hides every renderer of the transform and all its children, active or not. Also
	/// callable as transform.set_renderer_recursively(on).
	/// </summary>
	public static void set_renderer_recursively(this Transform root, bool on)
	{
		if (root.renderer)
		{
			root.renderer.enabled = on;
		}
		foreach (Transform child in root)
		{
			set_renderer_recursively(child, on);
		}
	}

	public static void set_layer_recursively(GameObject root, int layer)
	{
		root.layer = layer;
		foreach (Transform child in root.transform)
		{
			set_layer_recursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// RC4 of the text's UTF-8 bytes with the key, as lower-case hex, so the result can be used as a
	/// save key.
	/// </summary>
	public static string gc_rc4_encrypt(string text, string key)
	{
		byte[] key_bytes = Encoding.UTF8.GetBytes(key);
		byte[] data = Encoding.UTF8.GetBytes(text);
		int[] s = new int[256];
		for (int i = 0; i < 256; i++)
		{
			s[i] = i;
		}
		for (int i = 0, j = 0; i < 256; i++)
		{
			j = (j + s[i] + key_bytes[i % key_bytes.Length]) & 255;
			int swap = s[i]; s[i] = s[j]; s[j] = swap;
		}

		StringBuilder result = new StringBuilder(data.Length * 2);
		for (int n = 0, i = 0, j = 0; n < data.Length; n++)
		{
			i = (i + 1) & 255;
			j = (j + s[i]) & 255;
			int swap = s[i]; s[i] = s[j]; s[j] = swap;
			result.Append((data[n] ^ s[(s[i] + s[j]) & 255]).ToString("x2"));
		}
		return result.ToString();
	}

	/// <summary>
	/// HMAC-SHA1 with the key over the values joined in order, as lower-case hex.
	/// </summary>
	public static string gc_hash_crypt(string key, string[] values)
	{
		using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
		{
			byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(values)));
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
		}
	}

	public static string get_android_id()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// A failed image load leaves the engine's 8x8 error texture.
	/// </summary>
	public static bool is_error_texture(Texture2D texture)
	{
		return texture == null || (texture.width == 8 && texture.height == 8);
	}

	/// <summary>
	/// Compares the first dotted number in the device's OS name (e.g. "Android OS 4.4.2 / API-19"
	/// gives 4.4.2) with the given version, part by part. An OS name with no version gives false.
	/// </summary>
	public static bool IsOSVersionIsGreaterOrEqualToThisVersion(string version)
	{
		Match match = Regex.Match(SystemInfo.operatingSystem, @"\d+(\.\d+)+");
		if (!match.Success)
		{
			return false;
		}
		string[] device_parts = match.Value.Split('.');
		string[] wanted_parts = version.Split('.');
		for (int i = 0; i < Math.Max(device_parts.Length, wanted_parts.Length); i++)
		{
			int device_part = (i < device_parts.Length) ? int.Parse(device_parts[i]) : 0;
			int wanted_part = (i < wanted_parts.Length) ? int.Parse(wanted_parts[i]) : 0;
			if (device_part != wanted_part)
			{
				return device_part > wanted_part;
			}
		}
		return true;
	}

	/// <summary>
	/// Gives count bits: the saved ones, and default_value for bits never saved.
	/// </summary>
	public static BitArray load_bitarray_with_prefix(string prefix, int count, bool default_value)
	{
		BitArray saved = SaveSystem.GetBitArray(prefix, 0);
		BitArray bits = new BitArray(count, default_value);
		for (int i = 0; i < count && i < saved.Count; i++)
		{
			bits[i] = saved[i];
		}
		return bits;
	}

	public static void save_bitarray_with_prefix(string prefix, BitArray bits)
	{
		SaveSystem.SetBitArray(prefix, bits);
	}
}
