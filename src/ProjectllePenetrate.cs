/*
 * The projectile travels horizontally from its launch point to the full range of the parent, on
 * the target's side, and damages each opposing unit or boss it passes over once. Move moves it
 * every frame and calls SetDamage, and the hit list keeps repeat hits away until the next launch
 * resets it. The projectile deactivates itself when it reaches the end of its range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjectllePenetrate : UnitProjectlleBase
{
    /// <summary>
    /// 시작 시간
    /// </summary>
    protected float m_fMoveStartTime = 0;

    /// <summary>
    /// 처음 데미지
    /// </summary>
    protected List<BaseUnit> DamageUnit = new List<BaseUnit>();

    private List<BaseUnit> TargetList = new List<BaseUnit>();

    private Vector3 m_MoveEndPosition = Vector3.zero;

    protected override void InitStartPosition()
    {
        base.InitStartPosition();

        // 초기 세팅
        DamageUnit.Clear();

        // 시작 시간
        m_fMoveStartTime = Time.time;

        // The range is divided by 640 to give the offset from the parent, not from the launch
        // point; for example, 1280 gives 2 units, and the x scale is flipped when firing to the
        // right.
        float LocalDistance = m_ParentUnit.GetDistance / 640f;
        if (m_ParentUnit.transform.position.x < m_TargetUnit.transform.position.x)
        {
            m_MoveEndPosition = m_ParentUnit.transform.position + new Vector3(LocalDistance, 0, 0);
            transform.localScale = new Vector3(-1f, 1, 1);
        }
        else
        {
            m_MoveEndPosition = m_ParentUnit.transform.position - new Vector3(LocalDistance, 0, 0);
            transform.localScale = Vector3.one;
        }
    }

    protected override IEnumerator Move()
    {
        while (true)
        {
            // With Vector3.Lerp clamped, the projectile covers the whole path in 1/m_fSpeed
            // seconds.
            yield return gConstant.FrameMinmumDelayTimeWait;

            // 돌아오는 위치로 가고 있는지
            transform.position = Vector3.Lerp(m_StartPosition, m_MoveEndPosition,
                (Time.time - m_fMoveStartTime) * m_fSpeed);
            SetDamage();
            // 도착한 경우
            if (gFunction.Vector3ForXpositionDistance(m_MoveEndPosition, this.transform.position) < 0.001f)
            {
                // 투사체 죽이기
                gameObject.SetActive(false);
                break;
            }
        }
    }

    protected override void SetDamage()
    {
        TargetList.Clear();
        // The parent's tag picks which camp and which boss are the targets; any parent not tagged
        // "Ally" targets the Ally side.
        if (m_ParentUnit.tag == "Ally")
        {
            TargetList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy));
            TargetList.Add(GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss);
        }
        else
        {
            TargetList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));
            TargetList.Add(GameDataManager.Instance.m_cDefenceControl.GetAllyBoss);
        }

        // The filter uses x distance alone within 0.1, so units are hit whatever their height.
        TargetList = TargetList.FindAll(m => gFunction.Vector3ForXpositionDistance(transform.position, m.transform.position) < 0.1f);

        for (int i = 0; i < TargetList.Count; i++)
        {
            if (!DamageUnit.Exists(m => m == TargetList[i]))
            {
                DamageUnit.Add(TargetList[i]);

                // Damage goes through the parent's TargetAttack, the same path used by
                // ProjectlleDirect, and not through SetHp.
                m_ParentUnit.TargetAttack(TargetList[i]);
            }
        }
    }
}
