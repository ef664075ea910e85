/*
 * Archer hero that, when an ARROW unit type is available, adds a damage-up aura for ARROW units by
 * m_iValue1 and fires its action animation every 30 seconds; UsedSkill spawns one ARROW ally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_Archery : MainCharacterBase {

    protected float m_fSummonTime = 30.0f;

    public override void InitMainCharacter() {
        // Without ARROW unit info, neither the aura nor the summon timer starts.
        if(GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(GameManager.Elemental.ARROW) != null) {
            gClass.Hero_Aura_State BuffState;
            BuffState = CreateUnitBuffState(GameManager.Elemental.ARROW, gClass.Unit_Buff_Type.DAMAGEUP, m_iValue1);
            SetBuffState(BuffState);
            StartCoroutine(SummonUnit());
        }
    }

    private IEnumerator SummonUnit() {
        while(true) {
            // The coroutine only fires the animation trigger; the spawn itself happens in
            // UsedSkill.
            yield return new WaitForSeconds(m_fSummonTime);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        }
    }

    public override void UsedSkill() {
        if(GameDataManager.Instance.m_cDefenceControl != null) {
            GameDataManager.Instance.m_cDefenceControl.CreateUnit(GameManager.Elemental.ARROW, DefenceGameControl.BaseCamp.Ally, "Ally");
        }
    }
}
