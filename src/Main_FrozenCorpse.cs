/*
 * Hero that fires its action animation and a 2 second effect every m_iValue1 seconds; UsedSkill
 * freezes the animators of living enemies for two seconds while HeroSkillStop is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_FrozenCorpse : MainCharacterBase {

    public GameObject OriObject;
    protected GameObject SkillEffect;

    private void Awake() {
        if(GameDataManager.Instance.m_cDefenceControl != null) {
            SkillEffect = InitSkillEffect(OriObject);
        }
    }

    public override void InitMainCharacter() {
        StartCoroutine(ActiveSkill());
    }

    private IEnumerator ActiveSkill() {
        while(true) {
            // The interval in seconds is m_iValue1, set by InitData, so InitData must run before
            // InitMainCharacter starts this loop.
            yield return new WaitForSeconds(m_iValue1);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
            SkillEffect.gameObject.SetActive(true);
            StartCoroutine(SkillEffectEnd(SkillEffect, 2f));
        }
    }

    public override void UsedSkill() {
        StartCoroutine(StopSkillState());
    }

    private IEnumerator StopSkillState() {
        List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        GameDataManager.Instance.m_cGameManager.HeroSkillStop = true;
        // Freezing goes through ItemControl's SetAnimatorState, so it needs an ItemControl
        // registered in GameDataManager; only the enemies in this list are unfrozen afterwards.
        GameDataManager.Instance.m_cItemControl.SetAnimatorState(ref TargetList, true);
        yield return new WaitForSeconds(2f);
        GameDataManager.Instance.m_cGameManager.HeroSkillStop = false;
        GameDataManager.Instance.m_cItemControl.SetAnimatorState(ref TargetList, false);

    }
}
