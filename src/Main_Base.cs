/*
 * Default hero that polls each frame for an enemy in range and fires its action animation at most
 * once every ten seconds; UsedSkill then damages the stored target by m_iValue1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_Base : MainCharacterBase {

    protected float Distance = 200f;
    private float m_fLastAttackTime = 0.0f;
    private float m_fAttackDelayTime = 10f;

    private BaseUnit Target;

    public override void InitMainCharacter() {
        StartCoroutine(UpdateCorutine());
    }

    private IEnumerator UpdateCorutine() {
        while(true) {
            yield return gConstant.FrameMinmumDelayTimeWait;
            // m_fLastAttackTime starts at 0, so the first search can happen once Time.time passes
            // ten seconds.
            if((Time.time - m_fLastAttackTime) > m_fAttackDelayTime) {
                List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
                // Takes the first enemy in list order whose 2D distance is under 200, which may
                // not be the nearest; Target stays set until the next search.
                Target = TargetList.Find(m => gFunction.Vector3ForVector2Distance(transform.localPosition, m.transform.localPosition) < Distance);
                if(Target != null) {
                    m_fLastAttackTime = Time.time;
                    m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
                }
            }
        }
    }

    public override void UsedSkill() {
        if(Target != null) {
            Target.SetHp(m_iValue1, null, true, false);
        }
    }
}
