/*
 * Hero that fires its action animation and a 2 second effect every 30 seconds; UsedSkill deals
 * m_iValue1 percent of max HP to each enemy and may stun it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_Dwarf : MainCharacterBase {

    public GameObject OriObject;
    protected GameObject SkillEffect;

    gClass.ConditionState state;

    private void Awake() {
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            SkillEffect = InitSkillEffect(OriObject);
        }
    }

    public override void InitData(int m_Value1, int m_Value2) {
        base.InitData(m_Value1, m_Value2);
        // The stun condition is built once here with m_Value2 among its arguments, so InitData
        // must run before UsedSkill.
        state = BaseUnit.CreateConditionState(gConstant.ConditionState.Sturn, 1f, "Main_Dwarf_Sturn", m_Value2, 0f, 0f, 1);
    }

    public override void InitMainCharacter() {
        StartCoroutine(ActiveSkill());
    }

    private IEnumerator ActiveSkill() {
        while(true) {
            yield return new WaitForSeconds(30f);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
            SkillEffect.gameObject.SetActive(true);
            StartCoroutine(SkillEffectEnd(SkillEffect, 2f));
        }
    }

    public override void UsedSkill() {
        List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        for(int i = 0; i < TargetList.Count; i++) {
            float Damage = GetPercentDamage(TargetList[i], m_iValue1);
            TargetList[i].SetHp(Damage, null, true, false);
            // The chance roll on state.m_fPercent happens separately for each enemy, after the
            // damage, so some targets may be stunned and others not.
            if(gFunction.PercentCalc(state.m_fPercent)) {
                TargetList[i].SetConditionState(state);
            }  
        }
    }
}
