/*
 * A boss that stores the living allies as targets and plays its skill animation when three things
 * hold: the stage is in PLAY, the HP check against GetAttackHpPercent passes, and its attack-delay
 * cooldown has run out. AttackActionEvent then hits each stored target, sending bosses through
 * BossAttack with the total number of targets.
 */
using UnityEngine;
using System.Collections.Generic;

using static gConstant;
using gClass;

public class Mon_Boss_Dullahan : StageTargetUnit
{
    protected float m_fSkillUseLastTime = 0f;
    protected int m_iSkillStartHpPercent = 30;
    protected float m_fSkillDelayTime = 10f;

    List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();

        // The cooldown uses the unit's attack delay in place of the default of 10 seconds.
        m_fSkillDelayTime = GetAttackDelay;
    }

    public override void UpdateCorutine()
    {
        // Recomputed on each call, so changes to GetAttackHpPercent apply at once.
        m_iSkillStartHpPercent = GetAttackHpPercent();

        if (GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY
            && CheckHpPercentCalc(m_iSkillStartHpPercent)
            && gFunction.CollTimeCalc(m_fSkillDelayTime, m_fSkillUseLastTime))
        {
            UseSkill(); 
        }
    }

    public void UseSkill()
    {
        TargetUnitList.Clear();

        TargetUnitList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));
        CheckTargetTower(ref TargetUnitList);

        // If no targets are left after CheckTargetTower, neither the time nor the animation is
        // touched.
        if (TargetUnitList.Count > 0)
        {
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.SKILL);
        }
    }

    public override void AttackActionEvent()
    {
        for (int i = 0; i < TargetUnitList.Count; i++)
        {
            if (TargetUnitList[i].m_bBossState == true)
            {
                BossAttack(TargetUnitList[i], TargetUnitList.Count);
            }
            else
            {
                TargetUnitList[i].SetHp(GetDamage, this);
            }
        }
    }
}
