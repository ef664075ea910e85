/*
 * Hero that fires its action animation every 30 seconds; UsedSkill shows a 2 second effect and
 * deals m_iValue1 percent of max HP to every living enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_GawnWoo : MainCharacterBase {

    public GameObject OriObject;
    protected GameObject SkillEffect;

    private void Awake() {
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            SkillEffect = InitSkillEffect(OriObject);
        }
    }

    public override void InitMainCharacter() {
        StartCoroutine(ActiveSkill());
    }

    private IEnumerator ActiveSkill() {
        while(true) {
            yield return new WaitForSeconds(30f);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        }
    }

    public override void UsedSkill() {
        // Unlike the other heroes, this one shows its effect in UsedSkill rather than in the timer
        // loop.
        SkillEffect.gameObject.SetActive(true);
        StartCoroutine(SkillEffectEnd(SkillEffect, 2f));
        List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        for(int i = 0; i < TargetList.Count; i++) {
            float Damage = GetPercentDamage(TargetList[i], m_iValue1);
            TargetList[i].SetHp(Damage, null, true, false);
        }
    }
}
