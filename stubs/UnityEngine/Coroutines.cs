// Stand-in for the Unity engine (UnityEngine): the yield instructions a coroutine can wait on
// (scheduled by EngineHost), and AsyncOperation, the handle of Application.LoadLevelAsync.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Scaled game time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Resumes on the next frame (one fixed step a frame here).
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;          // set when started by name
		internal bool m_done;
		internal object m_wait;            // what it last yielded
		internal int m_frame;              // the frame it yielded in
		internal double m_until;           // WaitForSeconds: the game time to resume at
		internal int m_end_of_frame;       // WaitForEndOfFrame: the frame whose end resumes it

		internal Coroutine()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string m_scene;
		internal bool m_done;

		internal AsyncOperation()
		{
		}

		public bool isDone { get { return m_done; } }
	}
}
