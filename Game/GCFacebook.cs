/*
 * Keeps an in-memory, static record of the player's Facebook account and friends, filled from
 * asynchronous Graph replies through the Prime31 plugin. init wires the plugin's login and logout
 * events. A login, or a session that is already valid, sends five requests. Their process_
 * callbacks merge results by id into m_friends, split it into installed and invite lists, and
 * raise m_friends_updated. Score posting, the delayed login and picture downloads run as
 * coroutines on the scene instance stored by Awake, so they start nothing until that component
 * exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GCFacebook : MonoBehaviour
{	
	// friend data
	private static List<FacebookFriend> m_friends = new List<FacebookFriend>();
	/// <summary>
	/// Subsets of m_friends that hold the same objects, not copies, split by the installed flag;
	/// they are rebuilt only in process_installed_friends and emptied by clear_friends.
	/// </summary>
	private static List<FacebookFriend> m_installed_friends = new List<FacebookFriend>();
	private static List<FacebookFriend> m_invite_friends = new List<FacebookFriend>();
	/// <summary>
	/// Set from the /me reply in process_user and sent as the user field when a score is posted; it
	/// is null until that reply arrives.
	/// </summary>
	private static string m_user_id;
	/// <summary>
	/// Taken around every Add on m_friends and around the clears and sorts of all three lists.
	/// </summary>
	private static readonly object m_friends_lock = new object();
	
	// events	
	private static Action m_friends_updated;
	/// <summary>
	/// Raised with a user id once that user's picture is stored; m_friends_updated is raised after
	/// each process_ callback except process_requests.
	/// </summary>
	private static Action<string> m_picture_loaded;

	// singleton
	private static GCFacebook s_instance = null;

	//
	public void Awake()
	{
		// The first instance to wake becomes s_instance; a later one only logs an error, and all
		// coroutines keep starting on the first.
		if (!s_instance)
		{
		   s_instance = this;
		}		
		else
		{
			Debug.LogError("more than one GCFacebook in scene");
		}
	}
	
	public static void init()
	{
		// The delayed handler is subscribed rather than login_succeeded itself, so data requests
		// start one second after the plugin reports a login.
		FacebookManager.loginSucceededEvent += login_succeeded_delayed;
		FacebookManager.loggedOutEvent += clear_friends;
		FacebookAndroid.init(PluginID.FACEBOOK_APP_ID);
		FacebookAndroid.extendAccessToken();
		
		// An existing session skips that delay and requests data at once.
		if (FacebookAndroid.isSessionValid())
		{
			// logged in already
			login_succeeded();
		}
	}
	
	public static void login()
	{
		// Only starts the plugin login; success comes back through loginSucceededEvent, which init
		// routed to login_succeeded_delayed.
		FacebookAndroid.loginWithRequestedPermissions(new string[]{"publish_actions"});
	}
	
	public static void logout()
	{
		// Called before the plugin logout because post_score returns early once the session is no
		// longer valid.
		post_current_high_score();
		FacebookAndroid.logout();		
	}
	
	public static bool is_session_valid()
	{
		return FacebookAndroid.isSessionValid();
	}

	/// <summary>
	/// Linear search by id; returns null when nothing matches, including on an empty list.
	/// </summary>
	public static FacebookFriend get_friend_from_list(string user_id)
	{ 
		for (int i=0; i<m_friends.Count; ++i)
		{
			if (m_friends[i].id == user_id)
			{
				return m_friends[i];
			}			
		}
		
		return null;
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers see later merges and re-sorts.
	/// </summary>
	public static List<FacebookFriend> get_friend_list()
	{
		return m_friends;
	}
	
	/// <summary>
	/// The same list object is cleared and refilled on each installed-friends reply, so a held
	/// reference sees it change.
	/// </summary>
	public static List<FacebookFriend> get_installed_friend_list()
	{
		return m_installed_friends;
	}
	
	public static List<FacebookFriend> get_invite_friend_list()
	{
		return m_invite_friends;
	}
	
	/// <summary>
	/// Hooked to the plugin's logout event in init; m_user_id is left as it was.
	/// </summary>
	private static void clear_friends()
	{
		lock (m_friends_lock)
		{
			m_friends.Clear();
			m_installed_friends.Clear();
			m_invite_friends.Clear();
		}
	}
	
	public static string get_user_id()
	{
		return m_user_id;
	}
	
	/// <summary>
	/// Opens the plugin's feed dialog with fixed share content, and only while logged in.
	/// </summary>
	public static void post_share()
	{
		// logged in?
		if (!FacebookAndroid.isSessionValid())
			return;
		
		Dictionary<string, string> facebook_parameters = new Dictionary<string, string>(); 		
		facebook_parameters.Add("link", "http://www.facebook.com/appcenter/paplinko");
		facebook_parameters.Add("picture", "http://www.dalratec.example/images/paplinko.png");
		facebook_parameters.Add("name", "Paplinko");
		facebook_parameters.Add("caption", "Fun is Just a Bounce Away!");
		facebook_parameters.Add("description", "I'm scoring points and collecting prizes in Paplinko!");

		FacebookAndroid.showDialog("feed", facebook_parameters);
	}
		
	public static void send_request()
	{
		// Same request dialog as send_request_to_user, with an empty "to" value.
		send_request_to_user(string.Empty);
	}
	
	public static void send_request_to_user(string user_id)
	{
		// logged in?
		if (!FacebookAndroid.isSessionValid())
			return;
		
		Dictionary<string, string> facebook_parameters = new Dictionary<string, string>(); 
		facebook_parameters.Add("title", "Invite a Friend");
		facebook_parameters.Add("message", "Try to beat my high score in Paplinko!");
		facebook_parameters.Add("to", user_id);
		
		 FacebookAndroid.showDialog("apprequests", facebook_parameters);	
	}
	
	public static void post_current_high_score()
	{
		// Posts only when the game instance exists and reports a new high score.
		GamePaplinko paplinko = GamePaplinko.get_instance_paplinko();
		if (paplinko != null && paplinko.is_new_high_score())
			post_score(paplinko.get_high_score());
	}
	
	public static void post_score(int score)
	{
		// logged in?
		if (!FacebookAndroid.isSessionValid())
			return;
		
		// The coroutine needs the scene instance; without one the score is dropped and no error is
		// logged.
		if (s_instance != null)
			s_instance.StartCoroutine(post_score_coroutine(score));
	}
	
	private static IEnumerator post_score_coroutine(int score)
	{
		// post score to social server	
		WWWForm score_form = new WWWForm();
		// The key is computed by UnityHelper.gc_hash_crypt from the app id, user id and score, the
		// same three values sent as plain fields.
		score_form.AddField("key", UnityHelper.gc_hash_crypt("F1", new string[]{PluginID.FACEBOOK_APP_ID, m_user_id, score.ToString()}));
		score_form.AddField("app", PluginID.FACEBOOK_APP_ID);
		score_form.AddField("user", m_user_id);
		score_form.AddField("score", score.ToString());
		WWW www_score = new WWW("http://social.dalratec.example/score", score_form);
		// Polls once per frame end until the request completes.
		while (!www_score.isDone)
		{	
			yield return new WaitForEndOfFrame();
		}
		// The error is only logged; scores are fetched again whether or not the post failed.
		if (!string.IsNullOrEmpty(www_score.error))
		{
			Debug.Log(www_score.error);
		}

		// get my updated score
		get_scores();
	}
	
	private static void get_user()
	{
		// get my user id
		Facebook.instance.graphRequest("/me", Prime31.HTTPVerb.GET, process_user);
	}
	
	private static void get_requests()
	{
		// get all requests that I've been sent
		Facebook.instance.graphRequest("/me/apprequests", Prime31.HTTPVerb.GET, process_requests);
	}
	
	private static void delete_request(string request_id)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Sends a DELETE for the request id through the Android plugin, with no result callback.
		FacebookAndroid.graphRequest(request_id, "DELETE", parameters);
	}
	
	private static void get_friends()
	{
		// get all my friends
		Facebook.instance.graphRequest("/me/friends", Prime31.HTTPVerb.GET, process_friends);
	}
	
	private static void get_installed_friends()
	{
		// I need to request extra fields to see if they've installed my application - this test doesn't work under deauthorisation
		Dictionary<string, object> facebook_parameters = new Dictionary<string, object>(); 
		facebook_parameters.Add("fields", "installed");
		// process_installed_friends treats a missing or empty installed value as not installed.
		Facebook.instance.graphRequest("/me/friends", Prime31.HTTPVerb.GET, facebook_parameters, process_installed_friends);
	}
	
	private static void get_scores()
	{
		// get score for all friends that have played the game
		Facebook.instance.graphRequest("/"+PluginID.FACEBOOK_APP_ID+"/scores", Prime31.HTTPVerb.GET, process_scores);
	}	
	
	public static void get_user_pictures()
	{
		// get pictures
		for (int i=0; i<m_friends.Count; ++i)
		{
			get_user_picture(m_friends[i].id);
		}
	}
	
	public static void get_user_picture(string user_id)
	{
		// we've already got the picture
		if (get_friend_from_list(user_id).picture != null)
			return;
		
		if (s_instance != null)
			s_instance.StartCoroutine(get_user_picture_coroutine(user_id));
	}
	
	private static IEnumerator get_user_picture_coroutine(string user_id)
	{
		WWW www_picture = new WWW("http://graph.facebook.com/"+user_id+"/picture?type=square");
		while (!www_picture.isDone)
		{	
			yield return new WaitForEndOfFrame();
		}
		
		// Starts as 50x50 RGB24; LoadImageIntoTexture may resize it to fit the downloaded image.
		Texture2D picture = new Texture2D(50, 50, TextureFormat.RGB24, false);
		// On a download error or an error texture nothing is stored, so picture stays null and a
		// later get_user_picture call tries again.
		if (string.IsNullOrEmpty(www_picture.error))
		{
			// load and cache picture
			www_picture.LoadImageIntoTexture(picture);
			
			// make sure the picture isn't the error texture
			if (!UnityHelper.is_error_texture(picture))
			{
				// The event fires only after the texture is stored, so handlers can read it from
				// the friend entry.
				get_friend_from_list(user_id).picture = picture;
				if (m_picture_loaded != null)
					m_picture_loaded(user_id);
			}
		}
	}

	private static void login_succeeded_delayed()
	{
		// Runs from the plugin's login event; nothing starts when no instance is in the scene.
		if (s_instance != null)
			s_instance.StartCoroutine(login_succeeded_delayed_coroutine());
	}
	
	private static IEnumerator login_succeeded_delayed_coroutine()
	{
		yield return new WaitForSeconds(1);
		login_succeeded();
	}
	
	/// <summary>
	/// The five requests go out back to back and their replies may return in any order, so each
	/// process_ callback merges by id and accepts entries made by the others.
	/// </summary>
	private static void login_succeeded()
	{
		// metrics
		MetricsManager.log_event("Social::FacebookLoginSuccess");
		
		// get user profile data
		get_user();
		
		// get requests - needed to get the user_id
		get_requests();
		
		// get my friends
		get_friends();
		
		// get friends with the game installed
		get_installed_friends();
		
		// get scores for all friends
		get_scores();
	}
		
	/// <summary>
	/// These pass handlers straight to the plugin events, so external login handlers run without
	/// the one-second delay, before friend data has been requested.
	/// </summary>
	public static void add_login_event(Action login_event) { FacebookManager.loginSucceededEvent += login_event; }
	public static void remove_login_event(Action login_event) { FacebookManager.loginSucceededEvent -= login_event; }
	
	public static void add_logout_event(Action logout_event) { FacebookManager.loggedOutEvent += logout_event; }
	public static void remove_logout_event(Action logout_event) { FacebookManager.loggedOutEvent -= logout_event; }
	
	/// <summary>
	/// Subscribers run synchronously inside the reply callbacks and the picture coroutine.
	/// </summary>
	public static void add_friends_updated_event(Action updated_event) { m_friends_updated += updated_event; }
	public static void remove_friends_updated_event(Action updated_event) { m_friends_updated -= updated_event; }
	
	public static void add_picture_loaded_event(Action<string> loaded_event) { m_picture_loaded += loaded_event; }
	public static void remove_picture_loaded_event(Action<string> loaded_event) { m_picture_loaded -= loaded_event; }
	
	/// <summary>
	/// Ascending by name; entries created by process_installed_friends have a null name, which
	/// string.Compare places first.
	/// </summary>
	private static void sort_friends_by_name()
	{
		lock (m_friends_lock)
		{
			// sort by name
			m_friends.Sort(delegate(FacebookFriend x, FacebookFriend y)
			{
				return string.Compare(x.name, y.name);
			});
		}
	}
	
	/// <summary>
	/// Called only from process_scores, and sorts whatever m_installed_friends holds at that
	/// moment.
	/// </summary>
	private static void sort_installed_friends_by_score()
	{
		lock (m_friends_lock)
		{
			// sort by score => name
			m_installed_friends.Sort(delegate(FacebookFriend x, FacebookFriend y)
			{
				// Scores are stored as text and converted on every comparison.
				int score_x = Convert.ToInt32(x.score);
				int score_y = Convert.ToInt32(y.score);
				// Descending score, then ascending name: scores 100 (x) and 250 (y) give 250 - 100
				// = 150, less the name comparison, so y sorts first; equal scores leave 0 minus
				// string.Compare(y.name, x.name), which puts the alphabetically earlier name
				// first.
				return score_y - score_x - string.Compare(y.name, x.name);
			});
		}
	}
	
	private static void sort_invite_friends_by_name()
	{
		lock (m_friends_lock)
		{
			// sort by name
			m_invite_friends.Sort(delegate(FacebookFriend x, FacebookFriend y)
			{
				return string.Compare(x.name, y.name);
			});
		}
	}
	
	/// <summary>
	/// Adds or updates the player's own entry and marks it installed; its id becomes m_user_id for
	/// score posting.
	/// </summary>
	private static void process_user(string error, object result)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		
		// A reply without an id leaves m_user_id as string.Empty.
		m_user_id = get_value_from_hashtable("id", (Hashtable)result);
		string name = get_value_from_hashtable("name", (Hashtable)result);
		FacebookFriend my_user = get_friend_from_list(m_user_id);
		if (my_user != null)
		{
			my_user.name = name;
			my_user.installed = true;
		}  
		else
		{
			my_user = new FacebookFriend();
			my_user.id = m_user_id;
			my_user.name = name;
			my_user.installed = true;

			// lock when writing
			lock (m_friends_lock)
			{
				m_friends.Add(my_user);	
			}
		}
		
		// friends updated event
		if (m_friends_updated != null)
			m_friends_updated();
	}
	
	/// <summary>
	/// Merges each friend in the reply's data array by id, refreshing names of known entries, then
	/// sorts by name. The installed and invite lists only pick up new friends when
	/// process_installed_friends next runs.
	/// </summary>
	private static void process_friends(string error, object result)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		
		// With one data array in the reply the outer loop runs once; with none it runs zero times.
		List<ArrayList> list = get_array_lists_from_hashtable("data", (Hashtable)result);
		for (int i=0; i<list.Count; ++i)
		{ 
			for (int j=0; j<list[i].Count; ++j)
			{ 
				string id = get_value_from_hashtable("id", (Hashtable)list[i][j]);
				string name = get_value_from_hashtable("name", (Hashtable)list[i][j]);
				FacebookFriend existing_friend = get_friend_from_list(id);
				if (existing_friend != null)
				{
					existing_friend.name = name;
				}  
				else
				{
					existing_friend = new FacebookFriend();
					existing_friend.id = id;
					existing_friend.name = name;

					// lock when writing
					lock (m_friends_lock)
					{
						m_friends.Add(existing_friend);	
					}
				}
			}
		}
		
		sort_friends_by_name();
		
		// friends updated event
		if (m_friends_updated != null)
			m_friends_updated();
	}
	
	/// <summary>
	/// Only entries with a non-empty installed value are applied. The flag is only ever set, never
	/// cleared, so a friend marked installed stays in the installed list until logout clears
	/// everything.
	/// </summary>
	private static void process_installed_friends(string error, object result)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		
		List<ArrayList> list = get_array_lists_from_hashtable("data", (Hashtable)result);
		for (int i=0; i<list.Count; ++i)
		{ 
			for (int j=0; j<list[i].Count; ++j)
			{ 
				string id   		= get_value_from_hashtable("id", (Hashtable)list[i][j]);
				string installed 	= get_value_from_hashtable("installed", (Hashtable)list[i][j]);
				if (!string.IsNullOrEmpty(installed))
				{				
					FacebookFriend existing_friend = get_friend_from_list(id);
					if (existing_friend != null)
					{
						existing_friend.installed = true;
					}  
					else
					{
						existing_friend = new FacebookFriend();
						existing_friend.id = id;
						existing_friend.installed = true;

						// lock when writing
						lock (m_friends_lock)
						{
							m_friends.Add(existing_friend);	
						}
					}
				}
			}
		}
		
		// Both sublists are refilled from all of m_friends, so every known entry, including the
		// player and users added from scores, lands in exactly one of them.
		lock (m_friends_lock)
		{
			m_installed_friends.Clear();
			m_invite_friends.Clear();
		}
		
		for (int i=0; i<m_friends.Count; ++i)
		{
			if (m_friends[i].installed)
			{
				m_installed_friends.Add(m_friends[i]);
			}
			else
			{
				m_invite_friends.Add(m_friends[i]);	
			}
		}

		// Only the invite list is sorted here; the installed list keeps m_friends order until
		// process_scores sorts it.
		sort_invite_friends_by_name();
		
		// friends updated event
		if (m_friends_updated != null)
			m_friends_updated();		
	}
	
	/// <summary>
	/// Deletes every pending app request to the player as soon as it is listed; only the request
	/// ids are read.
	/// </summary>
	private static void process_requests(string error, object result)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		
		List<ArrayList> list = get_array_lists_from_hashtable("data", (Hashtable)result);
		for (int i=0; i<list.Count; ++i)
		{
			for (int j=0; j<list[i].Count; ++j)
			{ 
				string id = get_value_from_hashtable("id", (Hashtable)list[i][j]);
				delete_request(id);	
			}
		}
	}
	
	/// <summary>
	/// Each data entry holds a score and a nested user table; the score text is copied onto the
	/// matching friend, created when needed without the installed flag.
	/// </summary>
	private static void process_scores(string error, object result)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		
		List<ArrayList> arrayLists = get_array_lists_from_hashtable("data", (Hashtable)result);
		for (int i=0; i<arrayLists.Count; ++i)
		{
			for (int j=0; j<arrayLists[i].Count; ++j)
			{
				string score = get_value_from_hashtable("score", (Hashtable)arrayLists[i][j]);
				
				List<Hashtable> user = get_hashtables_from_hashtable("user", (Hashtable)arrayLists[i][j]);
				for (int k=0; k<user.Count; ++k)
				{	
					string id = get_value_from_hashtable("id", user[k]);
					string name = get_value_from_hashtable("name", user[k]);
					FacebookFriend existingFriend = get_friend_from_list(id);
					if (existingFriend != null)
					{
						existingFriend.name = name;
						existingFriend.score = score;
					}  
					else
					{
						existingFriend = new FacebookFriend();
						existingFriend.id = id;
						existingFriend.name = name;
						existingFriend.score = score;
						
						// lock when writing
						lock (m_friends_lock)
						{
							m_friends.Add(existingFriend);	
						}
					}
				}				
			}
		}
		
		sort_installed_friends_by_score();
		
		// friends updated event
		if (m_friends_updated != null)
			m_friends_updated();
	}
	
	/// <summary>
	/// Returns the text of the first entry whose key matches and whose value is not a nested
	/// Hashtable or ArrayList, and string.Empty when the key is absent or holds only a nested
	/// value.
	/// </summary>
	private static string get_value_from_hashtable(string key, Hashtable item)
	{ 
		foreach (DictionaryEntry element in item)
		{
			// restrict to one level for now
			if (element.Value is Hashtable == false && element.Value is ArrayList == false)
			{
				if (element.Key.ToString().Equals(key))
				{
					return element.Value.ToString();
				}
			}
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Collects only the values under key that are Hashtables; with string keys the result has zero
	/// or one element.
	/// </summary>
	private static List<Hashtable> get_hashtables_from_hashtable(string key, Hashtable item)
	{ 
		List<Hashtable> hashtables = new List<Hashtable>();
		foreach (DictionaryEntry element in item)
		{ 
			if (element.Value is Hashtable)
			{
				if (element.Key.ToString().Equals(key))
				{
					hashtables.Add((Hashtable)element.Value);
				}
			}
		}

		return hashtables;
	}
	
	/// <summary>
	/// Same as get_hashtables_from_hashtable, but for ArrayList values; callers use it for the
	/// reply's data array.
	/// </summary>
	private static List<ArrayList> get_array_lists_from_hashtable(string key, Hashtable item)
	{ 
		List<ArrayList> arrayLists = new List<ArrayList>();
		foreach (DictionaryEntry element in item)
		{ 
			if (element.Value is ArrayList)
			{
				if (element.Key.ToString().Equals(key))
				{
					arrayLists.Add((ArrayList)element.Value);
				}
			}
		}
		
		return arrayLists;
	}
	
	/// <summary>
	/// Mutable record shared by reference across the three lists, so an update through one shows in
	/// all; score stays as the reply's text and picture is null until downloaded.
	/// </summary>
	public class FacebookFriend
	{
		public string id;
		public string name;
		public Texture2D picture;
		public string score;
		public bool installed;
	}
}
