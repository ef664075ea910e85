/*
 * Drives the hero's Animator from a child object. Awake caches the parent's MainCharacterBase and
 * this object's Animator. SetAnimationTrigger maps each HeroAction to a trigger name, with IDLE
 * sent as "Alive" and DIE as "Death". UsedSkill forwards to the parent script, and SetPowerGage
 * writes the "PowerGage" float.
 */
using UnityEngine;

public class HeroAnimationControll : MonoBehaviour {

    MainCharacterBase m_CharacterScripts;

    Animator m_Animator;

    public enum HeroAction
    {
        // 캐릭터들의 생존 상태를 Animation으로 보여주기 위한 Enum형 State
        IDLE, ACTION, FEVER, WALK, DIE        
    }

    public void Awake()
    {
        m_CharacterScripts = transform.parent.GetComponent<MainCharacterBase>();
        m_Animator = GetComponent<Animator>();
    }
    
    public void SetAnimationTrigger(HeroAction state)
    {
        // activeSelf reads only each object's own flag, so a trigger is still set when an ancestor
        // is inactive.
        if (!m_Animator.gameObject.activeSelf || !m_CharacterScripts.gameObject.activeSelf)
            return;

        switch (state)
        {
            case HeroAction.IDLE:
                m_Animator.SetTrigger("Alive");
                break;

            case HeroAnimationControll.HeroAction.ACTION:
                m_Animator.SetTrigger("Action");
                break;

            case HeroAnimationControll.HeroAction.FEVER:
                m_Animator.SetTrigger("Fever");
                break;

            case HeroAnimationControll.HeroAction.WALK:
                m_Animator.SetTrigger("Walk");
                break;

            case HeroAnimationControll.HeroAction.DIE:
                m_Animator.SetTrigger("Death");
                break;
        }
    }

    public void UsedSkill()
    {
        m_CharacterScripts.UsedSkill();            //스킬사용
    }

    public void SetPowerGage(float Value)
    {
        m_Animator.SetFloat("PowerGage", Value);            //파워게이지 능력치
    }
}
