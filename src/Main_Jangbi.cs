/*
 * Every 30 seconds, plays the action animation and shows a skill effect for 5 seconds. UsedSkill
 * gives every living ally the three states built in InitData: damage up and move speed up, both of
 * m_iValue1, plus a defence-down state.
 */
using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

public class Main_Jangbi : MainCharacterBase
{
    public GameObject OriEffect;
    protected GameObject UsedEffect;

    Unit_Buff_State state1;
    Unit_Buff_State state2;
    Unit_Buff_State state3;

    void Awake()
    {
        // The effect copy is made only when a defence control exists; otherwise UsedEffect stays
        // null.
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            UsedEffect = InitSkillEffect(OriEffect);
        }
    }

    public override void InitData(int m_Value1, int m_Value2)
    {
        // The states are built after base.InitData so that they read m_iValue1 as the base call
        // leaves it.
        base.InitData(m_Value1, m_Value2);

        state1 = BaseUnit.CreateBuffState(Unit_Buff_Type.DAMAGEUP, 5, m_iValue1, Unit_Buff_Code.MAIN_CHARACTER, 1, 100);
        state2 = BaseUnit.CreateBuffState(Unit_Buff_Type.MOVESPEEDUP, 5, m_iValue1, Unit_Buff_Code.MAIN_CHARACTER, 1, 100);
        state3 = BaseUnit.CreateBuffState(Unit_Buff_Type.DEFENCEDOWN, 5, 100, Unit_Buff_Code.MAIN_CHARACTER, 1, 100);
    }

    public override void InitMainCharacter()
    {
        StartCoroutine(Active());
    }

    IEnumerator Active()
    {
        while (true)
        {
            yield return new WaitForSeconds(30);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);

            UsedEffect.gameObject.SetActive(true);
            StartCoroutine(SkillEffectEnd(UsedEffect, 5f));
        }
    }

    public override void UsedSkill()
    {
        var UnitList =  GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally);

        for (int i = 0; i < UnitList.Count; i++)
        {
            // The same three state objects go to every ally; no new state is built for each unit.
            UnitList[i].SetBuffState(state1);
            UnitList[i].SetBuffState(state2);
            UnitList[i].SetBuffState(state3);
        }
    }
}
