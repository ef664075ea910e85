/*
 * Runs a point shop screen for one of three point types. PointShopInit shows the matching
 * background and titles, wires the buttons and asks the server for the item list. That request's
 * success callback fills the point labels, five item slots and the local ItemList. A coroutine
 * then counts down to the next automatic refresh, which fetches the list again and restarts the
 * countdown; the refresh button asks for confirmation before fetching early. Item buttons are
 * named by their index into ItemList, and confirming a purchase sends that item's code to the
 * server.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Form_PointShop : Form_Base
{
    /// <summary>
    /// 상점 타입 클래스
    /// </summary>
    public enum ShopType : int { GamePointShop = 0, CommunityShop, PvpShop };


    /// <summary>
    /// Item slot objects. Each needs an MIButton whose name is its index in ItemList, and the list
    /// fetch writes to the first five, so the list must hold at least five.
    /// </summary>
    public List<GameObject> gameObjectList = new List<GameObject>();
    public UITexture GamePointShopBG;
    public UITexture CommunityPointSHopBG;
    public UITexture PvpPointShopBG;
    public UILabel TimeRefreshPrice;
    public MIButton bt_Close;
    public MIButton bt_Refresh;
    public ShopType shopType;
    public struct ItemInfo
    {
        public string itemName;
        public string ItemImageName;
        public string ItemCodeName;
        public int ItemPrice;
    }

    private List<ItemInfo> ItemList = new List<ItemInfo>();
    private UILabel TimeLabel;
    private UILabel gamePoint;
    private UILabel communityPoint;
    private UILabel pvpPoint;

    private GameObject m_gMainCharacter;

    void Start()
    {
        // Sets a default type and hides the refresh button until PointShopInit supplies the real
        // type.
        shopType = ShopType.GamePointShop;
        bt_Refresh.gameObject.SetActive(false);

        m_gMainCharacter = GetGameObject("MainCharacter");

        InitMainCharacter();
    }

    public void InitMainCharacter()
    {
        gFunction.InitMainCharacter(m_gMainCharacter, this, "LEFT");
    }

    public void PointShopInit(ShopType type)
    {
        // The shopType stored here is what the refresh button and the countdown reuse; ButtonInit
        // subscribes the handlers again on every call.
        shopType = type;
        switch (type)
        {
            case ShopType.GamePointShop:
                GamePointShopBG.gameObject.SetActive(true);
                break;
            case ShopType.CommunityShop:
                CommunityPointSHopBG.gameObject.SetActive(true);
                break;
            case ShopType.PvpShop:
                PvpPointShopBG.gameObject.SetActive(true);
                break;
        }

        LabelInit(type);
        ButtonInit();
        GetPointShopItemList(type);
    }
    /// <summary>
    /// 라벨들 초기화~~~
    /// </summary>
    /// <param name="type"></param>
    private void LabelInit(ShopType type)
    {
        // The countdown label sits under the refresh button, so that button object must exist even
        // while it is hidden.
        TimeLabel = bt_Refresh.transform.FindChild("RefreshTime").GetComponent<UILabel>();
        gamePoint = GetLabel("gamePoint/Label");
        communityPoint = GetLabel("communityPoint/Label");
        pvpPoint = GetLabel("pvpPoint/Label");


        LanguageManager LanguageManager = GameDataManager.Instance.m_LanguageControl;
        GetLabel("communityPoint/pointLabel").text = LanguageManager.XMLGetText("Form_PointShop1");
        GetLabel("gamePoint/pointLabel").text = LanguageManager.XMLGetText("Form_PointShop2");
        GetLabel("pvpPoint/pointLabel").text = LanguageManager.XMLGetText("Form_PointShop3");

        switch (type)
        {
            case ShopType.GamePointShop:
                GetLabel("Title/Label").text = LanguageManager.XMLGetText("Form_PointShop4");
                GetLabel("SubTitle/Label").text = LanguageManager.XMLGetText("Form_PointShop7");
                break;
            case ShopType.CommunityShop:
                GetLabel("Title/Label").text = LanguageManager.XMLGetText("Form_PointShop5");
                GetLabel("SubTitle/Label").text = LanguageManager.XMLGetText("Form_PointShop8");
                break;
            case ShopType.PvpShop:
                GetLabel("Title/Label").text = LanguageManager.XMLGetText("Form_PointShop6");
                GetLabel("SubTitle/Label").text = LanguageManager.XMLGetText("Form_PointShop9");
                break;
        }
        GetLabel("bt_Refresh/Label").text = LanguageManager.XMLGetText("Form_PointShop10");
    }

    /// <summary>
    /// 버튼들 초기화~~
    /// </summary>
    private void ButtonInit()
    {
        this.bt_Close.ButtonClicked += CloseButtonClicked;
        this.bt_Refresh.ButtonClicked += bt_Refresh_ButtonClicked;

        for (int i = 0; i < gameObjectList.Count; i++)
        {
            gameObjectList[i].GetComponent<MIButton>().ButtonClicked += ItemButtonClicked;
        }
    }

    /// <summary>
    /// 새로 고침 버튼!!~!~
    /// </summary>
    /// <param name="e"></param>
    /// <param name="addArg"></param>
    private void bt_Refresh_ButtonClicked(PritaDor.ButtonClickEventArgs e, object addArg)
    {
        // OK refetches the list for the current shopType and finishes the refresh click; Cancel
        // finishes it and closes the dialog. Until one of them is pressed, the refresh click stays
        // unfinished.
        Form_MessageBox fm = MIPopup.Show_MessageBox("갱신하시겠습니까?", "Notice", true);
        fm.Button_OK.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object ee)
        {
            GetPointShopItemList(shopType);
            e.Button.ClickFinish();           
        };

        fm.Button_Cancel.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object ee)
        {
            e.Button.ClickFinish();
            fm.Close();
        };
    }
    /// <summary>
    /// 닫기 버튼..
    /// </summary>
    protected virtual void CloseButtonClicked(PritaDor.ButtonClickEventArgs arg, object obj)
    {
        Close();
        arg.Button.ClickFinish();
    }
    /// <summary>
    /// 상점 아이템 버튼들!~!~
    /// </summary>
    protected virtual void ItemButtonClicked(PritaDor.ButtonClickEventArgs arg, object obj)
    {
        // The item button's name doubles as the ItemList index, e.g. a button named "2" buys
        // ItemList[2]; a name that is not an integer makes int.Parse throw when OK is pressed.
        Form_MessageBox MessageBox = MIPopup.Show_MessageBox("아이템을 구매? " + arg.Button.name, "Notice", true);
        MessageBox.Button_OK.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg1, object obj1)
        {
            ItemBuy(int.Parse(arg.Button.name));
            arg.Button.ClickFinish();
        };

        MessageBox.Button_Cancel.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg1, object obj1)
        {
            arg.Button.ClickFinish();
        };
    }

    /// <summary>
    /// 아이템 구매!~!~!
    /// </summary>
    /// <param name="ItemIndex"></param>
    private void ItemBuy(int ItemIndex)
    {
        ItemInfo itemInfo;
        itemInfo = new ItemInfo();
        // The fresh struct is overwritten at once by the list entry; an index outside ItemList
        // throws.
        itemInfo = ItemList[ItemIndex];

        Dictionary<string, string> LoginConfirmData = new Dictionary<string, string>();
        // Only the item code is sent; the reply is cast to JSON but not otherwise used.
        LoginConfirmData.Add("ItemCode", itemInfo.ItemCodeName);

        MINetworkUtil.Instance.WebConnect("/Login/LoginConfirm", LoginConfirmData, delegate(PritaDor.ResultEventArgs arg, object obj)
        {
            if (arg.Result)
            {
                JSONObject retJson = (JSONObject)obj;
            }
            else
            {
            }
        });
    }

    /// <summary>
    /// 상점 아이템 초기 셋팅및 데이터 얻기!~!~
    /// </summary>
    /// <param name="type"></param>
    private void GetPointShopItemList(ShopType type)
    {
        // Clearing first keeps ItemList indexes aligned with slot indexes 0 to 4 after each
        // refetch.
        if (ItemList.Count !=0) ItemList.Clear(); //기존에 아이템이 있으면 없애고 다시 가져옴.

        Dictionary<string, string> PointShopItemData = new Dictionary<string, string>();
        // The enum name is sent, e.g. ShopType.PvpShop becomes "PvpShop".
        PointShopItemData.Add("ShopType",type.ToString());

        MINetworkUtil.Instance.WebConnect("/Login/LoginConfirm", PointShopItemData, delegate(PritaDor.ResultEventArgs arg, object obj)
        {
            if (arg.Result)
            {
                JSONObject retJson = (JSONObject)obj;
                // The point labels, the refresh price and the five slots are filled with fixed
                // values; retJson is not read.
                SetGamePoint(100);
                SetCommunityPoint(100);
                SetPvpPoint(100);
                SetRefreshPrice(5);

                // One struct is reused for every slot, which works because Add stores a copy of
                // the value type.
                ItemInfo ItemInfo;
                ItemInfo = new ItemInfo();
                for (int i = 0; i < 5; i++)
                {
                    ItemInfo.ItemCodeName = "1";
                    ItemInfo.ItemImageName = "1";
                    ItemInfo.itemName = "1";
                    ItemInfo.ItemPrice = 1;

                    gameObjectList[i].transform.FindChild("ItemName").GetComponent<UILabel>().text = "1";
                    gameObjectList[i].transform.FindChild("ItemPrice").GetComponent<UILabel>().text = "1";
                    ItemList.Add(ItemInfo);
                }
                // Stopping by name first keeps a single countdown running; string-based
                // StopCoroutine only stops coroutines started by name, which is how this one is
                // started.
                StopCoroutine("CheckGenTime");
                // The start time passed in is the local clock shifted by m_iTimeDefference
                // seconds, the same shift CheckGenTime applies when it measures elapsed time.
                StartCoroutine("CheckGenTime", DateTime.Now.AddSeconds(GameDataManager.Instance.m_iTimeDefference));
            }
            else
            {
            }
        });
    }

    /// <summary>
    /// 타이머 돌리는 부분
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    private IEnumerator CheckGenTime(DateTime datetime)
    {
        // The refresh button stays hidden for the whole countdown.
        bt_Refresh.gameObject.SetActive(false);

        TimeSpan time = DateTime.Now.AddSeconds(GameDataManager.Instance.m_iTimeDefference) - datetime;
        // Remaining seconds are the configured HEART_REFRESH_TIME minus the time elapsed since the
        // start; HEART_REFRESH_TIME must parse as an integer.
        int RefreshTime = int.Parse(GameDataManager.Instance.GameConfig.HEART_REFRESH_TIME) - (int)time.TotalSeconds;
        while (true)
        {
            // Shown as minutes and seconds, each padded to two digits, e.g. 125 seconds gives
            // "02:05".
            TimeLabel.text = (RefreshTime / 60).ToString().PadLeft(2, '0') + ":" + (RefreshTime % 60).ToString().PadLeft(2, '0');

            if (RefreshTime <= 0)
            {
                // At zero the list is fetched again, and a successful fetch restarts this
                // countdown from the full period.
                GetPointShopItemList(shopType);
                break;
            }
            RefreshTime -= 1;
            yield return new WaitForSeconds(1.0f);
        }
    }

    private void SetGamePoint(int point)
    {
        // NGUI color markup colors only the number, then "/1000" follows, e.g. 100 shows as
        // 100/1000.
        gamePoint.text = "[00ff00]" + point.ToString()+"[-]/1000";
    }

    private void SetCommunityPoint(int point)
    {
        communityPoint.text = "[00ff00]" + point.ToString() + "[-]/1000";
    }

    private void SetPvpPoint(int point)
    {
        pvpPoint.text = "[00ff00]" + point.ToString() + "[-]/1000";
    }

    private void SetRefreshPrice(int price)
    {
        TimeRefreshPrice.text = price.ToString();
    }

}
