/*
 * When SetDamage runs, the owning unit attacks the target, a BOME_CLOUD buff effect appears at
 * this projectile's local position, and the projectile deactivates.
 */
using UnityEngine;

public class Unit_Projectle_Bomeber_Bome_2 : ProjectlleHighArc 
{
	protected override void SetDamage() {
		m_ParentUnit.TargetAttack( m_TargetUnit );
		
		GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect( UnitEffectControl.BuffEffectType.BOME_CLOUD, 2f, transform.localPosition );
		
		gameObject.SetActive( false );
	}
}
