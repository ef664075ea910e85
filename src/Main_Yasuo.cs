/*
 * Every 30 seconds, plays the action animation and shows the skill effect for 2 seconds. UsedSkill
 * damages every living enemy with GetPercentDamage of m_iValue1 and then calls SetArcMove on each
 * one.
 */
using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

public class Main_Yasuo : MainCharacterBase
{
    protected GameObject SkillEffect;

    public GameObject OriObject;

    void Awake()
    {
        // SkillEffect stays null unless a defence control exists when Awake runs.
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            SkillEffect = InitSkillEffect(OriObject);
        }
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

            SkillEffect.gameObject.SetActive(true);
            StartCoroutine(SkillEffectEnd(SkillEffect, 2f));
        }
    }

    public override void UsedSkill()
    {
        var UnitList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);

        for (int i = 0; i < UnitList.Count; i++)
        {
            // Damage is worked out separately for each unit, since GetPercentDamage takes the
            // target as an argument.
            float iDamage = GetPercentDamage(UnitList[i], m_iValue1);
            UnitList[i].SetHp(iDamage, null);
            UnitList[i].SetArcMove();
        }
    }
}
