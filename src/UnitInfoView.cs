/*
 * Drives one unit slot in the in-game UI: a cost gauge, the unit icon, an empty-slot look and a
 * label shown when the summon limit is reached. Start caches the child widgets; Init binds the
 * slot to an elemental, picks the icon atlas from the equipped unit's code or switches to the
 * empty look, and zeroes the gauge. SetGauge is then fed the current resource amount, and
 * StartGetCostEffect replays the scale tween.
 */
using UnityEngine;

//v1.0.0
//유닛정보뷰
public class UnitInfoView : MonoBehaviour
{

    private UISlider sl_Resources;
    private UISprite sp_Background;
    private UISprite sp_Unit;
    private UISprite sp_Empty;
    private UILabel lb_Max;
    private TweenScale m_TweenS;
    
    private int m_iMax;
    private GameManager.Elemental m_MyElemental;

    //초기화 여부
    private bool m_bInit = false;
 
    //유닛이 장착되어있는지 확인한다.
    private bool m_bEquip = false;
    /// <summary>
    /// True only after Init found a unit for this slot's elemental.
    /// </summary>
    public bool Equip
    {
        get { return m_bEquip ; }
    }

    public void Start()
    {
        m_bInit = true;
        sl_Resources = transform.FindChild("sl_Resources").GetComponent<UISlider>();
        sp_Background = transform.FindChild("Background").GetComponent<UISprite>();
        sp_Unit = transform.FindChild("sp_Unit").GetComponent<UISprite>();
        sp_Empty = transform.FindChild("sp_Empty").GetComponent<UISprite>();

        m_TweenS = transform.GetComponent<TweenScale>();
        lb_Max = transform.FindChild("lb_Max").GetComponent<UILabel>();
    }

    //초기화
    public void Init(GameManager.Elemental ele)
    { 
       // Init can run before Unity calls Start, so it calls Start itself to cache widgets; Start
       // finds them by child name and throws if one is missing.
       if(!m_bInit) Start();

        m_MyElemental = ele;

        //장착된 유닛이 있을경우
        if(GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(m_MyElemental) != null)
        {
            // The unit's creation cost becomes the gauge's full value.
            m_iMax = GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(m_MyElemental).GetCreateCost;
            BaseUnit unit = GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(m_MyElemental);
            // Atlas choice is by substring: a code containing "A" uses at_UnitA, otherwise one
            // containing "B" uses at_UnitB, else at_Unit; a code with both letters goes to
            // at_UnitA because that test runs first.
            if(unit.m_sCode.Contains("A"))
            {
                sp_Unit.atlas = GameDataManager.Instance.m_cInGameUIControl.at_UnitA;
            }
            else if(unit.m_sCode.Contains("B"))
            {
                sp_Unit.atlas = GameDataManager.Instance.m_cInGameUIControl.at_UnitB;
            }
            else
            {
                sp_Unit.atlas = GameDataManager.Instance.m_cInGameUIControl.at_Unit;
            }
            sp_Unit.spriteName = unit.m_sCode;
            m_bEquip = true;
            lb_Max.gameObject.SetActive(false);
        }
        //장착된 유닛이 없을경우
        else
        {
            // Empty slot: gauge, icon and max label are hidden and the empty marker shown; m_iMax
            // keeps whatever value it already had.
            sl_Resources.gameObject.SetActive(false);
            sp_Background.spriteName = "ingame_bg_unit1";
            sp_Unit.gameObject.SetActive(false);
            sp_Empty.gameObject.SetActive(true);
            m_bEquip = false;
            lb_Max.gameObject.SetActive(false);    
        }
        SetGauge(0);
    }

    //게이지 설정
    public void SetGauge(int now)
    {
        // Float division gives the fill ratio, e.g. now 30 with a cost of 60 gives 0.5.
        sl_Resources.value = (float)now / (float)m_iMax;

        int m_iCount = GameDataManager.Instance.m_cDefenceControl.GetCreateUnitCount((int)m_MyElemental);

        //소환된 유닛 수가 최대치에 도달했는지에 따라 표시를 바꾼다
        if(m_iCount >= DefenceGameControl.CreateMaxUnitCount != lb_Max.gameObject.activeSelf)
        {
            lb_Max.gameObject.SetActive(m_iCount >= DefenceGameControl.CreateMaxUnitCount);
        }
    }

    /// <summary>
    /// Restarts the scale tween from its first frame on each call, even if it is still playing.
    /// </summary>
    public void StartGetCostEffect()
    {
        m_TweenS.ResetToBeginning();
        m_TweenS.enabled = true;
    }
}
