/*
 * Runs the in-battle item effects. Awake registers the component in GameDataManager and finds the
 * 'Item' child, and Init must run before any Use method, because it clones each effect prefab
 * under that child and keeps the hidden copies. Each item method shows its clone and starts a
 * coroutine that acts on enemy units or on game manager flags, then hides the clone when done.
 * Several methods also report an event and take one unit from the inventory. CheckBuff and
 * CheckStartUseItem read the stage purchase and use lists to set flags or fire items at stage
 * start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemControl : MonoBehaviour {

    public enum IitemEffectType {
        LIGHTNING,
    }

    public ItemEffectControl OriLightningEffect;
    protected ItemEffectControl UseLightningEffect;

    public ItemEffectControl OriTimeStopEffect;
    protected ItemEffectControl UseTimeStopEffect;

    public ItemEffectControl OriGasEffect;
    protected ItemEffectControl UseGasEffect;

    public ItemEffectControl OriTonadoEffect;
    protected ItemEffectControl UseTonadoEffect;

    public ItemEffectControl OriAngelPower;
    protected ItemEffectControl UseAngelPower;

    public ItemEffectControl OriSummonUnit;
    protected ItemEffectControl UseSummonUnit;

    protected Transform Root_ItemEffect;

    public void Awake() {
        GameDataManager.Instance.m_cItemControl = this;
        Root_ItemEffect = transform.FindChild("Item");
    }

    public void Init() {
        InitEffect();
    }

    protected void InitEffect() {
        UseLightningEffect = SettingItemEffect(OriLightningEffect);
        UseTimeStopEffect = SettingItemEffect(OriTimeStopEffect);
        UseGasEffect = SettingItemEffect(OriGasEffect);
        // Only the tornado clone gets its sprite renderers re-sorted.
        UseTonadoEffect = SettingItemEffect(OriTonadoEffect, true);
        UseAngelPower = SettingItemEffect(OriAngelPower);
        UseSummonUnit = SettingItemEffect(OriSummonUnit);
    }

    protected ItemEffectControl SettingItemEffect(ItemEffectControl OriObject, bool m_bRender = false) {
        GameObject Effect = ((GameObject)Instantiate(OriObject.gameObject));
        ItemEffectControl UseEffect = Effect.GetComponent<ItemEffectControl>();
        UseEffect.transform.parent = Root_ItemEffect;
        UseEffect.transform.localScale = Vector3.one;
        // Clones are parked at z = -1000 and deactivated until an item shows them.
        UseEffect.transform.localPosition = new Vector3(0, 0, -1000);
        Effect.gameObject.SetActive(false);
        if(m_bRender) {
            // Collects every SpriteRenderer below the clone, then insertion-sorts them by world z
            // ascending, placing each renderer before the first entry whose z is greater or equal.
            List<SpriteRenderer> m_ChildrenList = new List<SpriteRenderer>();
            FindChildSpRenderer(Effect.transform, ref m_ChildrenList);
            List<SpriteRenderer> m_OrderList = new List<SpriteRenderer>();
            for(int i = 0; i < m_ChildrenList.Count; i++) {
                if(m_OrderList.Count == 0) {
                    m_OrderList.Add(m_ChildrenList[i]);
                }
                else {
                    for(int j = 0; j < m_OrderList.Count; j++) {
                        if(m_OrderList[j].transform.position.z >= m_ChildrenList[i].transform.position.z) {
                            m_OrderList.Insert(j, m_ChildrenList[i]);
                            break;
                        }
                        if(j == (m_OrderList.Count - 1)) {
                            m_OrderList.Add(m_ChildrenList[i]);
                            break;
                        }
                    }
                }
            }
            for(int i = 0; i < m_OrderList.Count; i++) {
                // The lowest z gets the highest render queue and so draws last; for z values 5, 1
                // and 3 the sorted order is 1, 3, 5, with queues 3003, 3002 and 3001.
                m_OrderList[i].material.renderQueue = 3000 + m_OrderList.Count - i;
            }
        }
        return UseEffect;
    }

    /// <summary>
    /// Depth-first walk that adds the renderers of descendants only; the starting transform's own
    /// renderer is not included.
    /// </summary>
    private void FindChildSpRenderer(Transform ts, ref List<SpriteRenderer> list) {
        for(int i = 0; i < ts.childCount; i++) {
            if(ts.GetChild(i).GetComponent<SpriteRenderer>() != null) {
                list.Add(ts.GetChild(i).GetComponent<SpriteRenderer>());
            }
            if(ts.GetChild(i).childCount != 0) {
                FindChildSpRenderer(ts.GetChild(i), ref list);
            }
        }
    }

    public void UseTimeStopItem() {
        StartCoroutine(UseTimeStopItemCorutine());
    }

    private IEnumerator UseTimeStopItemCorutine() {
        float m_fTimeStopTime = 5f;
        UseTimeStopEffect.gameObject.SetActive(true);
        UseTimeStopEffect.m_Animator.SetAnimatorTrigger(EffectAnimationControl.TriggerType.START);
        GameDataManager.Instance.m_cGameManager.TimeStopPlug = true;
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_29, true);
        // The enemy list is taken once, so only enemies alive when the item starts are frozen and
        // later unfrozen; TimeStopPlug and the looping SFX_29 last the same five seconds.
        List<BaseUnit> EnemyList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        SetAnimatorState(ref EnemyList, true);
        yield return new WaitForSeconds(m_fTimeStopTime);
        SetAnimatorState(ref EnemyList, false);
        GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_29);
        UseTimeStopEffect.gameObject.SetActive(false);
        GameDataManager.Instance.m_cGameManager.TimeStopPlug = false;
    }

    /// <summary>
    /// state true disables each unit's animator and false re-enables it; Main_FrozenCorpse also
    /// uses this through GameDataManager.
    /// </summary>
    public void SetAnimatorState(ref List<BaseUnit> UnitList, bool state) {
        for(int i = 0; i < UnitList.Count; i++) {
            UnitList[i].GetAnimator.enabled = !state;
        }
    }

    public void UseHurriCain() {
        GameDataManager.Instance.m_cPuzzleGameControl.CrushAllBlock();
    }

    public void ActiveTonadoEffect(bool state) {
        UseTonadoEffect.gameObject.SetActive(state);
    }

    public void UseLightning() {
        // Per-tick damage is 1.5 times the fever damage split over five ticks; with fever damage
        // 100, each tick deals 30, or 150 in total.
        float m_fDamage = (GameDataManager.Instance.m_cPuzzleGameControl.GetFeverDamage * 1.5f) / 5;
        float m_fDelayTime = 5.0f;
        StartCoroutine(DelayLightning(m_fDelayTime, m_fDamage));
    }

    protected IEnumerator DelayLightning(float DelayTime, float Damage) {
        List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
        UseLightningEffect.gameObject.SetActive(true);
        float m_fNowTime = 0f;
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_28, false);
        // Damage lands once per second after the wait, and the loop ends once the tick count
        // reaches DelayTime, so a 5 second delay gives five hits on the enemies captured at the
        // start.
        while(true) {
            yield return new WaitForSeconds(1);
            m_fNowTime++;
            for(int i = 0; i < TargetList.Count; i++) {
                TargetList[i].SetHp(Damage, null, false, true);
            }
            if(DelayTime <= m_fNowTime) {
                break;
            }
        }
        UseLightningEffect.gameObject.SetActive(false);
    }

    public void EnemyTowerDamage() {
        gFunction.UMEventReport(gConstant.UMEventType.USE_PROP, "Damage", 0);
        float m_fDamage = 1000f;
        // Damage is 1000 capped at half the tower's max HP; a max HP of 1500 gives 750, and a max
        // HP of 4000 gives 1000.
        if((GameDataManager.Instance.m_cDefenceControl.GetEnemyTowerMaxHp / 2) < 1000f) {
            m_fDamage = GameDataManager.Instance.m_cDefenceControl.GetEnemyTowerMaxHp / 2;
        }
        StartCoroutine(TowerDamageEffect());
        GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss.SetHp(m_fDamage, null, true, true);
        // Consumes one IUSE0003 from the inventory after the damage; PoissonField and
        // AllUnitSummon do the same for their own codes.
        MonoSingleton<SLDatabase>.Instance.tbInventory.UseForItem("IUSE0003", 1);
    }

    protected IEnumerator TowerDamageEffect() {
        UseAngelPower.gameObject.SetActive(true);
        yield return new WaitForSeconds(5f);
        UseAngelPower.gameObject.SetActive(false);
    }

    public void PoissonField() {
        gFunction.UMEventReport(gConstant.UMEventType.USE_PROP, "Poisson", 0);
        float m_fDwellTime = 10f;
        float m_fDelayTime = 20f;
        StartCoroutine(PoisonFiled(m_fDwellTime, m_fDelayTime));
        MonoSingleton<SLDatabase>.Instance.tbInventory.UseForItem("IUSE0004", 1);
    }

    private IEnumerator PoisonFiled(float m_fDwellTime, float m_fDelayTime) {
        UseGasEffect.gameObject.SetActive(true);
        float m_fStartTime = Time.time;
        int m_iPoisonDamage = 20;
        while(true) {
            // Each tick waits m_fDwellTime first, then fetches a fresh enemy list, so units
            // spawned during the field are hit too; only units with local x above zero take the 20
            // damage.
            yield return new WaitForSeconds(m_fDwellTime);
            List<BaseUnit> TargetList = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy);
            for(int i = 0; i < TargetList.Count; i++) {
                if(TargetList[i].transform.localPosition.x > 0) {
                    TargetList[i].SetHp(m_iPoisonDamage, null, false, true);
                }
            }
            // The elapsed check comes after the damage, so with 10 s ticks and a 20 s limit the
            // field hits at least twice before the effect hides.
            if((Time.time - m_fStartTime) > m_fDelayTime) {
                break;
            }
        }
        UseGasEffect.gameObject.SetActive(false);
    }

    public void AllUnitSummon() {
        gFunction.UMEventReport(gConstant.UMEventType.USE_PROP, "Summon", 0);
        StartCoroutine(AllUnitSummonEffect());
        MonoSingleton<SLDatabase>.Instance.tbInventory.UseForItem("IUSE0005", 1);
    }

    private IEnumerator AllUnitSummonEffect() {
        UseSummonUnit.gameObject.SetActive(true);
        yield return new WaitForSeconds (3f);
        UseSummonUnit.gameObject.SetActive(false);
        // After the 3 s effect, one ally is created for each elemental index from 0 up to, but not
        // including, GetElementalMaxNum that has unit info.
        for(int i = 0; i < GameDataManager.Instance.m_cGameManager.GetElementalMaxNum; i++) {
            if(GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo((GameManager.Elemental)i) != null) {
                GameDataManager.Instance.m_cDefenceControl.CreateUnit((GameManager.Elemental)i, DefenceGameControl.BaseCamp.Ally, "Ally");
            }
        }
    }

    public void CheckBuff() {
        // Each purchased product code found in StageItemBuyInfo sets its flag or block removal and
        // reports one AllBuySuccessTimes event.
        GameDataManager.Instance.m_cGameManager.SilenceSkill = GameDataManager.Instance.StageItemBuyInfo.Contains("P0000021");
        if(GameDataManager.Instance.m_cGameManager.SilenceSkill) {
            gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
        }
        GameDataManager.Instance.m_cGameManager.UnitStrengthenPlug = GameDataManager.Instance.StageItemBuyInfo.Contains("P0000023");
        if(GameDataManager.Instance.m_cGameManager.UnitStrengthenPlug) {
            gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
        }
        if(GameDataManager.Instance.StageItemBuyInfo.Contains("P0000022")) {
            gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
            // P0000022 adds GameDataManager's RemoveBlock to the list of blocks the game manager
            // does not create.
            GameDataManager.Instance.m_cGameManager.NotCreateBlockList.Add(GameDataManager.Instance.RemoveBlock);
        }
    }

    /// <summary>
    /// Fires pre-selected items at stage start; each call also consumes the item from the
    /// inventory, and the three checks are independent, so any combination runs.
    /// </summary>
    public void CheckStartUseItem() {
        if(GameDataManager.Instance.StageItemUseInfo.Contains("IUSE0003")) {
            EnemyTowerDamage();
        }
        if(GameDataManager.Instance.StageItemUseInfo.Contains("IUSE0004")) {
            PoissonField();
        }
        if(GameDataManager.Instance.StageItemUseInfo.Contains("IUSE0005")) {
            AllUnitSummon();
        }
    }

    public void OnDestroy() {
        OriLightningEffect = null;
        UseLightningEffect = null;

        OriTimeStopEffect = null;
        UseTimeStopEffect = null;

        OriGasEffect = null;
        UseGasEffect = null;

        OriTonadoEffect = null;
        UseTonadoEffect = null;

        OriAngelPower = null;
        UseAngelPower = null;

        OriSummonUnit = null;
        UseSummonUnit = null;

        // Clears the registration made in Awake so GameDataManager no longer points at a destroyed
        // component.
        GameDataManager.Instance.m_cItemControl = null;
    }

}
