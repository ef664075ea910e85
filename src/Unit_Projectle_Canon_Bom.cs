/*
 * On SetDamage, the firing unit attacks its target, a BOME_CLOUD effect spawns at the shell's
 * local position, and the shell deactivates.
 */
using UnityEngine;

public class Unit_Projectle_Canon_Bom : ProjectlleHighArc 
{
	protected override void SetDamage() {
		m_ParentUnit.TargetAttack( m_TargetUnit );
		
		GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect( UnitEffectControl.BuffEffectType.BOME_CLOUD, 2f, transform.localPosition );
		
		gameObject.SetActive( false );
	}
}
