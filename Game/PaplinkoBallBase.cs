/*
 * Runs a physics ball that falls through pegs into buckets. init records the ball's start
 * transform and each face sprite's pose, and reset restores them. Collision callbacks count peg
 * hits and push the ball free when it stays against pegs too long. After set_has_dropped, the
 * bucket triggers work in order: OnTriggerEnter tells listeners, picks a redeem or miss face and
 * sets a deadline; OnTriggerStay, once the deadline passes and until set_has_been_redeemed,
 * reports peg counts, logs a metric and hands the ball to SpawnerPaplinko; OnTriggerExit clears
 * the deadline. Call init before reset or play_animation when face sprites are configured, because
 * both read arrays that init builds.
 */
using UnityEngine;
using System;
using System.Collections;

/**
Base class for balls. Defines an interface/types for a ball.
*/
public class PaplinkoBallBase : MonoBehaviour
{
	/// <summary>
	/// Size of every animation_states array and the limit checked by play_animation; indices 0 to 7
	/// follow the fill order in init.
	/// </summary>
	private const int NUMBER_OF_FACE_ANIMATIONS = 8;

	#region constants
	/// <summary>
	/// Seconds of Update time, counted while a peg contact is stored, before the stuck-ball force
	/// starts.
	/// </summary>
	private const float TIME_STUCK_BEFORE_ACTION = 2.0f;
	/// <summary>
	/// Size of the force passed to AddForce on each frame the ball counts as stuck.
	/// </summary>
	private const float STUCK_FORCE = 200f;
	/// <summary>
	/// Offset added to m_current_animation (0 or 1), so a miss plays state 4 (from idle) or 5 (from
	/// hit).
	/// </summary>
	private const int MISS_START = 4;
	/// <summary>
	/// Same offset scheme for redeem: state 2 or 3.
	/// </summary>
	private const int REDEEM_START = 2;
	/// <summary>
	/// State 6; played when the ball leaves a bucket without a miss in progress.
	/// </summary>
	private const int LEAVE_BUCKET = NUMBER_OF_FACE_ANIMATIONS - 2;
	/// <summary>
	/// State 7; played when the ball leaves a bucket while a miss animation is flagged.
	/// </summary>
	private const int LEAVE_FROM_MISS = NUMBER_OF_FACE_ANIMATIONS - 1;
	#endregion
	//####################################################
	#region TYPES
	public delegate void OnTriggerEnterDelegate(ItemBase item_in_trigger, GameObject bucket, GameObject ball);
	public delegate void OnTriggerExitDelegate(GameObject ball);

	/// <summary>
	/// Named sprite and object animations for one face sprite, set in the inspector.
	/// </summary>
	[Serializable]
	protected class FaceSpriteInfo
	{
		[Serializable]
		public class FaceAnimationInfo
		{
			public string sprite_animation_name = string.Empty;
			public string object_animation_name = string.Empty;
		}

		public PackedSprite face_sprite;
		public FaceAnimationInfo idle_animation;
		public FaceAnimationInfo peggle_hit_animation;
		public FaceAnimationInfo redeem_from_idle_animation;
		public FaceAnimationInfo redeem_from_hit_animation;
		public FaceAnimationInfo miss_from_idle_animation;
		public FaceAnimationInfo miss_from_hit_animation;
		public FaceAnimationInfo leave_bucket_animation;
		public FaceAnimationInfo leave_bucket_from_miss_animation;
		/// <summary>
		/// Not serialized; init fills it in the same order as the index constants, so the array
		/// stays null until init runs.
		/// </summary>
		[NonSerialized]
		public FaceAnimationInfo[] animation_states = new FaceAnimationInfo[NUMBER_OF_FACE_ANIMATIONS];
	}

	/// <summary>
	/// Local pose of one face sprite, saved so revert_to_idle_state can undo moves made by object
	/// animations.
	/// </summary>
	private class TransformDescription
	{
		public Quaternion initial_local_rotation;
		public Vector3 initial_local_position;
		public Vector3 initial_local_scale;

		public TransformDescription(Vector3 pos, Quaternion rot, Vector3 scale)
		{
			initial_local_position = pos;
			initial_local_rotation = rot;
			initial_local_scale = scale;
		}
	}
	#endregion
	#region variables

	private Vector3 m_initial_position = Vector3.zero;
	private Quaternion m_initial_rotation = Quaternion.identity;
	private Vector3 m_initial_scale = Vector3.one;

	/// <summary>
	/// Always 0 or 1 in this code; play_hit_animation flips it and the miss and redeem offsets add
	/// it to their base index.
	/// </summary>
	private int m_current_animation = 1;
	/// <summary>
	/// Parallel to m_face_sprites; the entry for a face sprite that isn't hooked up stays null, and
	/// every reader checks face_sprite first.
	/// </summary>
	private TransformDescription[] m_inital_sprite_transforms;
	[SerializeField]
	protected float m_time_before_bucket_counts = 2.0f;

	/// <summary>
	/// Time.time deadline for a bucket to count; this large value means no deadline is set, because
	/// Time.time will not reach it in any real session.
	/// </summary>
	protected float m_target_time_in_bucket = 90000000000000f;

	[SerializeField]
	protected FaceSpriteInfo[] m_face_sprites;

	[SerializeField]
	private Collider m_ball_collider;

	protected PackedSprite m_face_sprite;
	protected Vector3 m_paused_velocity;
	protected Vector3 m_paused_angular_velocity;
	protected bool m_paused = false;

	protected float m_paplinko_ball_score = 0.0f;

	protected int m_special_pegs_hit;
	protected int m_pegs_hit;

	[SerializeField]
	private SoundItem.SoundEnum m_currency_collected_sound = SoundItem.SoundEnum.SOUND_CURRENCY_COLLECTED;

	private bool m_destroy_slime = false;

	private bool m_is_affected_by_miss = true;

	private bool m_has_been_redeemed = false;

	private bool m_has_dropped = false;

	/// <summary>
	/// Two-slot store of the last two peg collisions; the slot index is flipped with XOR on each
	/// new contact.
	/// </summary>
	private Collision[] m_stuck_collisions = new Collision[2];
	private float m_collision_timer = 0.0f;
	private int m_stuck_collision_index = 0;

	private GameObject m_bucket_currently_in = null;

	private bool m_miss_animation_playing = false;

	#endregion variables

	//-------------------------------
	private event OnTriggerEnterDelegate m_on_trigger_enter_delegate;

	private event OnTriggerExitDelegate m_on_trigger_exit_delegate;
	#region

	//-------------------------------
	public void init()
	{
		// With no FaceSpriteInfo entries, the ball uses one PackedSprite from its children and
		// plays animations on it by number.
		if (m_face_sprites.Length == 0)
		{
			m_face_sprite = gameObject.GetComponentInChildren<PackedSprite>();
		}
		else
		{
			m_inital_sprite_transforms = new TransformDescription[m_face_sprites.Length];

			for (int i = 0; i < m_face_sprites.Length; i++)
			{
				if (m_face_sprites[i].face_sprite)
				{
					m_inital_sprite_transforms[i] = new TransformDescription(m_face_sprites[i].face_sprite.transform.localPosition, m_face_sprites[i].face_sprite.transform.localRotation, m_face_sprites[i].face_sprite.transform.localScale);

					// Slot order must match MISS_START, REDEEM_START and the leave constants.
					m_face_sprites[i].animation_states[0] = m_face_sprites[i].idle_animation;
					m_face_sprites[i].animation_states[1] = m_face_sprites[i].peggle_hit_animation;
					m_face_sprites[i].animation_states[2] = m_face_sprites[i].redeem_from_idle_animation;
					m_face_sprites[i].animation_states[3] = m_face_sprites[i].redeem_from_hit_animation;
					m_face_sprites[i].animation_states[4] = m_face_sprites[i].miss_from_idle_animation;
					m_face_sprites[i].animation_states[5] = m_face_sprites[i].miss_from_hit_animation;
					m_face_sprites[i].animation_states[6] = m_face_sprites[i].leave_bucket_animation;
					m_face_sprites[i].animation_states[7] = m_face_sprites[i].leave_bucket_from_miss_animation;
				}
				else
				{
					Debug.LogWarning("Face Sprite " + i + " not hooked up.");
				}
			}
		}
		
		m_initial_position = transform.localPosition;
		m_initial_rotation = transform.localRotation;
		m_initial_scale = transform.localScale;
	}

	//-------------------------------
	public void reset()
	{
		// Back to the starting variant, the same value that play_leave_bucket_animation sets.
		m_current_animation = 1;
		// Reads m_inital_sprite_transforms, so face sprites that are set up need init to have run
		// first.
		revert_to_idle_state();

		// revert all the face sprites to static
		for (int i = 0; i < m_face_sprites.Length; i++)
		{
			if (m_face_sprites[i].face_sprite != null)
			{
				m_face_sprites[i].face_sprite.RevertToStatic();
			}
		}

		m_paused = false;
		m_pegs_hit = 0;
		m_special_pegs_hit = 0;
		m_paplinko_ball_score = 0f;

		m_is_affected_by_miss = true;
		m_destroy_slime = false;
		m_has_been_redeemed = false;
		m_has_dropped = false;

		// Clears the bucket deadline so a ball that is used again does not count at once.
		m_target_time_in_bucket = 90000000000000f;

		transform.localPosition = m_initial_position;
		transform.localRotation = m_initial_rotation;
		transform.localScale = m_initial_scale;
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		// make sure renderers are showing
		UnityHelper.set_renderer_recursively(transform, true);

		// remove shields (child objects)
		foreach (Transform temp in transform)
		{
			// Child objects whose names contain "Shield" are destroyed; Unity delays Destroy until
			// the end of the frame, so the child loop is not disturbed.
			if (temp.gameObject.name.Contains("Shield"))
			{
				Destroy(temp.gameObject);
			}
		}
	}

	//-------------------------------
	// pause the simulation of the ball by setting velocities to 0 and turning off gravity
	public void pause_simulation(bool pause)
	{
		if (pause == true)
		{
			// Velocities are saved only when the ball goes from running to paused, so a second
			// pause call does not replace them with a kinematic body's values.
			if (m_paused == false)
			{
				m_paused_velocity = gameObject.rigidbody.velocity;
				m_paused_angular_velocity = gameObject.rigidbody.angularVelocity;
				gameObject.rigidbody.isKinematic = pause;
			}
		}
		else
		{
			if (m_paused == true)
			{
				gameObject.rigidbody.isKinematic = pause;
				// A ball saved at rest is restarted with velocity (-1, 1, 0) so it does not hang
				// in place.
				if (m_paused_velocity == Vector3.zero)
				{
					gameObject.rigidbody.velocity = Vector3.up + Vector3.left;
				}
				else
				{
					gameObject.rigidbody.velocity = m_paused_velocity;
				}
				gameObject.rigidbody.angularVelocity = m_paused_angular_velocity;
			}
		}
		// Set last, because both branches compare against the old state.
		m_paused = pause;
	}

	//-------------------------------
	public bool is_simulation_paused()
	{
		return m_paused;
	}

	//-------------------------------
	public void turn_on_gravity_after_delay(float delay_time)
	{
		StartCoroutine(turn_on_gravity_after_delay_coroutine(delay_time));
	}

	//-------------------------------
	private IEnumerator turn_on_gravity_after_delay_coroutine(float delay_time)
	{
		yield return new WaitForSeconds(delay_time);

		// The component may be gone after the wait, so it is checked before gravity is turned on.
		if (rigidbody != null)
		{
			rigidbody.useGravity = true;
		}

		yield break;
	}

	//---------------------------------
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.tag.Equals("Peggle"))
		{
			// After the flip, the current slot holds the newest peg contact and slot ^ 1 holds the
			// one before it; starting at 0, the first peg goes to slot 1 and the next to slot 0.
			m_stuck_collision_index ^= 1;
			m_stuck_collisions[m_stuck_collision_index] = collision;
		}
	}

	//---------------------------------
	void Update()
	{
		// check to see if the ball is stuck, if so translate the collision data into a force to remove the stuckness
		if (m_stuck_collisions[m_stuck_collision_index] != null)
		{
			// The timer only grows while a contact is stored; OnCollisionExit sets it to zero, so
			// the force keeps going each frame until some contact ends.
			if ((m_collision_timer += Time.deltaTime) > TIME_STUCK_BEFORE_ACTION)
			{
				if (m_stuck_collisions[m_stuck_collision_index ^ 1] != null)
				{
					Collision first = m_stuck_collisions[m_stuck_collision_index];

					Collision second = m_stuck_collisions[m_stuck_collision_index ^ 1];

					// Two contacts give a direction between them, and crossing it with forward
					// gives the perpendicular in the XY plane; contacts at (1,0,0) and (0,0,0)
					// give (1,0,0) and then (0,-1,0), a push straight down.
					Vector3 subtraction = (first.contacts[0].point - second.contacts[0].point).normalized;

					Vector3 translation = Vector3.Cross(subtraction, Vector3.forward);

					rigidbody.AddForce(translation * STUCK_FORCE);
				}
				else
				{
					// With only one contact stored, the ball is pushed straight up.
					rigidbody.AddForce(Vector3.up * STUCK_FORCE);
				}
			}
		}
	}

	//----------------------------
	// hit callbacks
	private void OnCollisionExit(Collision collision)
	{
		if (collision.gameObject.tag.Equals("Peggle"))
		{
			play_hit_animation();

			// Assumes every object tagged "Peggle" has a PeggleBase, since its result is used
			// without a check.
			PeggleBase peggle_hit = collision.gameObject.GetComponent<PeggleBase>();

			SoundManager.play_sound_static(peggle_hit.get_hit_sound());

			m_pegs_hit++;

			// check to see if this was a special peg, if so, increment the property
			if (peggle_hit.is_special_peg())
			{
				m_special_pegs_hit++;
			}
		}
		else if (collision.gameObject.tag.Equals("Ball"))
		{
			SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_CONSUMABLE_HIT);

			PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
			if (paplinko_manager)
			{
				paplinko_manager.call_ball_bounce_delegate();
			}
		}
		else if (collision.gameObject.tag.Equals("Wall"))
		{
			PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
			if (paplinko_manager)
			{
				paplinko_manager.call_ball_wall_bounce_delegate();
			}
		}

		// Any collision exit, peg or not, ends the stuck check and clears both slots.
		m_collision_timer = 0f;
		m_stuck_collisions[0] = null;
		m_stuck_collisions[1] = null;
	}

	//----------------------------
	public void register_points_earned(float amount)
	{
		// Added as a float; get_ball_score rounds it down, so a total of 2.9 reports 2.
		m_paplinko_ball_score += amount;
	}

	//----------------------------
	private void hit_peggle_for_first_time(byte peggle_id)
	{

	}

	//----------------------------
	public void register_on_trigger_enter_delegate(OnTriggerEnterDelegate on_trigger_enter_delegate)
	{
		m_on_trigger_enter_delegate += on_trigger_enter_delegate;
	}

	//----------------------------
	public void unregister_on_trigger_enter_delegate(OnTriggerEnterDelegate on_trigger_enter_delegate)
	{
		m_on_trigger_enter_delegate -= on_trigger_enter_delegate;
	}

	//----------------------------
	public void register_on_trigger_exit_delegate(OnTriggerExitDelegate on_trigger_exit_delegate)
	{
		m_on_trigger_exit_delegate += on_trigger_exit_delegate;
	}

	//----------------------------
	public void unregister_on_trigger_exit_delegate(OnTriggerExitDelegate on_trigger_exit_delegate)
	{
		m_on_trigger_exit_delegate -= on_trigger_exit_delegate;
	}

	//----------------------------
	// paplinko trigger stuff
	public void OnTriggerStay(Collider other)
	{
		// Runs only after the drop and before the ball is marked redeemed.
		if (m_has_dropped == true && !m_has_been_redeemed)
		{
			if (m_paused)
			{
				// While paused, the deadline moves forward by the frame time so paused time does
				// not count toward the bucket.
				m_target_time_in_bucket += Time.deltaTime;
			}

			// trigger exit or item collect
			if (other.tag.Equals("Bucket"))
			{
				// Kept so get_bucket_currently_in can return it; OnTriggerExit sets it back to
				// null.
				m_bucket_currently_in = other.gameObject;

				// The deadline is set by OnTriggerEnter and cleared by OnTriggerExit.
				if (Time.time >= m_target_time_in_bucket)
				{
					PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
					if (paplinko_manager)
					{
						paplinko_manager.call_peggles_hit_with_one_ball_delegate(m_pegs_hit);
						paplinko_manager.call_special_peggles_hit_with_one_ball_delegate(m_special_pegs_hit);
					}

					SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();

					if (spawner_paplinko)
					{
						// aggregate pegs hit by one ball
						if (m_pegs_hit < 5)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[0-5)", 1);
						}
						else if (m_pegs_hit < 10)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[5-10)", 1);
						}
						else if (m_pegs_hit < 15)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[10-15)", 1);
						}
						else if (m_pegs_hit < 20)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[15-20)", 1);
						}
						else if (m_pegs_hit < 25)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[20-25)", 1);
						}
						else if (m_pegs_hit < 30)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[25-30)", 1);
						}
						else if (m_pegs_hit < 35)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[30-35)", 1);
						}
						else if (m_pegs_hit < 40)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[35-40)", 1);
						}
						else if (m_pegs_hit < 45)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[40-45)", 1);
						}
						else if (m_pegs_hit < 50)
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[45-50)", 1);
						}
						else
						{
							MetricsManager.log_aggregate_event("PaplinkoBall::PegsHit10", "PegsHitRange", 10, "[>50]", 1);
						}

						// Passes this ball and the bucket it is resting in to the spawner.
						spawner_paplinko.destroy_consumable(this, other.gameObject);
					}
				}
			}
		}
	}

	//------------------------------------
	public void OnTriggerEnter(Collider other)
	{
		// this callback is for when ball gets placed into bucket (items)
		if (m_has_dropped == true)
		{
			if (other.tag.Equals("Bucket"))
			{
				// A bucket with children is searched for an ItemBase; an empty bucket always
				// counts as a redeem.
				if (other.transform.childCount > 0)
				{
					ItemBase item_inside = other.gameObject.GetComponentInChildren<ItemBase>();

					if (item_inside)
					{
						if (m_on_trigger_enter_delegate != null)
						{
							// Listeners run before the face animation is chosen, with the item,
							// the bucket and this ball.
							m_on_trigger_enter_delegate(item_inside, other.gameObject, gameObject);
						}

						if (item_inside.is_bad_effect_item())
						{
							// Resets the face pose before the miss animation, which also sets the
							// flag used when the ball leaves the bucket.
							revert_to_idle_state();
							play_miss_animation();
						}
						else
						{
							play_redeem_animation();
						}
					}
				}
				else
				{
					play_redeem_animation();
				}

				// Sets the deadline; entering at Time.time 10 with the default 2 seconds makes the
				// bucket count from 12.
				m_target_time_in_bucket = Time.time + m_time_before_bucket_counts;
			}
		}
	}

	//------------------------------------
	public GameObject get_bucket_currently_in()
	{
		return m_bucket_currently_in;
	}

	//------------------------------------
	public void set_has_been_redeemed()
	{
		m_has_been_redeemed = true;
	}

	//------------------------------------
	public void set_has_dropped()
	{
		m_has_dropped = true;
	}

	//------------------------------------
	public bool has_dropped()
	{
		return m_has_dropped;
	}

	//------------------------------------
	public void set_collider_enabled(bool enabled)
	{
		if (m_ball_collider)
		{
			// Turns the collider's whole GameObject on or off through the older active property.
			m_ball_collider.gameObject.active = enabled;
		}
	}

	//------------------------------------
	private void OnTriggerExit(Collider other)
	{
		if (m_has_dropped == true)
		{
			// Cleared on any trigger exit after the drop, not only when leaving a bucket.
			m_bucket_currently_in = null;
			// trigger exit or item collect
			if (other.tag.Equals("Bucket"))
			{
				if (m_on_trigger_exit_delegate != null)
				{
					m_on_trigger_exit_delegate(gameObject);
				}

				play_leave_bucket_animation();

				// Clears the deadline so a ball that left the bucket never counts there.
				m_target_time_in_bucket = 90000000000000f;
			}
		}
	}

	//------------------------------------
	private void play_hit_animation()
	{
		// shitty way to accomplish this but hey YOLO
		if (m_face_sprites.Length == 0)
		{
			// A hit during a running animation is ignored, so the face finishes the animation
			// before it switches between variants 0 and 1.
			if (m_face_sprite && !m_face_sprite.IsAnimating())
			{
				m_current_animation = Mathf.Abs(m_current_animation - 1);
				m_face_sprite.PlayAnim(m_current_animation);
			}
		}
		else if (m_face_sprites[0].face_sprite && m_face_sprites[0].face_sprite.animation != null && !m_face_sprites[0].face_sprite.animation.isPlaying)
		{
			m_current_animation = Mathf.Abs(m_current_animation - 1);
			play_animation(m_current_animation);
		}
	}

	//----------------------------
	private void play_miss_animation()
	{
		if (m_face_sprites.Length == 0)
		{
			if (m_face_sprite)
			{
				m_face_sprite.PlayAnim(MISS_START + m_current_animation);
			}
		}
		else
		{
			play_animation(MISS_START + m_current_animation);
		}

		// Read by play_leave_bucket_animation to choose state 7 instead of 6.
		m_miss_animation_playing = true;
	}

	//----------------------------
	private void play_redeem_animation()
	{
		if (m_face_sprites.Length == 0)
		{
			if (m_face_sprite)
			{
				m_face_sprite.PlayAnim(REDEEM_START + m_current_animation);
			}
		}
		else
		{
			play_animation(REDEEM_START + m_current_animation);
		}

		// clear miss state
		m_miss_animation_playing = false;
	}

	//----------------------------
	private void play_leave_bucket_animation()
	{
		if (m_face_sprites.Length == 0)
		{
			if (m_face_sprite)
			{
				if (m_miss_animation_playing)
				{
					m_face_sprite.PlayAnim(LEAVE_FROM_MISS);
				}
				else
				{
					m_face_sprite.PlayAnim(LEAVE_BUCKET);
				}
			}
		}
		else
		{
			if (m_miss_animation_playing)
			{
				play_animation(LEAVE_FROM_MISS);
			}
			else
			{
				play_animation(LEAVE_BUCKET);
			}
		}

		// The next stay in a bucket starts from variant 1 again.
		m_current_animation = 1;
	}

	//----------------------------
	private void revert_to_idle_state()
	{
		for (int i = 0; i < m_face_sprites.Length; i++)
		{
			if (m_face_sprites[i].face_sprite)
			{
				// Puts each face sprite back to the pose saved by init, removing any leftover
				// moves from object animations.
				m_face_sprites[i].face_sprite.transform.localPosition = m_inital_sprite_transforms[i].initial_local_position;
				m_face_sprites[i].face_sprite.transform.localRotation = m_inital_sprite_transforms[i].initial_local_rotation;
				m_face_sprites[i].face_sprite.transform.localScale = m_inital_sprite_transforms[i].initial_local_scale;
			}
		}
	}

	//----------------------------
	public void play_animation(int index)
	{
		revert_to_idle_state();

		// Indices are checked with MathHelper.within against NUMBER_OF_FACE_ANIMATIONS before the
		// animation_states arrays are read.
		if (MathHelper.within(index, 0, NUMBER_OF_FACE_ANIMATIONS))
		{
			for (int i = 0; i < m_face_sprites.Length; i++)
			{
				if (m_face_sprites[i].face_sprite)
				{
					// An empty sprite animation name for this state shows the static sprite
					// instead.
					if (m_face_sprites[i].animation_states[index].sprite_animation_name.Length > 0)
					{
						m_face_sprites[i].face_sprite.PlayAnim(m_face_sprites[i].animation_states[index].sprite_animation_name);
					}
					else
					{
						m_face_sprites[i].face_sprite.RevertToStatic();
					}

					// object animation
					if (m_face_sprites[i].animation_states[index].object_animation_name.Length > 0)
					{
						// PlayMode.StopAll stops the other clips on that Animation before this one
						// plays.
						m_face_sprites[i].face_sprite.animation.Play(m_face_sprites[i].animation_states[index].object_animation_name, PlayMode.StopAll);
					}
				}
			}
		}
	}

	//----------------------------
	public void set_affected_by_miss(bool affected)
	{
		m_is_affected_by_miss = affected;
	}

	//----------------------------
	public bool is_affected_by_miss()
	{
		return m_is_affected_by_miss;
	}

	//----------------------------
	public void set_destroy_slime(bool destroy_slime)
	{
		m_destroy_slime = destroy_slime;
	}

	//----------------------------
	public bool does_destroy_slime()
	{
		return m_destroy_slime;
	}

	//----------------------------
	public int get_ball_score()
	{
		return (Mathf.FloorToInt(m_paplinko_ball_score));
	}

	//----------------------------
	public SoundItem.SoundEnum get_currency_collected_sound()
	{
		return m_currency_collected_sound;
	}
	#endregion
}
