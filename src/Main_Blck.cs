/*
 * Hero whose gauge grows with cleared blocks. Each BlockCheck raises a SPEAR damage-up aura tied
 * to the gauge, and a full gauge fires the action and a 2 second effect. UsedSkill deals m_iValue1
 * percent of max HP to every enemy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Main_Blck : MainCharacterBase {

    public GameObject OriObject;
    protected GameObject SkillEffect;

    private float m_fBlockGage = 0f;

    private gClass.Hero_Aura_State State = new gClass.Hero_Aura_State();

    private void Awake() {
        if(GameDataManager.Instance.m_cDefenceControl != null) {
            SkillEffect = InitSkillEffect(OriObject);
        }
    }

    public override void InitMainCharacter() {

    }

    public override void BlockCheck(int BlockCount) {
        // Each block adds 0.1, so 100 blocks fill the gauge to 10, after which it resets to 0.
        m_fBlockGage += 0.1f * BlockCount;
        if(m_fBlockGage >= 10f) {
            m_fBlockGage = 0f;
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
            SkillEffect.gameObject.SetActive(true);
            StartCoroutine(SkillEffectEnd(SkillEffect, 2f));
        }
        if(BlockCount > 0) {
            // The shared buff list is emptied and refilled with one SPEAR entry whose percent is
            // the gauge times ten; for example, a gauge of 4.5 gives 45.
            GameDataManager.Instance.m_cDefenceControl.GetUnitBuffList.Clear();
            State = CreateUnitBuffState(GameManager.Elemental.SPEAR, gClass.Unit_Buff_Type.DAMAGEUP, (int)(m_fBlockGage * 10));
            GameDataManager.Instance.m_cDefenceControl.GetUnitBuffList.Add(State);
        }
        m_Animator.SetPowerGage(m_fBlockGage);
    }

    public override void UsedSkill() {
        List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        for(int i = 0; i < TargetList.Count; i++) {
            float Damage = GetPercentDamage(TargetList[i], m_iValue1);
            TargetList[i].SetHp(Damage, null, true, false);
        }
    }
}
