/*
 * Manages the player's item counts in the TB_Inventory table, where each key is an item code and
 * each value is its count, and mirrors them into GameDataManager.InventoryInfoList. Load reads the
 * item catalogue and box drop tables from XML, builds the inventory list, then runs CheckInventory
 * to merge stacks that have reached their threshold. Selling, using, receiving and removing items
 * edit the stored counts and then call SetInventoryInfo, which rebuilds the list from the table,
 * recomputes the overflow flag and saves. An item whose sEtc2 holds a number turns into one sEtc
 * item each time that many accumulate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InventoryTable : BaseTable
{
    /// <summary>
    /// Drop rows from TB_Box grouped by box code; a code with several rows collects all of them in
    /// file order.
    /// </summary>
    public Dictionary<string, List<BoxDrop>> boxDropList = new Dictionary<string, List<BoxDrop>>();

    public struct BoxDrop
    {
        public string outputCode;
        public int dropChance;
    }

    public InventoryTable()
    {
        tableName = "TB_Inventory";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    public override void WriteDefaultData()
    {
        base.WriteDefaultData();
    }

    /// <summary>
    /// Order matters here. SetInventoryInfo and CheckInventory look up catalogue entries, so
    /// SetBaseItemInfo must fill BaseItemInfoList first.
    /// </summary>
    public override void Load()
    {
        base.Load();
        SetBaseItemInfo();
        SetInventoryInfo();
        SetBoxOutputInfo();

        CheckInventory();
    }

    /// <summary>
    /// Rebuilds the list from scratch on each call. IDs run 100000, 100001 and so on in key order,
    /// so an item's ID depends on its position and can change when keys are added or removed.
    /// </summary>
    private void SetInventoryInfo()
    {
        List<gStruct.BaseItemInfo> BaseItemInfoList = GameDataManager.Instance.BaseItemInfoList;

        GameDataManager.Instance.InventoryInfoList.Clear();
        int Index = 0;
        foreach (string key in database.Keys)
        {
            gStruct.InventoryInfo Data = new gStruct.InventoryInfo();
            Data.ID = (100000+Index);
            Data.sItemCode = key;
            Data.iCount = int.Parse(database[key].ToString());

            gStruct.BaseItemInfo Item = BaseItemInfoList.Find(arg => arg.sItemCode == key);
            Data.itemPrice = Item.itemPrice;
            Data.sDescription = Item.sDescription;
            Data.sEtc = Item.sEtc;
            Data.sEtc2 = Item.sEtc2;
            Data.sItemName = Item.sItemName;
            Data.sItemType = Item.sItemType;
            Data.sMoneyType = Item.sMoneyType;
            Data.sVersion = Item.sVersion;

            ++Index;
            GameDataManager.Instance.InventoryInfoList.Add(Data);
        }

        // The stored slot count is passed through gFunction.DescriptionMD5 and parsed as a number.
        // The overflow flag is set once the number of distinct item codes reaches it, so 30 slots
        // and 30 codes gives true.
        if(int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount)) <= GameDataManager.Instance.InventoryInfoList.Count)
        {
            GameDataManager.Instance.bInvenOverflow = true;
        }
        else
        {
            GameDataManager.Instance.bInvenOverflow = false;
        }
        Save();
    }

    private void SetBaseItemInfo()
    {
        //기본 아이템 정보..
        var parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_BaseItem").ToString());
        var XmlData = parser.ToXml();

        foreach (System.Security.SecurityElement YdataInfo in XmlData.Children)
        {
            var Data = new gStruct.BaseItemInfo();
            foreach (System.Security.SecurityElement data in YdataInfo.Children)
            {
                switch (data.Tag)
                {
                    case "itemPrice":
                        Data.itemPrice = int.Parse(data.Text);
                        break;

                    case "sDescription":
                        Data.sDescription = data.Text.Replace("@N", "\r\n");
                        break;

                    case "sEtc":
                        Data.sEtc = data.Text;
                        break;

                    case "sEtc2":
                        Data.sEtc2 = data.Text;
                        break;

                    case "sItemCode":
                        Data.sItemCode = data.Text;
                        break;

                    case "sItemName":
                        Data.sItemName = data.Text;
                        break;

                    case "sItemType":
                        Data.sItemType = data.Text;
                        break;

                    case "sMoneyType":
                        Data.sMoneyType = data.Text;
                        break;

                    case "sVersion":
                        Data.sVersion = data.Text;
                        break;
                }
            }
            GameDataManager.Instance.BaseItemInfoList.Add(Data);
        }
    }

    private void SetBoxOutputInfo()
    {
        //박스 아이템 정보..
        var parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_Box").ToString());
        var XmlData = parser.ToXml();

        // Declared outside the loop, so a row without sBoxCode is filed under the previous row's
        // box code.
        string boxCode = null;

        foreach (System.Security.SecurityElement YdataInfo in XmlData.Children)
        {
            BoxDrop Data = new BoxDrop();

            foreach (System.Security.SecurityElement data in YdataInfo.Children)
            {
                switch (data.Tag)
                {
                    case "sBoxCode":
                        boxCode = data.Text;
                        break;

                    case "sOutputCode":
                        Data.outputCode = data.Text;
                        break;

                    case "iDropChance":
                        Data.dropChance = int.Parse(data.Text);
                        break;
                }
            }

            if (!boxDropList.ContainsKey(boxCode))
                boxDropList.Add(boxCode, new List<BoxDrop>());
            boxDropList[boxCode].Add(Data);
        }
    }

    /// <summary>
    /// Returns false when fewer than itemCount are held. Otherwise the list entry is removed and
    /// re-added with the lowered count, or the key is deleted when nothing is left. The player
    /// receives itemCount times the price: selling 3 at a price of 50 pays 150, and that amount is
    /// reported to quest event QST00032.
    /// </summary>
    public bool SellItem(string itemCode, int itemCount)
    {
        gStruct.InventoryInfo Item = GameDataManager.Instance.InventoryInfoList.Find(arg => arg.sItemCode == itemCode);
        if (Item.iCount >= itemCount)
        {
            GameDataManager.Instance.InventoryInfoList.Remove(Item);
            Item.iCount -= itemCount;
            if (Item.iCount > 0)
            {
                GameDataManager.Instance.InventoryInfoList.Add(Item);
                RemoveItem(itemCode, itemCount);
            }
            else
            {
                DeleteKey(itemCode);
            }

            int resultCount = itemCount * Item.itemPrice;
            MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true, resultCount);
            //퀘스트 수락 - 메서드 호출
            MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00032", resultCount);

            SetInventoryInfo();

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sells every item whose code contains "IGB". The totals are added onto whatever values the
    /// caller passes in. The quest event is raised once with the final ReceiveGold, and only if
    /// something was sold.
    /// </summary>
    public bool SellUselessItem(ref int SellCount, ref int ReceiveGold)
    {
        bool bIsUseless = false;
        List<gStruct.InventoryInfo> UselessInfoList = new List<gStruct.InventoryInfo>();

        // Iterates over a copy because matching entries are removed from the live list inside the
        // loop.
        for (int i = 0; i < GameDataManager.Instance.InventoryInfoList.Count; ++i)
        {
            UselessInfoList.Add(GameDataManager.Instance.InventoryInfoList[i]);
        }
        for (int i = 0; i < UselessInfoList.Count; ++i)
        {
            if (UselessInfoList[i].sItemCode.Contains("IGB"))
            {
                SellCount = SellCount + UselessInfoList[i].iCount;
                ReceiveGold = ReceiveGold + (UselessInfoList[i].iCount * UselessInfoList[i].itemPrice);
                bIsUseless = true;
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true, (UselessInfoList[i].iCount * UselessInfoList[i].itemPrice));
                DeleteKey(UselessInfoList[i].sItemCode);
                GameDataManager.Instance.InventoryInfoList.Remove(UselessInfoList[i]);
            }
        }
        if (bIsUseless)
        {
            SetInventoryInfo();
            MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00032", ReceiveGold);
        }
        return bIsUseless;
    }

    /// <summary>
    /// optType true adds optCount and false subtracts it. Subtracting from a code that isn't held
    /// does nothing, while adding works whether or not the key exists.
    /// </summary>
    public void HandleItemInfo(string itemCode, bool optType, int optCount)
    {
        if (HasKey(itemCode))
        {
            if (optType)//true for 획득
            {
                RecieveItem(itemCode, optCount);
            }
            else//false for 차감
            {
                RemoveItem(itemCode, optCount);
            }
        }
        else
        {
            if (optType)
            {
                RecieveItem(itemCode, optCount);
            }
        }

        SetInventoryInfo();
    }

    /// <summary>
    /// Maps five item codes to weapon slot types, and any other code leaves Type empty. Returns
    /// false when that slot has no unit (ID 0) or the unit's level is already 20 or more. Otherwise
    /// it upgrades the unit and consumes one item.
    /// </summary>
    public bool UseLevelUpUnit(string itemCode)
    {
        string Type = string.Empty;

        switch (itemCode)
        {
            case "IUSE0011":
                Type = "SWORD";
                break;

            case "IUSE0012":
                Type = "HAMMER";
                break;

            case "IUSE0013":
                Type = "BOW";
                break;

            case "IUSE0014":
                Type = "SPEAR";
                break;

            case "IUSE0015":
                Type = "MAGIC";
                break;
        }

        var unit = GameDataManager.Instance.SlotInfoList.Find(i => i.sSlotType == Type);

        if (unit.iUnitID == 0)
            return false;

        if (GameDataManager.Instance.HaveUnitInfoList.Find(ob => ob.ID == unit.iUnitID).iUnitLevel >= 20)
            return false;

        MonoSingleton<SLDatabase>.Instance.tbUnit.Upgrade(unit.iUnitID);
        UseForItem(itemCode);

        return true;
    }

    /// <summary>
    /// The required count comes from the catalogue's sEtc2 and defaults to 1. For example, with
    /// sEtc2 "5" the player must hold at least 5, and 5 are consumed. The out values report the
    /// item type, the code obtained and the amount granted.
    /// </summary>
    public bool UseOtherItem(string itemCode, ref string openType, ref string resultCode, ref int resultCount)
    {
        string sNeedCount = GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == itemCode).sEtc2;
        int iNeedCount = string.IsNullOrEmpty(sNeedCount) ? 1 : int.Parse(sNeedCount);
        if (GetInt(itemCode) < iNeedCount)
        {
            return false;
        }

        gStruct.BaseItemInfo Item = GameDataManager.Instance.BaseItemInfoList.Find(ob => ob.sItemCode == itemCode);

        openType = Item.sItemType;
        resultCount = 0;
        switch (openType)
        {
            case "BOX_GOLD":
                string rangeKey = string.Empty;

                if (itemCode == "IUSE0006")
                    rangeKey = "LOW_GOLD_POCKET_DROP_RANGE";
                else if (itemCode == "IUSE0007")
                    rangeKey = "HIGH_GOLD_POCKET_DROP_RANGE";
                else if (itemCode == "IUSE0008")
                    rangeKey = "EXTRA_GOLD_POCKET_DROP_RANGE";

                // The config value is read as "min,max" separated by a comma.
                string rangeValue = MonoSingleton<SLDatabase>.Instance.tbConfig.GetValue(rangeKey);

                string[] range = rangeValue.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                int min = int.Parse(range[0]);
                int max = int.Parse(range[1]);

                // The integer Random.Range excludes max, so a range of "100,200" grants 100 to 199
                // gold.
                resultCount = UnityEngine.Random.Range(min, max);
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true, resultCount);
                //퀘스트 수락 - 메서드 호출
                MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00032", resultCount);
                break;

            case "BOX_ITEM":
                resultCount = 1;
                resultCode = MonoSingleton<SLDatabase>.Instance.tbShop.PickUpBox(itemCode);
                // The item drawn from the box goes through RecieveItem, so merge thresholds also
                // apply to it.
                RecieveItem(resultCode, 1);
                break;

            case "BOX_UNIT":
                resultCount = 1;
                resultCode = MonoSingleton<SLDatabase>.Instance.tbShop.PickUpBox(itemCode);
                MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(resultCode);
                MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00044", 1);
                break;

            // Heart items add the catalogue's sEtc amount to iHeart or iHeart2. Other USE_ITEM
            // codes are consumed with no effect here.
            case "USE_ITEM":
                //Other
                if (itemCode == "IUSE0001" || itemCode == "IUSE0002")
                {
                    resultCount = int.Parse(Item.sEtc);
                    int heart = int.Parse(MonoSingleton<SLDatabase>.Instance.tbUser.GetValue("iHeart")) + resultCount;
                    MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart", heart.ToString());
                }
                else if (itemCode == "IUSE0010")
                {
                    resultCount = int.Parse(Item.sEtc);
                    int heart_2 = int.Parse(MonoSingleton<SLDatabase>.Instance.tbUser.GetValue("iHeart2")) + resultCount;
                    MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart2", heart_2.ToString());
                }
                break;
        }

        RemoveItem(itemCode, iNeedCount);
        if (GetInt(itemCode) <= 0) DeleteKey(itemCode);

        SetInventoryInfo();

        return true;
    }

    /// <summary>
    /// 아이템 차감
    /// </summary>
    public void RemoveItem(string itemCode, int itemCount)
    {
        // Removing at least as many as are held deletes the key instead of storing zero or a
        // negative count; for example, removing 5 when 3 are held deletes the key.
        if (GetInt(itemCode) <= itemCount)
        {
            DeleteKey(itemCode);
        }
        else
            SetValue(itemCode, GetInt(itemCode) - itemCount);
    }

    /// <summary>
    /// Merges stacks when sEtc2 is set. For example, with sEtc2 "10", holding 8 and receiving 5
    /// gives 13. The loop runs once: it leaves 3, grants one sEtc item recursively and deletes the
    /// key, since 8 ≤ 10. Then 3 is stored.
    /// </summary>
    public void RecieveItem(string itemCode, int itemCount)
    {
        gStruct.BaseItemInfo Item = GameDataManager.Instance.BaseItemInfoList.Find(arg => arg.sItemCode == itemCode);
        int resultCount = GetInt(itemCode) + itemCount;

        if (!string.IsNullOrEmpty(Item.sEtc2))
        {
            int upValue = int.Parse(Item.sEtc2);
            while (resultCount >= upValue)
            {
                resultCount -= upValue;
                RecieveItem(Item.sEtc, 1);
                RemoveItem(itemCode, upValue);
            }
        }

        // If the merged count is exactly zero, nothing is written, so the key stays deleted by
        // RemoveItem inside the loop.
        if (resultCount != 0)
            SetValue(itemCode, resultCount);
        Save();
    }

    /// <summary>
    /// Codes are collected first and received afterwards because RecieveItem edits the table while
    /// its keys would still be enumerated. Receiving 0 only triggers the merge.
    /// </summary>
    public void CheckInventory()
    {
        List<gStruct.SingleItem> ItemList = new List<gStruct.SingleItem>();
        foreach (string key in database.Keys)
        {
            gStruct.BaseItemInfo Item = GameDataManager.Instance.BaseItemInfoList.Find(arg => arg.sItemCode == key);
            if (!string.IsNullOrEmpty(Item.sEtc2))
            {
                int itemCount = GetInt(key);
                int upValue = int.Parse(Item.sEtc2);

                if (itemCount >= upValue)
                {
                    ItemList.Add(new gStruct.SingleItem(key, 0));
                }
            }
        }
        foreach (gStruct.SingleItem Item in ItemList)
        {
            RecieveItem(Item.sItemCode, Item.iItemCount);
        }
        SetInventoryInfo();
    }

    /// <summary>
    /// Sells one extra inventory slot for the configured cash amount, and refuses once the current
    /// count has reached the maximum.
    /// </summary>
    public bool OpenInventory()
    {
        int maxInvenSlotCount = int.Parse(GameDataManager.Instance.GameConfig.MAX_INVENTORYSLOT_COUNT);
        int defaultInvenSlotCount = int.Parse(GameDataManager.Instance.GameConfig.DEFAULT_INVENTORYSLOT_COUNT);
        int increaseAmount = int.Parse(GameDataManager.Instance.GameConfig.INCREASE_CASH_INVENTORYSLOT);
        int currentInvenSlotCount = MonoSingleton<SLDatabase>.Instance.tbUser.GetInventorySlotCount();

        if (currentInvenSlotCount >= maxInvenSlotCount)
        {
            return false;
        }
        else
        {
            MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false, increaseAmount);
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iInvenSlotCount", (currentInvenSlotCount + 1).ToString());
            return true;
        }
    }

    /// <summary>
    /// Consumes count items, one by default, and rebuilds the list.
    /// </summary>
    public void UseForItem(string itemCode, int count = 1)
    {
        RemoveItem(itemCode, count);
        SetInventoryInfo();
    }
}
