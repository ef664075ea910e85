/*
 * Every 30 seconds, once at least one enemy is alive, plays the action animation and the effect.
 * UsedSkill then makes m_iValue2 random picks from the current living lists and fires the death
 * event on the chosen units. The picks mostly land on enemies but can also land on allies. Repeat
 * picks are dropped, and ally deaths are capped by the number of living enemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using static gConstant;
using gClass;

public class Main_Zegal : MainCharacterBase
{
    protected GameObject SkillEffect;

    public GameObject OriObject;

    void Awake()
    {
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

            // After the wait, this polls every frame until an enemy is alive; break then returns
            // to the next 30-second wait.
            while (true)
            {
                yield return null;

                if (GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy).Count > 0)
                {
                    m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);

                    SkillEffect.gameObject.SetActive(true);
                    StartCoroutine(SkillEffectEnd(SkillEffect, 2f));
                    break;
                }
            }
        }
    }

    List<BaseUnit> DeathList = new List<BaseUnit>();
    public override void UsedSkill()
    {
        var EnemyUnitList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        var AllyUnitList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally);

        // DeathList is a reused field, so it is emptied before each cast.
        DeathList.Clear();

        int iDeathCount = m_iValue2;
        int iAllyDeathCount = 0;

        for (int i = 0; i < iDeathCount; i++)
        {
            // A passing roll on m_iValue1 picks an enemy. A failing roll picks an ally, which is
            // kept only if a further roll of 70 passes and fewer allies than living enemies have
            // been marked so far.
            if (gFunction.PercentCalc(m_iValue1))
            {
                var Enemy = GetRandomEnemy(ref EnemyUnitList);

                // Repeat picks are skipped, so with m_iValue2 at 3 and one living enemy, at most
                // one enemy and one ally die.
                if (Enemy != null && !DeathList.Exists(m => m == Enemy))
                {
                    DeathList.Add(Enemy);
                }
            }
            else
            {
                var Ally = GetRandomEnemy(ref AllyUnitList);

                if (Ally != null
                    && !DeathList.Exists(m => m == Ally)
                    && gFunction.PercentCalc(70)
                    && iAllyDeathCount < EnemyUnitList.Count)
                {
                    DeathList.Add(Ally);
                    iAllyDeathCount++;
                }
            }
        }
        SetDeath(DeathList);
    }

    BaseUnit GetRandomEnemy(ref List<BaseUnit> RandomList)
    {
        // Returns null for an empty list; the int form of Random.Range excludes its top, so the
        // index runs from 0 to Count - 1.
        int iCount = RandomList.Count;
        if (iCount <= 0)
            return null;
        return RandomList[Random.Range(0, iCount)];
    }

    void SetDeath(List<BaseUnit> DeathList)
    {
        for (int i = 0; i < DeathList.Count; i++)
        {
            DeathList[i].SetDeathEvent();
        }
    }
}
