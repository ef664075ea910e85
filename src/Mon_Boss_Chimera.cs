/*
 * A boss that checks three things: the stage is playing, its HP check passes and its cooldown has
 * run out. When all hold, it gathers the living ally units as targets and triggers its skill
 * animation. AttackActionEvent then strikes that stored list, sending bosses through BossAttack
 * and damaging other units directly. Non-boss units may also get a poison, flame or freezing state
 * chosen at random.
 */
using UnityEngine;
using System.Collections.Generic;

using static gConstant;
using gClass;
public class Mon_Boss_Chimera : StageTargetUnit
{
    float m_fSkillUseLastTime = 0f;
    float m_fSkillDelayTIme = 20f;
    int m_iSkillUseHpPercent = 50;
    int m_iConditionPercent = 30;

    List<BaseUnit> TargetUnitList = new List<BaseUnit>();

    protected override void Awake()
    {
        base.Awake();

        // The cooldown is taken from the unit's attack delay, read after base.Awake has run.
        m_fSkillDelayTIme = GetAttackDelay;
    }

    public override void UpdateCorutine()
    {
        // The HP percent is refreshed on every call, so a new GetAttackHpPercent value takes
        // effect at once.
        m_iSkillUseHpPercent = GetAttackHpPercent();

        if (GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY
            && CheckHpPercentCalc(m_iSkillUseHpPercent)
            && gFunction.CollTimeCalc(m_fSkillDelayTIme, m_fSkillUseLastTime))
        {
            UseSkill();
        }
    }

    void UseSkill()
    {
        TargetUnitList.Clear();

        TargetUnitList.AddRange(GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally));
        // The list is passed to CheckTargetTower by ref, so the count is checked only after it
        // returns.
        CheckTargetTower(ref TargetUnitList);
        
        if (TargetUnitList.Count > 0)
        {
            // The cooldown starts only when there are targets, so an empty field does not use up
            // the skill.
            m_fSkillUseLastTime = Time.time;
            m_AnimatorScripts.MecanimOnTrigger(BaseUnit.MecanimState.SKILL);
        }
    }

    public override void AttackActionEvent()
    {
        // The three states are built once per hit and shared by all targets; the freezing state
        // carries no damage.
        float fPoisonDamage = BaseUnit.GetConditionRealDamage(gConstant.ConditionState.Poison, GetDamage);
        float fFlameDamage = BaseUnit.GetConditionRealDamage(gConstant.ConditionState.Flame, GetDamage);

        gClass.ConditionState ConditionPoison = BaseUnit.CreateConditionState(gConstant.ConditionState.Poison, 5f, "CimeraPoison", m_iConditionPercent, 1f, fPoisonDamage);
        gClass.ConditionState ConditionFlame = BaseUnit.CreateConditionState(gConstant.ConditionState.Flame, 5f, "CimeraFlame", m_iConditionPercent, 1f, fFlameDamage);
        gClass.ConditionState ConditionFrozen = BaseUnit.CreateConditionState(gConstant.ConditionState.Freezing, 5f, "CimeraForzen", m_iConditionPercent, 0f, 0f);

        for (int i = 0; i < TargetUnitList.Count; i++)
        {
            // BossAttack is also given the total number of targets.
            if (TargetUnitList[i].m_bBossState == true)
            {
                BossAttack(TargetUnitList[i], TargetUnitList.Count);
            }
            else
            {
                TargetUnitList[i].SetHp(GetDamage, this, false);
            }

            if (gFunction.PercentCalc(m_iConditionPercent) && TargetUnitList[i].m_bBossState == false)
            {
                // The int form of Random.Range(0, 3) yields 0, 1 or 2, so each state has an equal
                // chance.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        TargetUnitList[i].SetConditionState(ConditionPoison);
                        break;
                    case 1:
                        TargetUnitList[i].SetConditionState(ConditionFlame);
                        break;
                    case 2:
                        TargetUnitList[i].SetConditionState(ConditionFrozen);
                        break;
                }
            }
        }
    }
}
