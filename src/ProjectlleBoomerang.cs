/*
 * The boomerang moves in a straight horizontal line from its launch point to a turn point set by
 * the parent's range toward the target, and then comes back to wherever the parent is now. On
 * every frame of both legs, SetDamage hits opposing units and the opposing boss under the
 * projectile. Two separate hit lists make each unit take damage at most once per leg, so one unit
 * can be hit twice in total. InitStartPosition resets the state so a pooled instance can be fired
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 부메랑 투사체
public class ProjectlleBoomerang : UnitProjectlleBase
{
    /// <summary>
    /// 시작 시간
    /// </summary>
    protected float m_fMoveStartTime = 0;
    /// <summary>
    /// 처음 데미지
    /// </summary>
    protected List<BaseUnit> DamageUnit = new List<BaseUnit>();
    /// <summary>
    /// 돌아올때 나오는 데미지
    /// </summary>
    protected List<BaseUnit> ReturnDamageUnit = new List<BaseUnit>();
    /// <summary>
    /// 돌아올때
    /// </summary>
    protected bool m_bReturnState = false;
    /// <summary>
    /// 돌아올 위치
    /// </summary>
    protected Vector3 ReturnPosition = Vector3.zero;

    protected override void InitStartPosition()
    {
        base.InitStartPosition();

        // 초기 세팅
        m_bReturnState = false;
        // Both hit lists are cleared so that units hit on an earlier throw can be hit again.
        DamageUnit.Clear();
        ReturnDamageUnit.Clear();

        // 시작 시간
        m_fMoveStartTime = Time.time;

        // The range is divided by 640 to give the x offset; for example, a GetDistance of 320 puts
        // the turn point 0.5 units beside the parent, on the side where the target is.
        float tValue = m_ParentUnit.GetDistance / 640f;
        if (m_ParentUnit.transform.position.x < m_TargetUnit.transform.position.x)
        {
            ReturnPosition = m_ParentUnit.transform.position + new Vector3(tValue, 0, 0);
        }
        else
        {
            ReturnPosition = m_ParentUnit.transform.position - new Vector3(tValue, 0, 0);
        }
    }

    protected override IEnumerator Move()
    {
        while (true)
        {
            // Vector3.Lerp clamps its factor to 1, so with an m_fSpeed of 2 each leg reaches its
            // end about 0.5 seconds after the leg starts.
            yield return gConstant.FrameMinmumDelayTimeWait;

            // On the return leg the end point is the parent's current position, so the boomerang
            // follows the parent if the parent moves.
            if (m_bReturnState)
            {
                // 돌아갈떄는 내 위치로
                transform.position = Vector3.Lerp(ReturnPosition, m_ParentUnit.transform.position,
            (Time.time - m_fMoveStartTime) * m_fSpeed);
                // The hit check runs every frame, so units are damaged along the whole path and
                // not only at its ends.
                SetDamage();
                // 도착한 경우
                if (gFunction.Vector3ForXpositionDistance(m_ParentUnit.transform.position, this.transform.position) < 0.01f)
                {
                    // 투사체 죽이기
                    gameObject.SetActive(false);
                    break;
                }
            }
            else
            {
                // 돌아오는 위치로 가고 있는지
                transform.position = Vector3.Lerp(m_StartPosition, ReturnPosition,
                    (Time.time - m_fMoveStartTime) * m_fSpeed);
                SetDamage();
                // 도착한 경우
                if (gFunction.Vector3ForXpositionDistance(ReturnPosition, this.transform.position) < 0.01f)
                {
                    // Switching the leg without resetting the time would start the return lerp
                    // with a factor already at 1, and the projectile would jump straight back.
                    m_bReturnState = true;
                    m_fMoveStartTime = Time.time;
                }
            }
        }
    }

    protected override void SetDamage()
    {
        // 목표 위치에 유닛이 잇는지 체크
        List<BaseUnit> TargetList;
        // The parent's tag picks the opposing camp; any parent not tagged "Ally" attacks the Ally
        // camp.
        if (m_ParentUnit.CompareTag("Ally"))
        {
            TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        }
        else
        {
            TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally);
        }

        // Only units whose distance from the projectile, as measured by Vector3ForVector2Distance,
        // is under 0.01 count as touched this frame.
        TargetList = TargetList.FindAll(m => gFunction.Vector3ForVector2Distance(transform.position, m.transform.position) < 0.01f);


        BaseUnit tUnit;
        if (m_ParentUnit.CompareTag("Ally"))
        {
            tUnit = GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss;
        }
        else
        {
            tUnit = GameDataManager.Instance.m_cDefenceControl.GetAllyBoss;
        }

        // 보스가 있으면
        if (tUnit)
        {
            // The boss is checked apart from the alive list and uses the same 0.01 threshold.
            if (gFunction.Vector3ForVector2Distance(transform.position, tUnit.transform.position) < 0.01f)
                TargetList.Add(tUnit);
        }

        if (m_bReturnState) // 되돌아 갈때
        {
            for (int i = 0; i < TargetList.Count; i++)
            {
                // A unit is added to the current leg's list before it takes damage, so later
                // frames on that leg skip it.
                if (!ReturnDamageUnit.Exists(m => m == TargetList[i]))
                {
                    ReturnDamageUnit.Add(TargetList[i]);
                    TargetList[i].SetHp(m_ParentUnit.GetDamage, m_ParentUnit);
                }
            }
        }
        else
        {
            for (int i = 0; i < TargetList.Count; i++)
            {
                if (!DamageUnit.Exists(m => m == TargetList[i]))
                {
                    DamageUnit.Add(TargetList[i]);
                    TargetList[i].SetHp(m_ParentUnit.GetDamage, m_ParentUnit);
                }
            }
        }
    }
}
