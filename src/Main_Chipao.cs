/*
 * Hero that fires its action animation and a 5 second effect every 30 seconds; UsedSkill puts move
 * speed, attack speed and defence down debuffs on every living enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_Chipao : MainCharacterBase {

    public GameObject OriObject;
    protected GameObject SkillEffect;

    gClass.Unit_Buff_State state1;
    gClass.Unit_Buff_State state2;
    gClass.Unit_Buff_State state3;

    /// <summary>
    /// The effect clone is made only when GameDataManager already has a defence control.
    /// </summary>
    private void Awake() {
        if(GameDataManager.Instance.m_cDefenceControl != null) {
            SkillEffect = InitSkillEffect(OriObject);
        }
    }

    /// <summary>
    /// The three buff states are built once from m_Value1, so InitData must run before UsedSkill,
    /// and the same states are handed to every target.
    /// </summary>
    public override void InitData(int m_Value1, int m_Value2) {
        base.InitData(m_Value1, m_Value2);
        state1 = BaseUnit.CreateBuffState(gClass.Unit_Buff_Type.MOVESPEEDDOWN, 5f, m_Value1, gClass.Unit_Buff_Code.MAIN_CHARACTER, 1, 100f, 0f);
        state2 = BaseUnit.CreateBuffState(gClass.Unit_Buff_Type.ATTACKSPEEDDOWN, 5f, m_Value1, gClass.Unit_Buff_Code.MAIN_CHARACTER, 1, 100f, 0f);
        state3 = BaseUnit.CreateBuffState(gClass.Unit_Buff_Type.DEFENCEDOWN, 5f, m_Value1, gClass.Unit_Buff_Code.MAIN_CHARACTER, 1, 100f, 0f);
    }

    public override void InitMainCharacter() {
        StartCoroutine(ActiveSkill());
    }

    /// <summary>
    /// InitMainCharacter starts this loop, which waits 30 s before each trigger and runs until the
    /// component is stopped or destroyed.
    /// </summary>
    private IEnumerator ActiveSkill() {
        while(true) {
            yield return new WaitForSeconds(30f);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
            SkillEffect.gameObject.SetActive(true);
            StartCoroutine(SkillEffectEnd(SkillEffect, 5f));
        }
    }

    public override void UsedSkill() {
        List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        for(int i = 0; i < TargetList.Count; i++) {
            TargetList[i].SetBuffState(state1);
            TargetList[i].SetBuffState(state2);
            TargetList[i].SetBuffState(state3);
        }
    }
}
