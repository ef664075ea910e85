/*
 * Direct projectile that hits by passing the owner's damage to the target's SetHp rather than
 * calling TargetAttack.
 */
using UnityEngine;

public class Unit_Projectle_Shaman_2 : ProjectlleDirect 
{
	public override void SetProjectle (Transform m_tStartTarget, Vector3 m_vEndPosition, BaseUnit m_Target)
	{
		base.SetProjectle (m_tStartTarget, m_vEndPosition, m_Target);
		
		transform.localEulerAngles	= Vector3.one;
	}
	
	protected override void SetDamage() {
		// A null target is skipped, so no damage is dealt.
		if ( m_TargetUnit != null ) {
			m_TargetUnit.SetHp( m_ParentUnit.GetDamage, m_ParentUnit, true, false );
		}
	}
}
