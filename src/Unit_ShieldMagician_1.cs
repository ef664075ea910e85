/*
 * Applies its attack buff to itself instead of to the attack's target.
 */
using UnityEngine;

/// <summary>
/// 실드매직원
/// </summary>
public class Unit_ShieldMagician_1 : ShotDistanceUnit
{
    protected override void SetAttackBuffState(BaseUnit Target)
    {
        base.SetAttackBuffState(this);
    }
}
