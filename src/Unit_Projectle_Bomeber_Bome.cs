/*
 * An arcing bomb that, on landing, damages its target, spawns a BOME_CLOUD effect at its position
 * and hides at once.
 */
using UnityEngine;

public class Unit_Projectle_Bomeber_Bome : ProjectlleHighArc {

    protected override void SetDamage()
    {
        m_ParentUnit.TargetAttack(m_TargetUnit);
        GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(UnitEffectControl.BuffEffectType.BOME_CLOUD, 2f, transform.localPosition);
        // The bomb hides right away, skipping the base class's one-second EndDelay.
        gameObject.SetActive(false);
    }
}
