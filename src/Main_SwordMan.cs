using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

/// <summary>
/// When a SWORD unit entry exists, this character gets a SWORD damage-up aura of m_iValue1 and
/// plays its action animation every m_fSummonTIme seconds. UsedSkill adds one SWORD unit on the
/// ally side.
/// </summary>
public class Main_SwordMan : MainCharacterBase
{
    protected float m_fSummonTIme = 30f;

    public override void InitMainCharacter()
    {
        // Without a SWORD entry, the aura and the summon loop are both skipped.
        if (GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(GameManager.Elemental.SWORD) != null)
        {
            Hero_Aura_State Hawng_Aura = CreateUnitBuffState(GameManager.Elemental.SWORD, Unit_Buff_Type.DAMAGEUP, m_iValue1);
            SetBuffState(Hawng_Aura);

            StartCoroutine(SummonUnit());
        }
    }

    IEnumerator SummonUnit()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_fSummonTIme);

            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        }
    }

    public override void UsedSkill()
    {
        // The unit is created only when the defence control is present.
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            GameDataManager.Instance.m_cDefenceControl.CreateUnit(GameManager.Elemental.SWORD, DefenceGameControl.BaseCamp.Ally, "Ally");
        }
    }
}
