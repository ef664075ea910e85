/*
 * On SetDamage, the owner attacks its target, a FIRE_ARROW_EF effect plays at this arrow's local
 * position, then the arrow deactivates.
 */
using UnityEngine;

public class Unit_Projectle_FireArcher_Arrow_2 : ProjectlleHighArc 
{
	protected override void SetDamage() {
		
		m_ParentUnit.TargetAttack( m_TargetUnit );
		
		GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect( UnitEffectControl.BuffEffectType.FIRE_ARROW_EF, 2f, transform.localPosition );

		gameObject.SetActive( false );
	}
}
