/*
 * A boss that, during play and once CheckHpPercentCalc passes and its cooldown has run out,
 * collects living ally-camp units that survive CheckTargetTower and triggers its skill animation.
 * The animation's attack event then damages each collected unit, using BossAttack for bosses.
 * TargetUnitList is filled by UseSkill and read by the event, so it carries state between the two.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Mon_Boss_TrollBoss : StageTargetUnit
{
    protected float m_fSkillUseLastTime = 0;

    protected int m_iSkillStartHpPercent = 30;

    protected float m_fSkillDelayTime = 10;

    private List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();

        m_fSkillDelayTime = GetAttackDelay;
    }

    public override void UpdateCorutine()
    {
        // This is refreshed on every call, even when the stage is not in PLAY.
        m_iSkillStartHpPercent = GetAttackHpPercent();
        if (GameDataManager.Instance.m_cGameManager.GetStageState != GameManager.StageState.PLAY)
            return;

        if (CheckHpPercentCalc(m_iSkillStartHpPercent))
        {
            if (gFunction.CollTimeCalc(m_fSkillDelayTime, m_fSkillUseLastTime))
                UseSkill();
        }
    }

    public void UseSkill()
    {
        TargetUnitList.Clear();
        TargetUnitList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));
        CheckTargetTower(ref TargetUnitList);
        if (TargetUnitList.Count > 0)
        {
            // With an empty list the cooldown is not restarted, so the next update tries again.
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(MecanimState.SKILL);
        }
    }

    public override void AttackActionEvent()
    {
        for (int i = 0; i < TargetUnitList.Count; i++)
        {
            // 보스몬 일 경우 보스 데미지로
            if (TargetUnitList[i].m_bBossState)
            {
                BossAttack(TargetUnitList[i], TargetUnitList.Count);
            }
            else
                TargetUnitList[i].SetHp(GetDamage, this);
        }
    }

}
