using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SaveSystem : MonoBehaviour {
	private const string ENCRYPTION_PASSWORD = "p1pl3nk4";
	
	public enum FileMode
	{
		PLAYER_PREFS,
		SAVE_FILE,
		PLAYER_PREFS_AND_SAVE_FILE,
	}
	
	private static FileMode s_file_mode = FileMode.PLAYER_PREFS;
	
	private static string s_save_file = "save.dat";
	
	private static ES2Settings s_save_settings;

	private static Queue<SaveSystemClassDef.FileSaveNodeBase> s_save_to_file_queue = null;
	private readonly static object m_queue_lock = new object();


	private static string get_existing_save_file_path()
	{
		return Application.persistentDataPath + "/save0.dat";
	}

	private void Awake()
	{
		s_save_to_file_queue = new Queue<SaveSystemClassDef.FileSaveNodeBase>();
		StartCoroutine(save_to_file_coroutine());
	}


	public static void force_save_queue()
	{
		if (s_save_to_file_queue != null)
		{
			lock (m_queue_lock)
			{
				while (s_save_to_file_queue.Count > 0)
				{
					SaveSystemClassDef.FileSaveNodeBase save_node = s_save_to_file_queue.Dequeue();
					save_node.save_to_file(s_save_file, s_save_settings);
				}
			}
		}
	}


	private IEnumerator save_to_file_coroutine()
	{
		while (s_save_to_file_queue != null)
		{
			yield return new WaitForEndOfFrame();

			lock (m_queue_lock)
			{
				if (s_save_to_file_queue.Count > 0)
				{
					SaveSystemClassDef.FileSaveNodeBase save_node = s_save_to_file_queue.Dequeue();
					save_node.save_to_file(s_save_file, s_save_settings);
				}
			}
		}
	}
	
	public static void SetFileMode(FileMode file_mode)
	{
		s_file_mode = file_mode;
		
		if (file_mode == FileMode.SAVE_FILE || file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			s_save_settings = new ES2Settings();
			s_save_settings.saveMode = ES2.SaveMode.CLOSE_AFTER_WRITE_AND_READ;
			s_save_settings.saveLocation = ES2.SaveLocation.PROD;
			s_save_settings.encrypt = true;
			s_save_settings.encryptionPassword = ENCRYPTION_PASSWORD;
		}
		
	}
	
	public static void SetBool(string variable_name, bool value)
	{
		SetInt(variable_name, System.Convert.ToInt32(value));
	}
	
	public static void SetInt(string variable_name, int value)
	{
		if (s_file_mode == FileMode.PLAYER_PREFS || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			PlayerPrefs.SetInt(variable_name, value);
		}
		
		if (s_file_mode == FileMode.SAVE_FILE || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			string ret_string = UnityHelper.gc_rc4_encrypt(variable_name, ENCRYPTION_PASSWORD);
			if (s_save_to_file_queue != null)
			{
				lock (m_queue_lock)
				{
					s_save_to_file_queue.Enqueue(new SaveSystemClassDef.FileSaveNodeInt(ret_string, value));
				}
			}
			else
			{
				try
				{
					ES2.Save(value, s_save_file + "?tag=" + ret_string, s_save_settings);
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.Log(ex);
				}
			}
		}
	}
	
	public static void SetFloat(string variable_name, float value)
	{
		if (s_file_mode == FileMode.PLAYER_PREFS || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			PlayerPrefs.SetFloat(variable_name, value);
		}
		
		if (s_file_mode == FileMode.SAVE_FILE || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			string ret_string = UnityHelper.gc_rc4_encrypt(variable_name, ENCRYPTION_PASSWORD);
			
			if (s_save_to_file_queue != null)
			{
				lock (m_queue_lock)
				{
					s_save_to_file_queue.Enqueue(new SaveSystemClassDef.FileSaveNodeFloat(ret_string, value));
				}
			}
			else
			{
				try
				{
					ES2.Save(value, s_save_file + "?tag=" + ret_string, s_save_settings);
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.Log(ex);
				}
			}
		}
	}
	
	public static void SetString(string variable_name, string value)
	{
		if (s_file_mode == FileMode.PLAYER_PREFS || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			PlayerPrefs.SetString(variable_name, value);
		}
		
		if (s_file_mode == FileMode.SAVE_FILE || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			string ret_string = UnityHelper.gc_rc4_encrypt(variable_name, ENCRYPTION_PASSWORD);
			
			if (s_save_to_file_queue != null)
			{
				lock (m_queue_lock)
				{
					s_save_to_file_queue.Enqueue(new SaveSystemClassDef.FileSaveNodeString(ret_string, value));
				}
			}
			else
			{
				try
				{
					ES2.Save(value, s_save_file + "?tag=" + ret_string, s_save_settings);
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.Log(ex);
				}
			}
		}
	}

	public static bool GetBool(string variable_name, bool default_value)
	{
		bool ret = System.Convert.ToBoolean(GetInt(variable_name, System.Convert.ToInt32(default_value)));

		return ret;
	}
	
	public static int GetInt(string variable_name, int default_value)
	{
		int ret = default_value;
		
		if (s_file_mode == FileMode.PLAYER_PREFS || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			ret = PlayerPrefs.GetInt(variable_name, default_value);
		}
		
		if (s_file_mode == FileMode.SAVE_FILE || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			string ret_string = UnityHelper.gc_rc4_encrypt(variable_name, ENCRYPTION_PASSWORD);
			
			string load_str = s_save_file + "?tag=" + ret_string;
			force_save_queue();
			try
			{
				if (ES2.Exists(load_str, s_save_settings))
				{
					ret = ES2.Load<int>(load_str, s_save_settings);
				}
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log(ex);
			}
		}
		
		return ret;
	}
	
	public static float GetFloat(string variable_name, float default_value)
	{
		float ret = default_value;
		
		if (s_file_mode == FileMode.PLAYER_PREFS || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			ret = PlayerPrefs.GetFloat(variable_name, default_value);
		}
		
		if (s_file_mode == FileMode.SAVE_FILE || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			string ret_string = UnityHelper.gc_rc4_encrypt(variable_name, ENCRYPTION_PASSWORD);
			string load_str = s_save_file + "?tag=" + ret_string;
			
			force_save_queue();
			try
			{
				if (ES2.Exists(load_str, s_save_settings))
				{
					ret = ES2.Load<float>(load_str, s_save_settings);
				}
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log(ex);
			}
		}
		
		return ret;
	}
	
	public static string GetString(string variable_name, string default_value)
	{
		string ret = default_value;
		
		if (s_file_mode == FileMode.PLAYER_PREFS || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			ret = PlayerPrefs.GetString(variable_name, default_value);
		}
		
		if (s_file_mode == FileMode.SAVE_FILE || s_file_mode == FileMode.PLAYER_PREFS_AND_SAVE_FILE)
		{
			string ret_string = UnityHelper.gc_rc4_encrypt(variable_name, ENCRYPTION_PASSWORD);
			string load_str = s_save_file + "?tag=" + ret_string;
			
			force_save_queue();
			try
			{
				if (ES2.Exists(load_str, s_save_settings))
				{
					ret = ES2.Load<string>(load_str, s_save_settings);
				}
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log(ex);
			}
		}
		return ret;
	}

	public static void SetBitArray(string prefix, System.Collections.BitArray bit_array)
	{
		SetInt(prefix + "len", bit_array.Count);
		for (int i=0; i<Mathf.CeilToInt(bit_array.Length / 32.0f); i++)
		{
			int int_bit_set = 0;
			for (int j=0; j<32 && (i*32 + j)<bit_array.Count; j++)
			{
				int_bit_set |= ((bit_array[i*32 + j]) ? 1 : 0) << (j & 31);
			}
			SetInt(prefix + i.ToString("00"), int_bit_set);
		}
	}
	
	public static System.Collections.BitArray GetBitArray(string prefix, int default_size)
	{
		int saved_size = GetInt(prefix + "len", -1);
		if (saved_size > 0)
		{
			System.Collections.BitArray bit_array = new System.Collections.BitArray(saved_size);
			// Load 32 bit chunks at a time 
			for (int i=0; i<Mathf.CeilToInt(saved_size / 32.0f); i++)
			{
				int int_bit_set = GetInt(prefix + i.ToString("00"), 0);
				for (int j=0; j<32 && (i*32 + j)<bit_array.Count; j++)
				{
					bit_array[i*32 + j] = ((int_bit_set >> j) & 1) == 1;
				}
			}
			return bit_array;
		}
		
		return new System.Collections.BitArray(default_size);
	}

	#region Corruption Fix Case


	public static void CheckSaveCorruption(string[] save_file_devices)
	{
		for (int i=0; i<save_file_devices.Length; i++)
		{
			if (SystemInfo.deviceModel.ToLower().Contains(save_file_devices[i].ToLower()))
			{
				Debug.Log("device with possible save file permission corruption detected");
	#if UNITY_ANDROID
				if (PlayerPrefs.GetInt("GameBase::number_of_runs", 0) == 0 && System.IO.File.Exists(get_existing_save_file_path()))
				{
					Debug.Log("save file permission corruption detected");
					SetFileMode(FileMode.SAVE_FILE);
				}
				else
				{
					SetFileMode( FileMode.PLAYER_PREFS_AND_SAVE_FILE );
				}
	#else
				SetFileMode( FileMode.PLAYER_PREFS_AND_SAVE_FILE );
	#endif
			}
		}
	}

	public static void CheckDataCleared()
	{
		try
		{
			if (GetInt("GameBase::number_of_runs", 0) == 0
				&& System.IO.File.Exists(get_existing_save_file_path()))
			{
				Debug.Log("data cleared, clearing additional \"cache\" data...");
				
				System.IO.File.Delete(get_existing_save_file_path());
			}
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	public static void DeleteSaveFile()
	{
		if (s_save_settings == null)
		{
			s_save_settings = new ES2Settings();
			s_save_settings.saveMode = ES2.SaveMode.CLOSE_AFTER_WRITE_AND_READ;
			s_save_settings.saveLocation = ES2.SaveLocation.PROD;
		}

		try
		{
			if (ES2.Exists(s_save_file, s_save_settings))
			{
				ES2.Delete(s_save_file);
			}
		}
		catch (ES2Exception ex)
		{
			Debug.Log(ex);
		}
	}

	#endregion
}

namespace SaveSystemClassDef
{
	public abstract class FileSaveNodeBase
	{
		protected string variable_name = string.Empty;

		public abstract void save_to_file(string save_file, ES2Settings save_settings);
	}

	public class FileSaveNodeFloat : FileSaveNodeBase
	{
		private float value_to_save;

		public FileSaveNodeFloat(string save_string, float val)
		{
			variable_name = save_string;
			value_to_save = val;
		}

		public override void save_to_file(string save_file, ES2Settings save_settings)
		{
			try
			{
				ES2.Save(value_to_save, save_file + "?tag=" + variable_name, save_settings);
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log(ex);
			}
		}
	}

	public class FileSaveNodeInt : FileSaveNodeBase
	{
		private int value_to_save;

		public FileSaveNodeInt(string save_string, int val)
		{
			variable_name = save_string;
			value_to_save = val;
		}
		
		public override void save_to_file(string save_file, ES2Settings save_settings)
		{
			try
			{
				ES2.Save(value_to_save, save_file + "?tag=" + variable_name, save_settings);
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log(ex);
			}
		}
	}

	public class FileSaveNodeString : FileSaveNodeBase
	{
		private string value_to_save = string.Empty;


		public FileSaveNodeString(string save_string, string val)
		{
			variable_name = save_string;
			value_to_save = val;
		}

		public override void save_to_file(string save_file, ES2Settings save_settings)
		{
			try
			{
				ES2.Save(value_to_save, save_file + "?tag=" + variable_name, save_settings);
			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log(ex);
			}
		}
	}
}
