/*
 * Every 30 seconds, plays the action animation. UsedSkill shows the fire effect for 2 seconds and
 * hits every living enemy with GetPercentDamage of m_iValue2. Each enemy may also get a Flame
 * condition whose damage scales with the hit it just took.
 */
using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

public class Main_Panda : MainCharacterBase
{
    protected GameObject SkillEffect;

    public GameObject OriObject;

    gClass.ConditionState state = null;

    void Awake()
    {
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            SkillEffect = InitSkillEffect(OriObject);
        }
    }

    public override void InitData(int m_Value1, int m_Value2)
    {
        base.InitData(m_Value1, m_Value2);

        // A single Flame state is built here and reused for every target in every cast.
        state = BaseUnit.CreateConditionState(gConstant.ConditionState.Flame, 2f, "Panda_Fire", 50f, 1f, 10f);
    }
    public override void InitMainCharacter()
    {
        StartCoroutine(ActiveSkill());
    }

    IEnumerator ActiveSkill()
    {
        while (true)
        {
            yield return new WaitForSeconds(30);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        }
    }

    public override void UsedSkill()
    {
        SkillEffect.gameObject.SetActive(true);
        StartCoroutine(SkillEffectEnd(SkillEffect, 2f));

        var UnitList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);

        for (int i = 0; i < UnitList.Count; i++)
        {
            float iDamage = GetPercentDamage(UnitList[i], m_iValue2);
			UnitList[i].SetHp(iDamage, null);

            // m_fDamage is rewritten before each apply, so the shared state carries this unit's
            // value: a hit of 200 with m_iValue2 at 20 gives 200 * 20 * 0.01 = 40.
            if (gFunction.PercentCalc(state.m_fPercent))
            {
                state.m_fDamage = iDamage * m_iValue2 * 0.01f;
                UnitList[i].SetConditionState(state);
            }
        }
    }
}
