using UnityEngine;
using PritaDor;

/// <summary>
/// One slot in the item list. It shows either a shop item with its price (ItemInfo) or an owned
/// in-game item with its count (InventoryInfo), and toggling it adds or removes the price from the
/// selected total.
/// </summary>
public class ItemButton : Form_Base
{
    #region [attribute]

    /// <summary>
    /// 아이템의 이미지 Atlas
    /// </summary>
    public UIAtlas m_ItemAtlas;

    #endregion

    #region [private field]

    private UISprite sp_Item;

    /// <summary>
    /// 자산의 종류, 인게임일 경우 획득 여부
    /// </summary>
    private UISprite sp_Background;

    /// <summary>
    /// 다이아/골드/자산 구분
    /// </summary>
    private UISprite sp_Type;

    /// <summary>
    /// 아이템 개수
    /// </summary>
    private UILabel lb_Count;

    /// <summary>
    /// 아이템 가격
    /// </summary>
    private UILabel lb_Price;
    
    private UIToggle m_Checker;

    /// <summary>
    /// 가격 GameObject
    /// </summary>
    private GameObject m_gPrice;

    /// <summary>
    /// 수량 GameObject
    /// </summary>
    private GameObject m_gCount;

    private gStruct.ItemInfo m_MyItemInfo;

    private gStruct.InventoryInfo m_MySpecialItemInfo;

    private Form_StageItem m_MyForm;

    /// <summary>
    /// 평소에 아이템을 확인
    /// </summary>
    private Form_Stage m_StageForm;

    /// <summary>
    /// 로비 씬에서 아이템을 확인할 수 있는 폼
    /// </summary>
    private Form_StageItem m_StageItemForm;

    private bool m_bInit;

    private bool m_bPressFlag;

    private bool m_bSpecial;

    #endregion

    #region [property]

    public gStruct.ItemInfo MyItemInfo
    {
        get { return m_MyItemInfo; }
    }

    public gStruct.InventoryInfo MySpecialItemInfo
    {
        get { return m_MySpecialItemInfo; }
    }

    #endregion
    #region [Unity Mono Event]

    public void Start()
    {
        // Guarded so that Init, which may be called before Unity runs Start, can set up the child
        // references itself.
        if (!m_bInit)
        {
            m_bInit = true;

            sp_Item = GetSprite("Background/sp_Item");
            sp_Background = GetSprite("Background");
            sp_Type = GetSprite("sp_Type");
            lb_Count = GetLabel("lb_Count");
            lb_Price = GetLabel("lb_Price");

            m_gPrice = GetGameObject("Price");
            m_gCount = GetGameObject("Count");

            m_Checker = this.gameObject.GetComponent<UIToggle>();
        }
    }

    #endregion

    #region [public method]
    /// <summary>
    /// 아이템을 상점창에 등록
    /// </summary>
    public void Init(gStruct.ItemInfo info, Form_StageItem form, bool special = false)
    {
        if (!m_bInit)
        {
            Start();
        }
        m_bSpecial = special;
        //인게임에서 획득할 몇개의 아이템은 개수를 보여준다.
        CheckInGameItem(info.sShopItemCode, special);

        sp_Item.spriteName = info.sShopItemCode;
        m_MyItemInfo = info;
        m_MyForm = form;
        // The "#,##" format separates thousands, for example 12500 becomes "12,500". A price of 0
        // comes out as an empty string.
        lb_Price.text = info.itemPrice.ToString("#,##");

        if (m_MyItemInfo.sMoneyType == "CASH")
        {
            sp_Type.spriteName = "lobby_diamond";
        }
        else if (m_MyItemInfo.sMoneyType == "GOLD")
        {
            sp_Type.spriteName = "lobby_gold";
        }
    }

    /// <summary>
    /// 인게임 로비에 아이템 획득 정보를 등록
    /// </summary>
    public void Init(gStruct.InventoryInfo info, Form_StageItem form, bool special = false)
    {
        if (!m_bInit)
        {
            Start();
        }
        m_bSpecial = special;
        //인게임에서 획득 등급별 몇개의 아이템은 개수를 보여준다.
        m_gCount.SetActive(special);

        m_gPrice.SetActive(!special);

        sp_Item.atlas = m_ItemAtlas;

        sp_Item.spriteName = info.sItemCode;

        m_MySpecialItemInfo = info;

        m_MyForm = form;

        lb_Count.text = info.iCount.ToString();
    }

    /// <summary>
    /// 버튼을 누를 때 눌렸다고 알려주기 위한 확대 및 눌려있다면 정보를 불러오는 함수
    /// </summary>
    public void OnPress()
    {
        // Press and release each flip the flag, so the info view opens on press and closes on
        // release.
        m_bPressFlag = !m_bPressFlag;
        
        if (m_bPressFlag)
        {
            ActiveInfo();
        }
        else
        {
            ActiveInfo();
            m_MyForm.ActiveItemInfoView(m_bPressFlag);
        }
    }

    public void OnClick()
    {
        // A scene control means the lobby, which uses the Stage form. Otherwise it is in-game,
        // which uses the StageItem form from the in-game UI.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            if (m_StageForm == null)
            {
                m_StageForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Stage) as Form_Stage;
            }
        
            // A toggle that is now on subtracts the price and one that is off adds it back.
            // Special (inventory) items never change the total.
            if(m_Checker.value)
            {
                if(!m_bSpecial)
                    CheckItemInfoFromSL(m_MyItemInfo.sShopItemCode, m_MyItemInfo.sMoneyType, -(m_MyItemInfo.itemPrice), false);
            }
            else
            {
                if(!m_bSpecial)
                    CheckItemInfoFromSL(m_MyItemInfo.sShopItemCode, m_MyItemInfo.sMoneyType, m_MyItemInfo.itemPrice, false);
            }
        }
        //인게임
        else
        {
            if (m_StageItemForm == null)
            {
                m_StageItemForm = GameDataManager.Instance.m_cInGameUIControl.m_StageItem;
            }

            if (m_Checker.value)
            {
                if(!m_bSpecial)
                    CheckItemInfoFromSL(m_MyItemInfo.sShopItemCode, m_MyItemInfo.sMoneyType, -(m_MyItemInfo.itemPrice), true);
            }
            else
            {
                if(!m_bSpecial)
                    CheckItemInfoFromSL(m_MyItemInfo.sShopItemCode, m_MyItemInfo.sMoneyType, m_MyItemInfo.itemPrice, true);
            }
        }
    }
    #endregion

    #region [private method]

    /// <summary>
    /// 선택 시 정보를 적어두는 함수
    /// </summary>
    private void ActiveInfo()
    {
        //정보 표시는 true or false에 따라 설명 공간 활성화
        m_MyForm.ActiveItemInfoView(m_bPressFlag);

        if (m_bSpecial)
        {
            // The Y position passed is world Y multiplied by 640.
            m_MyForm.SetItemInfoView(m_MySpecialItemInfo.sItemName, m_MySpecialItemInfo.sDescription, m_MySpecialItemInfo.iCount, m_MySpecialItemInfo.sMoneyType,
            this.transform.localPosition.x, (this.transform.position.y * 640), m_bSpecial);
        }
        else
        {
            m_MyForm.SetItemInfoView(m_MyItemInfo.sItemName, m_MyItemInfo.sDescription, m_MyItemInfo.itemPrice, m_MyItemInfo.sMoneyType,
            this.transform.localPosition.x, (this.transform.position.y * 640), m_bSpecial);
        }
    }

    /// <summary>
    /// 인게임 내 유효한 데이터를 표시하기 위해 구분
    /// 유효하지 않은 데이터는 표시하지 않게끔 설정
    /// </summary>
    private void CheckInGameItem(string itemCode, bool special = false)
    {
        m_gCount.SetActive(special);
        m_gPrice.SetActive(!special);
    }

    private void CheckItemInfoFromSL(string code, string type, int price, bool inGame)
    {
        //사라지지 않는 아이템은 플러스 혹은 마이너스가 안된다.
        if (code == "P0000001" || code == "P0000002" || code == "P0000003")
        {
            return;
        }

        //인게임 상점이면
        if (inGame)
        {
            m_StageItemForm.SetCheckItemInfo(type, price);
        }
        else
        {
            m_StageForm.SetCheckItemInfo(type, price);
        }
    }

    #endregion

    /// <summary>
    /// 버튼을 누를 시 확인 표시가 뜨도록 조정하는 함수
    /// </summary>
    public void SetChecker(bool enable = true)
    {
        // Turns both the toggle behaviour and the checkmark graphic on or off together.
        m_Checker.enabled = enable;
        GameObject gCheckmark = GetGameObject("Checkmark");
        gCheckmark.SetActive(enable);
    }
}
