/*
 * Shared base for hero characters. Subclasses get m_iValue1 and m_iValue2 through InitData, start
 * their behaviour in InitMainCharacter and act in UsedSkill or BlockCheck. The base provides
 * helpers to clone a hidden skill effect under the defence projectile root, add aura buffs to the
 * defence control's shared list, and hide an effect after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class MainCharacterBase : MonoBehaviour {

    public HeroAnimationControll m_Animator;

    public int m_iValue1;
    public int m_iValue2;

    public abstract void InitMainCharacter();

    protected GameObject InitSkillEffect(GameObject OriObject) {
        GameObject Effect = ((GameObject)Instantiate(OriObject.gameObject));
        Effect.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetProjectleRoot;
        Effect.transform.localPosition = Vector3.zero;
        Effect.transform.localScale = Vector3.one;
        Effect.gameObject.SetActive(false);
        return Effect;
    }

    public virtual void InitData(int m_Value1, int m_Value2) {
        m_iValue1 = m_Value1;
        m_iValue2 = m_Value2;
    }

    public gClass.Hero_Aura_State CreateUnitBuffState(GameManager.Elemental TargetMark, gClass.Unit_Buff_Type BuffType, int Percent) {
        gClass.Hero_Aura_State m_BuffState = new gClass.Hero_Aura_State {
            TargetUnit = TargetMark,
            BuffType = BuffType,
            m_iPercent = Percent
        };
        return m_BuffState;
    }

    public void SetBuffState(gClass.Hero_Aura_State BuffState) {
        GameDataManager.Instance.m_cDefenceControl.GetUnitBuffList.Add(BuffState);
    }

    public virtual void UsedSkill(){}

    public virtual void BlockCheck(int BlockCount){}

    /// <summary>
    /// Returns Percent percent of the unit's max HP; a max HP of 2000 and a Percent of 5 give 100.
    /// </summary>
    protected float GetPercentDamage(BaseUnit unit, int Percent) {
        float Damage = unit.GetMaxHp;
        return (Damage * 0.01f) * Percent;
    }

    /// <summary>
    /// Lets subclasses hide an effect a fixed time after showing it.
    /// </summary>
    protected IEnumerator SkillEffectEnd(GameObject EndObject, float time) {
        yield return new WaitForSeconds(time);
        EndObject.gameObject.SetActive(false);
    }
}
