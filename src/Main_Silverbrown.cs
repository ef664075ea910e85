/*
 * Awake makes a copy of OriEffect when a defence control exists. InitMainCharacter then starts a
 * loop that plays the action animation every 30 seconds.
 */
using UnityEngine;
using System.Collections;

using static gConstant;
using gClass;

public class Main_Silverbrown : MainCharacterBase
{
    public GameObject OriEffect;
    protected GameObject UseEffect;

    void Awake()
    {
        if (GameDataManager.Instance.m_cDefenceControl != null)
        {
            UseEffect = InitSkillEffect(OriEffect);
        }
    }

    public override void InitMainCharacter()
    {
        // The loop runs until the component stops its coroutines.
        StartCoroutine(Active());
    }

    IEnumerator Active()
    {
        while (true)
        {
            yield return new WaitForSeconds(30);
            m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        }
    }

    public override void UsedSkill()
    { }
}
