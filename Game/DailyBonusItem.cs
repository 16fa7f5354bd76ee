/*
 * Serializable data pairing a daily bonus type with an amount; both are set in the inspector and
 * exposed through read-only getters.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyBonusItem
{
    [SerializeField]
    private int m_amount;

    [SerializeField]
    private DailyBonusManager.DailyBonusType m_bonus_type;

    public int get_amount()
    {
        return m_amount;
    }

    public DailyBonusManager.DailyBonusType get_bonus_type()
    {
        return m_bonus_type;
    }
}
