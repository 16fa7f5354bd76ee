// Stand-in for the Unity engine (UnityEngine): WWW, WWWForm and Ping, which send nothing anywhere
// (as with no network), and the Android Java bridge, whose calls are logged (no Java here).
using System;

namespace UnityEngine
{
	// Completes on the next frame with an error and no text.
	public sealed class WWW
	{
		readonly int m_frame = Time.s_frame;

		public WWW(string url)
		{
		}

		public WWW(string url, WWWForm form)
		{
		}

		public bool isDone { get { return Time.s_frame > m_frame; } }
		public string error { get { return isDone ? "No network: the stand-in sends nothing" : null; } }

		// No image came: the texture becomes Unity's 8x8 error texture.
		public void LoadImageIntoTexture(Texture2D tex) { tex.m_width = tex.m_height = 8; }
	}

	public sealed class WWWForm
	{
		public void AddField(string fieldName, string value) { }
	}

	// Never answers: done at once, with no round-trip time.
	public sealed class Ping
	{
		public Ping(string address)
		{
		}

		public bool isDone { get { return true; } }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string m_class;

		internal AndroidJavaObject(string className) { m_class = className; }

		public void Call(string methodName, params object[] args) { log(methodName); }
		public void CallStatic(string methodName, params object[] args) { log(methodName); }

		// Default values; a Java object handle is a new (inert) one.
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			log(methodName);
			return typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)new AndroidJavaObject(m_class) : default(ReturnType);
		}

		public void Dispose() { }

		void log(string methodName) { Debug.Log("Android Java call " + m_class + "." + methodName + " (no Java here)"); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
