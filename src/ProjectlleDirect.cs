/*
 * This projectile flies straight from the start point to the end point at a constant speed set by
 * the parent's range. When it gets within 0.02 of the end, it makes the parent attack the target
 * once and then deactivates itself through EndEvent.
 */
using UnityEngine;
using System.Collections;

public class ProjectlleDirect : UnitProjectlleBase
{
    protected override IEnumerator Move()
    {
        float _Starttime = Time.time;
        while (true)
        {
            yield return gConstant.FrameMinmumDelayTimeWait;

            float tValue = gFunction.Vector3ForVector2Distance(m_StartPosition, m_EndPosition);
            float fDistance = m_ParentUnit.GetDistance / 640f;
            // The lerp factor is scaled by range over path length, so the world speed is
            // GetDistance/640·m_fSpeed whatever the path length; for example, a range of 640, a
            // path of 2 and a speed of 2 reach the end in 1 second.
            float VV = fDistance / tValue;
            transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition,
                (Time.time - _Starttime) * VV * m_fSpeed);

            if (gFunction.Vector3ForVector2Distance(m_EndPosition, transform.position) < 0.02f)
            {
                SetDamage();
                break;
            }
        }
    }

    protected override void SetDamage()
    {
        m_ParentUnit.TargetAttack(m_TargetUnit);
        EndEvent();
    }
}
