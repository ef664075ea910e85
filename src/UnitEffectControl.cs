/*
 * Keeps a pool of inactive buff and debuff effect objects and shows them on units or at positions
 * for a limited time. Awake registers the component with GameDataManager and finds the BuffEffect
 * child that parents idle effects; Init must run afterwards to fill the pool, adding unit-specific
 * effects only for equipped or summoned units whose codes are recognised. SetBuffEffect borrows
 * the first inactive pooled object whose name matches the requested type, places and activates it,
 * and a coroutine returns and deactivates it after the delay. If no free object of that type
 * exists, the request is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//유닛의 이펙트를 제어한다.
public class UnitEffectControl : MonoBehaviour
{ 
    //저장된 버프타입
    public enum BuffEffectType
    {
        PRIESTBF,
        BARDBF,
        SHEILDBF,
        GHELER_1,
        GHELER_2,
        GHELER_3,
        DEFENCE_DOWN,
        DEFENCE_MINUS,
        DEFENCE_BREAK,
        SPEED_DOWN,
        PALADIN_HEAL,
        DODGE,
        CRITICAL,
        SELF_HEAL,
        BOME_CLOUD,
        FIRE_ARROW_EF,
        NONE
    }

    /// <summary>
    /// Parent of idle pooled effects; objects are placed here at creation and reparented here when
    /// returned.
    /// </summary>
    protected Transform Root_BuffEffect;

    //버프 이펙트 풀 리스트
    protected List<GameObject> UsedBuffEffectList = new List<GameObject>();

    //초기화
    private void Awake()
    {
        // Registering in Awake lets other code reach this instance through GameDataManager before
        // Init has run.
        GameDataManager.Instance.m_cUnitEffectControl = this;
        Root_BuffEffect = transform.FindChild("BuffEffect");
    }

    //초기화
    public void Init()
    {
        //등록된 디펜스 유닛리스트
        for (int i = 0; i < GameDataManager.Instance.m_cGameManager.GetElementalMaxNum; i++)
        {
            // Each slot index 0 to GetElementalMaxNum-1 is cast to GameManager.Elemental; an empty
            // slot returns null and adds no effects.
            if (GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo((GameManager.Elemental)i) != null)
            {
                PreCreateEffect(GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo((GameManager.Elemental)i).GetUnitCode);
            }
        }

        //소환된 디펜스 유닛리스트
        if (GameDataManager.Instance.m_cDefenceControl.GetExtendUnit() != null)
        {
            // The summoned extra unit, if present, also gets its unit-specific effect pooled.
            PreCreateEffect(GameDataManager.Instance.m_cDefenceControl.GetExtendUnit().GetUnitCode);
        }

        //유닛 버프 이펙트 생성
        CreateBuffEffect(BuffEffectType.DEFENCE_BREAK.ToString());
        CreateBuffEffect(BuffEffectType.DEFENCE_DOWN.ToString());
        CreateBuffEffect(BuffEffectType.DEFENCE_MINUS.ToString());

        CreateBuffEffect(BuffEffectType.SPEED_DOWN.ToString());

        CreateBuffEffect(BuffEffectType.DODGE.ToString());
        CreateBuffEffect(BuffEffectType.CRITICAL.ToString());
        CreateBuffEffect(BuffEffectType.SELF_HEAL.ToString());
    
        CreateBuffEffect(BuffEffectType.BOME_CLOUD.ToString());
        CreateBuffEffect(BuffEffectType.FIRE_ARROW_EF.ToString());
    }

    //유닛 이펙트를 우선생성한다.
    private void PreCreateEffect(string m_sUnitCode)
    {
        // Codes not listed get no extra effect. Several variant codes share one effect, e.g. the
        // three codes ending in 1301 all pool BARDBF; if two slots map to the same effect, it is
        // created twice and 40 copies exist.
        switch (m_sUnitCode)
        {
            case "U0000406": //성직자
                CreateBuffEffect(BuffEffectType.PRIESTBF.ToString());
                break;
            case "U00A1301": //저주받은 악사
            case "U0001301": //악사
            case "U00B1301"://각성한 악사
                CreateBuffEffect(BuffEffectType.BARDBF.ToString());
                break;
            case "U0000405": //게를수직자
                CreateBuffEffect(BuffEffectType.GHELER_1.ToString());
                break;
            case "U000A405": //저주받은 게를경매사
                CreateBuffEffect(BuffEffectType.GHELER_2.ToString());
                break;
            case "U000B405": //각성한 게를경매사
                CreateBuffEffect(BuffEffectType.GHELER_3.ToString());
                break;
            case "U0000413": //방패병
            case "U000A413": //저주받은 방패병
            case "U000B413": //각성한 방패병
                CreateBuffEffect(BuffEffectType.SHEILDBF.ToString());
                break;
            case "U00B0502": //각성된 팔라딘
            case "U00A0502": //각성이 풀린 팔라딘
            case "U0000502": //팔라딘
                CreateBuffEffect(BuffEffectType.PALADIN_HEAL.ToString());
                break;
        }
    }
    
    //버프 이펙트 동적생성
    private void CreateBuffEffect(string EffectName)
    {
        // The prefab is read from Resources under BuffEffect/ with the enum name as file name,
        // e.g. BuffEffect/DODGE; if it is missing, ef is null and Instantiate throws.
        GameObject ef = Resources.Load("BuffEffect/" + EffectName) as GameObject;

        // A fixed 20 copies per call caps how many effects of one type can be visible at once; a
        // 21st simultaneous request finds nothing free and is ignored.
        for(int i = 0; i < 20; i++)
        {
            GameObject go = Instantiate(ef) as GameObject;
            // The name must equal the enum string because SetBuffEffect looks entries up by name;
            // Instantiate would otherwise leave a "(Clone)" suffix.
            go.name = EffectName;
            go.transform.parent = Root_BuffEffect;
            UsedBuffEffectList.Add(go);
            // Inactive means available: activeSelf is the pool's only free or busy marker.
            go.SetActive(false);
        }        
    }

    //해당 유닛에게 디버프 이펙트 적용
    public void SetBuffEffect(BuffEffectType BuffEffectType , float m_fEffectDelayTime , BaseUnit TargetUnit)
    {
        // A target that is not alive gets no effect.
        if (TargetUnit.GetAliveState == true)
        {   
            //타입에 맞는 디버프 이펙트를 활성화
            GameObject ef = UsedBuffEffectList.Find(m => m != null && !m.gameObject.activeSelf && m.name == BuffEffectType.ToString());

            if (ef != null)
            {
                // Each case only chooses a local scale and offset on the unit, e.g. DEFENCE_BREAK
                // is scaled by 20 and raised 5, PRIESTBF sits 14 up. BOME_CLOUD and FIRE_ARROW_EF
                // have no case here, so a found object of those types stays inactive.
                switch (BuffEffectType)
                {                    
                    case BuffEffectType.PRIESTBF: //성직자                        
                        SetEffectInfo(ef, Vector3.one, new Vector3(0,14,-1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.BARDBF: //악사                        
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 10, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.SHEILDBF://방패병                        
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.DEFENCE_BREAK://방어력 파괴                        
                        SetEffectInfo(ef, Vector3.one * 20, new Vector3(0, 5, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.DEFENCE_MINUS://방어력 약화
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 10, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.DEFENCE_DOWN://방어력 감소
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 10, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.SPEED_DOWN:
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 10, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.PALADIN_HEAL://팔라딘 힐
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, -1), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.GHELER_1:
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, 0), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.GHELER_2:
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, 0), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.GHELER_3:
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, 0), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.DODGE://회피
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, 0), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.CRITICAL://크리티컬
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, 0), m_fEffectDelayTime, TargetUnit);
                        break;
                    case BuffEffectType.SELF_HEAL://셀프 힐
                        SetEffectInfo(ef, Vector3.one, new Vector3(0, 0, 0), m_fEffectDelayTime, TargetUnit);
                        break;
                    
                }
            }
        }
    }

    //해당 촤표에 디버프 이펙트 적용
    public void SetBuffEffect(BuffEffectType BuffEffectType, float m_fEffectDelayTime, Vector3 m_Position)
    {
        // Position variant: the effect is not reparented, so m_Position is local to its current
        // parent, the BuffEffect root for any object created or returned by this class.
        GameObject obj = UsedBuffEffectList.Find(m => m != null && !m.gameObject.activeSelf && m.name == BuffEffectType.ToString());

        if (obj != null)
        {
            // Only FIRE_ARROW_EF and BOME_CLOUD are handled; any other type leaves the found
            // object inactive.
            switch (BuffEffectType)
            {
                   case BuffEffectType.FIRE_ARROW_EF:
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = m_Position;
                        obj.SetActive(true);
                        StartCoroutine(RemoveBuffEffect(obj, m_fEffectDelayTime));
                    break;
                   case BuffEffectType.BOME_CLOUD:
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = m_Position;
                        obj.SetActive(true);
                        StartCoroutine(RemoveBuffEffect(obj, m_fEffectDelayTime));
                    break;
            }
        }
    }
    
    //해당 유닛에게 이펙트 수행
    protected void SetEffectInfo(GameObject obj , Vector3 m_LocalSclae , Vector3 m_LocalPosition , float m_fDelayTime , BaseUnit TargetUnit)
    {
        // Parenting first makes the effect follow the unit and makes the scale and position below
        // apply in the unit's local space, so this order matters.
        obj.transform.parent = TargetUnit.transform;
        obj.transform.localScale = m_LocalSclae;
        obj.transform.localPosition = m_LocalPosition;
        obj.SetActive(true);
        // The object stays active, and so invisible to the pool lookup, until this timer returns
        // it.
        StartCoroutine(RemoveBuffEffect(obj, m_fDelayTime));
    }

    //지정한 시간이 지나면 버프 이펙트를 다시 회수한다.
    private IEnumerator RemoveBuffEffect(GameObject obj, float m_fDelayTime)
    {
        yield return new WaitForSeconds(m_fDelayTime);
        // If the effect was destroyed meanwhile, e.g. with its unit, all null entries are purged
        // from the pool; the pool then shrinks and is not refilled.
        if (obj == null)
        {
            UsedBuffEffectList.RemoveAll(m => m == null);
            yield break;
        }
        // Reparenting before deactivating detaches the effect from the unit, so a later
        // destruction of that unit does not take the pooled object with it.
        obj.transform.parent = Root_BuffEffect;
        obj.SetActive(false);
    }
}
