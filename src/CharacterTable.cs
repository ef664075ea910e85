/*
 * Keeps each owned character as an entry whose key is the character number and whose value is
 * "selectedFlag,level", such as "true,1". Load reads the table, appends shop and level data from
 * two XML resources to lists on GameDataManager, and then rebuilds GameDataManager's character
 * list and equipped character from the entries. That rebuild looks characters up in both lists, so
 * they must be filled first. Buying, upgrading and equipping each change one or two entries and
 * then rebuild the list, and the rebuild also saves the table.
 */
using System.Security.Cryptography;
using System;
using System.Security;
using Mono.Xml;
using gStruct;
using UnityEngine;

public class CharacterTable : BaseTable
{
    public CharacterTable()
    {
        tableName = "TB_Character";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    /// <summary>
    /// A new player starts with CHAR0001 owned, selected and at level 1.
    /// </summary>
    public override void WriteDefaultData()
    {
        database.Add("CHAR0001", "true,1");
        base.WriteDefaultData();
    }


    public override void Load()
    {
        base.Load();

        // The two XML lists must be filled before SetCharacterInfo, which searches them for the
        // equipped character.
        SetCharacterShopList();
        SetCharacterLevelTable();
        SetCharacterInfo();
    }

    /// <summary>
    /// Every key in the table must hold two comma-separated fields. bool.Parse reads the first and
    /// accepts "true" or "TRUE" alike; int.Parse reads the second. For example, "false,3" gives an
    /// unselected character at level 3.
    /// </summary>
    private void SetCharacterInfo()
    {
        GameDataManager.Instance.CharacterList.Clear();

        foreach (string key in database.Keys)
        {
            MainCharacterInfo characterInfo;
            string[] strValueArray = database[key].ToString().Split(new string[] { "," }, System.StringSplitOptions.None);

            characterInfo = new MainCharacterInfo();
            characterInfo.sCharacterNo = key;
            characterInfo.bSelect = bool.Parse(strValueArray[0]);
            characterInfo.iCharacterLevel = int.Parse(strValueArray[1]);
            characterInfo.iCharacterID = 0;
            characterInfo.sCreateDate = "2015-11-20 10:14:00";

            GameDataManager.Instance.CharacterList.Add(characterInfo);

            if (characterInfo.bSelect == true)
            {
                // The selected character takes its description texts from the shop entry with the
                // same number, and its two values from the level row that matches both the number
                // and the current level. The level XML therefore needs a row for every level a
                // character can reach.
                CharacterShopInfo shopInfo = GameDataManager.Instance.CharacterShopInfoList.Find(o => o.sCharacterNo == characterInfo.sCharacterNo);
                CharacterLevelTable levelTable = GameDataManager.Instance.CharacterLevelTable.Find(o => o.sCharacterNo == characterInfo.sCharacterNo && o.iCharacterLevel == characterInfo.iCharacterLevel);

                characterInfo.sValueDesc1 = shopInfo.sValueDesc1;
                characterInfo.sValueDesc2 = shopInfo.sValueDesc2;
                characterInfo.iValue1 = levelTable.iValue1;
                characterInfo.iValue2 = levelTable.iValue2;

                GameDataManager.Instance.EquipCharacter = characterInfo;
            }
        }

        // Every caller below ends with this method, so this Save is what persists their changes.
        this.Save();
    }

    /// <summary>
    /// Each child of the XML root becomes one CharacterShopInfo. Tags not listed are ignored,
    /// missing tags leave their field at its default, and iPrice must be integer text or int.Parse
    /// throws.
    /// </summary>
    private void SetCharacterShopList()
    {
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_BaseCharacter").ToString());

        SecurityElement element = parser.ToXml();

        foreach (SecurityElement characterElement in element.Children)
        {
            CharacterShopInfo characterShopInfo = new CharacterShopInfo();
            foreach (SecurityElement metaElement in characterElement.Children)
            {
                switch (metaElement.Tag)
                {
                    case "iPrice":
                        characterShopInfo.iPrice = int.Parse(metaElement.Text);
                        break;
                    case "sCharacterName":
                        characterShopInfo.sCharacterName = metaElement.Text;
                        break;
                    case "sCharacterNo":
                        characterShopInfo.sCharacterNo = metaElement.Text;
                        break;
                    case "sDescription":
                        characterShopInfo.sDescription = metaElement.Text;
                        break;
                    case "sValueDesc1":
                        characterShopInfo.sValueDesc1 = metaElement.Text;
                        break;
                    case "sValueDesc2":
                        characterShopInfo.sValueDesc2 = metaElement.Text;
                        break;
                }
            }

            GameDataManager.Instance.CharacterShopInfoList.Add(characterShopInfo);
        }
    }

    /// <summary>
    /// Same layout as the shop list, with one row per character number and level. The numeric tags
    /// must parse as integers.
    /// </summary>
    private void SetCharacterLevelTable()
    {
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_CharacterLevelTable").ToString());

        SecurityElement element = parser.ToXml();

        foreach (SecurityElement characterElement in element.Children)
        {
            CharacterLevelTable characterInfo = new CharacterLevelTable();
            foreach (SecurityElement metaElement in characterElement.Children)
            {
                switch (metaElement.Tag)
                {
                    case "sCharacterNo":
                        characterInfo.sCharacterNo = metaElement.Text;
                        break;
                    case "iCharacterLevel":
                        characterInfo.iCharacterLevel = int.Parse(metaElement.Text);
                        break;
                    case "iGoldForNextLevel":
                        characterInfo.iGoldForNextLevel = int.Parse(metaElement.Text);
                        break;
                    case "iValue1":
                        characterInfo.iValue1 = int.Parse(metaElement.Text);
                        break;
                    case "iValue2":
                        characterInfo.iValue2 = int.Parse(metaElement.Text);
                        break;
                }
            }

            GameDataManager.Instance.CharacterLevelTable.Add(characterInfo);
        }
    }

    public bool BuyCharacter(CharacterShopInfo character)
    {
        // Takes iPrice through the user table, then adds the character unselected at level 1 and
        // reports a count of one to quest QST00034. The method returns true in every case.
        MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false, character.iPrice);

        SetValue(character.sCharacterNo, "false,1");

        SetCharacterInfo();

        MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00034", 1);

        return true;
    }

    public bool UpgradeCharacter(CharacterShopInfo character, int upgradePrice)
    {
        MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, upgradePrice);

        // Raises the level field by one, so "false,3" becomes "false,4". The entry must already
        // exist, because GetValue returns null for a missing key.
        string[] strValueArray = TwFunc.GetKVFromText(GetValue(character.sCharacterNo), ",");
        strValueArray[1] = (int.Parse(strValueArray[1]) + 1).ToString();
        SetValue(character.sCharacterNo, TwFunc.GetStrFromArray(strValueArray, ","));

        SetCharacterInfo();

        MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00033", 1);

        return true;
    }

    public bool EquipCharacter(CharacterShopInfo character)
    {
        // Only an owned character can be equipped. The method returns true whether or not it was
        // owned.
        if (HasKey(character.sCharacterNo) == true)
        {
            // The current character's flag is set to FALSE before the chosen one's is set to TRUE.
            // If both are the same character, the second write leaves it TRUE. The uppercase text
            // parses like "true" in SetCharacterInfo.
            string[] strValueArray = TwFunc.GetKVFromText(GetValue(GameDataManager.Instance.EquipCharacter.sCharacterNo), ",");
            strValueArray[0] = "FALSE";
            SetValue(GameDataManager.Instance.EquipCharacter.sCharacterNo, TwFunc.GetStrFromArray(strValueArray, ","));

            strValueArray = TwFunc.GetKVFromText(GetValue(character.sCharacterNo), ",");
            strValueArray[0] = "TRUE";
            SetValue(character.sCharacterNo, TwFunc.GetStrFromArray(strValueArray, ","));

            SetCharacterInfo();
        }

        return true;
    }
}
