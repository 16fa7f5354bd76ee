// The project's own BonusManagerPaplinko, absent from the first commit, written from its callers: the scene's bonus manager.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the live bonuses: the ones placed under this object in the scene and the one copy made of
/// each bonus prefab asked for. Bonuses are activated on their live instance, so their coroutines
/// run, and the live instances save and load their own timers. Also remembers which mystery box
/// prizes have been revealed once.
/// </summary>
public class BonusManagerPaplinko : BonusManagerBase
{
	// Keyed by prefab, and by the live bonus itself, so a live bonus maps to itself.
	private Dictionary<BonusItem, BonusItem> m_live_bonus_by_source = new Dictionary<BonusItem, BonusItem>();
	private List<BonusItem> m_live_bonuses = new List<BonusItem>();
	private BitArray m_random_bonuses_revealed = new BitArray(0);

	public static BonusManagerPaplinko get_instance_paplinko()
	{
		return s_instance as BonusManagerPaplinko;
	}

	/// <summary>
	/// Runs before CollectionSetManager.init, so the collection sets are found here directly; their
	/// bonuses are set up so the trade-in icons come from this manager. Costs are charged by
	/// BonusItem through Player.get_instance, so the player is not kept.
	/// </summary>
	public void init(CollectionSetManager collection_set_manager, Player player)
	{
		foreach (BonusItem bonus in GetComponentsInChildren<BonusItem>())
		{
			add_live_bonus(bonus, bonus);
		}

		if (collection_set_manager)
		{
			foreach (CollectionSet collection_set in collection_set_manager.GetComponentsInChildren<CollectionSet>())
			{
				BonusItem bonus = collection_set.get_associated_bonus();
				if (bonus && !m_live_bonus_by_source.ContainsKey(bonus))
				{
					bonus.init(this);
				}
			}
		}
	}

	/// <summary>
	/// A live bonus is returned as it is. A prefab gets one live copy, made on first use as a hidden
	/// child of this object.
	/// </summary>
	public BonusItem get_bonus_from_prefab(BonusItem prefab)
	{
		if (prefab == null)
		{
			return null;
		}

		BonusItem bonus;
		if (!m_live_bonus_by_source.TryGetValue(prefab, out bonus))
		{
			bonus = (BonusItem)Instantiate(prefab);
			bonus.transform.parent = transform;
			UnityHelper.set_renderer_recursively(bonus.transform, false);
			add_live_bonus(prefab, bonus);
		}
		return bonus;
	}

	/// <summary>
	/// BonusItem.activate_bonus(true) refuses while the bonus cannot activate (e.g. cooling down) or
	/// the player is short of its cost, else charges the cost through the Player and runs the
	/// effect, which starts the cooldown of a cooldown bonus.
	/// </summary>
	public bool activate_bonus(BonusItem bonus)
	{
		return get_bonus_from_prefab(bonus).activate_bonus(true);
	}

	public bool has_activated_random_bonus(int index)
	{
		return index < m_random_bonuses_revealed.Count && m_random_bonuses_revealed[index];
	}

	public void set_random_bonus_active(int index)
	{
		if (index >= m_random_bonuses_revealed.Count)
		{
			m_random_bonuses_revealed.Length = index + 1;
		}
		m_random_bonuses_revealed[index] = true;
	}

	/// <summary>
	/// Each live bonus writes its own timers under its own keys.
	/// </summary>
	public void save_instance_data(int scene)
	{
		foreach (BonusItem bonus in m_live_bonuses)
		{
			bonus.save_instance_data(scene);
		}
		SaveSystem.SetBitArray("s" + scene + "::BnsMgr::rnd", m_random_bonuses_revealed);
	}

	public void load_instance_data(int scene)
	{
		foreach (BonusItem bonus in m_live_bonuses)
		{
			bonus.load_instance_data(scene);
		}
		m_random_bonuses_revealed = SaveSystem.GetBitArray("s" + scene + "::BnsMgr::rnd", 0);
	}

	private void add_live_bonus(BonusItem source, BonusItem bonus)
	{
		m_live_bonus_by_source[source] = bonus;
		m_live_bonus_by_source[bonus] = bonus;
		m_live_bonuses.Add(bonus);
		bonus.init(this);
	}
}
