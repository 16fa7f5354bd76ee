/*
 * Runs the boot screen and starts the next scene loading in the background. Start sets the frame
 * rate, starts the load timer, reuses or creates the persistent-objects root, locks portrait
 * orientation, starts the ball, star and white-screen coroutines, and can play a full-screen
 * movie. It then shows one random hint wrapped by FormatString and chooses the scene to load. That
 * scene is a one-shot name saved in SaveSystem if there is one; otherwise it is the first-run
 * scene or the default scene. Update animates the trailing dots, and OnApplicationPause hides the
 * white screen again when the app resumes.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
	#region INSPECTOR
	[SerializeField] private string m_initial_scene_to_load;
	[SerializeField] private string m_default_scene_to_load;
	[SerializeField] private GameObject m_white_screen;

	[SerializeField] private TextMesh m_hint_text_mesh;
	[SerializeField] private int m_max_line_length = 25;
	[SerializeField] private string[] m_hint_strings;
	[SerializeField] private bool m_turn_off_loading = false;
	[SerializeField] private TextMesh m_dotdotdot;
	[SerializeField] private string[] dot_text;

	[SerializeField] private PackedSprite m_blinking_ball;
	[SerializeField] private float m_blink_interval = 1.0f;

	[SerializeField] private PackedSprite m_flying_star;
	[SerializeField] private StarTimeFramePosition [] m_star_time_frame_positions;
	
	[SerializeField] private GameObject m_persistant_objects_prefab;

	//optional movie playing
	[SerializeField] private string m_movie_path = "Example_Studio - Animation_Logo_V1_Format_Verticale_320x480.mov";
	[SerializeField] private int m_target_frame_rate = 60;
	#endregion
	private GameObject m_persistant_objects = null;
	private float time_count = 0f;
	private float time_between_ticks = 0.5f;
	private int animation_index = 0;
	
	/// <summary>
	/// One keyframe of the flying star: the sprite frame, local position and local scale to show,
	/// and how many seconds to hold them.
	/// </summary>
	[System.Serializable]
	private class StarTimeFramePosition
	{
		[SerializeField] public float m_time;
		[SerializeField] public int m_frame;
		[SerializeField] public Vector3 m_position;
		[SerializeField] public Vector3 m_scale = Vector3.one;
	}

	//----------------------------------------------------------------------------
	public void Start( )
	{
		//targetFrameRate
		Application.targetFrameRate = m_target_frame_rate;

		PerformanceMonitor.start_load_timer();

		if(m_persistant_objects_prefab)
		{
			// The existing root is looked up by its clone name, so a root left over from an
			// earlier load is reused and a new copy is made only when none is found.
			m_persistant_objects = GameObject.Find("PersistantObjects(Clone)");
			if(!m_persistant_objects)
			{
				m_persistant_objects = (GameObject) Instantiate(m_persistant_objects_prefab);	
			}
			
			if(!m_persistant_objects)
			{
				Debug.Log("m_persistant_objects is NULL");	
			}
		}
		
		Screen.orientation = ScreenOrientation.Portrait;
		TouchScreenKeyboard.autorotateToPortrait = false;
		TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
		TouchScreenKeyboard.autorotateToLandscapeRight = false;
		TouchScreenKeyboard.autorotateToLandscapeLeft = false;
	
		
		StartCoroutine(ball_blink_coroutine());
		StartCoroutine(flying_star_coroutine());
		
		// An empty path skips the movie; the coroutines above are already running when it starts.
		if(m_movie_path.Length > 0)
		{
			Handheld.PlayFullScreenMovie
				(	m_movie_path, 
					Color.white, 
					FullScreenMovieControlMode.Hidden,
					FullScreenMovieScalingMode.AspectFit);
		}
				
		StartCoroutine(clear_white_screen());
		
		if(m_hint_text_mesh)
		{
			if(m_hint_strings.Length > 0)
			{
				m_hint_text_mesh.text = FormatString(m_hint_strings[Random.Range(0, m_hint_strings.Length)]);
			}
			else
			{
				m_hint_text_mesh.text = string.Empty;
			}
		}

		// The requested scene is read and then cleared at once, so the request applies to one load
		// only; later launches fall back to the first-run or default choice below.
		string scene_to_load = SaveSystem.GetString("LoadingScreen::SceneToLoad", string.Empty);
		SaveSystem.SetString("LoadingScreen::SceneToLoad", string.Empty);

		if(scene_to_load == string.Empty)
		{
			// A stored run count of zero, or no stored count at all, selects the initial scene;
			// any other count selects the default scene.
			int number_of_runs = SaveSystem.GetInt("GameBase::number_of_runs", 0);
			if(number_of_runs == 0)
			{
				scene_to_load = m_initial_scene_to_load;
			}
			else
			{
				scene_to_load = m_default_scene_to_load;
			}
		}

		// With loading turned off, the screen stays up with its animations running and no scene is
		// requested.
		if(!m_turn_off_loading)
		{
			Application.LoadLevelAsync(scene_to_load);
		}
	}
	
	/// <summary>
	/// Wraps text at spaces once a line exceeds m_max_line_length. Each space appends the word
	/// before it, with the space carried at the front of that word. If the line has overflowed, a
	/// newline goes in first and that leading space is dropped. Example with max 5 and "aaa bbb
	/// ccc": at the first space the count is 3 and "aaa" is appended. At the second space the count
	/// is 7, so a newline and "bbb" are appended. The tail check then breaks again, giving
	/// "aaa\nbbb\nccc".
	/// </summary>
	private string FormatString(string str)
	{
		int startIndex = 0;
		int lineLength = 0;
		
		string ret_string = string.Empty;
		
		for(int ii = 0; ii < str.Length; ++ii)
		{
			
			if(str[ii] == ' ')
			{
				if(lineLength > m_max_line_length)
				{
					ret_string += '\n';
					// Skips the space that would start the new line and resets the count to the
					// length of the word being carried onto it.
					lineLength = (ii - ++startIndex);
				}
				
				ret_string += str.Substring(startIndex, ii - startIndex);
				startIndex = ii;
			}
			
			lineLength++;
		}
		
		// Decides whether the last word, which no space follows, also starts a new line.
		if(lineLength + str.Length - startIndex > m_max_line_length)
		{
			ret_string += '\n';	
			startIndex++;
		}
		
		ret_string += str.Substring(startIndex);
		
		return ret_string;
	}
	
	//---------------------------------------------------
	public void Update( )
	{
		if(m_dotdotdot)
		{
			// Runs only when a dot mesh is assigned. Every 0.5 seconds it shows the next dot_text
			// entry and wraps to the first; with three entries the order is 0, 1, 2, 0.
			time_count += Time.deltaTime;
			
			if(time_count > time_between_ticks )
			{
				time_count = 0;
				m_dotdotdot.text = dot_text[animation_index];
			
				if(animation_index + 1 >= dot_text.Length)
				{
					animation_index = 0;
				}
				else
				{
					animation_index++;
				}
			}
		}
	}
	
	//----------------------------------------------------------------------------
	private IEnumerator ball_blink_coroutine()
	{
		// Loops for as long as this object runs. Each loop plays the blink forward and then in
		// reverse, so one full blink takes twice m_blink_interval.
		while(true)
		{
			m_blinking_ball.PlayAnim(0);
			yield return new WaitForSeconds( m_blink_interval );
			m_blinking_ball.PlayAnimInReverse(0, 8);
			yield return new WaitForSeconds( m_blink_interval );
		}
	}
	
	//----------------------------------------------------------------------------
	private IEnumerator flying_star_coroutine()
	{
		yield return new WaitForSeconds(1.0f);
		m_flying_star.PlayAnim(0);
		// The animation is started and then paused at once, so the loop below chooses each frame
		// by hand instead of playing it.
		m_flying_star.PauseAnim();
		
		// Applies the keyframes in array order and holds each one for its own m_time; the star
		// then stays on the last keyframe.
		foreach(StarTimeFramePosition stfp in m_star_time_frame_positions)
		{
			m_flying_star.SetCurFrame(stfp.m_frame);
			m_flying_star.gameObject.transform.localPosition = stfp.m_position;
			m_flying_star.gameObject.transform.localScale = stfp.m_scale;
			yield return new WaitForSeconds(stfp.m_time);
		}
		
		
	}
	
	//----------------------------------------------------------------------------
	public IEnumerator clear_white_screen( )
	{
		// Hides the white cover one second after Start; OnApplicationPause also hides it whenever
		// the app resumes.
		yield return new WaitForSeconds( 1.0f );
		if(m_white_screen != null)
		{
			m_white_screen.active = false;	
		}
	}
	
	//----------------------------------------------------------------------------
	public void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			if(m_white_screen != null)
			{
				m_white_screen.active = false;	
			}
		}
	} // OnApplicationPause
} // LoadingScreen
