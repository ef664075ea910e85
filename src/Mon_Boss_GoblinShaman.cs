/*
 * A boss that, while the stage plays, gathers the living allies as targets and triggers its skill
 * animation once its HP check passes and its attack-delay cooldown has run out. AttackActionEvent
 * damages each target, sending bosses through BossAttack. Non-boss targets then roll
 * m_iPoisonPercent for a poison state that is built from the hit's damage.
 */
using UnityEngine;
using System.Collections.Generic;

using static gConstant;
using gClass;

public class Mon_Boss_GoblinShaman : StageTargetUnit
{
    protected float m_fSkillUseLastTime = 0f;
    protected int m_iSkillStartHpPercent = 30;
    protected float m_fSkillDelayTime = 10f;

    protected float m_fPoisonDelayTime = 5f;
    protected float m_fPoisonDwellTime = 1f;
    protected int m_iPoisonPercent = 30;

    List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();

        // The default cooldown of 10 seconds gives way to the unit's attack delay after
        // base.Awake.
        m_fSkillDelayTime = GetAttackDelay;
    }

    public override void UpdateCorutine()
    {
        // Refreshed each call, so the HP threshold follows GetAttackHpPercent.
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

        // The cooldown and animation start only when CheckTargetTower leaves at least one target.
        if (TargetUnitList.Count > 0)
        {
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.SKILL);
        }
    }

    public override void AttackActionEvent()
    {
        // The poison damage comes from GetDamage through GetConditionRealDamage, and one state is
        // then shared by every target in this hit.
        float fPoisonReacl = BaseUnit.GetConditionRealDamage(gConstant.ConditionState.Poison, GetDamage); 
        gClass.ConditionState ConditionPoison = BaseUnit.CreateConditionState(gConstant.ConditionState.Poison, m_fPoisonDelayTime, "Goblin_Shaman_Poison", m_iPoisonPercent, m_fPoisonDwellTime, fPoisonReacl, 5);
        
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
           

            // Bosses are never poisoned; other units are poisoned only when the m_iPoisonPercent
            // roll passes, after taking their damage.
            if (gFunction.PercentCalc(m_iPoisonPercent) && TargetUnitList[i].m_bBossState == false)
            {
                TargetUnitList[i].SetConditionState(ConditionPoison);
            }
        }
    }
}
