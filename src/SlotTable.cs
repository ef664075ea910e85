/*
 * Keeps, for each of six slot types, the unit placed in the slot and the slot's enchant level,
 * stored as "unitID,level" strings in the TB_SlotInfo table, and mirrors them into
 * GameDataManager. Load reads the stored rows, then fills the enchant-level lists and the
 * account-level list from XML resources, then rebuilds SlotInfoList. SetSlot and SlotUpgrade each
 * change one part of a slot's string and then call SetSlotInfo, which rebuilds the shared lists
 * and saves, so GameDataManager follows the stored rows after every change. Both also move slot
 * points, money, materials or quest progress through other tables reached via the SLDatabase
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using Mono.Xml;
using System.Security;

public class SlotTable : BaseTable
{
    /// <summary>
    /// Sets the table name before registering, so SLDatabase files this instance under TB_SlotInfo.
    /// </summary>
    public SlotTable() : base()
    {
        this.tableName = "TB_SlotInfo";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(this.tableName, this);
    }
    /// <summary>
    /// Every slot starts empty at level 0: the first part is the unit ID, where 0 means no unit,
    /// and the second is the enchant level.
    /// </summary>
    public override void WriteDefaultData()
    {
        database.Add("BOW", "0,0");
        database.Add("HAMMER", "0,0");
        database.Add("MAGIC", "0,0");
        database.Add("MULTI", "0,0");
        database.Add("SPEAR", "0,0");
        database.Add("SWORD", "0,0");
        base.WriteDefaultData();
    }
    /// <summary>
    /// SetSlotInfo reads this.database, so it runs after base.Load; the two XML readers do not
    /// touch the stored rows.
    /// </summary>
    public override void Load()
    {
        base.Load();
        this.SetSlotLevelTable();
        this.SetAccountLevelTable();
        this.SetSlotInfo();
    }
    /// <summary>
    /// Rebuilds SlotInfoList from every stored row by splitting "unitID,level", so "12,3" under
    /// SWORD gives unit 12 at level 3; a row with fewer than two parts or non-numeric text throws.
    /// The ready-unit list is then cleared and refilled slot type by slot type and the table is
    /// saved, so a caller that changes a row only needs this one call.
    /// </summary>
    public void SetSlotInfo()
    {
        GameDataManager.Instance.SlotInfoList.Clear();

        foreach (string key in this.database.Keys)
        {
            string[] value = this.database[key].ToString().Split(',');
            gStruct.SlotInfo info = new gStruct.SlotInfo();
            info.sSlotType = key;
            info.iUnitID = int.Parse(value[0]);
            info.iSlotLevel = int.Parse(value[1]);
            GameDataManager.Instance.SlotInfoList.Add(info);
        }
        GameDataManager.Instance.UseReadyUnitList.Clear();
        gFunction.SetUseReadyUnit("SWORD");
        gFunction.SetUseReadyUnit("HAMMER");
        gFunction.SetUseReadyUnit("SPEAR");
        gFunction.SetUseReadyUnit("BOW");
        gFunction.SetUseReadyUnit("MAGIC");
        gFunction.SetUseReadyUnit("MULTI");
        this.Save();
    }
    /// <summary>
    /// Reads TB_SlotEnchantTable into six fresh lists, one per slot type, replacing whatever lists
    /// were there. Each child of a row sets the field named by its tag; unknown tags are ignored
    /// and missing ones leave the field at its default.
    /// </summary>
    void SetSlotLevelTable()
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_SlotEnchantTable").ToString());
        SecurityElement se = sp.ToXml();
        for (int i = 0; i < 6; i++)
            GameDataManager.Instance.SlotLevelTableList[i] = new List<gStruct.SlotLevelTable>();
        foreach (SecurityElement elementA in se.Children)
        {
            gStruct.SlotLevelTable pList = new gStruct.SlotLevelTable();
            foreach (SecurityElement elementB in elementA.Children)
            {
                switch (elementB.Tag)
                {
                    case ("iAttackPower"):
                        pList.iAttackPower = int.Parse(elementB.Text);
                        break;
                    case ("iAttackRange"):
                        pList.iAttackRange = int.Parse(elementB.Text);
                        break;
                    case ("iAttackSpeed"):
                        pList.iAttackSpeed = int.Parse(elementB.Text);
                        break;
                    case ("iDefencePower"):
                        pList.iDefencePower = int.Parse(elementB.Text);
                        break;
                    case ("iHealthPoint"):
                        pList.iHealthPoint = int.Parse(elementB.Text);
                        break;
                    case ("iMoveSpeed"):
                        pList.iMoveSpeed = int.Parse(elementB.Text);
                        break;
                    case ("iNeedCountA"):
                        pList.iNeedCountA = int.Parse(elementB.Text);
                        break;
                    case ("iNeedCountB"):
                        pList.iNeedCountB = int.Parse(elementB.Text);
                        break;
                    case ("iNeedCountC"):
                        pList.iNeedCountC = int.Parse(elementB.Text);
                        break;
                    case ("iNeedGold"):
                        pList.iNeedGold = int.Parse(elementB.Text);
                        break;
                    case ("iSlotEnchantLevel"):
                        pList.iSlotEnchantLevel = int.Parse(elementB.Text);
                        break;
                    case ("iSuccessChance"):
                        pList.iSuccessChance = int.Parse(elementB.Text);
                        break;
                    case ("sSlotType"):
                        pList.sSlotType = elementB.Text;
                        break;
                    case ("sStuffA"):
                        pList.sStuffA = elementB.Text;
                        break;
                    case ("sStuffB"):
                        pList.sStuffB = elementB.Text;
                        break;
                    case ("sStuffC"):
                        pList.sStuffC = elementB.Text;
                        break;
                    case ("iSlotPower"):
                        pList.iSlotPower = int.Parse(elementB.Text);
                        break;

                }
            }
            // MULTI rows go to index 5 directly; every other type is filed at the index
            // gFunction.ReturnElemetal gives for its type name.
            if (pList.sSlotType == "MULTI")
            {
                GameDataManager.Instance.SlotLevelTableList[5].Add(pList);
                continue;
            }
            GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(pList.sSlotType)].Add(pList);
        }
    }
    /// <summary>
    /// Appends one entry per XML row to AccountLevelTableList; unlike the slot-level lists, this
    /// list is not cleared first.
    /// </summary>
    void SetAccountLevelTable()
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_AccountLevelTable").ToString());
        SecurityElement se = sp.ToXml();
        foreach (SecurityElement elementA in se.Children)
        {
            gStruct.AccountLevelTable pList = new gStruct.AccountLevelTable();
            foreach (SecurityElement elementB in elementA.Children)
            {
                switch (elementB.Tag)
                {
                    case ("iAccountLevel"):
                        pList.iAccountLevel = int.Parse(elementB.Text);
                        break;
                    case ("iExpForNextLevel"):
                        pList.iExpForNextLevel = int.Parse(elementB.Text);
                        break;
                }
            }
            GameDataManager.Instance.AccountLevelTableList.Add(pList);
        }
    }
    /// <summary>
    /// Puts unitID into the slot, with 0 meaning empty it, and keeps the slot's level. The unit
    /// already there has its base unit's iSlotPoint taken off UserInfo.iCurrentSlotPoint and the
    /// new unit has its own added, each through a SetUserInfo write. Outside MULTI, a unit whose
    /// sSlotTypeString does not contain the slot type is refused with false.
    /// </summary>
    public bool SetSlot(string slotType, int unitID)
    {
        int lastUnitID = int.Parse(this.GetValue(slotType).Split(',')[0]);
        if (lastUnitID != 0)
        {
            gStruct.HaveUnitInfo unit = GameDataManager.Instance.HaveUnitInfoList.Find(ob => ob.ID == lastUnitID);
            // The type check comes after the lookup but before any write for this unit; MULTI
            // accepts any unit.
            if (slotType != "MULTI" && unit.sSlotTypeString.Contains(slotType) == false)
                return false;
            gStruct.BaseUnitInfo baseUnit = MonoSingleton<SLDatabase>.Instance.tbUnit.baseUnitList.Find(ob => ob.sUnitNo == unit.sUnitNo);
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iCurrentSlotPoint", (GameDataManager.Instance.UserInfo.iCurrentSlotPoint - baseUnit.iSlotPoint).ToString());
        }
        if (unitID != 0)
        {
            gStruct.HaveUnitInfo unit = GameDataManager.Instance.HaveUnitInfoList.Find(ob => ob.ID == unitID);
            if (slotType != "MULTI" && unit.sSlotTypeString.Contains(slotType) == false)
                return false;
            gStruct.BaseUnitInfo baseUnit = MonoSingleton<SLDatabase>.Instance.tbUnit.baseUnitList.Find(ob => ob.sUnitNo == unit.sUnitNo);
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iCurrentSlotPoint", (GameDataManager.Instance.UserInfo.iCurrentSlotPoint + baseUnit.iSlotPoint).ToString());
        }
        // Only the first part is replaced, so the enchant level in the second part is carried
        // over.
        string[] array = TwFunc.GetKVFromText(this.GetValue(slotType), ",");
        array[0] = unitID.ToString();
        this.SetValue(slotType, TwFunc.GetStrFromArray(array, ","));
        this.SetSlotInfo();
        return true;
    }
    /// <summary>
    /// Raises a slot by one enchant level with the success chance of the next level's row.
    /// needMoney comes from the caller, not from the row's iNeedGold. Gold and up to three
    /// materials are spent before the roll, so they are gone on failure too; a material whose code
    /// is null or empty is skipped. The return value is always true, and the outcome is reported
    /// through enchantSuccess and enchantValue.
    /// </summary>
    public bool SlotUpgrade(string slotType, int needMoney, ref bool enchantSuccess, ref int enchantValue)
    {
        gStruct.SlotInfo info = GameDataManager.Instance.SlotInfoList.Find(ob => ob.sSlotType == slotType);
        int nextLevel = info.iSlotLevel + 1;
        gStruct.SlotLevelTable infoEx = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(slotType)].Find(ob => ob.iSlotEnchantLevel == nextLevel);
        string stuffA = infoEx.sStuffA;
        int stuffA_Count = infoEx.iNeedCountA;
        string stuffB = infoEx.sStuffB;
        int stuffB_Count = infoEx.iNeedCountB;
        string stuffC = infoEx.sStuffC;
        int stuffC_Count = infoEx.iNeedCountC;

        MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, needMoney);
        if (string.IsNullOrEmpty(stuffA) == false)
            MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(stuffA, false, stuffA_Count);
        if (string.IsNullOrEmpty(stuffB) == false)
            MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(stuffB, false, stuffB_Count);
        if (string.IsNullOrEmpty(stuffC) == false)
            MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(stuffC, false, stuffC_Count);
        // The integer Random.Range returns 0 to 99 here, so a chance of 30 succeeds on 30 of the
        // 100 values (0 to 29), 100 or more always succeeds and 0 never does.
        int ran = Random.Range(0, 100);
        if (infoEx.iSuccessChance > ran)
        {
            enchantSuccess = true;
            enchantValue = (info.iSlotLevel) + 1;
            string[] array = TwFunc.GetKVFromText(this.GetValue(slotType), ",");
            array[1] = enchantValue.ToString();
            this.SetValue(slotType, TwFunc.GetStrFromArray(array, ","));
            this.SetSlotInfo();
            // Each typed slot feeds its own quest counter; MULTI has no case and fires none.
            switch (slotType)
            {
                case "SWORD":
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00036", 1);
                    break;
                case "HAMMER":
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00040", 1);
                    break;
                case "SPEAR":
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00038", 1);
                    break;
                case "BOW":
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00039", 1);
                    break;
                case "MAGIC":
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00037", 1);
                    break;
            }
        }
        else
        {

            enchantSuccess = false;
            // On failure the level is unchanged and is reported as it stands.
            enchantValue = info.iSlotLevel;
        }
        return true;
    }
}
