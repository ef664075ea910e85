/*
 * Rescales incoming damage by the attacker's mark before the base SetHp handles it. Sword, arrow
 * or spear type strings scale it by (100 - m_fValue1) percent, and magic or fist scale it by
 * m_fValue2 percent. A null attacker or any other mark leaves the damage unchanged.
 */
using UnityEngine;
using System.Linq;

public class Unit_StoneFighter_1 : ShotDistanceUnit
{
    private string m_sSword;
    private string m_sArrow;
    private string m_sSpear;

    private string m_sMagic;
    private string m_sFist;

    protected override void Awake()
    {
        base.Awake();
        m_sSword = gFunction.GetTypeString(GameManager.Elemental.SWORD.ToString());
        m_sArrow = gFunction.GetTypeString(GameManager.Elemental.ARROW.ToString());
        m_sSpear = gFunction.GetTypeString(GameManager.Elemental.SPEAR.ToString());

        m_sMagic = gFunction.GetTypeString(GameManager.Elemental.MAGIC.ToString());
        m_sFist = gFunction.GetTypeString(GameManager.Elemental.FIST.ToString());
    }
    public override void SetHp(float m_iDamage, BaseUnit AttackUnit = null, bool m_bUseDefence = true, bool m_bEffectOn = false)
    {

        float iCalDamage = m_iDamage;

        if (AttackUnit != null)
        {
            string MarkString = AttackUnit.m_sMark;

            if (MarkString.Contains(m_sSword) || MarkString.Contains(m_sArrow) || MarkString.Contains(m_sSpear))
            {
                // For example, 200 damage with m_fValue1 at 30 gives 200 * 70 * 0.01 = 140.
                // Physical types are checked first, so a mark holding both kinds takes this
                // branch.
                iCalDamage = m_iDamage * (100 - DO_Defence_Power.m_fValue1) * 0.01f;
            }
            else if (MarkString.Contains(m_sMagic) || MarkString.Contains(m_sFist))
            {
                // Here m_fValue2 is the percent kept: 150 turns 200 damage into 300.
                iCalDamage = m_iDamage * DO_Defence_Power.m_fValue2 * 0.01f;
            }
        }

        base.SetHp(iCalDamage, AttackUnit, m_bUseDefence , m_bEffectOn);
    }
}
