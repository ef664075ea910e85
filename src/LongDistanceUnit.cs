/*
 * Drives a ranged unit that fights with one pooled projectile. Awake clones the projectile prefab
 * once and binds it to this unit. During play, UpdateCorutine chooses each frame between arc
 * moving and the MOVE logic, where MoveEvent picks a target or keeps walking. AttackEvent stores
 * the target in m_TargetUnit and switches the animator to attack, and AttackActionEvent relaunches
 * the same projectile at that stored target.
 */
using UnityEngine;
using System.Collections.Generic;

public class LongDistanceUnit : BaseUnit
{
    public UnitProjectlleBase m_OriProjecttleObject;
    protected UnitProjectlleBase m_UsedProjectleObject;
    public Transform m_ProjectleStartParts;

    protected override void Awake()
    {
        base.Awake();
        // Without a prefab or a defence controller no projectile is made, m_UsedProjectleObject
        // stays null, and AttackActionEvent then fires nothing.
        if ((m_OriProjecttleObject != null) && (GameDataManager.Instance.m_cDefenceControl != null))
        {
            GameObject obj = Instantiate(m_OriProjecttleObject.gameObject) as GameObject;
            obj.transform.parent = GameDataManager.Instance.m_cDefenceControl.GetProjectleRoot;
            m_UsedProjectleObject = obj.GetComponent<UnitProjectlleBase>();
            m_UsedProjectleObject.Init(this);
            obj.gameObject.SetActive(false);

            // The true argument also collects renderers on inactive children, which matters
            // because the copy was just deactivated.
            SpriteRender.AddRange(obj.GetComponentsInChildren<SpriteRenderer>(true));
        }
    }

    public override void UpdateCorutine()
    {
        // Outside the PLAY stage state no movement or attack logic runs, but SetFlameDelayTime
        // below still runs on every call.
        if (GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY)
        {
            if (!m_bBossState)
            {
                this.CheckConditonEffectState();
            }  
            // While m_bArcMoveState is set, arc movement replaces walking and targeting entirely.
            if (m_bArcMoveState)
            {
                ArcMove();
            }
            else if(!GetEnemyStopFlug())
            {
                switch (Action)
                {
                    case BaseUnit.ActionState.MOVE:
                        MoveEvent();
                        break;
                }
            }
        }
        
        SetFlameDelayTime();

    }

    protected virtual void MoveEvent()
    {
        if (CheckActionState())
        {
            BaseUnit AttackTarget = SearchTargetUnit(GetDistance);

            // With no unit in range the boss tower is tried next; the unit walks on only when both
            // searches come back empty.
            if (AttackTarget == null)
            {
                AttackTarget = CheckBossTowerDistance();

                if (AttackTarget == null)
                {
                    Move();
                }
                else
                {
                    AttackEvent(AttackTarget);
                }
            }
            else
            {
                AttackEvent(AttackTarget);
            }
        }
    }

    protected virtual void AttackEvent(BaseUnit m_Target)
    {
        m_TargetUnit = m_Target;
        Action = BaseUnit.ActionState.ATTACK;
        m_AnimatorScripts.MecanimTargetState(true);
    }

    public override void AttackActionEvent()
    {
        if ((m_TargetUnit != null) && (m_UsedProjectleObject != null))
        {
            // The one projectile object is reused for every shot, aimed at the target's position
            // at the moment of firing.
            m_UsedProjectleObject.SetProjectle(m_ProjectleStartParts, m_TargetUnit.transform.position, m_TargetUnit);
        }
    }

    public override void SettingAttackDelay()
    {
        base.SettingAttackDelay();
        StartCoroutine(AttackDelay());
    }
}
