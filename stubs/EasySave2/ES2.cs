// Stand-in for Easy Save 2 (ES2): a small working replacement that saves, loads, checks and deletes
// tagged values in a file under Application.persistentDataPath. Paths are "file?tag=name". The file
// is JSON text; with settings.encrypt it is sealed with AES-GCM under a key derived from the
// settings' password by PBKDF2 (file = salt, nonce, tag, ciphertext).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class ES2
{
	public enum SaveMode { CLOSE_AFTER_WRITE_AND_READ }
	public enum SaveLocation { PROD }

	public static void Save<T>(T param, string path, ES2Settings settings)
	{
		string file, tag;
		split(path, out file, out tag);
		Dictionary<string, string> values = read(file, settings) ?? new Dictionary<string, string>();
		// Unlike Easy Save 2, which can also write arrays, lists and Unity types such as Vector3,
		// this stub keeps each value as an invariant-culture string, so a value loads again only
		// if Convert.ChangeType can turn that string back into the type asked for.
		values[tag] = Convert.ToString(param, CultureInfo.InvariantCulture);
		write(file, values, settings);
	}

	public static T Load<T>(string path, ES2Settings settings)
	{
		string file, tag, text;
		split(path, out file, out tag);
		Dictionary<string, string> values = read(file, settings);
		if (values == null || tag == null || !values.TryGetValue(tag, out text))
			throw new ES2Exception("no tag '" + tag + "' in " + file);
		return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
	}

	public static bool Exists(string path, ES2Settings settings)
	{
		string file, tag;
		split(path, out file, out tag);
		if (tag == null)
			return File.Exists(file);
		Dictionary<string, string> values = read(file, settings);
		return values != null && values.ContainsKey(tag);
	}

	// Deletes the named file (the only use); one tag alone cannot be removed without the settings.
	public static void Delete(string path)
	{
		string file, tag;
		split(path, out file, out tag);
		// Easy Save 2 deletes just the named tag from its file; this stub throws instead.
		if (tag != null)
			throw new ES2Exception("deleting a single tag is not supported: " + path);
		File.Delete(file);
	}

	private static void split(string path, out string file, out string tag)
	{
		int at = path.IndexOf("?tag=", StringComparison.Ordinal);
		file = Path.Combine(Application.persistentDataPath, at < 0 ? path : path.Substring(0, at));
		tag = at < 0 ? null : path.Substring(at + 5);
	}

	private static Dictionary<string, string> read(string file, ES2Settings settings)
	{
		if (!File.Exists(file))
			return null;
		byte[] bytes = File.ReadAllBytes(file);
		if (settings != null && settings.encrypt)
			bytes = decrypt(bytes, settings.encryptionPassword, file);
		return JsonSerializer.Deserialize<Dictionary<string, string>>(bytes);
	}

	private static void write(string file, Dictionary<string, string> values, ES2Settings settings)
	{
		byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(values);
		if (settings != null && settings.encrypt)
			bytes = encrypt(bytes, settings.encryptionPassword);
		File.WriteAllBytes(file, bytes);
	}

	private const int SALT = 16, NONCE = 12, TAG = 16;

	private static byte[] encrypt(byte[] plain, string password)
	{
		byte[] key = derive_key(password, null);
		byte[] result = new byte[SALT + NONCE + TAG + plain.Length];
		s_salt.CopyTo(result, 0);
		RandomNumberGenerator.Fill(result.AsSpan(SALT, NONCE));
		using (AesGcm aes = new AesGcm(key, TAG))
			aes.Encrypt(result.AsSpan(SALT, NONCE), plain, result.AsSpan(SALT + NONCE + TAG), result.AsSpan(SALT + NONCE, TAG));
		return result;
	}

	private static byte[] decrypt(byte[] data, string password, string file)
	{
		if (data.Length < SALT + NONCE + TAG)
			throw new ES2Exception("not an encrypted save file: " + file);
		byte[] key = derive_key(password, data.AsSpan(0, SALT).ToArray());
		byte[] plain = new byte[data.Length - SALT - NONCE - TAG];
		try
		{
			using (AesGcm aes = new AesGcm(key, TAG))
				aes.Decrypt(data.AsSpan(SALT, NONCE), data.AsSpan(SALT + NONCE + TAG), data.AsSpan(SALT + NONCE, TAG), plain);
		}
		catch (CryptographicException)
		{
			throw new ES2Exception("wrong password or damaged file: " + file);
		}
		return plain;
	}

	// PBKDF2 is slow on purpose, so the last key is kept; salt null keeps the current salt (or makes one).
	private static string s_password;
	private static byte[] s_salt, s_key;

	private static byte[] derive_key(string password, byte[] salt)
	{
		password = password ?? "";
		if (password != s_password || (salt != null && !salt.AsSpan().SequenceEqual(s_salt)))
		{
			s_salt = salt ?? RandomNumberGenerator.GetBytes(SALT);
			s_key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), s_salt, 100000, HashAlgorithmName.SHA256, 32);
			s_password = password;
		}
		return s_key;
	}
}

public class ES2Settings
{
	public ES2.SaveMode saveMode;
	public ES2.SaveLocation saveLocation;
	public bool encrypt;
	public string encryptionPassword;
}

public class ES2Exception : Exception
{
	public ES2Exception(string message) : base(message)
	{
	}
}
