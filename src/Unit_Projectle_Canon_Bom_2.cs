/*
 * On SetDamage, the owner attacks its target, a BOME_CLOUD effect spawns at this shell's local
 * position, then the shell deactivates.
 */
using UnityEngine;

public class Unit_Projectle_Canon_Bom_2 : ProjectlleHighArc 
{
	protected override void SetDamage() {
		m_ParentUnit.TargetAttack( m_TargetUnit );
		
		GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect( UnitEffectControl.BuffEffectType.BOME_CLOUD, 2f, transform.localPosition );
		
		gameObject.SetActive( false );
	}
}
