/*
 * Sends a fireball along a position tween. When MoveEnd is called, it hides the ball, plays a
 * short burst and a fire-wall effect, and damages every opposing unit within range of the landing
 * point. m_bMoveStar makes SetSkill ignore new casts while one is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Unit_Skill_FireBall : UnitSkillBase
{
    public TweenPosition twMove;
    public SpriteRenderer BomeEffect;
    public SpriteRenderer FireBall;
    public TweenScale FireWall;
    protected bool m_bMoveStar;
    protected float m_fSkillDistance = 100f;

    public override void SetSkill(Vector3 StartPosition, Vector3 EndPosition, BaseUnit Target)
    {
        if (!m_bMoveStar)
        {
            // Move runs inside base.SetSkill, so the tween is enabled before its from and to are
            // set and reset below.
            base.SetSkill(StartPosition, EndPosition, Target);
            transform.position = StartPosition;
            transform.localScale = Vector3.one * 200f;
            twMove.from = StartPosition;
            twMove.to = EndPosition;
            twMove.ResetToBeginning();
            m_bMoveStar = true;
        }
    }

    protected override void Move()
    {
        twMove.enabled = true;
        FireWall.gameObject.SetActive(false);
        BomeEffect.gameObject.SetActive(false);
        FireBall.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }

    protected override void SetDamage()
    {
        string EnemyTag = string.Empty;
        // Any caster not tagged Ally targets Ally units.
        if (m_ParentUnit.CompareTag("Ally")) EnemyTag = "Enemy";
        else EnemyTag = "Ally";
        List<BaseUnit> AllyTarget = GameDataManager.Instance.m_cDefenceControl.GetDistanceInUnit(transform.localPosition,
            EnemyTag, m_fSkillDistance);
        for (int i = 0; i < AllyTarget.Count; i++)
        {
            AllyTarget[i].SetHp(m_ParentUnit.GetDamage, m_ParentUnit, true, false);
        }
    }

    public void MoveEnd()
    {
        FireBall.gameObject.SetActive(false);
        StartCoroutine(EffectStart());
        SetDamage();
    }

    private IEnumerator EffectStart()
    {
        BomeEffect.gameObject.SetActive(true);
        FireWall.gameObject.SetActive(true);
        FireWall.ResetToBeginning();
        FireWall.enabled = true;
        // The burst shows for 0.1 s and the fire wall for about 0.6 s before the object hides.
        yield return new WaitForSeconds(0.1f);
        BomeEffect.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
        m_bMoveStar = false;
    }

    protected void OnDrawGizmosSelected()
    {
        DrawGizmos();
    }

    protected void DrawGizmos()
    {
        float m_fTargetPosX = transform.position.x;
        Gizmos.color = Color.green;
        // Draws the damage range as a box 100 / 640, about 0.156, world units wide.
        Gizmos.DrawWireCube(transform.position, new Vector3(m_fSkillDistance / 640f, 0.57f, 0.1f));
    }
}
