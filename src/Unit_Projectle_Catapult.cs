/*
 * Arrow-derived projectile whose SetDamage makes the owner attack its target, then deactivates
 * itself.
 */
using UnityEngine;

public class Unit_Projectle_Catapult : Unit_Projectle_Archer_Arrow 
{
	protected override void SetDamage() {
		m_ParentUnit.TargetAttack( m_TargetUnit );
		gameObject.SetActive( false );
	}
}
