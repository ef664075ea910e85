/*
 * When a MAGIC unit entry exists, this character gets a MAGIC damage-up aura of m_iValue1 and
 * triggers its action animation every m_fSummonTime seconds. UsedSkill then spawns one MAGIC unit
 * on the ally side.
 */
using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

public class Main_Magicion : MainCharacterBase
{
    protected float m_fSummonTime = 30f;

    public override void InitMainCharacter()
    {
        // A missing MAGIC entry leaves the character with no aura and no summon loop.
        if (GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(GameManager.Elemental.MAGIC) != null)
        {
            Hero_Aura_State Magicion_Aura = CreateUnitBuffState(GameManager.Elemental.MAGIC, Unit_Buff_Type.DAMAGEUP, m_iValue1);
            SetBuffState(Magicion_Aura);

            StartCoroutine(SummonUnit());
        }
    }

    IEnumerator SummonUnit()
    {

        while (true)
        {
            yield return new WaitForSeconds(m_fSummonTime);

            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        }
    }

    public override void UsedSkill()
    {
        // Nothing is created when the defence control is null.
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            GameDataManager.Instance.m_cDefenceControl.CreateUnit(GameManager.Elemental.MAGIC, DefenceGameControl.BaseCamp.Ally, "Ally");
        }
    }
}
