using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for pooled projectiles: Init binds the owner once, and SetProjectle launches each
/// shot.
/// </summary>
public abstract class UnitProjectlleBase : MonoBehaviour
{
    protected BaseUnit m_ParentUnit;

    protected BaseUnit m_TargetUnit;

    protected Transform m_fStartParts;

    protected Vector3 m_StartPosition = new Vector3();

    protected Vector3 m_EndPosition = new Vector3();

    protected List<SpriteRenderer> SpriteRenderer = new List<SpriteRenderer>();

    public float m_fSpeed;

    /// <summary>
    /// Caches renderers, including inactive children; calling this more than once would add the
    /// renderers to the list again.
    /// </summary>
    public virtual void Init(BaseUnit Unit)
    {
        m_ParentUnit = Unit;
        SpriteRenderer.AddRange(gameObject.GetComponentsInChildren<SpriteRenderer>(true));
    }

    /// <summary>
    /// Records the launch data, runs subclass setup, then starts the movement coroutine; the order
    /// matters because Move reads the values set here.
    /// </summary>
    public virtual void SetProjectle(Transform m_tStartTarget, Vector3 m_vEndPosition, BaseUnit m_Target)
    {
        // 발사 각도의 수치가 (-90도 ~ 0, 0 ~ 90도 이다)
        // 스프라이트의 z축 각도는 위를 바라보는 각도(0도 ~ -180도)를 나타낸다
        // 스프라이트가 오른쪽을 바라보면 scale -값을 주어 Z축 값 0 ~ 180도로 바뀌게 한다
        // 여기에 발사각도를 계산하여 더해주고
        // (왼쪽방향의 계산은 (0 ~ -90) + 90 이 되고
        // (오른쪽 방향의 계산은 0 ~ 90 + 0 이 된다. 합산 하면서 z 값을 -로 바꾸어 준다
        // 이러면 각도가 나온다.
        m_StartPosition = m_tStartTarget.transform.position;
        m_fStartParts = m_tStartTarget;
        m_EndPosition = m_vEndPosition;
        m_TargetUnit = m_Target;

        // 각 투사체 별 셋업
        InitStartPosition();

        StartCoroutine(Move());
    }

    protected virtual void InitStartPosition()
    {
        // Places the projectile at the launch part's current position, so the start is taken from
        // where that part is now.
        transform.position = m_fStartParts.transform.position;

        // Faces the projectile by end position, but flips its scale by the target's position; the
        // two can disagree if they lie on opposite sides.
        if (m_EndPosition.x > m_StartPosition.x)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
        }
        else
        {
            transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        if (m_TargetUnit.transform.position.x > m_StartPosition.x)
        {
            transform.localScale = new Vector3(1, -1, 1);
        }
        else
        {
            transform.localScale = Vector3.one;
        }

        // Activated last so the coroutine started in SetProjectle runs on an active object.
        gameObject.SetActive(true);
    }

    protected abstract IEnumerator Move();

    protected abstract void SetDamage();

    /// <summary>
    /// Hides the projectile so it can be reused.
    /// </summary>
    protected virtual void EndEvent()
    {
        gameObject.SetActive(false);
    }
}
