using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns particle prefabs at this object and keeps looped instances so they can be stopped later
/// by prefab name.
/// </summary>
public class AnimationActions : MonoBehaviour
{
	private List<ParticleSystem> m_looped_particle_system_list = new List<ParticleSystem>();	// Stores all the looped particle system so that we know what particle systems exist.
	
	private void play_particles( GameObject game_object, bool parented, bool looped )
	{
		// Play a particle system.
		if( game_object != null )
		{
			if( game_object.GetComponent<ParticleSystem>() != null )
			{
				// The ParticleSystem must sit on the prefab's root; a copy is played, never the
				// prefab itself.
				GameObject particle_particle_system = (GameObject)GameObject.Instantiate( game_object );
				if( looped )
				{
					m_looped_particle_system_list.Add( particle_particle_system.GetComponent<ParticleSystem>() );
				}
				
				// Parenting and then zeroing the local position places the copy at this object;
				// unparenting afterwards keeps that world position, but the copy no longer follows
				// this object.
				particle_particle_system.transform.parent = this.transform;
				particle_particle_system.transform.localPosition = Vector3.zero;
				
				if( !parented )
				{
					particle_particle_system.transform.parent = null;
				}
				particle_particle_system.GetComponent<ParticleSystem>().Play();
			}
			else
			{
				Debug.LogWarning( "GameObject doesn't have a ParticleSystem attached" );
			}
		}
		else
		{
			Debug.LogWarning( "GameObject is null" );
		}
	}
	
	
	// 601		Play a particle system given a pointer to a particle system prefab(non-parented(301)).
	public void play_particle_system( GameObject game_object )
	{
		play_particles( game_object, false, false );
	}
	
	
	// 602		Play a particle system given a pointer to a particle system prefab(parented(302)).
	public void play_particle_system_parented( GameObject game_object )
	{
		play_particles( game_object, true, false );
	}


	/// <summary>
	/// Looped but not parented: tracked for stop_particle_system_looped, yet left in world space.
	/// </summary>
	public void play_particle_system_looped( GameObject game_object )
	{
		play_particles( game_object, false, true );
	}


	
	// 603		Play a looped particle system given a pointer to a particle system prefab(parented(303)).
	public void play_particle_system_parented_looped( GameObject game_object )
	{
		play_particles( game_object, true, true );
	}
	
	
	// 703		Stop a looped particle system by duplicating the prefab name.
	public void stop_particle_system_looped( GameObject game_object )
	{
		// Matches by Unity's "(Clone)" suffix on instantiated names, so a renamed instance is
		// never found. Walks backwards so RemoveAt skips nothing; every matching instance is
		// destroyed.
		for( int i = m_looped_particle_system_list.Count - 1; i >= 0; --i )
		{
			if( m_looped_particle_system_list[i].gameObject.name == game_object.name + "(Clone)" )
			{
				Destroy( m_looped_particle_system_list[i].gameObject );
				m_looped_particle_system_list.RemoveAt( i );
			}
		}
	}
	
	
	// 501		Enable trail renderer.
	public void enable_trail()
	{
		TrailRenderer trail_effect = this.GetComponent<TrailRenderer>();
		if( trail_effect != null )
		{
			trail_effect.enabled = true;
		}
	}
	
	
	// 501		Disnable trail renderer.
	public void disable_trail()
	{
		TrailRenderer trail_effect = this.GetComponent<TrailRenderer>();
		if( trail_effect != null )
		{
			trail_effect.enabled = false;
		}
	}
}
