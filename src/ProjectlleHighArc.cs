/*
 * The projectile follows a curved path from its start point to its end point over a fixed journey
 * time and turns its z angle toward 420 degrees as it flies. It faces right or left by flipping
 * its y rotation. When it arrives, it takes a draw order from the target's height, snaps to the
 * end, sets its final angle, makes the parent attack the target, and hides one second later.
 * InitStartPosition must run before Move, because Move reads the arc points and the start time
 * that it sets.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ProjectlleHighArc : UnitProjectlleBase
{
    protected bool m_bArcMoveState = false;

    protected Vector3 ArcStartPosition;

    protected Vector3 ArcEndPosition;

    protected float StartZRote = 0;

    /// <summary>
    /// This is the flight length in seconds; the arc reaches its end when the elapsed time equals
    /// it.
    /// </summary>
    protected float journeyTime = 0.8f;

    protected float m_fStartTIme = 0;

    protected override void InitStartPosition()
    {
        base.InitStartPosition();
        m_bArcMoveState = true;
        m_fStartTIme = Time.time;
        ArcStartPosition = m_StartPosition;
        ArcEndPosition = m_EndPosition;
        // When the target lies to the right, a y rotation of 180 mirrors the sprite, and the
        // starting z angle is taken from the launch part.
        if (ArcStartPosition.x < ArcEndPosition.x)
        {
            transform.eulerAngles = new Vector3(0, 180, m_fStartParts.transform.eulerAngles.z);
        }
        else
        {
            transform.eulerAngles = new Vector3(0, 0, m_fStartParts.transform.eulerAngles.z);
        }
        StartZRote = transform.eulerAngles.z;
    }

    protected override IEnumerator Move()
    {
        while (true)
        {
            // The center of the arc lies 0.2 units below the midpoint, so both relative vectors
            // point upward and Slerp between them bows the path above the straight line.
            Vector3 center = (ArcStartPosition + ArcEndPosition) * 0.5f;
            center -= new Vector3(0, 0.2f, 0);
            Vector3 riseRelCenter = ArcStartPosition - center;
            Vector3 setRelCenter = ArcEndPosition - center;
            // Vector3.Slerp clamps this fraction to 1, so after 0.8 seconds the position stays at
            // the end point.
            float m_ffracCompleyte = (Time.time - m_fStartTIme) / journeyTime;
            MoveTranslate(riseRelCenter, setRelCenter, center, m_ffracCompleyte);
            MoveRotation(m_ffracCompleyte);

            yield return gConstant.FrameMinmumDelayTimeWait;

            // Arrival is judged on x alone, so a difference in y does not delay the landing.
            if (Mathf.Abs(transform.position.x - ArcEndPosition.x) < 0.02f)
            {
                // The draw order is 200 minus the target's local y; for example, a y of 100 gives
                // 100, so lower targets are drawn in front.
                int SortLayer = ((int)((400f
                    - m_TargetUnit.transform.localPosition.y) * 1f) - 200);
                for (int i = 0; i < SpriteRenderer.Count; ++i)
                    SpriteRenderer[i].sortingOrder = SortLayer;

                transform.position = ArcEndPosition;
                // After snapping to the end point, the projectile is raised by 30 in local space.
                transform.localPosition += new Vector3(0, 30, 0);
                EndRotate();
                // The arc flag is cleared before the damage is applied.
                m_bArcMoveState = false;
                SetDamage();
                break;
            }
        }
    }

    /// <summary>
    /// The facing matches InitStartPosition, and the z angle is fixed at the final 420 that
    /// MoveRotation reaches.
    /// </summary>
    protected void EndRotate()
    {
        if (ArcStartPosition.x < ArcEndPosition.x)
        {
            transform.eulerAngles = new Vector3(0, 180, 420f);
        }
        else
        {
            transform.eulerAngles = new Vector3(0, 0, 420f);
        }
    }

    protected void MoveTranslate(Vector3 riseR, Vector3 setR, Vector3 m_center, float m_ffracValue)
    {
        transform.position = Vector3.Slerp(riseR, setR, m_ffracValue);
        transform.position += m_center;
    }

    protected void MoveRotation(float m_ffraValue)
    {
        // The angle is lerped from the start angle to 420; for example, it goes from 0 to 210
        // halfway through, and Mathf.Lerp clamps the value at 420.
        float ReturnZRote = StartZRote;
        if (ArcStartPosition.x < ArcEndPosition.x)
        {
            ReturnZRote = Mathf.Lerp(StartZRote, 420f, m_ffraValue);
            transform.eulerAngles = new Vector3(0, 180, ReturnZRote);
        }
        else
        {
            ReturnZRote = Mathf.Lerp(StartZRote, 420f, m_ffraValue);
            transform.eulerAngles = new Vector3(0, 0, ReturnZRote);
        }
    }

    protected override void SetDamage()
    {
        m_ParentUnit.TargetAttack(m_TargetUnit);
        // Damage is applied at once, but the projectile stays visible for the one-second delay
        // before it is hidden.
        StartCoroutine(EndDelay());
    }

    protected IEnumerator EndDelay()
    {
        yield return new WaitForSeconds(1.0f);
        gameObject.SetActive(false);
    }
}
