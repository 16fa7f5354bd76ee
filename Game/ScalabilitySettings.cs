/*
 * Applies per-device-category settings to its GameObject. At Start it takes the entry matching the
 * category reported by ScalabilityManager, then may deactivate the object, scale the particle
 * emitter's emission range and disable its animation. The activate methods and OnEnable check the
 * same entry, so an object turned off for the category stays off when they are called. Start needs
 * a ScalabilityManager instance to exist.
 */
using UnityEngine;

public class ScalabilitySettings : MonoBehaviour {
	
	[System.Serializable]
	private class ScalabilityItem
	{
		public ScalabilityManager.DeviceCategories device_type;
		
		public float scaling_factor = 1.0f;
		
		public bool plays_animation = true;
		
		public bool enabled = true;
	}
	
	private ScalabilityItem m_current_device_setting;
	
	[SerializeField]
	private bool m_enable_by_default = true;
	
	[SerializeField]
	private bool m_affect_children_also = true;
	
	[SerializeField]
	private ScalabilityItem[] m_device_settings = new ScalabilityItem[1];
	
	private float m_max_particles;
	
	private float m_min_particles;
	
	// Use this for initialization
	private void Start () 
	{
		ScalabilityManager.DeviceCategories device_type = ScalabilityManager.get_instance().get_current_device_category();
		
		// The first matching entry wins. With no match, m_current_device_setting stays null and
		// the getters fall back to m_enable_by_default and a factor of 1.
		foreach (ScalabilityItem item in m_device_settings)
		{
			if (item.device_type == device_type)
			{
				m_current_device_setting = item;
				break;
			}
		}
		if (!get_object_enabled())
		{
			if (base.gameObject.active)
			{
				if (m_affect_children_also)
				{
					base.gameObject.SetActiveRecursively(false);
				}
				else
				{
					base.gameObject.active = false;
				}
			}
		}

		ParticleEmitter particle_system = base.gameObject.GetComponent<ParticleEmitter>();
		if (particle_system)
		{
			// The scaled range is kept so activate_particle_system can restore it later. For
			// example, minEmission 10 with factor 0.5 gives 5.
			m_min_particles = particle_system.minEmission * get_scaling_factor();
			m_max_particles = particle_system.maxEmission * get_scaling_factor();

			particle_system.minEmission = m_min_particles;
			particle_system.maxEmission = m_max_particles;
		}

		// With no matching entry this check is skipped, so animations keep playing.
		if (m_current_device_setting != null && !m_current_device_setting.plays_animation)
		{
			Animation play_animation = base.gameObject.GetComponent<Animation>();
			if (play_animation)
			{
				play_animation.enabled = false;
			}
		}
	}

	public bool get_object_enabled()
	{
		if (m_current_device_setting != null)
		{
			return m_current_device_setting.enabled;
		}
		return m_enable_by_default;
	}

	public float get_scaling_factor()
	{
		if (m_current_device_setting != null)
		{
			return m_current_device_setting.scaling_factor;
		}
		return 1.0f;
	}

	public void activate_particle_system()
	{
		activate_particle_system(true);
	}

	public void activate_particle_system(bool on_off)
	{
		if (!get_object_enabled()) return;
		ParticleEmitter particle_emitter = base.gameObject.GetComponent<ParticleEmitter>();
		if (!particle_emitter)
		{
			Debug.LogError("No particle emitter on object " + base.gameObject.name);
			return;
		}

		// These values come from Start and remain 0 if Start found no emitter.
		particle_emitter.minEmission = m_min_particles;
		particle_emitter.maxEmission = m_max_particles;
		particle_emitter.emit = on_off;
	}

	public void activate_object()
	{
		if (!get_object_enabled()) return;
		base.gameObject.active = true;
	}

	public void activate_recursive()
	{
		if (!get_object_enabled()) return;
		base.gameObject.SetActiveRecursively(true);
	}

	public void activate_renderer()
	{
		if (!get_object_enabled()) return;
		Renderer curr_renderer = base.gameObject.renderer;
		if (curr_renderer)
		{
			curr_renderer.enabled = true;
		}
	}

	/// <summary>
	/// This runs on every enable, so something outside that reactivates an object turned off for
	/// this category turns it straight back off.
	/// </summary>
	public void OnEnable()
	{	
		if (!get_object_enabled())
		{
			if (m_affect_children_also)
			{
				base.gameObject.SetActiveRecursively(false);
			}
			else
			{
				base.gameObject.active = false;
			}
		}
	}
}
