/*
 * Loads the shop's product, cash-product, option and grade tables from XML resources into
 * GameDataManager's lists, and carries out purchases against the player's stored currency. In-game
 * purchases go through HasEnoughCurrency, which both checks and deducts the price, before BuyItem
 * or BuyShopBox grants gold, hearts, keys, units or box contents. Box draws come from a static map
 * of box code to Box that InitBox builds lazily. Real-money purchases arrive as SDK callbacks that
 * map a store product ID to a cash ID and dispatch it through BuyCashSuccessFromSL, which grants
 * the reward and refreshes whichever lobby forms are open. Load must run before the purchase
 * methods, since several of them look products up in the lists it fills.
 */
#region

using System;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public class ShopTable : BaseTable
{
    /// <summary>
    /// Five fixed unit codes; PickUpBox hands out one of them at random for the player's first
    /// IBOX1002 box instead of a normal draw.
    /// </summary>
    private readonly string[] FirstNormalBoxArray = {"U0000007", "U0000107", "U0000206", "U0000307", "U0000409"};

    /// <summary>
    /// Same role as FirstNormalBoxArray, for the player's first IBOX1003 box.
    /// </summary>
    private readonly string[] FirstPremiumBoxArray =
    {"U000A009", "U000A111", "U000A210", "U000A308", "U000A405"};

    // shopItemInfo List
    private List<gStruct.ItemInfo> shopItemList = new List<gStruct.ItemInfo>();

    /// <summary>
    /// tableName is set before registering because RegisterTable is given that name as the key
    /// under which SLDatabase knows this table.
    /// </summary>
    public ShopTable()
    {
        tableName = "TB_ShopInfo";

        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    /// <summary>
    /// Static, so every ShopTable instance shares one map; it stays null until InitBox first runs.
    /// </summary>
    private static Dictionary<string, Box> _Boxes = null;

    public override void WriteDefaultData()
    {
        base.WriteDefaultData();
    }

    /// <summary>
    /// Runs the base load, then parses five XML resources in turn. Each parser appends to
    /// GameDataManager lists, so the purchase methods below expect this to have run first.
    /// </summary>
    public override void Load()
    {
        base.Load();
        SetShopItemInfo();
        SetCashProductInfo();
        SetSpecialCashProductInfo();
        SetBaseOption();
        SetGradeInfo();
    }

    // sellProduct.xml 읽기
    private void SetShopItemInfo()
    {
        // Resources.Load returns the asset under Resources/Xml, and its text is handed to the
        // parser; the same three-step load opens every parser in this class.
        var sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_SellProduct").ToString());
        SecurityElement xmlData = sp.ToXml();

        // Each child of the XML root is one product, and each of its children is one field whose
        // tag names the struct member. Tags not listed in the switch are ignored, and a missing
        // tag leaves that member at its default.
        foreach (SecurityElement itemE in xmlData.Children)
        {
            var itemInfo = new gStruct.ItemInfo();

            foreach (SecurityElement attrE in itemE.Children)
            {
                switch (attrE.Tag)
                {
                    case "itemPrice":
                        // int.Parse throws FormatException on non-numeric text, which stops the
                        // whole load at that product.
                        itemInfo.itemPrice = int.Parse(attrE.Text);
                        break;
                    case "sItemName":
                        itemInfo.sItemName = attrE.Text;
                        break;
                    case "sShopItemCode":
                        itemInfo.sShopItemCode = attrE.Text;
                        break;
                    case "sDescription":
                        itemInfo.sDescription = attrE.Text;
                        break;
                    case "sProductType":
                        itemInfo.sProductType = attrE.Text;
                        break;
                    case "sMoneyType":
                        itemInfo.sMoneyType = attrE.Text;
                        break;
                    case "sETC":
                        itemInfo.sETC = attrE.Text;
                        break;

                    case "sVersion":
                        itemInfo.sVersion = attrE.Text;
                        break;
                }
            }
            // Routes the product to a per-type list by sProductType. Types not listed here,
            // including the KEY type that BuyItem handles, go only into shopItemList.
            switch (itemInfo.sProductType)
            {
                case "INGAME":
                    GameDataManager.Instance.IngameItemInfoList.Add(itemInfo);
                    break;
                case "BUFF":
                    GameDataManager.Instance.BuffItemInfoList.Add(itemInfo);
                    break;
                case "GOLD":
                    GameDataManager.Instance.GoldItemInfoList.Add(itemInfo);
                    break;
                case "HEART":
                    GameDataManager.Instance.HeartItemInfoList.Add(itemInfo);
                    break;
                case "BOX":
                    GameDataManager.Instance.BoxItemInfoList.Add(itemInfo);
                    break;
                case "BOXLIST":
                    GameDataManager.Instance.BoxListInfoList.Add(itemInfo);
                    break;
            }
            // Every parsed product, whatever its type, is kept here for HandleShopItem's lookup by
            // sShopItemCode.
            shopItemList.Add(itemInfo);
        }
    }

    /// <summary>
    /// Same parsing scheme as SetShopItemInfo, for real-money products; BuyCashSuccessFromSL and
    /// PayFailureEvent later find these by sCashID to read iCashAmount.
    /// </summary>
    private void SetCashProductInfo()
    {
        var sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_CashProduct").ToString());
        SecurityElement xmlData = sp.ToXml();

        foreach (SecurityElement itemE in xmlData.Children)
        {
            var itemInfo = new gStruct.CashProductInfo();

            foreach (SecurityElement attrE in itemE.Children)
            {
                switch (attrE.Tag)
                {
                    case "ID":
                        itemInfo.ID = int.Parse(attrE.Text);
                        break;
                    case "iCashPrice":
                        // Price is parsed as float, unlike the integer in-game prices; float.Parse
                        // uses the current culture, so the decimal separator in the XML must match
                        // it.
                        itemInfo.iCashPrice = float.Parse(attrE.Text);
                        break;
                    case "iCashAmount":
                        itemInfo.iCashAmount = int.Parse(attrE.Text);
                        break;
                    case "sCashID":
                        itemInfo.sCashID = attrE.Text;
                        break;
                    case "sDisplayName":
                        itemInfo.sDisplayName = attrE.Text;
                        break;
                    case "sInAppID_GooglePlay":
                        itemInfo.sInAppID_GooglePlay = attrE.Text;
                        break;
                    case "sInAppID_ChinaMobile":
                        itemInfo.sInAppID_ChinaMobile = attrE.Text;
                        break;
                    case "sInAppID_IOS":
                        itemInfo.sInAppID_IOS = attrE.Text;
                        break;
                    case "sInAppID_ChinaUnicom":
                        // The XML tag and the struct member differ in name here: the tag
                        // sInAppID_ChinaUnicom fills sInAppID_Unicom.
                        itemInfo.sInAppID_Unicom = attrE.Text;
                        break;
                    case "sInAppID_ChinaTelecom":
                        itemInfo.sInAppID_ChinaTelecom = attrE.Text;
                        break;
                    case "sInAppID_Offline":
                        itemInfo.sInAppID_Offline = attrE.Text;
                        break;
                }
            }
            // Cash products are not split by type; each goes into one list.
            GameDataManager.Instance.CashProductInfoList.Add(itemInfo);
        }
    }

    /// <summary>
    /// Reads the special products, with the same tag set as SetCashProductInfo, into a separate
    /// list; SendToIAPResultFromSL checks that list to tell special purchases from normal ones.
    /// </summary>
    private void SetSpecialCashProductInfo()
    {
        var sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_CashSpecial").ToString());
        SecurityElement xmlData = sp.ToXml();

        foreach (SecurityElement itemE in xmlData.Children)
        {
            var itemInfo = new gStruct.CashProductInfo();

            foreach (SecurityElement attrE in itemE.Children)
            {
                switch (attrE.Tag)
                {
                    case "ID":
                        itemInfo.ID = int.Parse(attrE.Text);
                        break;
                    case "iCashPrice":
                        itemInfo.iCashPrice = float.Parse(attrE.Text);
                        break;
                    case "iCashAmount":
                        itemInfo.iCashAmount = int.Parse(attrE.Text);
                        break;
                    case "sCashID":
                        itemInfo.sCashID = attrE.Text;
                        break;
                    case "sDisplayName":
                        itemInfo.sDisplayName = attrE.Text;
                        break;
                    case "sInAppID_GooglePlay":
                        itemInfo.sInAppID_GooglePlay = attrE.Text;
                        break;
                    case "sInAppID_ChinaMobile":
                        itemInfo.sInAppID_ChinaMobile = attrE.Text;
                        break;
                    case "sInAppID_IOS":
                        itemInfo.sInAppID_IOS = attrE.Text;
                        break;
                    case "sInAppID_ChinaUnicom":
                        itemInfo.sInAppID_Unicom = attrE.Text;
                        break;
                    case "sInAppID_ChinaTelecom":
                        itemInfo.sInAppID_ChinaTelecom = attrE.Text;
                        break;
                    case "sInAppID_Offline":
                        itemInfo.sInAppID_Offline = attrE.Text;
                        break;
                }
            }
            GameDataManager.Instance.SpecialCashProductInfoList.Add(itemInfo);
        }
    }

    /// <summary>
    /// Loads pairs of option code and description; no other fields are read.
    /// </summary>
    private void SetBaseOption()
    {
        var sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_BaseOption").ToString());
        SecurityElement xmlData = sp.ToXml();

        foreach (SecurityElement itemE in xmlData.Children)
        {
            var itemInfo = new gStruct.BaseOption();

            foreach (SecurityElement attrE in itemE.Children)
            {
                switch (attrE.Tag)
                {
                    case "sOptionCode":
                        itemInfo.sOptionCode = attrE.Text;
                        break;
                    case "sOptionDesc":
                        itemInfo.sOptionDesc = attrE.Text;
                        break;
                }
            }
            GameDataManager.Instance.BaseOptionList.Add(itemInfo);
        }
    }

    /// <summary>
    /// Loads grade rows. Every field is an integer, so any non-numeric value stops the load with a
    /// FormatException.
    /// </summary>
    private void SetGradeInfo()
    {
        var sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_GradeTable").ToString());
        SecurityElement xmlData = sp.ToXml();

        foreach (SecurityElement itemE in xmlData.Children)
        {
            var itemInfo = new gStruct.GradeTable();

            foreach (SecurityElement attrE in itemE.Children)
            {
                switch (attrE.Tag)
                {
                    case "iGrade":
                        itemInfo.iGrade = int.Parse(attrE.Text);
                        break;
                    case "iLevel":
                        itemInfo.iLevel = int.Parse(attrE.Text);
                        break;
                    case "iGoldForNextCombine":
                        itemInfo.iGoldForNextCombine = int.Parse(attrE.Text);
                        break;
                    case "iCombineChance":
                        itemInfo.iCombineChance = int.Parse(attrE.Text);
                        break;
                    case "iNeedForEvolution":
                        itemInfo.iNeedForEvolution = int.Parse(attrE.Text);
                        break;
                    case "iGoldForNextEvolution":
                        itemInfo.iGoldForNextEvolution = int.Parse(attrE.Text);
                        break;
                    case "iFailureBonus":
                        itemInfo.iFailureBonus = int.Parse(attrE.Text);
                        break;
                }
            }
            GameDataManager.Instance.GradeTableList.Add(itemInfo);
        }
    }

    /// <summary>
    /// Charges the item's price through HasEnoughCurrency and, when that succeeds, adds sETC units
    /// of the matching resource; returns whether the charge went through.
    /// </summary>
    public bool BuyItem(gStruct.ItemInfo itemInfo)
    {
        // This event call runs before the currency check and parses sETC, so every product passed
        // here needs an integer sETC.
        gFunction.UMEventItem(gConstant.UMEventType.BUY_SUCCESS, itemInfo.sProductType,
            int.Parse(itemInfo.sETC));

        Debug.Log("购买商品: " + itemInfo.sItemName);
        bool bHasEnoughCurrency = HasEnoughCurrency(ref itemInfo);

        if (bHasEnoughCurrency)
        {
            // Only GOLD, HEART and KEY grant anything here; other product types are charged and
            // nothing more happens in this method.
            switch (itemInfo.sProductType)
            {
                case "GOLD":
                    // For GOLD, sETC is the amount of game money added; for example, sETC "500"
                    // adds 500.
                    MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true, int.Parse(itemInfo.sETC));
                    break;
                case "HEART":
                    // Hearts are read, incremented and written back as text through SetUserInfo;
                    // for example, 3 stored plus sETC "5" stores "8".
                    var iHeart = MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iHeart");
                    iHeart += int.Parse(itemInfo.sETC);
                    MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart", iHeart.ToString());
                    break;
                case "KEY":
                    // KEY products are stored under the iHeart2 field.
                    var iKey = MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iHeart2");
                    iKey += int.Parse(itemInfo.sETC);
                    MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart2", iKey.ToString());
                    break;
            }
        }
        return bHasEnoughCurrency;
    }


    /// <summary>
    /// Charges the price, then draws one code for BOX or eleven for BOXLIST and grants each;
    /// boxItems and itemCount are written back for the caller to show.
    /// </summary>
    public bool BuyShopBox(bool bList, gStruct.ItemInfo itemInfo, ref string boxItems, ref int itemCount)
    {
        bool bHasEnoughCurrency = HasEnoughCurrency(ref itemInfo);

        // On a failed charge nothing is drawn, and boxItems and itemCount keep the caller's
        // values.
        if (!bHasEnoughCurrency)
        {
            return bHasEnoughCurrency;
        }

        switch (itemInfo.sProductType)
        {
            case "BOX":
                boxItems = PickUpBox(itemInfo.sETC);
                // A code starting with 'U' is treated as a unit and added once; any other code is
                // an inventory item granted in a random quantity.
                if (boxItems[0] == 'U')
                {
                    MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(boxItems);
                }
                else
                {
                    var iMaxBoxCount = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("SHOP_PIECE_MAX_COUNT", 3);

                    // Random.Range with int arguments excludes the upper bound, so adding 1 makes
                    // the maximum reachable: with the default of 3, itemCount is 1, 2 or 3.
                    itemCount = Random.Range(1, iMaxBoxCount + 1);
                    MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(boxItems, true, itemCount);
                }

                // The quest event fires once per purchase, not once per drawn item.
                MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00041", 1);
                break;

            case "BOXLIST":
                // Draws eleven codes in one call; the count is fixed here whatever the product.
                var list = PickUpBoxList(itemInfo.sETC, 11);
                foreach (var boxItem in list)
                {
                    // Builds a comma-separated list appended to whatever boxItems already held, so
                    // the caller passes an empty or null string; for example, draws "U0000007"
                    // then "IBOX0017" yield "U0000007,IBOX0017".
                    if (!string.IsNullOrEmpty(boxItems))
                    {
                        boxItems += ",";
                    }
                    boxItems += boxItem;

                    if (boxItem[0] == 'U')
                    {
                        MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(boxItem);
                    }
                    else
                    {
                        int iMaxBoxCount = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("SHOP_PIECE_MAX_COUNT", 3);
                        // Each non-unit draw gets its own random quantity; itemCount is
                        // overwritten each time, so the caller sees only the quantity of the last
                        // such draw.
                        itemCount = Random.Range(1, iMaxBoxCount + 1);
                        MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(boxItem, true, itemCount);
                    }
                }

                MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00041", 1);
                break;
        }
        // Reaching here means the charge succeeded; product types other than BOX and BOXLIST are
        // charged without a draw.
        return bHasEnoughCurrency;
    }

    // 구매하려는 품목 가격 정보 체크하여 구매 여부 결정 
    private bool HasEnoughCurrency(ref gStruct.ItemInfo itemInfo)
    {
        // Checks and pays in one step: when the balance covers itemPrice, the price is deducted
        // before returning true. Any sMoneyType other than GOLD or CASH returns false with nothing
        // charged, and a null sMoneyType throws on Equals.
        var bHasEnoughCurrency = false;
        if (itemInfo.sMoneyType.Equals("GOLD"))
        {
            // 구매하려는 품목 가격보다 소지하고 있는 인게임골드가 많으면 구매 
            if (MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughMoney(itemInfo.itemPrice))
            {
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, itemInfo.itemPrice);
                bHasEnoughCurrency = true;
            }
        }
        else if (itemInfo.sMoneyType.Equals("CASH"))
        {
            // CASH uses the separate cash balance, with the same check-then-deduct order as gold.
            if (MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughCash(itemInfo.itemPrice))
            {
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false, itemInfo.itemPrice);
                bHasEnoughCurrency = true;
            }
        }
        return bHasEnoughCurrency;
    }

    /// <summary>
    /// Gives a fixed result instead of a random draw: with bList, four fixed codes are written to
    /// boxItems and each is added through tbUnit.AddUnitInfo; otherwise boxItems becomes
    /// "code,count" text and ten of IBOX0017 go to the inventory.
    /// </summary>
    private void GetItemFromBox11(bool bList, ref string boxItems)
    {
        if (bList)
        {
            boxItems = "IBOX0017,IBOX0018,IBOX0019,IBOX0020";
            var itemArray = TwFunc.GetKVFromText(boxItems, ",");
            foreach (var item in itemArray)
            {
                MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(item);
            }
        }
        else
        {
            boxItems = "IBOX0017,10";
            MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo("IBOX0017", true, 10);
        }
    }

    /// <summary>
    /// Same two shapes as GetItemFromBox11 with unit codes; without bList a single unit is added,
    /// and boxItems records it with a count of 1.
    /// </summary>
    private void GetItemFromBox12(bool bList, ref string boxItems)
    {
        if (bList)
        {
            boxItems = "U0000901,U0000902,U0000903,U0000904";
            var itemArray = TwFunc.GetKVFromText(boxItems, ",");
            foreach (var item in itemArray)
            {
                MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(item);
            }
        }
        else
        {
            boxItems = "UE000046,1";
            MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo("UE000046");
        }
    }

    /// <summary>
    /// Builds the shared box map once from BaseItemInfoList: BOX_ITEM entries become item boxes and
    /// BOX_UNIT entries unit boxes. Dictionary.Add throws on a repeated key, so item codes must be
    /// unique across both types.
    /// </summary>
    public void InitBox()
    {
        // Once the map exists, even when empty, it is never rebuilt, so the first call must come
        // after BaseItemInfoList is loaded.
        if (_Boxes == null)
        {
            _Boxes = new Dictionary<string, Box>();

            List<gStruct.BaseItemInfo> itemBoxInfoList = GameDataManager.Instance.BaseItemInfoList.FindAll(
                delegate(gStruct.BaseItemInfo info) { return info.sItemType == "BOX_ITEM"; });
            foreach (gStruct.BaseItemInfo itemBoxInfo in itemBoxInfoList)
            {
                _Boxes.Add(itemBoxInfo.sItemCode, new Box(itemBoxInfo.sItemCode, "ITEM"));
            }

            List<gStruct.BaseItemInfo> unitBoxInfoList = GameDataManager.Instance.BaseItemInfoList.FindAll(
                delegate(gStruct.BaseItemInfo info) { return info.sItemType == "BOX_UNIT"; });
            foreach (gStruct.BaseItemInfo unitBoxInfo in unitBoxInfoList)
            {
                _Boxes.Add(unitBoxInfo.sItemCode, new Box(unitBoxInfo.sItemCode, "UNIT"));
            }
        }
    }

    /// <summary>
    /// Returns one drawn code for boxCode. The player's first normal or first premium box is served
    /// from a fixed five-code array; every other draw comes from that box's own Pickup.
    /// </summary>
    public string PickUpBox(string boxCode)
    {
        InitBox();

        string pickUpbox = string.Empty;

        // if first normal box
        if (boxCode.Equals("IBOX1002") && GameDataManager.Instance.m_bFirstNormalBox)
        {
            // 랜덤하게 뽑는다
            int pickValue = Random.Range(0, 5);
            if (pickValue >= 5)
            {
                pickValue = 4;
            }
            // pickValue runs from 0 to 4 and indexes one of the five codes.
            pickUpbox = FirstNormalBoxArray[pickValue];
            // Clears the first-box flag in storage, then reloads the in-memory flag from the
            // stored value, so later calls take the normal draw.
            MonoSingleton<SLDatabase>.Instance.tbAttendance.SetValue("FirstNormalBox", false);
            GameDataManager.Instance.m_bFirstNormalBox =
                bool.Parse(MonoSingleton<SLDatabase>.Instance.tbAttendance.GetValue("FirstNormalBox"));
        }
        else if (boxCode.Equals("IBOX1003") && GameDataManager.Instance.m_bFirstPremiumBox)
        {
            // 랜덤하게 뽑는다
            int pickValue = Random.Range(0, 5);
            if (pickValue >= 5)
            {
                pickValue = 4;
            }
            pickUpbox = FirstPremiumBoxArray[pickValue];
            // Same clearing and reload as the normal-box branch, for the premium flag.
            MonoSingleton<SLDatabase>.Instance.tbAttendance.SetValue("FirstPremiumBox", false);
            GameDataManager.Instance.m_bFirstPremiumBox =
                bool.Parse(MonoSingleton<SLDatabase>.Instance.tbAttendance.GetValue("FirstPremiumBox"));
        }
        else
        {
            // Takes the first code of a one-item draw; a boxCode missing from the map throws
            // KeyNotFoundException.
            pickUpbox = _Boxes[boxCode].Pickup(1)[0];
        }

        return pickUpbox;
    }

    /// <summary>
    /// Draws pickCount codes at once from the named box; unlike PickUpBox, there is no first-box
    /// case.
    /// </summary>
    public List<string> PickUpBoxList(string boxCode, int pickCount)
    {
        InitBox();

        List<string> pickUpboxlist = _Boxes[boxCode].Pickup(pickCount);
        return pickUpboxlist;
    }

    /// <summary>
    /// Counts are kept in this table's own key-value data, keyed by the shop item code.
    /// </summary>
    public int GetShopItemCount(string itemCode)
    {
        return GetInt(itemCode);
    }

    /// <summary>
    /// Adds optCount to the stored count when optType is true; otherwise subtracts it with a floor
    /// at zero. Example: stored 2, remove 5 gives 0 rather than -3.
    /// </summary>
    public void HandleShopItem(string itemCode, bool optType, int optCount = 1)
    {
        gStruct.ItemInfo itemInfo = default;
        itemInfo = shopItemList.Find(
            delegate(gStruct.ItemInfo info) { return info.sShopItemCode == itemCode; }
            );
        if (optType)
        {
            SetValue(itemCode, GetInt(itemCode) + optCount);
        }
        else
        {
            var itemCount = GetInt(itemCode);
            if (itemCount >= optCount)
            {
                SetValue(itemCode, itemCount - optCount);
            }
            else
            {
                SetValue(itemCode, 0);
            }
        }
        // Saves after every change, so each call persists at once.
        Save();
    }

    /// <summary>
    /// Pays the recurring reward: once the distance from dtPensionCreated reaches 30 the pension is
    /// ended; before that, a positive distance from dtLastPension sends 20 cash and resets that
    /// date.
    /// </summary>
    public void CheckPension()
    {
        // Runs only when a creation date is present; the stored text is parsed with
        // DateTime.Parse, so it must be a parseable date.
        if (null != GameDataManager.Instance.UserInfo.dtPensionCreated)
        {
            LanguageManager languageControl = GameDataManager.Instance.m_LanguageControl;
            int iRemainedDays = TwFunc.CheckDateDistance(DateTime.Now,
                DateTime.Parse(GameDataManager.Instance.UserInfo.dtPensionCreated));
            // 구매후 30일이 지났으면
            // 구매만료 처리
            if (iRemainedDays >= 30)
            {
                // Ends the pension by writing "NULL" over its creation date.
                MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtPensionCreated", "NULL");
            }
            else
            {
                // 기간내라면, 오늘 지급받았는지 체크
                var timeDis = TwFunc.CheckDateDistance(DateTime.Now,
                    DateTime.Parse(GameDataManager.Instance.UserInfo.dtLastPension));
                // A positive distance since the last payout sends 20 cash as a system message and
                // moves dtLastPension to today.
                if (timeDis > 0)
                {
                    MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", languageControl.XMLGetText("LOGIN_4"),
                        string.Format(languageControl.XMLGetText("LOGIN_5"), 20)
                        , 20, DateTime.Now, false);
                    // Stores midnight of today, so the next distance is measured from the start of
                    // this day, not from the time of this call.
                    var curTime = DateTime.Now;
                    MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtLastPension",
                        new DateTime(curTime.Year, curTime.Month, curTime.Day, 0, 0, 0)
                            .ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
        }
    }

    /// <summary>
    /// Grants the reward for a completed real-money purchase, chosen by cash ID, and refreshes any
    /// open form it affects. It returns true for every ID, including unknown ones, which grant
    /// nothing.
    /// </summary>
    public bool BuyCashSuccessFromSL(string cashID)
    {
        LanguageManager languageControl = GameDataManager.Instance.m_LanguageControl;
        // S20 gives 20 cash by message and sets both pension dates to today's midnight;
        // CheckPensionRemained then sets 29 remaining days for the lobby display.
        if (cashID == "S20")
        {
            gFunction.UMEventReport(gConstant.UMEventType.BUY_SUCCESS, "SpecialBox", 0);

            MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", languageControl.XMLGetText("SHOP_8"),
                string.Format(languageControl.XMLGetText("SHOP_9"), 20), 20, System.DateTime.Now, false);

            //월정액 지급 인터페이스 처리를 위해 현재시간을 넣어둔다....
            DateTime today = DateTime.Now;
            DateTime TodayDate = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("dtLastPension", TodayDate.ToString("yyyy-MM-dd HH:mm:ss"));
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("dtPensionCreated", TodayDate.ToString("yyyy-MM-dd HH:mm:ss"));
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo(); // 저장.
            CheckPensionRemained();
        }
        else if (cashID == "S80")
        {
            gFunction.UMEventReport(gConstant.UMEventType.BUY_SUCCESS, "SpecialBlock", 0);

            // Opens the multi-slot for seven days from now; for example, a purchase at noon on day
            // 1 expires at noon on day 8.
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("dtMultislotExpire", DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"));
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("bOpenMultislot", true);
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo(); // 저장.
            CheckMultiSlot();
        }
        else if (cashID == "P1")
        {
            gFunction.UMEventReport(gConstant.UMEventType.BUY_SUCCESS, "MenuPakage", 1);

            // P1 sends two system messages, 10 cash and 10000 gold, then records the purchase time
            // before refreshing the package form.
            MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", string.Format(languageControl.XMLGetText("SHOP_13"), 1),
                string.Format(languageControl.XMLGetText("SHOP_17"), 10), 10, System.DateTime.Now, false);

            MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Gold("System", string.Format(languageControl.XMLGetText("SHOP_14"), 1),
                string.Format(languageControl.XMLGetText("SHOP_18"), 10000), 10000, System.DateTime.Now, false);

            // 플래그 없애고 시간 저장 - dtBuyPakage1
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtBuyPackage1", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            CheckPakageChinaState();
        }
        else if (cashID == "P2")
        {
            gFunction.UMEventReport(gConstant.UMEventType.BUY_SUCCESS, "MenuPakage", 2);

            MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Gold("System", string.Format(languageControl.XMLGetText("SHOP_14"), 2),
                string.Format(languageControl.XMLGetText("SHOP_18"), 10000), 10000, System.DateTime.Now, false);

            // P2 gives 10000 gold by message and, like S80, a seven-day multi-slot; the values are
            // written together by SetUserInfo().
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("dtBuyPackage2", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("dtMultislotExpire", DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"));
            MonoSingleton<SLDatabase>.Instance.tbUser.SetValue("bOpenMultislot", "True");
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo(); // 저장.
            CheckPakageChinaState();
        }
        else if (cashID == "P3")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.BUY_SUCCESS, "BLOCK");
            // Which gift handler runs depends on whether the in-game UI is showing the
            // result-block gift.
            if (GameDataManager.Instance.m_cInGameUIControl.IsResultBlockGift)
            {
                GameDataManager.Instance.m_cInGameUIControl.BuyResultBlockGiftSuccess();
            }
            else
            {
                GameDataManager.Instance.m_cInGameUIControl.BuyGiftSuccess("Block");
            }
        }
        else if (cashID == "P4")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.BUY_SUCCESS, "RESULT");
            GameDataManager.Instance.m_cInGameUIControl.BuyGiftSuccess("Result");
        }
        // 캐시 산 경우
        else if (cashID == "C10" || cashID == "C40" || cashID == "C150" || cashID == "C300")
        {
            // The diamond amount comes from the parsed cash product with this ID, so
            // CashProductInfoList must already hold it.
            var iDiamondCount =
                GameDataManager.Instance.CashProductInfoList.Find(
                    i => { return i.sCashID == cashID; }).iCashAmount;

            var bFirstBilling = bool.Parse(MonoSingleton<SLDatabase>.Instance.tbAttendance.GetValue("FirstBilling"));
            // The first purchase, when not made through the package, is doubled once, and the
            // first-billing flag is cleared in storage and in memory; for example, a product with
            // iCashAmount 40 grants 80.
            if (bFirstBilling && !Form_PakageYouMeng.BuyFromPakage)
            {
                iDiamondCount *= 2;
                MonoSingleton<SLDatabase>.Instance.tbAttendance.SetValue("FirstBilling", false);
                GameDataManager.Instance.m_bFirstBilling = false;
            }
            MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(true, iDiamondCount);


            // 최초 다이아 구매 일 떄 -> 공지..
            if (GameDataManager.Instance.UserInfo.dtLastBilling == null)
            {
                // The notice reports iDiamondCount after any doubling.
                MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", languageControl.XMLGetText("SHOP_25"),
                    string.Format(languageControl.XMLGetText("SHOP_22"), iDiamondCount), iDiamondCount,
                    DateTime.Now, false);
                	
				MonoSingleton<SLDatabase>.Instance.tbUser.SetValue ("dtLastBilling", DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
            }

            MonoSingleton<SLDatabase>.Instance.SetMainInfo();
            RefreshFirstDiamondBilling(); // 첫 충전 시 상점 form 상 이벤트 안보이게 처리

            // Both branches show the same success message; they differ only in which event call
            // reports the purchase.
            if (cashID == "C150" && gFunction.CheckPakageYouMengClose() == true)
            {
                gFunction.UMEventPakage(gConstant.UMEventType.BUY_SUCCESS, cashID);
                gFunction.ShowYouMengBuySuccessMessage(cashID, iDiamondCount);
            }
            else
            {
                gFunction.UMEventItem(gConstant.UMEventType.BUY_SUCCESS, cashID, iDiamondCount);
                gFunction.ShowYouMengBuySuccessMessage(cashID, iDiamondCount);
            }
        }
        // 열쇠 산 경우
        else if (cashID == "F30" || cashID == "F40" || cashID == "F60" || cashID == "F100" || cashID == "F120" ||
                 cashID == "F220")
        {
            // Key products add their amount to iHeart, the field BuyItem uses for HEART; for
            // example, 5 stored plus an amount of 30 stores 35.
            var iKeyCount = GameDataManager.Instance.CashProductInfoList.Find(
                i => { return i.sCashID == cashID; }).iCashAmount;
            var iHeart2 = MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iHeart") + iKeyCount;
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart", iHeart2.ToString());
            MonoSingleton<SLDatabase>.Instance.SetMainInfo();

            if (cashID == "F60" && gFunction.CheckPakageYouMengClose() == true)
            {
                gFunction.UMEventPakage(gConstant.UMEventType.BUY_SUCCESS, cashID);
                gFunction.ShowYouMengBuySuccessMessage(cashID, iKeyCount);
            }
            else
            {
                gFunction.UMEventItem(gConstant.UMEventType.BUY_SUCCESS, cashID, iKeyCount);
                gFunction.ShowYouMengBuySuccessMessage(cashID, iKeyCount);
            }
        }
        else if (cashID == "S120")
        {
            gFunction.UMEventReport(gConstant.UMEventType.BUY_SUCCESS, "TowerUpgrade", 0);

            // When the unit form is open it handles the upgrade so it can update itself; otherwise
            // the tower table applies it directly.
            Form_Unit tempForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;

            if (tempForm != null)
            {
                tempForm.BuyUpgradeTowerSuccess();
            }
            else
            {
                MonoSingleton<SLDatabase>.Instance.tbTower.BuyUpgradeTower();
            }
        }
        else if (cashID == "P5")
        {
            // P5 and P6 hand the whole grant to gFunction helpers after reporting the event.
            gFunction.UMEventPakage(gConstant.UMEventType.BUY_SUCCESS, "UNIT");

            gFunction.BuyPakageEliteUnitSuccess();
        }
        else if (cashID == "P6")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.BUY_SUCCESS, "GOLD");

            gFunction.BuyPakageGoldSuccess();
        }

        return true;
    }

    /// <summary>
    /// Handles a store purchase result. resultDic must hold productId, tradeID and purchaseToken,
    /// or the indexer throws KeyNotFoundException. The store product ID is mapped to a cash ID and
    /// granted through BuyCashSuccessFromSL, and then the lobby's shop and package forms are
    /// updated.
    /// </summary>
    public void SendToIAPResultFromSL(Dictionary<string, string> resultDic, string data)
    {
        var dicCashParameters = new Dictionary<string, string>();
        string productId = null;
        productId = GameDataManager.Instance.m_SDKControl.CashID(resultDic["productId"]);

        dicCashParameters.Add("cashID", productId);
        dicCashParameters.Add("orderID", resultDic["tradeID"]);
        dicCashParameters.Add("billingToken", resultDic["purchaseToken"]);
        dicCashParameters.Add("fullMessage", data);

        // BuyCashSuccessFromSL always returns true, so the block below runs for every result.
        bool bSucess = BuyCashSuccessFromSL(productId);
        if (bSucess)
        {
            var curScene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            var cshProductInfo = new gStruct.CashProductInfo();
            var NormalProduct = true;
            // Compares the raw store product ID, not the mapped cash ID, with each special
            // product's sCashID; any match marks the purchase as special.
            for (int i = 0; i < GameDataManager.Instance.SpecialCashProductInfoList.Count; i++)
            {
                cshProductInfo = GameDataManager.Instance.SpecialCashProductInfoList[i];
                if (cshProductInfo.sCashID == resultDic["productId"])
                {
                    NormalProduct = false;
                }
            }
            // Only a normal purchase clears the first-billing flag and refreshes the shop form's
            // first-billing display; the current scene must then be a lobby with a shop form.
            if (NormalProduct)
            {
                Debug.LogError("if 0 in");
                GameDataManager.Instance.m_bFirstBilling = false;
                (curScene.GetForm(BaseSceneControl.FormName.Shop) as Form_Shop).SetFirstBilling();
            }
            
            for (int i = 0; i < GameDataManager.Instance.SpecialCashProductInfoList.Count; i++)
            {
                cshProductInfo = GameDataManager.Instance.SpecialCashProductInfoList[i];
                if (cshProductInfo.sCashID == "S20")
                {
                    Debug.LogError("if 1 in");
                }
                else if (cshProductInfo.sCashID == "S80")
                {
                    Debug.LogError("if 2 in");
                }
            }

            var pakageForm = curScene.GetForm(BaseSceneControl.FormName.Pakage) as Form_Pakage;
            if (pakageForm != null)
            {
                pakageForm.m_bBuy = true;
                // The time of this package purchase is kept in PlayerPrefs under a key made from
                // the user ID plus "_LastBuyPakage".
                PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastBuyPakage",
                    DateTime.Now.ToString());
                pakageForm.Close();
            }

            var pakageChinaForm = curScene.GetForm(BaseSceneControl.FormName.PakageChina) as Form_PakageChina;
            if (pakageChinaForm != null)
            {
                pakageChinaForm.CheckPakageState();
            }
        }
    }

    /// <summary>
    /// Offline payment success: maps the ID and grants through BuyCashSuccessFromSL, ignoring its
    /// result.
    /// </summary>
    public void PaySuccessForResultFromSL(string offlineID)
    {
        string cashID = GameDataManager.Instance.m_SDKControl.CashID(offlineID);
        BuyCashSuccessFromSL(cashID);
    }

    /// <summary>
    /// Covers the same cash IDs as BuyCashSuccessFromSL but only reports a PAY_CANCEL event; no
    /// player data changes, and unknown IDs report nothing.
    /// </summary>
    public void PayFailureEvent(string offlineID)
    {
        string cashID = GameDataManager.Instance.m_SDKControl.CashID(offlineID);
        if (cashID == "S20")
        {
            gFunction.UMEventReport(gConstant.UMEventType.PAY_CANCEL, "SpecialBox", 0);
        }
        else if (cashID == "S80")
        {
            gFunction.UMEventReport(gConstant.UMEventType.PAY_CANCEL, "SpecialBlock", 0);
        }
        else if (cashID == "P1")
        {
            gFunction.UMEventReport(gConstant.UMEventType.PAY_CANCEL, "MenuPakage", 1);
        }
        else if (cashID == "P2")
        {
            gFunction.UMEventReport(gConstant.UMEventType.PAY_CANCEL, "MenuPakage", 2);
        }
        else if (cashID == "P3")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.PAY_CANCEL, "BLOCK");
        }
        else if (cashID == "P4")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.PAY_CANCEL, "RESULT");
        }
        else if (cashID == "C10" || cashID == "C40" || cashID == "C150" || cashID == "C300")
        {
            // Amounts are looked up the same way as on success, so the cancel event carries the
            // amount the product would have granted.
            var amount = GameDataManager.Instance.CashProductInfoList.Find(
                i => { return i.sCashID == cashID; }).iCashAmount;
            gFunction.UMEventItem(gConstant.UMEventType.PAY_CANCEL, cashID, amount);
        }
        else if (cashID == "F30" || cashID == "F40" || cashID == "F60" || cashID == "F100" || cashID == "F120" ||
                 cashID == "F220")
        {
            var amount = GameDataManager.Instance.CashProductInfoList.Find(
                i => { return i.sCashID == cashID; }).iCashAmount;
            gFunction.UMEventItem(gConstant.UMEventType.PAY_CANCEL, cashID, amount);
        }
        else if (cashID == "S120")
        {
            gFunction.UMEventReport(gConstant.UMEventType.PAY_CANCEL, "TowerUpgrade", 0);
        }
        else if (cashID == "P5")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.PAY_CANCEL, "UNIT");
        }
        else if (cashID == "P6")
        {
            gFunction.UMEventPakage(gConstant.UMEventType.PAY_CANCEL, "GOLD");
        }
    }

    /// <summary>
    /// Refreshes the shop form's first-billing display when a scene is open and its shop form
    /// exists; otherwise does nothing.
    /// </summary>
    private void RefreshFirstDiamondBilling()
    {
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            var curSkinSceneControl = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Shop) as
                Form_Shop;

            if (curSkinSceneControl != null)
            {
                curSkinSceneControl.SetFirstBilling();
            }
        }
    }

    /// <summary>
    /// Sets the remaining pension days to 29 right after purchase, then refreshes the lobby main
    /// form and its messages through the scene cast to LobbySceneControl.
    /// </summary>
    private void CheckPensionRemained()
    {
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            var curSceneControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            GameDataManager.Instance.PensionRemained = 29;
            curSceneControl.MainFormInstance.CheckSpecial();
            curSceneControl.CheckMessage(null);
        }
    }

    /// <summary>
    /// Updates the unit form's multi-slot date display when that form is open.
    /// </summary>
    private void CheckMultiSlot()
    {
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            var curSkinSceneControl = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as
                Form_Unit;

            if (curSkinSceneControl != null)
            {
                curSkinSceneControl.SetMultiSlotDate();
            }
        }
    }

    /// <summary>
    /// Refreshes the package form's state when the current lobby scene has that form open.
    /// </summary>
    private void CheckPakageChinaState()
    {
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            var curScene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            var pakageChinaForm = curScene.GetForm(BaseSceneControl.FormName.PakageChina) as Form_PakageChina;
            if (pakageChinaForm != null)
            {
                pakageChinaForm.CheckPakageState();
            }
        }
    }
}
