/*
 * Builds object pools for the puzzle board up front and hands out inactive members on request.
 * CreateBlock must run first. It instantiates each pool from a named prefab and parents the
 * objects under the given transforms. The FindUnused methods return the first inactive object in
 * their pool, or null when every object is in use. Callers activate what they get, and an object
 * rejoins its pool when it is deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleObjectContainer : BasePrefabContainer
{
    /// <summary>
    /// Parent of the pooled blocks; FindUnusedBlock scans this transform's children directly, so a
    /// block moved to another parent is no longer seen as pooled.
    /// </summary>
    private Transform m_tUnUsedBlocks;
    private Transform m_tThrowArea;
    private List<Bolt> m_BoltList;
    private List<TweenPosition> m_CostEffectList;
    private List<GameObject> m_CrushEffectList;
    private List<TweenPosition> m_SummonEffectList;
    private List<TweenPosition> m_HealEffectList;
    /// <summary>
    /// Stores the TweenAlpha on each heal text effect's Label child rather than the effect root.
    /// </summary>
    private List<TweenAlpha> m_EffectHealList;
    private Transform m_tMultyEffectZone;

    /// <summary>
    /// Pool sizes scale with the board: an 8 by 6 board gives 96 blocks, 96 cost effects and 144
    /// bolts, plus fixed counts of 20 summon, heal-block and heal-text effects and 100 hit effects.
    /// </summary>
    public void CreateBlock(PuzzleGameControl control, Transform tUnUsedBlocks,
        Transform tThrowArea, Transform tMultyEffectZone, int iHeightCount,
        int iWidthCount, int iBlockWidth, int iBlockHeight)
    {
        m_tUnUsedBlocks = tUnUsedBlocks;
        m_tThrowArea = tThrowArea;
        m_tMultyEffectZone = tMultyEffectZone;
        m_BoltList = new List<Bolt>();
        m_CostEffectList = new List<TweenPosition>();
        m_CrushEffectList = new List<GameObject>();
        m_SummonEffectList = new List<TweenPosition>();
        m_HealEffectList = new List<TweenPosition>();
        m_EffectHealList = new List<TweenAlpha>();
        GameObject tBlock = GetPrefab("Block");
        GameObject tBolt = GetPrefab("Bolt");
        GameObject tEffectBoom = GetPrefab("Effect_Hit_01");
        GameObject tEffectCost = GetPrefab("Effect_Cost");
        GameObject tSummonEffect = GetPrefab("SummonEffect");
        GameObject tHealBlock = GetPrefab("HealBlock");
        GameObject tEffectHeal = GetPrefab("Effect_Heal");
        // Each pass makes one block and one cost effect, so both pools hold twice the cell count.
        for (int i = 0; i < iHeightCount * iWidthCount * 2; i++)
        {
            Transform tObject = (Instantiate(tBlock) as GameObject).transform;
            tObject.parent = tUnUsedBlocks;
            tObject.localScale = Vector3.one;
            tObject.localPosition = Vector3.zero;
            Block_Base blockControl = tObject.GetComponent<Block_Base>();
            // Each block gets the game control and cell size before it is hidden, so it is ready
            // as soon as it is activated.
            blockControl.MyControl = control;
            blockControl.Init(iBlockWidth, iBlockHeight);
            blockControl.gameObject.SetActive(false);
            Transform tEffect = (Instantiate(tEffectCost) as GameObject).transform;
            tEffect.parent = tThrowArea;
            tEffect.localScale = Vector3.one;
            tEffect.localPosition = Vector3.zero;
            tEffect.name = "CostEffect_" + i;
            tEffect.gameObject.SetActive(false);
            m_CostEffectList.Add(tEffect.GetComponent<TweenPosition>());
        }
        // Unlike the other pools, bolts are not deactivated here, so they start with whatever
        // active state the prefab has.
        for (int i = 0; i < iHeightCount * iWidthCount * 3; i++)
        {
            Transform tBoltObject = (Instantiate(tBolt) as GameObject).transform;
            tBoltObject.parent = tThrowArea;
            tBoltObject.localScale = Vector3.one;
            tBoltObject.localPosition = Vector3.zero;
            tBoltObject.name = "Bolt_" + i;
            m_BoltList.Add(tBoltObject.GetComponent<Bolt>());
        }

        for (int i = 0; i < 20; i++)
        {
            Transform tSummon = (Instantiate(tSummonEffect) as GameObject).transform;
            tSummon.parent = tThrowArea;
            tSummon.localScale = Vector3.one;
            tSummon.localPosition = Vector3.zero;
            tSummon.name = "Summon_" + i;
            tSummon.gameObject.SetActive(false);
            TweenPosition tweenP = tSummon.GetComponent<TweenPosition>();
            // The summon effect hides itself when its tween finishes, which returns it to the pool
            // without the caller doing so.
            tweenP.SetOnFinished(new EventDelegate(() =>
                {
                    tweenP.gameObject.SetActive(false);
                }));
            m_SummonEffectList.Add(tweenP);
            Transform tHeal = (Instantiate(tHealBlock) as GameObject).transform;
            tHeal.parent = tThrowArea;
            tHeal.localScale = Vector3.one;
            tHeal.localPosition = Vector3.zero;
            tHeal.name = "HealBlock_" + i;
            tHeal.gameObject.SetActive(false);
            TweenPosition tHealM = tHeal.GetComponent<TweenPosition>();
            m_HealEffectList.Add(tHealM);
            // The localized text is written onto the prefab before each clone, so every heal text
            // effect copies that string.
            tEffectHeal.transform.FindChild("Label")
                .GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Effect1");
            Transform tEffectH = (Instantiate(tEffectHeal) as GameObject).transform;
            // Heal text effects go under the effect control's root, not the throw area used by the
            // other effects in this loop.
            tEffectH.parent = GameDataManager.Instance.m_cEffectControl.Root;
            tEffectH.localScale = Vector3.one;
            tEffectH.localPosition = Vector3.zero;
            tEffectH.name = "EffectHeal_" + i;
            tEffectH.gameObject.SetActive(false);
            TweenAlpha tEffAlpha = tEffectH.FindChild("Label").GetComponent<TweenAlpha>();
            m_EffectHealList.Add(tEffAlpha);
        }
        for (int i = 0; i < 100; i++)
        {
            Transform tObject = (Instantiate(tEffectBoom) as GameObject).transform;
            tObject.parent = m_tMultyEffectZone;
            tObject.localScale = Vector3.one;
            tObject.localPosition = Vector3.zero;
            tObject.gameObject.SetActive(false);
            tObject.name = tEffectBoom.name;
            m_CrushEffectList.Add(tObject.gameObject);
        }
        tBlock = null;
        tBolt = null;
        tEffectBoom = null;
        tEffectCost = null;
        tSummonEffect = null;
        tHealBlock = null;
        tEffectHeal = null;
    }

    public TweenAlpha FindUnusedHealEffect()
    {
        for (int i = 0; i < m_EffectHealList.Count; i++)
        {
            // Checks the Label's parent, the effect root, because the stored component sits on the
            // child.
            if (!m_EffectHealList[i].transform.parent.gameObject.activeSelf)
            {
                return m_EffectHealList[i];
            }
        }
        Debug.LogWarning("Not Have Unused HealEffect");
        return null;
    }

    public TweenPosition FindUnusedHeal()
    {
        for (int i = 0; i < m_HealEffectList.Count; i++)
        {
            if (!m_HealEffectList[i].gameObject.activeSelf)
            {
                return m_HealEffectList[i];
            }
        }
        Debug.LogWarning("Not Have Unused HealBlockEffect");
        return null;
    }


    public TweenPosition FindUnusedSummon()
    {
        for (int i = 0; i < m_SummonEffectList.Count; i++)
        {
            if (!m_SummonEffectList[i].gameObject.activeSelf)
            {
                return m_SummonEffectList[i];
            }
        }
        Debug.LogWarning("Not Have Unused SummonEffect");
        return null;
    }

    public TweenPosition FindUnusedCost()
    {
        for (int i = 0; i < m_CostEffectList.Count; i++)
        {
            if (!m_CostEffectList[i].gameObject.activeSelf)
            {
                return m_CostEffectList[i];
            }
        }
        Debug.LogWarning("Not Have Unused CostEffect");
        return null;
    }

    public Block_Base FindUnusedBlock()
    {
        for (int i = 0; i < m_tUnUsedBlocks.childCount; i++)
        {
            // Uses activeInHierarchy, so if the unused-blocks transform itself is inactive, every
            // child block counts as free.
            if (!m_tUnUsedBlocks.GetChild(i).gameObject.activeInHierarchy)
            {
                return m_tUnUsedBlocks.GetChild(i).GetComponent<Block_Base>();
            }
        }
        Debug.LogWarning("Not Have Unused Block");
        return null;
    }

    public Bolt FindUnusedBolt()
    {
        // Find returns the first bolt whose object is inactive, or null when there is none.
        Bolt tBolt = m_BoltList.Find((Bolt m) => { return !m.gameObject.activeSelf; });
        if (tBolt == null)
        {
            Debug.LogWarning("Not Have Unused Bolt");
            return null;
        }
        return tBolt;
    }

    public GameObject FindUnusedCurshEffect()
    {
        for (int i = 0; i < m_CrushEffectList.Count; i++)
        {
            // Skips null entries, which for Unity objects also covers destroyed hit effects;
            // unlike the other finders, an empty result logs no warning.
            if (m_CrushEffectList[i] != null && m_CrushEffectList[i].gameObject != null)
            {
                if (!m_CrushEffectList[i].gameObject.activeSelf)
                {
                    return m_CrushEffectList[i];
                }
            }
        }
        return null;
    }

    void OnDestroy()
    {
        // Only the list references are dropped; the pooled objects are not destroyed here.
        m_BoltList = null;
        m_CostEffectList = null;
        m_CrushEffectList = null;
        m_SummonEffectList = null;
        m_HealEffectList = null;
        m_EffectHealList = null;
    }
}
