/*
 * Loads the tower level definitions from XML and raises the player's tower level, either one step
 * at a time for a price or in a bought jump. The current level is kept in UserInfo.sTowerLevel in
 * encoded form, decoded through gFunction.DescriptionMD5 and re-encoded with EnscriptionMD5 after
 * each change, while iTowerLevel and iMaxSlotPoint are written through the user table. Both
 * upgrade paths cap the level at 50 and look up the new level's iMaxSlotPoint, so the level table
 * needs a row for each level they can reach.
 */
using Mono.Xml;
using System.Security;
using UnityEngine;

public class TowerTable : BaseTable
{
    public TowerTable() : base()
    {
        this.tableName = "TB_TowerInfo";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(this.tableName, this);
    }

    public override void Load()
    {
        base.Load();
        this.SetTowerLevelTable();
    }

    void SetTowerLevelTable()
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_TowerLevelTable").ToString());
        SecurityElement se = sp.ToXml();
        foreach (SecurityElement elementA in se.Children)
        {
            gStruct.TowerLevelTable pList = new gStruct.TowerLevelTable();
            foreach (SecurityElement elementB in elementA.Children)
            {
                switch (elementB.Tag)
                {
                    case ("iTowerLevel"):
                        pList.iTowerLevel = int.Parse(elementB.Text);
                        break;
                    case ("iPriceNextLevelUp"):
                        pList.iPriceNextLevelUp = int.Parse(elementB.Text);
                        break;
                    case ("iHealthPoint"):
                        pList.iHealthPoint = int.Parse(elementB.Text);
                        break;
                    case ("iDefencePoint"):
                        pList.iDefencePoint = int.Parse(elementB.Text);
                        break;
                    case ("iMaxSlotPoint"):
                        pList.iMaxSlotPoint = int.Parse(elementB.Text);
                        break;
                    case ("bPriceCash"):
                        // Any text other than exactly "0" marks the price as cash.
                        pList.bPriceCash = elementB.Text.Equals("0") ? false : true;
                        break;
                }
            }
            GameDataManager.Instance.TowerLevelTableList.Add(pList);
        }
    }

    /// <summary>
    /// Below 50, adds one level and charges towerUpgradeInfo.iPriceNextLevelUp in cash or gold, as
    /// its bPriceCash says; the caller chooses which row to pass. At 50 or above it returns false
    /// and changes nothing.
    /// </summary>
    public bool UpgradeTower(gStruct.TowerLevelTable towerUpgradeInfo)
    {
        int towerLevel = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
        if (towerLevel < 50)
        {
            towerLevel += 1;
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iTowerLevel", towerLevel.ToString());
            GameDataManager.Instance.UserInfo.sTowerLevel = gFunction.EnscriptionMD5(towerLevel.ToString());

            if (towerUpgradeInfo.bPriceCash)
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false, towerUpgradeInfo.iPriceNextLevelUp);
            else
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, towerUpgradeInfo.iPriceNextLevelUp);

            int maxSlotPoint = GameDataManager.Instance.TowerLevelTableList.Find(i => i.iTowerLevel == towerLevel).iMaxSlotPoint;
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iMaxSlotPoint", maxSlotPoint.ToString());

            MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00042", 1);

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Jumps any level below 20 straight to 20, and otherwise adds 5 up to a cap of 50, so 47
    /// becomes 50; at 50 it returns false. No price is charged here.
    /// </summary>
    public bool BuyUpgradeTower()
    {
        int towerLevel = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
        if(towerLevel < 20)
        {
            towerLevel = 20;
            UpgradeTowerSuccess(towerLevel);
            return true;
        }
        else if(towerLevel < 50)
        {
            towerLevel += 5;
            if (towerLevel > 50)
                towerLevel = 50;
            UpgradeTowerSuccess(towerLevel);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Writes both the stored level and the encoded in-memory copy, then the new level's slot cap,
    /// and counts the same quest event as UpgradeTower.
    /// </summary>
    void UpgradeTowerSuccess(int towerLevel)
    {
        MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iTowerLevel", towerLevel.ToString());
        GameDataManager.Instance.UserInfo.sTowerLevel = gFunction.EnscriptionMD5(towerLevel.ToString());

        int maxSlotPoint = GameDataManager.Instance.TowerLevelTableList.Find(i => i.iTowerLevel == towerLevel).iMaxSlotPoint;
        MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iMaxSlotPoint", maxSlotPoint.ToString());

        MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00042", 1);
    }
}
