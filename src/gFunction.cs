/*
 * Shared static helpers for a Unity game. They read and update the GameDataManager singleton and
 * the SLDatabase tables. Balances such as hearts, gold and cash are stored as TripleDES-encrypted
 * base64 text, and the money and heart checks decrypt them with DescriptionMD5 before parsing them
 * as integers. Unit stats are built in layers: the base table, then level growth, then enchant
 * bonuses, then the slot bonus. Each layer stores its stats as strings, and the next layer parses
 * them back to floats. The rest drives UI: coroutines that animate labels and sliders, popups with
 * OK-button callbacks, tutorial gating through "Tuto_N/" markers in sCustomString, and event IDs
 * built and sent to DeviceManager.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.IO;

/// <summary>
/// Every member is static and none reads instance fields, so the helpers are called through the
/// type name. Inheriting MonoBehaviour lets InitMainCharacter call Instantiate unqualified.
/// </summary>
public class gFunction : MonoBehaviour
{
    /// <summary>
    /// Both EnscriptionMD5 and DescriptionMD5 hash this string with MD5 to get their 16-byte
    /// TripleDES key. Changing it makes every value encrypted under the old key fail to decrypt,
    /// including the stored heart, gold and cash strings.
    /// </summary>
    private const string EncryptKey = "ENCRYPTION_KEY_PLACEHOLDER";

    private const bool UseEncrypt = true;
    private const bool UseDecrypt = true;

    /// <summary>
    /// Encrypts rather than hashes: MD5 only derives the key, and the text is TripleDES-encrypted
    /// and returned as base64. Null returns null and "" returns "" without encryption. Any
    /// exception returns an "Error : ..." string instead of throwing, so callers get text that will
    /// not decrypt.
    /// </summary>
    public static string EnscriptionMD5(string normalString)
    {
        if (normalString == null)
        {
            return null;
        }

        if (normalString.Equals(string.Empty))
        {
            return string.Empty;
        }


        byte[] resultArray;
        UTF8Encoding utf8 = new UTF8Encoding();
        MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
        // MD5 always yields 16 bytes, which TripleDES accepts as a two-part key. It is derived
        // again on every call, so the key depends only on EncryptKey.
        byte[] keyArray = hashProvider.ComputeHash(utf8.GetBytes(EncryptKey));

        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        // ECB with PKCS7 needs no IV, so the same input always gives the same output, and
        // DescriptionMD5 can reverse it with the key alone. For example, "100" is 3 bytes, is
        // padded to one 8-byte block, and becomes 12 base64 characters.
        tdes.Mode = CipherMode.ECB;
        tdes.Padding = PaddingMode.PKCS7;

        try
        {
            byte[] needEncryptData = utf8.GetBytes(normalString);
            ICryptoTransform cTransform = tdes.CreateEncryptor();
            resultArray = cTransform.TransformFinalBlock(needEncryptData, 0, needEncryptData.Length);
        } catch (Exception e)
        {
            return "Error : " + e.ToString() + " normalString : " + normalString;
        }
        finally
        {
            // Runs on both success and failure. resultArray has already been filled on success, so
            // clearing the providers does not affect the returned value.
            tdes.Clear();
            hashProvider.Clear();
            tdes.Clear();
            hashProvider.Clear();
        }

        return Convert.ToBase64String(resultArray);
    }

    /// <summary>
    /// Inverse of EnscriptionMD5, using the same key, mode and padding. Null returns null and ""
    /// returns "". Bad base64, a wrong key or bad padding throws an Exception whose message
    /// includes the input. CheckMoney, CheckMoneyPakage and CheckHeartCount feed the result
    /// straight into int.Parse.
    /// </summary>
    public static string DescriptionMD5(string encryptedString)
    {
        if (encryptedString == null)
        {
            return null;
        }

        if (encryptedString.Equals(string.Empty))
        {
            return string.Empty;
        }

        byte[] resultArray;
        UTF8Encoding utf8 = new UTF8Encoding();
        MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
        byte[] keyArray = hashProvider.ComputeHash(utf8.GetBytes(EncryptKey));

        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        tdes.Mode = CipherMode.ECB;
        tdes.Padding = PaddingMode.PKCS7;

        try
        {
            // Base64 never contains spaces, but a '+' arrives as a space after URL form decoding.
            // Turning spaces back into '+' lets Convert.FromBase64String accept such text.
            encryptedString = encryptedString.Replace(" ", "+");
            byte[] sourceData = Convert.FromBase64String(encryptedString);
            ICryptoTransform cTransform = tdes.CreateDecryptor();
            resultArray = cTransform.TransformFinalBlock(sourceData, 0, sourceData.Length);
        }
        catch (Exception e)
        {
            // Wraps every failure in a plain Exception. Callers therefore see a generic type whose
            // message carries both the original error and the offending string.
            throw new Exception(e.ToString() + " encryptedString : " + encryptedString);
        }
        finally
        {
            tdes.Clear();
            hashProvider.Clear();
            tdes.Clear();
            hashProvider.Clear();
        }

        // Decodes with UTF-8, matching the encoding EnscriptionMD5 used on the plaintext.
        return utf8.GetString(resultArray);
    }

    /// <summary>
    /// LOGIN loads the "Login" scene directly. Every other target is first stored in
    /// GameDataManager.ChangeSceneName, then the "Loading" scene is loaded, so the target is
    /// already in shared state when that scene starts.
    /// </summary>
    public static void ChangeScene(Loading.LoadScene SceneName)
    {
        if (SceneName == Loading.LoadScene.LOGIN)
        {
            Application.LoadLevelAsync("Login");
        }
        else
        {
            GameDataManager.Instance.ChangeSceneName = SceneName;
            Application.LoadLevelAsync("Loading");
        }
    }

    /// <summary>
    /// Maps a slot type string to an Elemental. The "M_" variants map the same as the plain ones,
    /// HAMMER becomes FIST, and BOW becomes ARROW. Any other string, including "MULTI" and null,
    /// falls through to SWORD. CalcSlotEnchant casts the result to int and uses it as a list index.
    /// </summary>
    public static GameManager.Elemental ReturnElemetal(string str)
    {
        switch (str)
        {
            case "SWORD":
                return GameManager.Elemental.SWORD;
            case "SPEAR":
                return GameManager.Elemental.SPEAR;
            case "HAMMER":
                return GameManager.Elemental.FIST;
            case "BOW":
                return GameManager.Elemental.ARROW;
            case "MAGIC":
                return GameManager.Elemental.MAGIC;
            case "M_SWORD":
                return GameManager.Elemental.SWORD;
            case "M_SPEAR":
                return GameManager.Elemental.SPEAR;
            case "M_HAMMER":
                return GameManager.Elemental.FIST;
            case "M_BOW":
                return GameManager.Elemental.ARROW;
            case "M_MAGIC":
                return GameManager.Elemental.MAGIC;
        }

        return GameManager.Elemental.SWORD;
    }

    /// <summary>
    /// Converts the other way, from an Elemental name to a slot type string, so
    /// GetTypeString("FIST") gives "HAMMER" and ReturnElemetal("HAMMER") gives FIST again. Any name
    /// not listed, including an unexpected one, becomes "MULTI".
    /// </summary>
    public static string GetTypeString(string type)
    {
        switch (type)
        {
            case "FIST":
                return "HAMMER";
            case "ARROW":
                return "BOW";
            case "SWORD":
                return "SWORD";
            case "SPEAR":
                return "SPEAR";
            case "MAGIC":
                return "MAGIC";
            default:
                return "MULTI";
        }
    }

    /// <summary>
    /// Finds the slot whose sSlotType equals typeString. A non-MULTI slot appends a unit to
    /// UseReadyUnitList on every call, so the call order sets the list order. A MULTI slot replaces
    /// UseSpecialUnitInfo instead. An iUnitID of 0 means the slot is empty and yields a blank
    /// UnitInfo.
    /// </summary>
    public static void SetUseReadyUnit(string typeString)
    {
        gStruct.SlotInfo slot = GameDataManager.Instance.SlotInfoList.Find((obj) => obj.sSlotType == typeString);
        if (typeString != "MULTI")
        {
            if (slot.iUnitID == 0)
            {
                GameDataManager.Instance.UseReadyUnitList.Add(new gStruct.UnitInfo());
            }
            else
            {
                // Runs the full stat chain for the equipped unit. CalcSlotEnchant calls
                // CalcUnitEnchant, which calls CalcUnitLevel, so the result includes the level,
                // enchant and slot bonuses.
                gStruct.UnitInfo haveUnit = CalcSlotEnchant(GameDataManager.Instance.HaveUnitInfoList.Find(obj => obj.ID == slot.iUnitID));
                GameDataManager.Instance.UseReadyUnitList.Add(haveUnit);
            }
        }
        else
        {
            if (slot.iUnitID == 0)
            {
                GameDataManager.Instance.UseSpecialUnitInfo = new gStruct.UnitInfo();
            }
            else
            {
                GameDataManager.Instance.UseSpecialUnitInfo = CalcSlotEnchant(GameDataManager.Instance.HaveUnitInfoList.Find(obj => obj.ID == slot.iUnitID));
            }
        }
    }

    /// <summary>
    /// Adds the slot-level percentage bonus on top of the enchant-adjusted stats. The slot is found
    /// by the unit's ID, so the unit must be equipped in a slot. Each layer scales the previous
    /// layer's output, so the bonuses compound. For example, base attack 100 with +10% from level,
    /// +10% from enchant and +10% from the slot gives 110, then 121, then 133.1.
    /// </summary>
    public static gStruct.UnitInfo CalcSlotEnchant(gStruct.HaveUnitInfo haveInfo)
    {
        gStruct.UnitInfo labelUnit = CalcUnitEnchant(haveInfo);
        gStruct.SlotInfo slotInfo = GameDataManager.Instance.SlotInfoList.Find(ob => ob.iUnitID == haveInfo.ID);
        List<gStruct.SlotLevelTable> Info;
        if (haveInfo.sSlotTypeString == "MULTI")
        {
            // MULTI units read the table at position 5. Other units read the position given by
            // their Elemental value, so SlotLevelTableList must be ordered to match that
            // numbering.
            Info = GameDataManager.Instance.SlotLevelTableList[5];
        }
        else
        {
            Info = GameDataManager.Instance.SlotLevelTableList[(int)ReturnElemetal(slotInfo.sSlotType)];
        }

        // Picks the row for the slot's current enchant level. Its integer fields are percentages,
        // so an iAttackPower of 10 on attack 121 gives 121 + 12.1 = 133.1.
        gStruct.SlotLevelTable slotLevelTable = Info.Find(obj => obj.iSlotEnchantLevel == slotInfo.iSlotLevel);

        // Stats travel as strings between layers. float.Parse and ToString both use the current
        // culture, so the round trip stays consistent within one run.
        float attack = float.Parse(labelUnit.m_sAttackPower);
        float distance = float.Parse(labelUnit.m_sDistance);
        float attackSpeed = float.Parse(labelUnit.m_sAttackSpeed);
        float defence = float.Parse(labelUnit.m_sDefencePower);
        float health = float.Parse(labelUnit.m_sVitalPower);
        float speed = float.Parse(labelUnit.m_sSpeed);

        labelUnit.m_sAttackPower = (attack + (attack * slotLevelTable.iAttackPower * 0.01f)).ToString();
        labelUnit.m_sAttackSpeed = (attackSpeed + (attackSpeed * slotLevelTable.iAttackSpeed * 0.01f)).ToString();
        // Attack range gets a bonus here and in CalcUnitLevel, but CalcUnitEnchant leaves
        // m_sDistance unchanged.
        labelUnit.m_sDistance = (distance + (distance * slotLevelTable.iAttackRange * 0.01f)).ToString();
        labelUnit.m_sDefencePower = (defence + (defence * slotLevelTable.iDefencePower * 0.01f)).ToString();
        labelUnit.m_sVitalPower = (health + (health * slotLevelTable.iHealthPoint * 0.01f)).ToString();
        labelUnit.m_sSpeed = (speed + (speed * slotLevelTable.iMoveSpeed * 0.01f)).ToString();

        return labelUnit;
    }

    /// <summary>
    /// Takes the level-adjusted stats and adds each stat's enchant total as a percentage. Entries
    /// for the same stat add up first. For example, ATTACK_POWER entries of 5 and 3 give +8%, so
    /// 200 becomes 216. A stat with no entries gets +0% and keeps its value. Distance is not
    /// touched here.
    /// </summary>
    public static gStruct.UnitInfo CalcUnitEnchant(gStruct.HaveUnitInfo haveInfo)
    {
        gStruct.UnitInfo labelUnit = CalcUnitLevel(haveInfo);

        float attack = float.Parse(labelUnit.m_sAttackPower);
        float attackSpeed = float.Parse(labelUnit.m_sAttackSpeed);
        float defence = float.Parse(labelUnit.m_sDefencePower);
        float health = float.Parse(labelUnit.m_sVitalPower);
        float speed = float.Parse(labelUnit.m_sSpeed);


        labelUnit.m_sAttackPower = (attack + (attack * 0.01f * GetEhchantValue(ref haveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER))).ToString();
        labelUnit.m_sAttackSpeed = (attackSpeed + (attackSpeed * 0.01f * GetEhchantValue(ref haveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_SPEED))).ToString();
        labelUnit.m_sDefencePower = (defence + (defence * 0.01f * GetEhchantValue(ref haveInfo.UnitEnchantList, gConstant.EnchatType.DEFENCE_POWER))).ToString();
        labelUnit.m_sVitalPower = (health + (health * 0.01f * GetEhchantValue(ref haveInfo.UnitEnchantList, gConstant.EnchatType.HEALTH_POINT))).ToString();
        labelUnit.m_sSpeed = (speed + (speed * 0.01f * GetEhchantValue(ref haveInfo.UnitEnchantList, gConstant.EnchatType.MOVE_SPEED))).ToString();

        return labelUnit;
    }

    /// <summary>
    /// Builds a unit's stats at its level from the base table. Growth is linear: stat × (1 + rate ×
    /// (level − 1) / 100). Level 1 returns the base stats. Attack 100 with iAttackPower 5 at level
    /// 4 gives 100 + 100 × 0.15 = 115. The formula row is matched by slot type and grade.
    /// </summary>
    public static gStruct.UnitInfo CalcUnitLevel(gStruct.HaveUnitInfo haveInfo)
    {
        gStruct.BaseUnitInfo baseInfo = gFunction.SearchUnitInfo(haveInfo.sUnitNo);
        gStruct.UnitInfo labelUnit = gFunction.ConvertBaseToUnitInfo(gFunction.SearchUnitInfo(haveInfo.sUnitNo));
        labelUnit.m_sUnitLevel = haveInfo.iUnitLevel.ToString();

        gStruct.UnitLevelFomula Info = GameDataManager.Instance.UnitLevelFomulaList.Find(o => o.sSlotType == baseInfo.sSlotTypeString && o.iGrade == baseInfo.sGrade);
        // For "M_" slot types, the prefix is dropped so they share the rows of the plain type with
        // the same grade. The sSlotTypeString must be at least two characters long for
        // Substring(0, 2).
        if (baseInfo.sSlotTypeString.Substring(0, 2) == "M_")
            Info = GameDataManager.Instance.UnitLevelFomulaList.Find(o => o.sSlotType == baseInfo.sSlotTypeString.Substring(2) && o.iGrade == baseInfo.sGrade);
        // A row whose slot type is null, empty or "NULL" (in any case) counts as no formula, and
        // the MULTI row of the same grade is used instead.
        if (Info.sSlotType == null || Info.sSlotType.ToUpper() == "NULL" || Info.sSlotType == string.Empty)
            Info = GameDataManager.Instance.UnitLevelFomulaList.Find(o => o.sSlotType == "MULTI" && o.iGrade == baseInfo.sGrade);
        // The ID comes from the owned record rather than the base table, which ties the built
        // UnitInfo back to a specific owned unit.
        labelUnit.m_iID = haveInfo.ID;
        labelUnit.m_sUnitCode = baseInfo.sUnitNo;
        labelUnit.m_sCreateCost = baseInfo.iCreatePoint.ToString();
        labelUnit.m_sEquipCost = baseInfo.iSlotPoint.ToString();

        float attack = float.Parse(labelUnit.m_sAttackPower);
        float distance = float.Parse(labelUnit.m_sDistance);
        float attackSpeed = float.Parse(labelUnit.m_sAttackSpeed);
        float defence = float.Parse(labelUnit.m_sDefencePower);
        float health = float.Parse(labelUnit.m_sVitalPower);
        float speed = float.Parse(labelUnit.m_sSpeed);

        labelUnit.m_sAttackPower = (attack + (attack * (Info.iAttackPower * (haveInfo.iUnitLevel - 1) * 0.01f))).ToString();
        labelUnit.m_sDistance = (distance + (distance * (Info.iAttackRange * (haveInfo.iUnitLevel - 1) * 0.01f))).ToString();
        labelUnit.m_sAttackSpeed = (attackSpeed + (attackSpeed * (Info.iAttackSpeed * (haveInfo.iUnitLevel - 1) * 0.01f))).ToString();
        labelUnit.m_sDefencePower = (defence + (defence * (Info.iDefencePower * (haveInfo.iUnitLevel - 1) * 0.01f))).ToString();
        labelUnit.m_sVitalPower = (health + (health * (Info.iHealthPoint * (haveInfo.iUnitLevel - 1) * 0.01f))).ToString();
        labelUnit.m_sSpeed = (speed + (speed * (Info.iMoveSpeed * (haveInfo.iUnitLevel - 1) * 0.01f))).ToString();
        // Carries the owned unit's options into the result. Later layers pass this UnitInfo
        // through without touching the options.
        labelUnit.OptionCodeList = haveInfo.UnitOptionList;

        return labelUnit;
    }

    /// <summary>
    /// Builds enemy stats with the same linear level growth as CalcUnitLevel. There is no enchant
    /// or slot layer, and the formula row is matched by slot type only, not grade. M_BOSS uses the
    /// "M_BOSS_S" row, or "M_BOSS_I" when bossInfi is true. Level 1 returns the base stats
    /// unchanged, and m_iID is not set.
    /// </summary>
    public static gStruct.UnitInfo CalcEnemyLevel(string unitCode, int level, bool bossInfi = false)
    {
        gStruct.BaseUnitInfo baseInfo = gFunction.SearchUnitInfo(unitCode);
        gStruct.UnitInfo labelUnit = gFunction.ConvertBaseToUnitInfo(gFunction.SearchUnitInfo(unitCode));

        string type = string.Empty;
        if (baseInfo.sSlotTypeString == "M_BOSS" && !bossInfi)
            type = baseInfo.sSlotTypeString + "_S";
        else if (baseInfo.sSlotTypeString == "M_BOSS" && bossInfi)
            type = baseInfo.sSlotTypeString + "_I";
        else
            type = baseInfo.sSlotTypeString;

        // The lambda captures the local type, so the suffix chosen above decides which row Find
        // returns.
        gStruct.UnitLevelFomula Info = GameDataManager.Instance.UnitLevelFomulaList.Find(o => o.sSlotType == type);

        labelUnit.m_sUnitCode = baseInfo.sUnitNo;
        labelUnit.m_sCreateCost = baseInfo.iCreatePoint.ToString();
        labelUnit.m_sEquipCost = baseInfo.iSlotPoint.ToString();

        float attack = float.Parse(labelUnit.m_sAttackPower);
        float distance = float.Parse(labelUnit.m_sDistance);
        float attackSpeed = float.Parse(labelUnit.m_sAttackSpeed);
        float defence = float.Parse(labelUnit.m_sDefencePower);
        float health = float.Parse(labelUnit.m_sVitalPower);
        float speed = float.Parse(labelUnit.m_sSpeed);

        labelUnit.m_sAttackPower = (attack + (attack * (Info.iAttackPower * (level - 1) * 0.01f))).ToString();
        labelUnit.m_sDistance = (distance + (distance * (Info.iAttackRange * (level - 1) * 0.01f))).ToString();
        labelUnit.m_sAttackSpeed = (attackSpeed + (attackSpeed * (Info.iAttackSpeed * (level - 1) * 0.01f))).ToString();
        labelUnit.m_sDefencePower = (defence + (defence * (Info.iDefencePower * (level - 1) * 0.01f))).ToString();
        labelUnit.m_sVitalPower = (health + (health * (Info.iHealthPoint * (level - 1) * 0.01f))).ToString();
        labelUnit.m_sSpeed = (speed + (speed * (Info.iMoveSpeed * (level - 1) * 0.01f))).ToString();

        return labelUnit;
    }

    /// <summary>
    /// Copies the integer base values into the string fields that the Calc methods parse back.
    /// EquipMark takes the slot type string. No level or bonus is applied here.
    /// </summary>
    public static gStruct.UnitInfo ConvertBaseToUnitInfo(gStruct.BaseUnitInfo unitInfo)
    {
        return new gStruct.UnitInfo
        {
            m_sUnitCode = unitInfo.sUnitNo,
            EquipMark = unitInfo.sSlotTypeString,
            m_sEquipCost = unitInfo.iSlotPoint.ToString(),
            m_sCreateCost = unitInfo.iCreatePoint.ToString(),
            m_sDistance = unitInfo.iAttackRange.ToString(),
            m_sAttackPower = unitInfo.iAttackPower.ToString(),
            m_sAttackSpeed = unitInfo.iAttackSpeed.ToString(),
            m_sDefencePower = unitInfo.iDefencePower.ToString(),
            m_sSpeed = unitInfo.iMoveSpeed.ToString(),
            m_sVitalPower = unitInfo.iHealthPoint.ToString(),
            m_sGrade = unitInfo.sGrade.ToString()
        };
    }

    /// <summary>
    /// Searches every list in BaseUnitInfoList. The loop does not stop at a match, so if a code
    /// appears in several lists, the last list wins. An unknown code returns a freshly constructed
    /// BaseUnitInfo with default fields.
    /// </summary>
    public static gStruct.BaseUnitInfo SearchUnitInfo(string unitCode)
    {
        gStruct.BaseUnitInfo returnInfo;

        returnInfo = new gStruct.BaseUnitInfo();

        for (int i = 0; i < GameDataManager.Instance.BaseUnitInfoList.Length; i++)
        {
            if (GameDataManager.Instance.BaseUnitInfoList[i].Exists(m => m.sUnitNo == unitCode))
            {
                returnInfo = GameDataManager.Instance.BaseUnitInfoList[i].Find(m => m.sUnitNo == unitCode);
            }
        }

        return returnInfo;
    }

    /// <summary>
    /// Sums iValue over the entries whose sEnchantStat exactly matches the enum member's name, case
    /// included. An empty list or no match returns 0, which means +0% in CalcUnitEnchant.
    /// </summary>
    public static int GetEhchantValue(ref List<gStruct.UnitEnchant> list, gConstant.EnchatType type)
    {
        int value = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].sEnchantStat == type.ToString())
            {
                value += list[i].iValue;
            }
        }

        return value;
    }

    /// <summary>
    /// Counts the entries whose sEnchantStat matches the enum name, using the same exact comparison
    /// as GetEhchantValue. It counts entries instead of summing their values.
    /// </summary>
    public static int GetEhchantCount(ref List<gStruct.UnitEnchant> list, gConstant.EnchatType type)
    {
        int count = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].sEnchantStat == type.ToString())
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// The path is relative to a Resources folder. Resources.Load returns null for a missing asset,
    /// and the as-cast also gives null when the asset is not a GameObject.
    /// </summary>
    public static GameObject LoadResource(string m_Path)
    {
        UnityEngine.Object res = Resources.Load(m_Path);
        return res as GameObject;
    }

    /// <summary>
    /// Maps "audio" to "Music" and "image" to "Image". Any other type returns an empty string.
    /// </summary>
    public static string GetTypeDownLoadForlerName(string m_Type)
    {
        switch (m_Type)
        {
            case "audio":
                return "Music";
            case "image":
                return "Image";
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns false when bInvenOverflow is set and also shows a notice whose OK button leads to
    /// the inventory. The return value does not wait for the button. Outside the lobby,
    /// m_bOpenInventory is set before ChangeScene so the request survives the scene change. In the
    /// lobby, forms are closed, the character walks in, and then the inventory opens and the flag
    /// is cleared.
    /// </summary>
    public static bool CheckInvenOverflow()
    {
        if (GameDataManager.Instance.bInvenOverflow)
        {
            Form_MessageBox MSG = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("gFunction1"), "Notice");
            MSG.Button_OK.ButtonClicked += (arg, obj) =>
            {
                LobbySceneControl con = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
                GameDataManager.Instance.m_bOpenInventory = true;
                if (con == null)
                {
                    gFunction.ChangeScene(Loading.LoadScene.LOBBY);
                }
                else
                {
                    // The steps are nested callbacks so they run in order: close all forms, then
                    // restore the main buttons and walk the character, and only when the walk
                    // finishes switch to the BAG state and open the inventory.
                    con.CloseAllForm((str, ob) =>
                    {
                        con.MainFormInstance.SetMainButtons(true);
                        con.MainFormInstance.MoveCharacter(new EventDelegate(() =>
                        {
                            GameDataManager.Instance.m_bMoveCharacter = false;
                            con.MainFormInstance.m_NowBottomButtonState = Form_Main.BottomButtonState.BAG;
                            con.MainFormInstance.SetMainButtons(false);
                            con.OpenForm(BaseSceneControl.FormName.Inventory, false, false);
                            GameDataManager.Instance.m_bOpenInventory = false;
                        }));
                    });
                }
            };
        }

        return !GameDataManager.Instance.bInvenOverflow;
    }

    /// <summary>
    /// Decrypts and parses the heart count. At zero or below, it returns false and opens the
    /// package form set up with the product whose ID is "F60". It uses the lobby form when a scene
    /// control is open, and otherwise the in-game UI's form. With hearts left, it returns true with
    /// no UI.
    /// </summary>
    public static bool CheckHeartCount()
    {
        bool isSuccess = true;

        if (int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sHeart)) <= 0)
        {
            isSuccess = false;
            Form_PakageYouMeng pakage = null;

            if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
            {
                LobbySceneControl cLobby = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
                cLobby.ActivePakageYouMengForm(true);
                pakage = cLobby.m_FormPakageYouMeng.GetComponent<Form_PakageYouMeng>();
            }
            else
            {
                pakage = GameDataManager.Instance.m_cInGameUIControl.m_PakageYouMeng;
                pakage.gameObject.SetActive(true);
            }

            if (pakage != null)
            {
                pakage.Init(GameDataManager.Instance.CashProductInfoList.Find(obj => obj.sCashID.Equals("F60")));
            }
        }

        return isSuccess;
    }

    /// <summary>
    /// Only checks, never deducts. The cost is compared strictly against the decrypted balance, so
    /// a balance of 100 accepts a cost of 100 and rejects 101. GOLD reads sGameMoney and CASH reads
    /// sCashMoney. Any other type returns true. Passing message as false suppresses the notice.
    /// </summary>
    public static bool CheckMoney(string type, int value, bool message = true)
    {
        bool isSuccess = true;

        switch (type)
        {
            case "GOLD":
                if (value > int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney)))
                {
                    if (message)
                    {
                        Form_MessageBox failMessage = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("gFunction2"), "Notice");
                    }

                    isSuccess = false;
                }
                break;

            case "CASH":
                if (value > int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney)))
                {
                    if (message)
                    {
                        Form_MessageBox failMessage = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("gFunction3"), "Notice");
                    }

                    isSuccess = false;
                }
                break;
        }

        return isSuccess;
    }

    public static GameObject LoadUnitAnimation(string sUnitCode)
    {
        // Loads a unit prefab from Resources/Unit by its code. The result is null when no
        // GameObject is stored under that name.
        return Resources.Load("Unit/" + sUnitCode, typeof(GameObject)) as GameObject;
    }

    /// <summary>
    /// Rebuilds the main character display. It removes the old children except the shadow sprite,
    /// instantiates the selected character's prefab under main at scale 40, and optionally writes
    /// "LV.&lt;level&gt; &lt;name&gt;" to the label. It then walks the character in from the side
    /// given by start, waiting 1 second when form is the lobby's main form.
    /// </summary>
    public static void InitMainCharacter(GameObject main, Form_Base form, string start, int nPlus = 1, UILabel label = null)
    {
        #region Clear
        if (main.transform.childCount != 0)
        {
            form.SetCharacterShadow(false);
            // Object.Destroy is deferred until later in the frame, so childCount and the child
            // indices stay stable while this loop runs.
            for (int i = 0; i < main.transform.childCount; i++)
            {
                if(main.transform.GetChild(i).gameObject.name != "sp_ChShadow")
                    UnityEngine.Object.Destroy(main.transform.GetChild(i).gameObject);
            }
        }
        #endregion

        // Takes the first character with bSelect set. The character list must contain a selected
        // entry for its number and prefab path to exist.
        gStruct.MainCharacterInfo info = GameDataManager.Instance.CharacterList.Find(obj => obj.bSelect == true);
        gStruct.CharacterShopInfo characterInfo = GameDataManager.Instance.CharacterShopInfoList.Find(obj => obj.sCharacterNo == info.sCharacterNo);
        Transform character = (Instantiate(Resources.Load("Unit/" + info.sCharacterNo)) as GameObject).transform;
        Transform parent = main.transform;
        if (label != null)
            label.text = "[eeaa00]LV." + info.iCharacterLevel + "[-] " + characterInfo.sCharacterName;
        character.parent = parent;
        character.localScale = new Vector3(40, 40, 40);
        character.localPosition = new Vector3(0, 0, 0);
        character.localEulerAngles = new Vector3(0, 0, 0);


        form.SetCharacterShadow(true);

        // Comparing the GameObjects needs the open scene control to be a LobbySceneControl. The
        // 1-second delay applies only on the lobby's main form.
        float startDelay = form.gameObject == ((GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance).gameObject ? 1f : 0f;
        gFunction.MoveMainCharacter(main, form, start, false, false, startDelay);
        form.SetAnimationDepth(main, nPlus);
    }

    /// <summary>
    /// Tweens main in from off screen to where it already sits, or to (-190, -390) when restart is
    /// true. Children play WALK during the move and IDLE afterwards. The collider is off and
    /// m_bMoveCharacter is true until the tween finishes.
    /// </summary>
    public static TweenPosition MoveMainCharacter(GameObject main, Form_Base form, string start, bool back = false, bool restart = false, float delay = 0f)
    {
        GameDataManager.Instance.m_bMoveCharacter = true;
        TweenPosition tp = main.GetComponent<TweenPosition>();
        if (tp == null)
        {
            tp = main.AddComponent<TweenPosition>();
        }
        Transform parent = main.transform;
        // The target is read before localPosition is overwritten below. Without this order, the
        // tween would end at the off-screen start point.
        Vector3 position = restart ? new Vector3(-190, -390, 0) : parent.localPosition;
        int nBack = back ? -1 : 1;
        tp.duration = 1f;
        tp.delay = delay;
        // "LEFT" starts the move at x = -550, and any other value starts it at x = 550. The
        // current y and z are kept.
        parent.localPosition = (start == "LEFT") ?
                new Vector3(-550, position.y, position.z) : new Vector3(550, position.y, position.z);
        // The sign of the x scale sets the facing. LEFT gives -1 and the other side gives +1, and
        // back swaps both signs.
        parent.localScale = (start == "LEFT") ? new Vector3(-1 * nBack, 1, 1) : new Vector3(1 * nBack, 1, 1);
        for (int i = 0; i < parent.childCount; i++)
        {
            // Only a grandchild at index 0 that has a HeroAnimationControll is animated. Children
            // without one, such as the shadow, are skipped.
            if (parent.GetChild(i).childCount != 0 && parent.GetChild(i).GetChild(0).GetComponent<HeroAnimationControll>() != null)
            {
                parent.GetChild(i).GetChild(0).GetComponent<HeroAnimationControll>().SetAnimationTrigger(HeroAnimationControll.HeroAction.WALK);
            }
        }

        tp.from = parent.localPosition;
        tp.to = position;
        Vector3 from = tp.from;
        Vector3 to = tp.to;
        // back plays a half-length return over 0.5 s. Starting from the destination, it moves
        // halfway toward the entry point. With from.x = -550 and to.x = 0, it runs from 0 to -550
        // − (-550 − 0) × 0.5 = -275.
        if (back)
        {
            tp.duration = 0.5f;
            tp.from = to;
            tp.to = new Vector3(from.x - (from.x - to.x) * 0.5f, from.y, from.z);
        }

        if (main.collider != null)
            main.collider.enabled = false;

        tp.SetOnFinished(new EventDelegate(() =>
        {
            // The finish callback undoes everything set before the tween: it clears the move flag,
            // resets the facing scale, switches to IDLE, and re-enables the collider.
            GameDataManager.Instance.m_bMoveCharacter = false;

            parent.localScale = new Vector3(1, 1, 1);
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i).childCount != 0 && parent.GetChild(i).GetChild(0).GetComponent<HeroAnimationControll>() != null)
                {
                    parent.GetChild(i).GetChild(0).GetComponent<HeroAnimationControll>().SetAnimationTrigger(HeroAnimationControll.HeroAction.IDLE);
                }
            }

            // Restores the full-length from and to after a back play, so the next play of this
            // TweenPosition uses the normal path again.
            if (back)
            {
                tp.from = from;
                tp.to = to;
            }

            if (main.collider != null)
                main.collider.enabled = true;
        }));

        // ResetToBeginning puts the tween back at its start before it is enabled, so a reused
        // TweenPosition does not resume midway.
        tp.ResetToBeginning();
        tp.enabled = true;

        // The walk sound plays only while m_bStartedGame is false.
        if (!GameDataManager.Instance.m_bStartedGame)
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_2, false);
        return tp;
    }

    /// <summary>
    /// Counts up to result one decimal place at a time, ticking every 0.05 s. The units count 1
    /// through 9, the value then jumps to 10 plus result's last digit, and counting continues in
    /// tens, and so on. For 23, the label shows 0–9, then 13, then 23. A result of 0 shows "0" and
    /// stops. The loop sound runs only while counting.
    /// </summary>
    public static IEnumerator StartCountZero(UILabel label, int result, float startDelay = 0)
    {
        int before = 0;
        string resultstring = result.ToString();
        int teen = 1;
        int teenCount = 0;

        // start delay
        yield return new WaitForSeconds(startDelay);

        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_19, true);

        while (true)
        {
            // The "#,##" format turns 0 into an empty string, so zero is written explicitly.
            label.text = before == 0 ? "0" : before.ToString("#,##");

            yield return new WaitForSeconds(0.05f);

            if (result - before == 0)
            {
                break;
            }

            before += teen;

            if (before >= (teen * 10))
            {
                // Reads the digit of result at the place that has just filled up, counting from
                // the right. It adds that digit's value so the lower places match result before
                // counting moves up a place.
                int posCount = int.Parse(resultstring[resultstring.Length - 1 - teenCount].ToString());
                before += (posCount * teen);
                teen *= 10;
                teenCount++;
            }
        }

        GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_19);
    }

    /// <summary>
    /// Reveals result from the lowest digit up. Each place spins through 0–9 twice, 20 ticks of
    /// 0.02 s or about 0.4 s per digit, on top of the digits already fixed, and then settles. For
    /// 42, the units spin and settle on 2, then the tens show 2, 12, …, 92 twice before the final
    /// label "42". A result of 0 skips the loop and shows "0".
    /// </summary>
    public static IEnumerator CountScoreAnim(UILabel label, int result, float startDelay = 0)
    {
        int[] resultArray = new int[10]; // max = 1000000000
        float resultCount = result;
        int value = 0;
        int arrayIndex = 0;
        int total = 0;
        int pow = 0;

        // start delay
        yield return new WaitForSeconds(startDelay);

        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_19, true);


        while ((int)resultCount != 0)
        {
            // Splits off the lowest remaining digit. Dividing by 10 and truncating moves on to the
            // next place, and the loop ends when nothing is left.
            resultArray[arrayIndex] = (int)(resultCount % 10.0f);
            resultCount = (int)(resultCount / 10.0f);

            pow = (int)Mathf.Pow(10.0f, (float)arrayIndex);

            for (int i = 0; i < 20; i++)
            {
                value = ((i % 10) * pow);

                yield return new WaitForSeconds(0.02f);

                label.text = (total + value).ToString("#,##");
            }

            // Fixes the digit just spun into the running total that the next place's spin is drawn
            // on.
            total += pow * resultArray[arrayIndex];
            arrayIndex++;
        }

        GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_19);

        label.text = result == 0 ? "0" : result.ToString("#,##");
    }

    public static IEnumerator CountMoneyAnim(UILabel label, int result, float startDelay = 0)
    {
        int before = int.Parse(label.text.Replace(",", string.Empty));
        int[] beforeArray = new int[10];
        int[] afterArray = new int[10];
        int after = result;
        int arrayCount = 0;

        if (before != after)
        {
            if (before.ToString().Length == after.ToString().Length)
            {

            }
        }

        yield return new WaitForSeconds(0.02f);
    }

    /// <summary>
    /// Steps the label by 1 toward result, once every 0.05 s, starting from the number the label
    /// already shows. The label text must therefore parse as an integer once commas are removed.
    /// For example, going from 5 to 2 shows 4, 3, 2. If the label already equals result, it exits
    /// at once.
    /// </summary>
    public static IEnumerator StartCount(UILabel label, int result, float startDelay = 0)
    {
        int before = int.Parse(label.text.Replace(",", string.Empty));
        int value = result - before;
        // +값인지 -값인지 판단 후 결정 { (value < 0) ?  -1 : 1 }
        int minus = (value < 0) ? -1 : 1;

        while (true)
        {
            if (before == result)
            {
                break;
            }

            before += minus;

            label.text = (before == 0) ? "0" : before.ToString("#,##");

            yield return new WaitForSeconds(0.05f);

        }
    }

    /// <summary>
    /// Fills the slider starting at before. It wraps past full LvUpCount times, playing SFX_21 and
    /// restarting at 0 each time, and then stops exactly at after. The step per tick is 0.01 ×
    /// (remaining wraps + 1), so with LvUpCount 2 the steps are 0.03, then 0.02, then 0.01 on the
    /// final pass. Each WaitForSeconds resumes on a frame, so the real speed also depends on frame
    /// rate.
    /// </summary>
    public static IEnumerator SliderAnimation(UISlider slider, float before, float after, int LvUpCount = 0, float startDelay = 0f, UILabel label = null)
    {
        // start value 
        slider.value = before;
        // start delay time
        yield return new WaitForSeconds(startDelay);

        int count = 0;

        while (true)
        {
            float speed = (count >= LvUpCount) ? 0.01f : 0.01f * (LvUpCount - count + 1);
            yield return new WaitForSeconds(0.01f);

            slider.value += speed;

            if (label != null)
            {
                // Caps the text at 99, so a full bar reads "99%".
                label.text = (((int)(slider.value * 100) >= 100) ? 99 : (int)(slider.value * 100)) + "%";
            }

            // The target after is honored only once all level-up wraps are done. Before that,
            // passing after does not stop the animation.
            if (count >= LvUpCount && slider.value >= after)
            {
                slider.value = after;
                if (label != null)
                {
                    label.text = (((int)(slider.value * 100) >= 100) ? 99 : (int)(slider.value * 100)) + "%";
                }
                break;
            }

            if (count < LvUpCount && slider.value >= 1f)
            {
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_21, false);

                count++;
                slider.value = 0f;
            }
        }
    }

    /// <summary>
    /// Expects three space-separated parts: a hyphenated date, the Korean afternoon or morning
    /// marker, and h:m:s. Afternoon adds 12 except at 12, and morning at 12 becomes hour 0. For
    /// example, afternoon 3:05:00 gives 15:05:00. Strings with two or fewer parts go to
    /// DateTime.Parse in the current culture.
    /// </summary>
    public static DateTime CalcServerTime(string servertime)
    {
        string[] array = servertime.Split(' ');
        if (array.Length > 2)
        {
            string[] date = array[0].Split('-');
            string[] time = array[2].Split(':');
            int times = 0;
            if (array[1] == "오후" && int.Parse(time[0]) != 12)
            {
                times = 12;
            }
            else if (array[1] == "오전" && int.Parse(time[0]) == 12)
            {
                times = -12;
            }
            return new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]), int.Parse(time[0]) + times, int.Parse(time[1]), int.Parse(time[2]));
        }
        else
        {
            return DateTime.Parse(servertime);
        }
    }

    /// <summary>
    /// Downloads the image at url and applies it once the request finishes without error. A null or
    /// empty url does nothing. Exceptions while reading the texture are logged rather than
    /// rethrown.
    /// </summary>
    public static IEnumerator GetProfileImage(string url, UITexture texture)
    {
        if (!string.IsNullOrEmpty(url))
        {
            WWW www = new WWW(url);

            yield return www;

            try
            {
                if (www.error == null && www.texture != null)
                {
                    texture.mainTexture = www.texture;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("ImageLoadError : " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Opens tutorial num only when "Tuto_&lt;num&gt;/" is not in sCustomString and, if before is
    /// given, "Tuto_&lt;before&gt;/" is. The trailing slash keeps "Tuto_1/" from matching inside
    /// "Tuto_11/". This method only reads the markers. It never records one.
    /// </summary>
    public static bool CheckTutorial(int num, int another = -1, int before = -1)
    {
        if (string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.sCustomString) || !GameDataManager.Instance.UserInfo.sCustomString.Contains("Tuto_" + num + "/"))
        {
            if (before == -1 || (!string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.sCustomString) && GameDataManager.Instance.UserInfo.sCustomString.Contains("Tuto_" + before + "/")))
            {
                GameDataManager.Instance.m_cNowOpenSceneControl.OpenTutorial(num);
                return true;
            }
            return false;
        }
        else
            return false;
    }

    /// <summary>
    /// 튜토리얼이 끝난 경우 보상으로 유닛 하나를 자동지급해준다
    /// </summary>
    public static void FinishTutorial()
    {
        // Grants the tutorial reward through FinishTutorialFromSL.
        FinishTutorialFromSL();
    }

    /// <summary>
    /// Reads a file from the Music folder under persistentDataPath into a texture.
    /// Texture2D.LoadImage replaces the placeholder's size and format with the decoded image. A
    /// missing file logs an error and returns the blank 30×30 Alpha8 texture.
    /// </summary>
    public static Texture2D LoadImageFile(string info)
    {
        Texture2D texture = new Texture2D(30, 30, TextureFormat.Alpha8, false);
        if (File.Exists(Application.persistentDataPath + "/Music/" + info))
        {
            FileStream f = new FileStream(Application.persistentDataPath + "/Music/" + info, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(f);
            byte[] bytes = reader.ReadBytes((int)f.Length);
            texture.LoadImage(bytes);
            reader.Close();
            f.Close();
        }
        else
        {
            Debug.LogError("LoadImageFile failed");
        }

        return texture;
    }

    public static float Vector3ForVector2Distance(Vector3 Point1, Vector3 Point2)
    {
        Vector2 v1 = new Vector2(Point1.x, Point2.y);
        Vector2 v2 = new Vector2(Point2.x, Point2.y);
        return Vector2.Distance(v1, v2);
    }
    /// <summary>
    /// Vector3간의 x축 간격을 계산합니다.
    /// </summary>
    public static float Vector3ForXpositionDistance(Vector3 Point1, Vector3 Point2)
    {
        // Only the x components are used, so y and z have no effect on the result.
        float v1 = Point1.x;
        float v2 = Point2.x;
        return Mathf.Abs(v1 - v2);
    }
    /// <summary>
    /// Rolls a float in [0, 100], where Unity's float Range includes both ends, and returns true
    /// when the roll is below the percentage. An input of 30 succeeds about 30% of the time. An
    /// input of 0 never succeeds. An input of 100 fails only on a roll of exactly 100.
    /// </summary>
    public static bool PercentCalc(float m_iPercent)
    {
        float fFloat = UnityEngine.Random.Range(0.0f, 100.0f);

        if (fFloat >= m_iPercent)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// 공격 스피드 계산함수, 예로, (1.5f)가 들어오면, 공격간격이 1.5이상지나면 true를 리턴합니다.
    /// </summary>
    public static bool CollTimeCalc(float m_fDelayTime, float m_fLastUseTIme)
    {
        // The comparison is strict, so exactly m_fDelayTime after the last use is still false.
        // Time.time follows timeScale, so the wait stops while the game is paused at timeScale 0.
        if (Time.time - m_fLastUseTIme > m_fDelayTime)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public static string[] GetSplitString(string FullText, char[] SplitString)
    {
        // Empty pieces are dropped, so "a,,b" split on ',' gives just "a" and "b".
        return FullText.Split(SplitString, System.StringSplitOptions.RemoveEmptyEntries);
    }
    /// <summary>
    /// 프리스트, 그렐 1, 그렐 2, 그렐 3, 방어력 감소가 추가되면 여기에 추가해야한다
    /// </summary>
    public static gClass.Unit_Buff_Code GetUnitBuffEnum(string UnitCode)
    {
        // The default returns the same value as the first case, so any unlisted code is treated as
        // UNIT_BABARIAN.
        switch (UnitCode)
        {
            case "U000A004":
            case "U000B004":
                return gClass.Unit_Buff_Code.UNIT_BABARIAN;
            case "U0000406":
                return gClass.Unit_Buff_Code.UNIT_PRIEST;
            case "U0000407":
            case "U000A407":
                return gClass.Unit_Buff_Code.UNIT_SHAMAN;
            case "U0000413":
            case "U000A413":
            case "U000B413":
                return gClass.Unit_Buff_Code.UNIT_SHIELDMAGICIAN;
            default:
                return gClass.Unit_Buff_Code.UNIT_BABARIAN;
        }
    }
    /// <summary>
    /// 프리스트, 그렐 1, 그렐 2, 그렐 3, 방어력 감소가 추가되면 여기에 추가해야한다
    /// </summary>
    public static UnitEffectControl.BuffEffectType GetUnitBuffEffectEnum(string UnitCode)
    {
        // Unlisted codes return NONE, unlike GetUnitBuffEnum. The two switches also list different
        // codes, so a code may have a buff enum here but only the default there, or the reverse.
        switch (UnitCode)
        {
            case "U000A004":
            case "U000B004":
                return UnitEffectControl.BuffEffectType.DEFENCE_MINUS;
            case "U0000406":
                return UnitEffectControl.BuffEffectType.PRIESTBF;
            case "U0001301": // 바드
                return UnitEffectControl.BuffEffectType.BARDBF;
            case "U0000413":
            case "U000A413":
            case "U000B413":
                return UnitEffectControl.BuffEffectType.SHEILDBF;
            case "U0000405":
                return UnitEffectControl.BuffEffectType.GHELER_1;
            case "U000A405":
                return UnitEffectControl.BuffEffectType.GHELER_2;
            case "U000B405":
                return UnitEffectControl.BuffEffectType.GHELER_3;
            default:
                return UnitEffectControl.BuffEffectType.NONE;
        }
    }
    public static DefenceGameControl.BaseCamp ConvertTagToBasegame(string m_Tag)
    {
        // Only the exact tag "Ally" maps to Ally. Every other tag, including null, maps to Enemy.
        if (m_Tag == "Ally")
        {
            return DefenceGameControl.BaseCamp.Ally;
        }
        else
        {
            return DefenceGameControl.BaseCamp.Enemy;
        }
    }
    public static string ConvertBaseCampToTag(DefenceGameControl.BaseCamp Camp)
    {
        // Inverse of ConvertTagToBasegame, so converting a camp to a tag and back returns the same
        // camp.
        if (Camp == DefenceGameControl.BaseCamp.Ally)
        {
            return "Ally";
        }
        else
        {
            return "Enemy";
        }
    }

    private static void FinishTutorialFromSL()
    {
        string[] UnitArray = { "U0000101", "U0000201", "U0000301", "U0000401" };

        // Unity's integer Range excludes its upper bound, so num is 0–3 and each of the four codes
        // is equally likely. The same code is used for the grant and for the box display.
        int num = UnityEngine.Random.Range(0, 4);

        MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(UnitArray[num]);

        Form_OpenBox form = (GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox);
        form.Init("BOX_UNIT", 1, UnitArray[num], true, string.Empty);
    }

    /// <summary>
    /// Returns true while "Tuto_&lt;num&gt;/" is absent, meaning the tutorial is not done. It has
    /// no side effects, unlike CheckTutorial.
    /// </summary>
    public static bool CheckTutorialState(int num)
    {
        if (string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.sCustomString) || !GameDataManager.Instance.UserInfo.sCustomString.Contains("Tuto_" + num + "/"))
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// 상품 문자열을 변환해 Dictionary<string, GiftPrizeInfo> type으로 Return
    /// </summary>
    public static Dictionary<string, GiftPrizeInfo> GetGiftPrizeDic(string sPrize)
    {
        // Parses "code,type,count" entries separated by "/" into a dictionary keyed by code. For
        // example, "A,X,100/B,Y,5" gives two entries with iNum 100 and 5. A code that appears
        // twice makes Dictionary.Add throw. An entry without exactly three parts is logged and
        // still added with its default fields.
        Dictionary<string, GiftPrizeInfo> dic = new Dictionary<string, GiftPrizeInfo>();

        string[] prizeArray = sPrize.Split(new string[] { "/" }, StringSplitOptions.None);
        foreach (string strPrize in prizeArray)
        {
            GiftPrizeInfo giftInfo = new GiftPrizeInfo();

            string[] prizeInfo = strPrize.Split(new string[] { "," }, StringSplitOptions.None);
            if (prizeInfo.Length != 3)
            {
                Debug.LogError("Gift Prize Items UnMatch!!!");
            }
            else
            {
                giftInfo.sCode = prizeInfo[0];
                giftInfo.sType = prizeInfo[1];
                giftInfo.iNum = int.Parse(prizeInfo[2]);
            }

            dic.Add(giftInfo.sCode, giftInfo);
        }
        return dic;
    }

    /// <summary>
    /// 엘리트 유닛 보따리 구매완료 후 처리
    /// </summary>
    public static void BuyPakageEliteUnitSuccess()
    {
        // Grants the five listed units, records the purchase in tbAttendance, and closes the
        // package form. It then auto-equips the units and shows a success notice.
        string[] sUnitArray = { "U0000010", "U0000108", "U0000211", "U0000306", "U0000410" };

        // 유닛지급
        for (int i = 0; i < sUnitArray.Length; i++)
        {
            MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(sUnitArray[i]);
        }

        // 구매여부 저장
        MonoSingleton<SLDatabase>.Instance.tbAttendance.SetValue<bool>("FinishEliteUnit", true);
        MonoSingleton<SLDatabase>.Instance.tbAttendance.CheckFinishEliteUnit();

        // 창 닫기
        bool isGameResultAppear = Form_PakageEliteUnit.GameResultAppear;
        bool isTutorialAppear = Form_PakageEliteUnit.TutorialAppear;

        Form_PakageEliteUnit pakage = null;
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            LobbySceneControl cLobby = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            cLobby.ActivePakageEliteUnitForm(true);
            pakage = cLobby.m_FormPakageEliteUnit.GetComponent<Form_PakageEliteUnit>();
        }
        else
        {
            pakage = GameDataManager.Instance.m_cInGameUIControl.m_PakageEliteUnit;
        }

        if (pakage != null)
        {
            pakage.Disappear();
        }

        // 엘리트유닛들 자동장착
        AutoEquipEliteUnitItem(sUnitArray);


        // 성공 메시지
        Form_MessageBox message = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("PAKAGE_ELITE_UNIT"), "Notice");
        // The tutorial takes priority: when it applies, tutorial 8 is checked and the scene change
        // to the lobby is skipped. ClickFinish runs in every case.
        message.Button_OK.ButtonClicked += (arg, obj) =>
        {
            // 튜토리얼
            if (isTutorialAppear)
            {
                CheckTutorial(8);
            }
            // 게임 아웃에서
            else if (isGameResultAppear)
            {
                ChangeScene(Loading.LoadScene.LOBBY);
            }
            arg.Button.ClickFinish();
        };
    }

    /// <summary>
    /// 엘리트유닛 자동장착
    /// </summary>
    private static void AutoEquipEliteUnitItem(string[] elitUnitArray)
    {
        // Runs after the units were granted, so each code has an owned entry. List.Find returns
        // the first owned unit with that code, which may be an older copy. Each unit is put into
        // the slot of its own type, and a visible Unit form is refreshed for that slot.
        for (int i = 0; i < elitUnitArray.Length; i++)
        {
            gStruct.HaveUnitInfo haveInfo = GameDataManager.Instance.HaveUnitInfoList.Find(obj => obj.sUnitNo == elitUnitArray[i]);
            MonoSingleton<SLDatabase>.Instance.tbSlot.SetSlot(haveInfo.sSlotType, haveInfo.ID);

            // 유닛 씬이라면 선택된 슬롯 갱신
            if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
            {
                Form_Unit unitForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
                if (unitForm != null && unitForm.gameObject.activeSelf)
                {
                    unitForm.SetAnimation(haveInfo.sSlotType);
                }
            }
        }
    }

    /// <summary>
    /// 골드 보따리 구매완료 후 처리
    /// </summary>
    public static void BuyPakageGoldSuccess()
    {
        // Adds the iCashAmount of the product with ID "P6" as game money. It then closes the
        // package form and refreshes the main info before showing the notice.
        gStruct.CashProductInfo cashInfo = GameDataManager.Instance.SpecialCashProductInfoList.Find(obj => obj.sCashID == "P6");
        MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true, cashInfo.iCashAmount);

        // 마이너스 상태 팝업 창 닫기
        PaySuccessForPakageYouMengClose();

        MonoSingleton<SLDatabase>.Instance.SetMainInfo();

        // 성공 메시지
        string str = GameDataManager.Instance.m_LanguageControl.XMLGetText("PAKAGE_MESSAGE_03");
        // The template's "XX" becomes the amount and "OO" becomes the localized currency name.
        str = str.Replace("XX", cashInfo.iCashAmount.ToString());
        str = str.Replace("OO", GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop2"));

        Form_MessageBox MSG = MIPopup.Show_MessageBox(str, "Notice");
        MSG.Button_OK.ButtonClicked += (arg, obj) =>
        {
            // Resumes in-game play only for a purchase that started in game. The flag is cleared
            // first so a later purchase does not resume play again.
            if (Form_PakageYouMeng.FromInGame && GameDataManager.Instance.m_cInGameUIControl != null)
            {
                Form_PakageYouMeng.FromInGame = false;
                GameDataManager.Instance.m_cInGameUIControl.SetGameState(false);
            }
            arg.Button.ClickFinish();
        };
    }

    /// <summary>
    /// 다이아몬드 부족 등 결제유도창 닫기 확인, 유닛씬은 따로 갱신필요
    /// </summary>
    public static bool CheckPakageYouMengClose()
    {
        // GameObject.Find only returns active objects, so a hidden form ends up in the early false
        // return.
        GameObject obj = GameObject.Find("Form_PakageYouMeng");

        if (obj == null) return false;

        // Returns true only when the form was showing and is closed here. It also refreshes a
        // Stage form, if present, and the main info.
        if (Form_PakageYouMeng.Appear && obj.activeSelf)
        {
            Form_PakageYouMeng.Appear = false;
            Form_PakageYouMeng pakage = obj.GetComponent<Form_PakageYouMeng>();
            if (pakage != null)
                pakage.Disappear();

            // 스테이지 갱신, 합성에서 체력에 사용했을경우
            if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
            {
                Form_Stage form = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Stage) as Form_Stage;
                if (form != null)
                {
                    form.SetInfo();
                }
            }

            MonoSingleton<SLDatabase>.Instance.SetMainInfo();
            return true;
        }

        return false;
    }

    /// <summary>
    /// 정상적으로 구매 완료후 메시지
    /// </summary>
    public static void ShowYouMengBuySuccessMessage(string cashID, int amount)
    {
        // str 변환
        string type = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop1");
        // The currency name defaults to Form_Shop1. An ID containing "C" keeps it, and one
        // containing "F" but not "C" switches to Form_Shop3. "XX" and "OO" in the template are
        // then filled as in BuyPakageGoldSuccess.
        if (cashID.Contains("C"))
        {
            type = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop1");
        }
        else if (cashID.Contains("F"))
        {
            type = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop3");
        }
        // 성공 메시지
        string str = GameDataManager.Instance.m_LanguageControl.XMLGetText("PAKAGE_MESSAGE_03");
        str = str.Replace("XX", amount.ToString());
        str = str.Replace("OO", type);

        Form_MessageBox MSG = MIPopup.Show_MessageBox(str, "Notice");
        MSG.Button_OK.ButtonClicked += (arg, obj) =>
        {
            // The recovery continues only in an infinity stage, when no recovery is already in
            // progress, when the in-game UI exists, and when the purchase came from
            // RecoveryControl.
            if (GameDataManager.Instance.m_bInfinityStageState && !GameDataManager.Instance.m_bInfinityRecoveryState && GameDataManager.Instance.m_cInGameUIControl != null && RecoveryControl.FromRecovery)
            {
                GameDataManager.Instance.m_cInGameUIControl.ContinueRecovery();
            }
            
            arg.Button.ClickFinish();
            
        };
    }

    private static void PaySuccessForPakageYouMengClose()
    {
        // Appear is cleared before the form is hidden. The lobby path also deactivates the form
        // through ActivePakageYouMengForm.
        Form_PakageYouMeng.Appear = false;
        Form_PakageYouMeng pakage = null;
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            LobbySceneControl cLobby = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            cLobby.ActivePakageYouMengForm(false);
            pakage = cLobby.m_FormPakageYouMeng.GetComponent<Form_PakageYouMeng>();
        }
        else
        {
            pakage = GameDataManager.Instance.m_cInGameUIControl.m_PakageYouMeng;
        }

        if (pakage != null)
        {
            pakage.Disappear();
        }
    }

    /// <summary>
    /// Uses the same strict balance comparison as CheckMoney, but shows the purchase package
    /// instead of a text notice. Gold calls Init with no product, while cash preselects the product
    /// whose ID is "C150". Any other type returns true.
    /// </summary>
    public static bool CheckMoneyPakage(string type, int value, bool message = true)
    {
        bool isSuccess = true;

        switch (type)
        {
            case "GOLD":
                if (value > int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney)))
                {
                    if (message)
                    {
                        Form_PakageYouMeng pakage = MIPopup.Show_PakageYouMeng();
                        if (pakage != null)
                        {
                            pakage.Init();
                        }
                    }

                    isSuccess = false;
                }
                break;

            case "CASH":
                if (value > int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney)))
                {
                    if (message)
                    {
                        Form_PakageYouMeng pakage = MIPopup.Show_PakageYouMeng();
                        if (pakage != null)
                        {
                            pakage.Init(GameDataManager.Instance.CashProductInfoList.Find(item => item.sCashID.Equals("C150")));
                        }
                    }

                    isSuccess = false;
                }
                break;
        }

        return isSuccess;
    }

    // 이벤트 로깅 함수들
    public static void UMEventReport(gConstant.UMEventType eventType, string eventStr, int eventCount = 0)
    {
        // Starting from null is harmless because concatenating with null treats it as empty. The
        // ID is a type prefix, then eventStr, then "_count" when the count is positive. For
        // example, CLICK_BUY with "Cash" and 10 gives "BuyCash_10". Unlisted types send eventStr
        // alone.
        string eventID = null;

        switch (eventType)
        {
            case gConstant.UMEventType.CLICK_BUY:
                eventID += "Buy";
                break;

            case gConstant.UMEventType.BUY_CANCEL:
                eventID += "BuyCancel";
                break;

            case gConstant.UMEventType.PAY_CANCEL:
                eventID += "PayCancel";
                break;

            case gConstant.UMEventType.BUY_SUCCESS:
                eventID += "BuySuccess";
                break;

            case gConstant.UMEventType.USE_PROP:
                eventID += "UseProp";
                break;

            case gConstant.UMEventType.CLEAR_LEVEL:
                eventID += "ClearNormalLevel";
                break;

            case gConstant.UMEventType.INFINITY_WAVE:
                eventID += "PassInfinityWave";
                break;
        }

        eventID += eventStr;

        if (eventCount > 0)
        {
            eventID += "_" + eventCount;
        }

        Debug.Log("UMEventID: " + eventID);
        DeviceManager.Instance.UMEventReport(eventID);
    }

    /// <summary>
    /// 아이템 구매/사용 이벤트 로깅. CASH/HEART/GOLD, 0회/1회/10회
    /// </summary>
    public static void UMEventItem(gConstant.UMEventType eventType, string eventStr, int eventCount)
    {
        string eventID = null;

        // The Contains tests catch any string with that letter, and "C" is checked first, so a
        // string containing both "C" and "F" reports as Cash. Unmatched strings pass null, which
        // leaves just the type prefix and the count.
        if (eventStr.Contains("C") || eventStr.Equals("CASH") || eventStr.Equals("DIAMOND"))
        {
            eventID = "Cash";
        }
        else if (eventStr.Contains("F") || eventStr.Equals("HEART"))
        {
            eventID = "Heart";
        }
        else if (eventStr.Contains("G") || eventStr.Equals("GOLD"))
        {
            eventID = "Gold";
        }

        UMEventReport(eventType, eventID, eventCount);
    }

    /// <summary>
    /// 특가보따리 관련 이벤트 로깅. RESULT/BLOCK/UNIT/TUTORIAL/CASH/HEART/GOLD
    /// </summary>
    public static void UMEventPakage(gConstant.UMEventType eventType, string pakageStr)
    {
        string eventID = null;

        // The letter tests run before the exact-name tests, so any string containing C, F or G
        // takes the currency name. "Pakage" is always appended, so an unmatched string reports as
        // "Pakage" after the type prefix.
        if (pakageStr.Contains("C") || pakageStr.Equals("CASH") || pakageStr.Equals("DIAMOND"))
        {
            eventID = "Cash";
        }
        else if (pakageStr.Contains("F") || pakageStr.Equals("HEART"))
        {
            eventID = "Heart";
        }
        else if (pakageStr.Contains("G") || pakageStr.Equals("GOLD"))
        {
            eventID = "Gold";
        }
        else if (pakageStr.Equals("BLOCK"))
        {
            eventID = "Block";
        }
        else if (pakageStr.Equals("RESULT"))
        {
            eventID = "Result";
        }
        else if (pakageStr.Equals("UNIT"))
        {
            eventID = "Unit";
        }

        eventID += "Pakage";
        UMEventReport(eventType, eventID);
    }

    /// <summary>
    /// 상자뽑기 관련 이벤트 로깅. NORMAL/PREMIUM 1회/10회
    /// </summary>
    public static void UMEventBox(gConstant.UMEventType eventType, string boxCode, int boxCount)
    {
        string eventID = null;

        // Only these two box codes get a name. Any other code reports as "Box" with the count, for
        // example "BuyBox_1" for a single CLICK_BUY.
        if (boxCode.Equals("P0000012"))
        {
            eventID += "Normal";
        }
        else if (boxCode.Equals("P0000013"))
        {
            eventID += "Premium";
        }

        eventID += "Box";
        UMEventReport(eventType, eventID, boxCount);
    }

    public static void UMEventLevel(int area)
    {
        // Reports every area up to 10, then only multiples of 10. Area 7 and area 20 are sent, and
        // 15 is skipped. Area 0 is also sent, with no count suffix because the count is not
        // positive.
        bool per = area % 10 == 0 ? true : false;

        // 클리어 10까지, 10의 배수는 매번, 그 밖의 레벨은 패스
        if (area > 10 && !per)
        {
            return;
        }

        UMEventReport(gConstant.UMEventType.CLEAR_LEVEL, string.Empty, area);
    }

    public static void UMEventInfinity(int wave)
    {
        // Integer division groups waves into bands of 20. Waves below 40 all report 20, wave 45
        // reports 40, and wave 65 reports 60. Every call sends a report, so each wave in a band
        // repeats the same ID.
        int result = wave / 20;

        // 클리어 40까지, 20의 배수는 매번
        if (result < 2)
        {
            UMEventReport(gConstant.UMEventType.INFINITY_WAVE, string.Empty, 20);
        }
        else
        {
            UMEventReport(gConstant.UMEventType.INFINITY_WAVE, string.Empty, 20 * result);
        }
    }

    public static void UMEventHero (string heroNo)
    {
        string eventStr = "Hero";
        // Unlisted hero codes report as plain "Hero". CHAR0002, for example, sends
        // "BuySuccessHeroSword".
        switch (heroNo)
        {
            case "CHAR0002":
                eventStr += "Sword";
                break;
            case "CHAR0003":
                eventStr += "Bow";
                break;
            case "CHAR0004":
                eventStr += "Spear";
                break;
            case "CHAR0005":
                eventStr += "Hammer";
                break;
            case "CHAR0006":
                eventStr += "Magic";
                break;
        }

        UMEventReport(gConstant.UMEventType.BUY_SUCCESS, eventStr);
    }
}
