/*
 * Once per instance, InitMainCharacter raises the ally boss's defence by a bonus based on the
 * equipped character's level, then starts a loop that runs every second. When the attack cooldown
 * has passed, the loop stores the first enemy within Distance in Target and plays the action
 * animation. UsedSkill then damages whatever Target holds and may also call SetArcMove on it.
 */
using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

public class Main_Hawng : MainCharacterBase
{
    protected float Distance = 200f;
    private float m_fLastAttackTime;
    private BaseUnit Target;

    /// <summary>
    /// Makes sure the defence bonus is added only once, even if InitMainCharacter runs again.
    /// </summary>
    bool OnceBossDefenceBuffState = false;

    public override void InitMainCharacter()
    {
        if (OnceBossDefenceBuffState == false)
        {
            // The bonus is half the level, with a minimum of 1: level 7 gives 3, and level 1 gives
            // 0, which is raised to 1.
            int iValue = GameDataManager.Instance.EquipCharacter.iCharacterLevel;
            iValue /= 2;

            if (iValue <= 0)
                iValue = 1;

            GameDataManager.Instance.m_cDefenceControl.GetAllyBoss.m_sDefence += iValue;

            OnceBossDefenceBuffState = true;
        }

        StartCoroutine(ActiveSkill());
    }

    IEnumerator ActiveSkill()
    {  
        while (true)
        {
            yield return new WaitForSeconds(1);

            // m_fLastAttackTime starts at 0, so the first hit is allowed once game time passes
            // m_iValue1 seconds.
            if (Time.time - m_fLastAttackTime > m_iValue1)
            {
                var TargetUnit = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
                // Find returns the first enemy in range or null, so Target is cleared when no
                // enemy is close, and UsedSkill then does nothing.
                Target = TargetUnit.Find(( m => gFunction.Vector3ForVector2Distance(this.transform.localPosition, m.transform.localPosition) < Distance));

                if (Target != null)
                {
                    m_fLastAttackTime = Time.time;
                    m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
                }
            }
        }
    }
   
    public override void UsedSkill()
    {
        if (Target != null)
        {
            // The int form of Random.Range excludes its upper bound, so the percent passed is
            // between 10 and 49.
            float iDamage = GetPercentDamage(Target, Random.Range(10, 50));
            Target.SetHp(iDamage, null);

            if (gFunction.PercentCalc(m_iValue2) == true)
                Target.SetArcMove();
        }
    }
}
