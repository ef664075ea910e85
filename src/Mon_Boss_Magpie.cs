/*
 * Runs a boss skill that hits every living ally once the HP condition and the cooldown both allow
 * it. UseSkill snapshots the targets into TargetUnitList and starts the skill animation.
 * AttackActionEvent then walks that same list, damaging each unit and rolling knockback and stun
 * for each one separately.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Mon_Boss_Magpie : StageTargetUnit
{
    private float m_fSkillUseLastTime;
    private gClass.ConditionState SturnState;

    private float m_fSkillDelayTime = 20;
    private int m_iSkillUseHpPercent = 50;

    private List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    private float m_fSturnDelayTime = 2;
    private int m_iSturnConditionPercent = 30;
    private int m_iKnuckBackPercent = 30;
    
    protected override void Awake()
    {
        base.Awake();
        // The 20 set above is replaced by the unit's attack delay, which then serves as the skill
        // cooldown.
        this.m_fSkillDelayTime = this.GetAttackDelay;
        this.SturnState = CreateConditionState(gConstant.ConditionState.Sturn, m_fSturnDelayTime, "Mon_Boss_Magpie_Sturn", m_iSturnConditionPercent);
    }

    public override void UpdateCorutine()
    {
        // The threshold is re-read on every call, so the 50 above is only a starting value.
        this.m_iSkillUseHpPercent = this.GetAttackHpPercent();

        // The single & evaluates both checks on every call, not just the first.
        if ((GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY) && CheckHpPercentCalc(m_iSkillUseHpPercent) & gFunction.CollTimeCalc(m_fSkillDelayTime, m_fSkillUseLastTime))
        {
            UseSkill();
            
        }
    }

    private void UseSkill()
    {
        this.TargetUnitList.Clear();
        this.TargetUnitList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));

        this.CheckTargetTower(ref TargetUnitList);
        
        // The cooldown starts only when there is someone to hit, so an empty list lets the skill
        // be tried again on the next update.
        if (this.TargetUnitList.Count > 0)
        {
            this.m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.SKILL);
        }
    }

    public override void AttackActionEvent()
    {
        for(int i = 0; i  < TargetUnitList.Count; i++)
        {
            if (TargetUnitList[i].m_bBossState)
            {
                BossAttack(TargetUnitList[i], TargetUnitList.Count);
            }
            else
            {
                // Per the SetHp signature, the third argument is m_bUseDefence, so these hits are
                // made with it off.
                TargetUnitList[i].SetHp(GetDamage, this, false, false);
            }

            if (gFunction.PercentCalc(m_iKnuckBackPercent))
            {
                TargetUnitList[i].SetArcMove();
            }

            if (gFunction.PercentCalc(SturnState.m_fPercent))
            {
                TargetUnitList[i].SetConditionState(SturnState);
            }
        }
    }
}
