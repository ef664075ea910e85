/*
 * Talks to the game server and stores what it returns. WebConnect is the entry point. GetWebText
 * merges common device fields with the caller's parameters, optionally passes each value through
 * gFunction.EnscriptionMD5, and starts the WaitForDownload coroutine. That coroutine polls and
 * retries, trims the reply, and hands the text back to WebConnect. WebConnect parses the JSON,
 * copies each section it finds into GameDataManager's shared lists and UserInfo through the
 * Set*Info methods, then calls the caller's handler. ResourceFileDownload and GetResourcesDown
 * form a second path: they fetch missing or size-mismatched files one at a time into a Music
 * folder and drive the login scene's progress bar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using System.Text;

/// <summary>
/// A MonoBehaviour so it can run coroutines; other code reaches the single component through
/// Instance, which also creates it on demand.
/// </summary>
public class MINetworkUtil : MonoBehaviour
{
    /// <summary>
    /// Cached by Instance and reset to null by ClearInstance, which OnDestroy calls, so a destroyed
    /// component is not handed out again.
    /// </summary>
    private static MINetworkUtil _instance;
    /// <summary>
    /// Number of 0.1 s polls an attempt may take before WaitForDownload treats it as stalled; 100
    /// polls is roughly 10 s per attempt.
    /// </summary>
    private int m_iConnectLimit = 100;

    // 로컬 URL 전용
    private bool m_bURLType = false;
    /// <summary>
    /// Passed unchanged as the current index into every WWWMultiFileDownloadProgressEventArgs; the
    /// real download position is carried by nStartCount in GetResourcesDown.
    /// </summary>
    private int m_iCurrentIndex = 0;
    /// <summary>
    /// Keeps other code from calling new; the component is obtained through Instance, which uses
    /// AddComponent when none exists.
    /// </summary>
    private MINetworkUtil() { }

    /// <summary>
    /// 공통 정보
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, string> SetGeneralInfo(string userID)
    {
        // Built fresh on every call, so each request gets its own tId GUID. A retry in
        // WaitForDownload resends the same form or URL, so it repeats the original tId.
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("deviceGUID", GameDataManager.Instance.m_sDeviceIMEI);
        dictionary.Add("macAddress", GameDataManager.Instance.m_MacAddress);
        dictionary.Add("osType", gConstant.DeviceOsType.ANDROID.ToString());// 나중에 플랫폼에 따라 바뀔 수 있으니 주의
        dictionary.Add("tId", System.Guid.NewGuid().ToString());
        dictionary.Add("version", DeviceManager.Instance.GetVersion());
        dictionary.Add("serverAddress", gConstant.LocalUrl);

        // UserID is sent only once a user ID is stored. A non-empty userID argument overrides the
        // stored one: "" sends the stored ID, "abc" sends "abc".
        if (GameDataManager.Instance.UserInfo.sUserID != null)
        {
            dictionary.Add("UserID", userID == string.Empty ? GameDataManager.Instance.UserInfo.sUserID : userID);
        }
        return dictionary;
    }

    /// <summary>
    /// 로딩박스 컨트롤
    /// </summary>
    /// <param name="state"></param>
    private void SetLoadingBox(bool state)
    {
        // Does nothing when no scene control is registered, so requests made before a scene is
        // open show no loading box.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(state);
        }
    }

    /// <summary>
    /// 웹 통신을 제어하는 곳
    /// </summary>
    /// <param name="url">타이틀</param>
    /// <param name="dictionary">인자</param>
    /// <param name="eventHandler">통신 결과 함수</param>
    /// <param name="showLoading">로딩 박스 띄우기</param>
    public void WebConnect(string url, Dictionary<string, string> dictionary = null, PritaDor.MIEventHandler<PritaDor.ResultEventArgs> eventHandler = null, bool showLoading = true, string userID = "", UISlider slider = null, bool notupdate = false)
    {
        Debug.Log("通信标题：" + url);


        // The box opened here is closed inside the completion callback on both the failure and
        // success paths.
        if (showLoading == true)
        {
            SetLoadingBox(true);
        }
        // This callback is the only consumer of the download result. It runs once WaitForDownload
        // has a finished reply or has given up with an error.
        GetWebText(url, dictionary, new PritaDor.MIEventHandler<PritaDor.WWWProgressEventArgs>((arg, obj) =>
         {
             // Progress reports that are not finished are ignored, so state is touched only once
             // per request.
             if (arg.IsDone == true)
             {
                 SetLoadingBox(false);


                 // A null UserObject means WaitForDownload saw a transport error. The caller gets
                 // Result false with a null message, and no game state is changed.
                 if (arg.UserObject == null)
                 {
                     if (eventHandler != null)
                     {
                         eventHandler(new PritaDor.ResultEventArgs(false), null);
                     }
                     return;
                 }

                 // The text has already had its first and last characters removed and, when
                 // m_bDescript is set, been passed through DescriptionMD5.
                 JSONObject resultValue = new JSONObject(arg.UserObject.ToString());
                 JSONObject resultMessage = resultValue.GetField("Message");

                 // Logs the full reply only inside the editor.
                 if (Application.isEditor)
                 {
                     Debug.Log(resultValue);
                 }

                 // The comparison is case-insensitive through ToUpper, so "success" and "Success"
                 // both count as success.
                 bool result = resultValue.GetField("Result").str.ToUpper().Equals("SUCCESS");
                 // Each section is applied only if present and not the JSON literal null. The
                 // order matters. SetUserInfo runs before SetInventoryInfo, so when both arrive,
                 // the inventory step recomputes bInvenOverflow with the new slot count and the
                 // new item list.
                 if (resultValue.GetField("UserInfo") != null && resultValue.GetField("UserInfo").ToString() != "null")
                 {
                     // notupdate is inverted here: passing notupdate true stores the user data but
                     // skips refreshing the lobby main form.
                     SetUserInfo(resultValue.GetField("UserInfo"), !notupdate);
                 }
                 if (resultValue.GetField("Characters") != null && resultValue.GetField("Characters").ToString() != "null")
                 {
                     SetCharacterInfo(resultValue.GetField("Characters"));
                 }
                 // SetHaveUnitInfo and SetSlotInfo each rebuild UseReadyUnitList. Slots is applied
                 // after Units, so when a reply carries both, the final rebuild sees both new
                 // lists.
                 if (resultValue.GetField("Units") != null && resultValue.GetField("Units").ToString() != "null")
                 {
                     SetHaveUnitInfo(resultValue.GetField("Units"));
                 }
                 if (resultValue.GetField("UnitCollection") != null && resultValue.GetField("UnitCollection").ToString() != "null")
                 {
                     SetUnitCollectionInfo(resultValue.GetField("UnitCollection"));
                 }
                 if (resultValue.GetField("Slots") != null && resultValue.GetField("Slots").ToString() != "null")
                 {
                     SetSlotInfo(resultValue.GetField("Slots"));
                 }
                 if (resultValue.GetField("Inventory") != null && resultValue.GetField("Inventory").ToString() != "null")
                 {
                     SetInventoryInfo(resultValue.GetField("Inventory"));
                 }
                 // SetQuestInfo adds the received quests to QuestStateList and also starts the
                 // lobby's quest clear view.
                 if (resultValue.GetField("QuestState") != null && resultValue.GetField("QuestState").ToString() != "null")
                 {
                     SetQuestInfo(resultValue.GetField("QuestState"));
                 }
                 // Unlike the sections above, only field presence is checked here, not the literal
                 // null.
                 if (resultValue.GetField("ServerTime") != null)
                 {
                     GameDataManager.Instance.m_sServerTime = resultValue.GetField("ServerTime").str;
                     // The offset is server time minus local time, less 5 s, truncated to whole
                     // seconds. With a server at 12:00:30 and a device at 12:00:00,
                     // m_iTimeDefference becomes 25.
                     TimeSpan temp = gFunction.CalcServerTime(GameDataManager.Instance.m_sServerTime) - System.DateTime.Now;
                     GameDataManager.Instance.m_iTimeDefference = (int)(temp.TotalSeconds - 5);
                 }

                 // The handler runs after every section has been stored, so it can read the fresh
                 // data. Its second argument is the Message field, which may be null.
                 if (eventHandler != null)
                 {
                     eventHandler(new PritaDor.ResultEventArgs(result), resultMessage);
                 }

                 // The login check runs after the caller's handler, so any popup it opens appears
                 // over whatever the handler showed.
                 if (url == "/Login/LoginConfirm")
                 {
                     CheckLoginState(resultValue);
                 }
             }
         }), userID, slider);
    }

    /// <summary>
    /// 로그인 정보를 분석하는 부분
    /// </summary>
    /// <param name="json"></param>
    private void CheckLoginState(JSONObject json)
    {
        Form_MessageBox messageBox;
        string message = string.Empty;
        string title = string.Empty;
        // Comment is read for every LoginConfirm reply, including successful ones; only the five
        // strings below lead to a popup.
        string comment = json.GetField("Comment").str;
        // Blocked user and blocked device share the same text keys and title. The other three
        // cases use a fixed "Notice" title.
        if (comment == "Blocked User")
        {
            message = GameDataManager.Instance.m_LanguageControl.XMLGetText("MiNetworkUtil1");
            title = GameDataManager.Instance.m_LanguageControl.XMLGetText("MiNetworkUtil2");
        }
        else if (comment == "Not Exist ID")
        {
            message = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login7");
            title = "Notice";
        }
        else if (comment == "Incorrect Password")
        {
            message = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login4");
            title = "Notice";
        }
        else if (comment == "Already Exist ID")
        {
            message = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login8");
            title = "Notice";
        }
        else if (comment == "Blocked Device")
        {
            message = GameDataManager.Instance.m_LanguageControl.XMLGetText("MiNetworkUtil1");
            title = GameDataManager.Instance.m_LanguageControl.XMLGetText("MiNetworkUtil2");
        }
        // An unrecognized comment leaves message empty, so no popup is shown.
        if (!string.IsNullOrEmpty(message))
        {
            // For either blocked case, pressing OK closes the application. For the other cases, OK
            // only dismisses the box.
            bool quit = comment == "Blocked User" || comment == "Blocked Device";
            messageBox = MIPopup.Show_MessageBox(message, title, false, 0, string.Empty, false);
            messageBox.Button_OK.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>((arg, obj) =>
            {
                if (quit == true)
                {
                    Debug.LogError("??");
                    Application.Quit();
                }
            });
        }
    }

    /// <summary>
    /// Reports a finished store purchase to /Shop/BuyCashSuccess. resultDic must hold productId,
    /// tradeID and purchaseToken, or the dictionary indexer throws KeyNotFoundException before any
    /// request is sent.
    /// </summary>
    public void SendToServerIAPResult(Dictionary<string, string> resultDic, string data)
    {
        MINetworkUtil.Instance.WebConnect("/Shop/BuyCashSuccess"
        , new Dictionary<string, string>() {
            { "cashID",GameDataManager.Instance.m_SDKControl.CashID(resultDic["productId"]) },
            { "orderID",resultDic["tradeID"] },
            { "billingToken",resultDic["purchaseToken"] },
            { "fullMessage",data }
        }
        , new PritaDor.MIEventHandler<PritaDor.ResultEventArgs>((ar, ob) =>
        {
            // The success path expects the open scene to be the lobby, because the Shop form is
            // reached through it.
            if (ar.Result == true)
            {
                JSONObject jo = (JSONObject)ob;
                LobbySceneControl lobbySceneControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
                gStruct.CashProductInfo temp = new gStruct.CashProductInfo();

                #region 최초결제
                // It counts as a first purchase only when productId matches no sCashID in
                // SpecialCashProductInfoList. With entries S20 and S80, buying S20 gives false and
                // buying any other ID gives true.
                bool firstBilling = true;
                for (int i = 0; i < GameDataManager.Instance.SpecialCashProductInfoList.Count; i++)
                {
                    temp = GameDataManager.Instance.SpecialCashProductInfoList[i];
                    if (temp.sCashID == resultDic["productId"])
                    {
                        firstBilling = false;
                    }
                }

                // On a first purchase, the shared first-billing flag is cleared and the Shop form
                // is told to update its display.
                if (firstBilling == true)
                {
                    Debug.LogError("if 0 in");
                    GameDataManager.Instance.m_bFirstBilling = false;
                    (lobbySceneControl.GetForm(BaseSceneControl.FormName.Shop) as Form_Shop).SetFirstBilling();
                }

                // This pass over the special products only writes log lines and changes no state.
                for (int i = 0; i < GameDataManager.Instance.SpecialCashProductInfoList.Count; i++)
                {
                    temp = GameDataManager.Instance.SpecialCashProductInfoList[i];
                    if (temp.sCashID == "S20")
                    {
                        Debug.LogError("if 1 in");
                    }
                    else if (temp.sCashID == "S80")
                    {
                        Debug.LogError("if 2 in");
                    }
                }
                #endregion

                #region 보급품 결제 성공 처리
                //보급품 Form이 열려있다면
                Form_Pakage tempPakageForm = lobbySceneControl.GetForm(BaseSceneControl.FormName.Pakage) as Form_Pakage;
                // GetForm yields null when the package form is not open, so the package purchase
                // is recorded only while that form is showing.
                if (tempPakageForm != null)
                {
                    tempPakageForm.m_bBuy = true;
                    // The purchase time is stored per user under the user ID plus a fixed suffix,
                    // in DateTime.ToString's culture-dependent format.
                    PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastBuyPakage", DateTime.Now.ToString());

                    //닫아버린다!
                    tempPakageForm.Close();
                }
                #endregion

                #region 보급품(중국) 결제 성공 처리
                //보급품 Form이 열려있다면
                Form_PakageChina china = lobbySceneControl.GetForm(BaseSceneControl.FormName.PakageChina) as Form_PakageChina;

                // Lets an open China package form recheck its own purchase state after the
                // payment.
                if (china != null)
                {
                    china.CheckPakageState();
                }
                #endregion
            }
            else
            {
                Debug.LogError("buyCashSuccess Fail" + ob.ToString());
            }
        }), true);
    }

    /// <summary>
    /// Same endpoint as SendToServerIAPResult, but the cash ID comes from
    /// GameDataManager.puchares_CashID, the order ID and message come from the OrderID and Data
    /// keys, and the billing token is sent empty.
    /// </summary>
    public void SendToServerIAPResultIOS(Dictionary<string, string> resultDic, string data)
    {
        MINetworkUtil.Instance.WebConnect("/Shop/BuyCashSuccess"
        , new Dictionary<string, string>() {
            { "cashID",GameDataManager.Instance.puchares_CashID },
            { "orderID",resultDic["OrderID"] },
            { "billingToken",string.Empty },
            { "fullMessage",resultDic["Data"] }
        }
        , new PritaDor.MIEventHandler<PritaDor.ResultEventArgs>((ar, ob) =>
        {
            if (ar.Result == true)
            {
                JSONObject jo = (JSONObject)ob;
                LobbySceneControl lobbySceneControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;

                // Unlike the other purchase path, every successful purchase here clears the
                // first-billing flag, with no product check.
                GameDataManager.Instance.m_bFirstBilling = false;
                (lobbySceneControl.GetForm(BaseSceneControl.FormName.Shop) as Form_Shop).SetFirstBilling();
            }
            else
            {
                Debug.LogError("buyCashSuccess Fail" + ob.ToString());
            }
        }), true);
    }

    /// <summary>
    /// Sends a purchase report with a fixed cash ID and order ID; the result is only logged.
    /// </summary>
    public void SendToServerIAPResultTest(string data)
    {
        MINetworkUtil.Instance.WebConnect("/Shop/BuyCashSuccess"
        , new Dictionary<string, string>() {
            { "cashID","ChinaTest" },
            { "orderID","orderID" },
            { "billingToken",string.Empty },
            { "fullMessage",data }
        }
        , new PritaDor.MIEventHandler<PritaDor.ResultEventArgs>((ar, ob) =>
        {
            if (ar.Result == true)
            {
                Debug.LogError("Buy Cash Test Success");
            }
            else
            {
                Debug.LogError("buyCashSuccess Fail" + ob.ToString());
            }
        }), true);
    }

    /// <summary>
    /// 퀘스트 정보 설정
    /// </summary>
    /// <param name="json"></param>
    public void SetQuestInfo(JSONObject json)
    {
        // The list is skipped when it is empty, or when its first entry is an empty string or the
        // literal null. A reply of [null] therefore adds no quests. Only the first entry is
        // checked.
        if (json.list.Count != 0) // 퀘스트 리스트가 비어있지 않은지 확인!
        {
            if (!string.IsNullOrEmpty(json.list[0].ToString()))// 0번째 리스트가 null이나, 공백이 아닐때만 진행
            {
                if (json.list[0].ToString().ToUpper() != "NULL")
                {// 0번 리스트가 null이 아닐때 진행!
                    for (int i = 0; i < json.list.Count; i++)
                    {
                        // Each entry must carry all eight fields read below.
                        JSONObject QuestStateObject = (JSONObject)json.list[i];
                        gStruct.QuestState tempQuestState = new gStruct.QuestState();

                        tempQuestState.sQuestID = QuestStateObject.GetField("QuestID").str;
                        tempQuestState.sQuestDescription = QuestStateObject.GetField("QuestDescription").str;
                        tempQuestState.sQuestName = QuestStateObject.GetField("QuestName").str;
                        tempQuestState.sQuestType = QuestStateObject.GetField("QuestType").str;

                        // JSON numbers arrive as floating values and are truncated toward zero by
                        // the int cast.
                        tempQuestState.iQuestStep = (int)QuestStateObject.GetField("QuestStep").n;
                        tempQuestState.ProgressValue = (int)QuestStateObject.GetField("ProgressValue").n;

                        tempQuestState.Progress = QuestStateObject.GetField("Progress").b;
                        tempQuestState.RewardOn = QuestStateObject.GetField("Reward").b;

                        GameDataManager.Instance.QuestStateList.Add(tempQuestState);

                    }
                }
            }
        }

        // The quest clear view starts whenever the open scene is the lobby, even if no quests were
        // added.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            LobbySceneControl temp = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            if (temp != null)
            {
                temp.StartQuestClearView();
            }
        }
    }

    /// <summary>
    /// 인벤토리 정보 설정
    /// </summary>
    /// <param name="json"></param>
    private void SetInventoryInfo(JSONObject json)
    {
        // Cleared first, so a reply of [null] leaves an empty inventory.
        GameDataManager.Instance.InventoryInfoList.Clear();

        // Reads list[0] without a count check, so the Inventory array needs at least one element.
        // [null] stands for an empty inventory.
        if (json.list[0] != null && json.list[0].ToString().ToUpper() != "NULL" && json.list[0] != (object)string.Empty)
        {
            for (int i = 0; i < json.list.Count; i++)
            {
                gStruct.InventoryInfo tempInventoryInfo = new gStruct.InventoryInfo();

                JSONObject tempInventoryInfoObject = (JSONObject)json.list[i];
                tempInventoryInfo.ID = (int)tempInventoryInfoObject.GetField("ID").n;
                tempInventoryInfo.iCount = (int)tempInventoryInfoObject.GetField("iCount").n;
                tempInventoryInfo.itemPrice = (int)tempInventoryInfoObject.GetField("itemPrice").n;
                tempInventoryInfo.sDescription = tempInventoryInfoObject.GetField("sDescription").str;
                tempInventoryInfo.sEtc = tempInventoryInfoObject.GetField("sEtc").str;
                tempInventoryInfo.sEtc2 = tempInventoryInfoObject.GetField("sEtc2").str;
                tempInventoryInfo.sItemCode = tempInventoryInfoObject.GetField("sItemCode").str;
                tempInventoryInfo.sItemName = tempInventoryInfoObject.GetField("sItemName").str;
                tempInventoryInfo.sItemType = tempInventoryInfoObject.GetField("sItemType").str;
                tempInventoryInfo.sMoneyType = tempInventoryInfoObject.GetField("sMoneyType").str;
                tempInventoryInfo.sVersion = tempInventoryInfoObject.GetField("sVersion").str;

                GameDataManager.Instance.InventoryInfoList.Add(tempInventoryInfo);
            }
        }

        // sInvenSlotCount is stored in EnscriptionMD5 form, and this relies on DescriptionMD5
        // turning it back into digits for int.Parse. The inventory counts as full once the item
        // count reaches the slot count: 20 slots and 20 items gives true.
        GameDataManager.Instance.bInvenOverflow = (int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount)) <= GameDataManager.Instance.InventoryInfoList.Count)?true:false;
    }

    /// <summary>
    /// 도감 정보 설정
    /// </summary>
    /// <param name="json"></param>
    private void SetUnitCollectionInfo(JSONObject json)
    {
        // Fully replaced on every call. A [null] entry is skipped.
        GameDataManager.Instance.UnitCollectionList.Clear();

        // Every entry is checked for the literal null, not just the first, so an array mixing real
        // entries and nulls keeps only the real ones.
        for (int i = 0; i < json.list.Count; i++)
        {
            gStruct.UnitCollection tempUnitInfo = new gStruct.UnitCollection();

            JSONObject tempUnitObject = (JSONObject)json.list[i];
            if (tempUnitObject == null || tempUnitObject.ToString().ToUpper() == "NULL")
                continue;

            tempUnitInfo.ID = (int)tempUnitObject.GetField("ID").n;
            tempUnitInfo.sUnitNo = tempUnitObject.GetField("sUnitNo").str;

            GameDataManager.Instance.UnitCollectionList.Add(tempUnitInfo);
        }
    }

    /// <summary>
    /// 슬롯 정보 설정
    /// </summary>
    /// <param name="json"></param>
    private void SetSlotInfo(JSONObject json)
    {
        // The slot list is replaced on every call.
        GameDataManager.Instance.SlotInfoList.Clear();

        for (int i = 0; i < json.list.Count; i++)
        {
            gStruct.SlotInfo tempSlotInfo = new gStruct.SlotInfo();

            JSONObject slotInfo = (JSONObject)json.list[i];

            tempSlotInfo.sSlotType = slotInfo.GetField("sSlotType").str;
            tempSlotInfo.iUnitID = (int)slotInfo.GetField("iUnitID").n;
            // The JSON key iSlotEnchantLevel is stored into iSlotLevel.
            tempSlotInfo.iSlotLevel = (int)slotInfo.GetField("iSlotEnchantLevel").n;
            GameDataManager.Instance.SlotInfoList.Add(tempSlotInfo);
        }

        // The ready-unit list is rebuilt from scratch with the new slots, one SetUseReadyUnit call
        // per slot type in this fixed order.
        GameDataManager.Instance.UseReadyUnitList.Clear();

        gFunction.SetUseReadyUnit("SWORD");               // 검 슬롯 세팅
        gFunction.SetUseReadyUnit("HAMMER");              // 해머 슬롯 세팅
        gFunction.SetUseReadyUnit("SPEAR");               // 창 슬롯 세팅
        gFunction.SetUseReadyUnit("BOW");                // 활 슬롯 세팅
        gFunction.SetUseReadyUnit("MAGIC");               // 마법 슬롯 세팅
        gFunction.SetUseReadyUnit("MULTI"); // 확장 슬롯 세팅
    }

    /// <summary>
    /// 보유 유닛 정보 설정
    /// </summary>
    /// <param name="json"></param>
    private void SetHaveUnitInfo(JSONObject json)
    {
        // Unlike the other lists, this one is cleared only when the reply holds real entries. A
        // [null] array keeps the previously stored units.
        if (json != null && json.list[0] != null && json.list[0].ToString().ToUpper() != "NULL")
        {
            GameDataManager.Instance.HaveUnitInfoList.Clear();
            for (int count = 0; count < json.list.Count; count++)
            {
                gStruct.HaveUnitInfo tempUnitInfo = new gStruct.HaveUnitInfo();

                JSONObject tempUnitObject = (JSONObject)json.list[count];

                tempUnitInfo.ID = (int)tempUnitObject.GetField("ID").n;
                tempUnitInfo.sUnitNo = tempUnitObject.GetField("sUnitNo").str;
                tempUnitInfo.iUnitLevel = (int)tempUnitObject.GetField("iUnitLevel").n;
                tempUnitInfo.iExp = (int)tempUnitObject.GetField("iExp").n;
                tempUnitInfo.iTryCombineCount = (int)tempUnitObject.GetField("iTryCombineCount").n;
                tempUnitInfo.iTryCombineBonus = (int)tempUnitObject.GetField("iTryCombineBonus").n;
                tempUnitInfo.sGrade = (int)tempUnitObject.GetField("sGrade").n;
                tempUnitInfo.sSlotTypeString = tempUnitObject.GetField("sSlotTypeString").str;
                tempUnitInfo.sSlotType = tempUnitObject.GetField("sSlotType").str;
                // Each unit gets its own new lists, so enchants and options from one unit never
                // leak into another.
                tempUnitInfo.UnitEnchantList = new List<gStruct.UnitEnchant>();
                tempUnitInfo.UnitOptionList = new List<gStruct.UnitOption>();

                // Nested lists use the same sentinel: a first entry of the literal null means the
                // unit has none. The list must still have at least one element.
                if (tempUnitObject.GetField("UnitEnchantList").list[0] != null && tempUnitObject.GetField("UnitEnchantList").list[0].ToString().ToUpper() != "NULL")
                {
                    for (int j = 0; j < tempUnitObject.GetField("UnitEnchantList").list.Count; j++)
                    {
                        JSONObject unitEnchantList = (JSONObject)tempUnitObject.GetField("UnitEnchantList").list[j];
                        gStruct.UnitEnchant tempUnitEnchantInfo = new gStruct.UnitEnchant();
                        tempUnitEnchantInfo.sEnchantStat = unitEnchantList.GetField("sEnchantStat").str;
                        tempUnitEnchantInfo.iValue = (int)unitEnchantList.GetField("iValue").n;
                        tempUnitInfo.UnitEnchantList.Add(tempUnitEnchantInfo);
                    }
                }

                if (tempUnitObject.GetField("UnitOptionList").list[0] != null && tempUnitObject.GetField("UnitOptionList").list[0].ToString().ToUpper() != "NULL")
                {
                    for (int j = 0; j < tempUnitObject.GetField("UnitOptionList").list.Count; j++)
                    {
                        JSONObject unitOptionList = (JSONObject)tempUnitObject.GetField("UnitOptionList").list[j];
                        gStruct.UnitOption tempUnitOptionInfo = new gStruct.UnitOption();
                        tempUnitOptionInfo.sOptionCode = unitOptionList.GetField("sOptionCode").str;
                        tempUnitOptionInfo.sValue = unitOptionList.GetField("sValue").str;
                        tempUnitInfo.UnitOptionList.Add(tempUnitOptionInfo);
                    }
                }
                GameDataManager.Instance.HaveUnitInfoList.Add(tempUnitInfo);
            }
        }
        // The ready-unit list is rebuilt even when the unit list was kept, so it always reflects
        // the current slots and units.
        GameDataManager.Instance.UseReadyUnitList.Clear();

        gFunction.SetUseReadyUnit("SWORD");               // 검 슬롯 시작유닛
        gFunction.SetUseReadyUnit("HAMMER");              // 해머 슬롯 시작유닛 
        gFunction.SetUseReadyUnit("SPEAR");               // 창 슬롯 시작유닛
        gFunction.SetUseReadyUnit("BOW");                // 활 슬롯 시작유닛
        gFunction.SetUseReadyUnit("MAGIC");               // 마법 슬롯 시작유닛
        gFunction.SetUseReadyUnit("MULTI");               // 확장 슬롯 시작유닛
    }

    /// <summary>
    /// 캐릭터 정보 설정
    /// </summary>
    /// <param name="json"></param>
    private void SetCharacterInfo(JSONObject json)
    {
        // Characters are replaced wholesale on each reply.
        GameDataManager.Instance.CharacterList.Clear();

        for (int i = 0; i < json.list.Count; i++)
        {
            gStruct.MainCharacterInfo characterInfo = new gStruct.MainCharacterInfo();
            JSONObject characterObject = (JSONObject)json.list[i];

            characterInfo.iCharacterID = (int)characterObject.GetField("iCharacterID").n;
            characterInfo.sCharacterNo = (string)characterObject.GetField("sCharacterNo").str;
            characterInfo.bSelect = characterObject.GetField("bSelect").b;
            characterInfo.sCreateDate = (string)characterObject.GetField("dtCreateDate").str;
            characterInfo.iCharacterLevel = (int)characterObject.GetField("iCharacterLevel").n;

            GameDataManager.Instance.CharacterList.Add(characterInfo);

            // Only a selected character is enriched from the shop list and from the level table,
            // which is matched on both character number and current level. If several entries are
            // selected, the last one becomes EquipCharacter.
            if (characterInfo.bSelect == true)
            {
                gStruct.CharacterShopInfo tempCharacterShopInfo = GameDataManager.Instance.CharacterShopInfoList.Find(o => o.sCharacterNo == characterInfo.sCharacterNo);

                gStruct.CharacterLevelTable tempCharacterLevelTable = GameDataManager.Instance.CharacterLevelTable.Find(o => o.sCharacterNo == characterInfo.sCharacterNo && o.iCharacterLevel == characterInfo.iCharacterLevel);

                characterInfo.sValueDesc1 = tempCharacterShopInfo.sValueDesc1;
                characterInfo.sValueDesc2 = tempCharacterShopInfo.sValueDesc2;
                characterInfo.iValue1 = tempCharacterLevelTable.iValue1;
                characterInfo.iValue2 = tempCharacterLevelTable.iValue2;

                GameDataManager.Instance.EquipCharacter = characterInfo;
            }
        }
    }

    /// <summary>
    /// 유저 정보 설정
    /// </summary>
    /// <param name="json"></param>
    private void SetUserInfo(JSONObject json,bool update)
    {
        // Every field of the shared UserInfo is overwritten, so the reply must contain all of the
        // keys read below.
        GameDataManager.Instance.UserInfo.sUserID = json.GetField("sUserID").str;
        GameDataManager.Instance.UserInfo.sUUID = json.GetField("sUUID").str;
        GameDataManager.Instance.UserInfo.sPassword = json.GetField("sPassword").str;
        GameDataManager.Instance.UserInfo.sNickName = json.GetField("sNickName").str;
        GameDataManager.Instance.UserInfo.sPhoneNumber = json.GetField("sPhoneNumber").str;
        GameDataManager.Instance.UserInfo.sCreateDate = json.GetField("dtCreateDate").str;
        GameDataManager.Instance.UserInfo.sLastPlayDate = json.GetField("dtLastPlayDate").str;
        GameDataManager.Instance.UserInfo.sGCMID = json.GetField("sGCMID").str;
        GameDataManager.Instance.UserInfo.sOS = json.GetField("sOS").str;
        GameDataManager.Instance.UserInfo.sPlatformURL = json.GetField("sPlatformURL").str;
        GameDataManager.Instance.UserInfo.sVersion = json.GetField("sVersion").str;
        GameDataManager.Instance.UserInfo.sCustomString = json.GetField("sCustomString").str;
        GameDataManager.Instance.UserInfo.dtLastHeartGen = json.GetField("dtLastHeartGen").str;
        GameDataManager.Instance.UserInfo.dtAttendanceCreated = json.GetField("dtAttendanceCreated").str;
        // The five values for money, tower level, slot count and heart are kept as EnscriptionMD5
        // of their decimal text. A reader must apply DescriptionMD5 and parse, as the last line of
        // this method does.
        GameDataManager.Instance.UserInfo.sGameMoney = gFunction.EnscriptionMD5(((int)(json.GetField("iGameMoney").n)).ToString());
        GameDataManager.Instance.UserInfo.sCashMoney = gFunction.EnscriptionMD5(((int)(json.GetField("iCashMoney").n)).ToString());
        GameDataManager.Instance.UserInfo.sTowerLevel = gFunction.EnscriptionMD5(((int)(json.GetField("iTowerLevel").n)).ToString());
        GameDataManager.Instance.UserInfo.sInvenSlotCount = gFunction.EnscriptionMD5(((int)(json.GetField("iInvenSlotCount").n)).ToString());
        GameDataManager.Instance.UserInfo.sHeart = gFunction.EnscriptionMD5(((int)(json.GetField("iHeart").n)).ToString());
        GameDataManager.Instance.UserInfo.bOpenMultislot = json.GetField("bOpenMultislot").b;
        GameDataManager.Instance.UserInfo.bBlockedUser = json.GetField("bBlockedUser").b;
        GameDataManager.Instance.UserInfo.bExposeURL = json.GetField("bExposeURL").b;
        GameDataManager.Instance.UserInfo.bAllowPush = json.GetField("bAllowPush").b;
        GameDataManager.Instance.UserInfo.bAllowKakaoMessage = json.GetField("bAllowKakaoMessage").b;
        GameDataManager.Instance.UserInfo.iMaxSlotPoint = (int)json.GetField("iMaxSlotPoint").n;
        GameDataManager.Instance.UserInfo.iCurrentSlotPoint = (int)json.GetField("iCurrentSlotPoint").n;
        GameDataManager.Instance.UserInfo.iTotalInviteCount = (int)json.GetField("iTotalInviteCount").n;
        GameDataManager.Instance.UserInfo.iHeart2 = (int)json.GetField("iHeart2").n;
        GameDataManager.Instance.UserInfo.dtLastHeart2Gen = json.GetField("dtLastHeart2Gen").str;
        GameDataManager.Instance.UserInfo.bManagerID = json.GetField("bManagerID").b;
        GameDataManager.Instance.UserInfo.iAccountLevel = (int)json.GetField("iAccountLevel").n;
        GameDataManager.Instance.UserInfo.iAccountExp = (int)json.GetField("iAccountExp").n;
        GameDataManager.Instance.UserInfo.dtMultislotExpire = json.GetField("dtMultislotExpire").str;
        GameDataManager.Instance.UserInfo.dtBuyPackage1 = json.GetField("dtBuyPackage1").str;
        GameDataManager.Instance.UserInfo.dtBuyPackage2 = json.GetField("dtBuyPackage2").str;
        LobbySceneControl tempScene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;

        // The main form is refreshed only when the caller allowed it and the open scene is the
        // lobby with its main form created.
        if (update == true && tempScene != null && tempScene.MainFormInstance != null)
        {
            tempScene.MainFormInstance.SetMainInfo(false, false);
        }
        // This uses the inventory list as it stood before this reply. When the reply also has an
        // Inventory section, SetInventoryInfo runs next and recomputes the flag.
        GameDataManager.Instance.bInvenOverflow = (int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount)) <= GameDataManager.Instance.InventoryInfoList.Count) ? true : false;
    }

    /// <summary>
    /// 웹 통신 함수
    /// </summary>
    /// <param name="url">웹 링크</param>
    /// <param name="arg">인자</param>
    /// <param name="eventHandler">완료시 실행할 함수</param>
    public void GetWebText(string url, Dictionary<string, string> arg, PritaDor.MIEventHandler<PritaDor.WWWProgressEventArgs> eventHandler, string userID, UISlider slider)
    {
        // m_bURLType selects a query-string request. Otherwise the parameters go in a POST form.
        // Both branches prefix gConstant.LocalUrl to the path.
        if (m_bURLType == true)
        {
            url = gConstant.LocalUrl + url;
            WWWForm webArg = new WWWForm();
            Dictionary<string, string> tempConCatDictionary = new Dictionary<string, string>();
            string temp = string.Empty;
            // The common fields are merged first, then the caller's. Dictionary.Add throws if a
            // caller key repeats a common key such as UserID or tId.
            foreach (KeyValuePair<string, string> kv in SetGeneralInfo(userID))
            {
                tempConCatDictionary.Add(kv.Key, kv.Value);
            }
            if (arg != null)
            {
                foreach (KeyValuePair<string, string> kv in arg)
                {
                    tempConCatDictionary.Add(kv.Key, kv.Value);
                }
            }

            // Builds "key=value&" pairs with a trailing ampersand. Only values are escaped. With
            // m_bEncrypt, each value goes through EnscriptionMD5 before escaping.
            foreach (KeyValuePair<string, string> kv in tempConCatDictionary)
            {
                if (GameDataManager.Instance.m_bEncrypt == true)
                {
                    temp += kv.Key + "=" + WWW.EscapeURL(gFunction.EnscriptionMD5(kv.Value), System.Text.Encoding.UTF8) + "&";
                }
                else
                {
                    temp += kv.Key + "=" + WWW.EscapeURL(kv.Value) + "&";
                }
            }

            WWW www = new WWW(url + "?" + temp);
            Debug.Log(www.url);
            // The empty webArg is passed along because WaitForDownload reuses it whenever it
            // starts a retry.
            StartCoroutine(WaitForDownload(www, eventHandler, webArg, 0, slider));
        }
        else
        {
            url = gConstant.LocalUrl + url;
            WWWForm webArg = new WWWForm();

            // AddField accepts repeated keys, so in this branch a caller key equal to a common key
            // is sent twice rather than throwing.
            if (GameDataManager.Instance.m_bEncrypt == true)
            {
                foreach (KeyValuePair<string, string> kv in SetGeneralInfo(userID))
                {
                    webArg.AddField(kv.Key, gFunction.EnscriptionMD5(kv.Value));
                }
                if (arg != null)
                {
                    foreach (KeyValuePair<string, string> kv in arg)
                    {
                        webArg.AddField(kv.Key, gFunction.EnscriptionMD5(kv.Value));
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, string> kv in SetGeneralInfo(userID))
                {
                    webArg.AddField(kv.Key, kv.Value);
                }
                if (arg != null)
                {
                    foreach (KeyValuePair<string, string> kv in arg)
                    {
                        webArg.AddField(kv.Key, kv.Value);
                    }
                }
            }

            WWW www = new WWW(url, webArg);
            // Every new request starts with an attempt count of 0.
            StartCoroutine(WaitForDownload(www, eventHandler, webArg, 0, slider));
        }
    }

    /// <summary>
    /// count is the number of earlier attempts at the same request. n_iReconnectCount counts the
    /// 0.1 s polls within this attempt.
    /// </summary>
    private IEnumerator WaitForDownload(WWW www, PritaDor.MIEventHandler<PritaDor.WWWProgressEventArgs> eventHandler, WWWForm webArg, int count = 0, UISlider slider = null)
    {
        int n_iReconnectCount = 0;
        while (true)
        {
            if (www.isDone == true)
            {
                if (slider != null)
                    slider.value = 1;

                // A transport error is reported once with a null object and is not retried.
                // WebConnect turns that into a false result.
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Server Connect Error : " + www.error + " // " + www.url);
                    eventHandler(new PritaDor.WWWProgressEventArgs(www, null), null);
                    yield break;
                }

                if (GameDataManager.Instance.m_bDescript == true)
                {
                    // An empty body waits 5 s and resends the same URL and form with count + 1.
                    // This path does not check count, so it keeps retrying as long as the body
                    // stays empty.
                    if (string.IsNullOrEmpty(www.text))
                    {
                        Debug.LogError("www.text is null");
                        yield return new WaitForSeconds(5);
                        StartCoroutine(WaitForDownload(new WWW(www.url, webArg), eventHandler, webArg, count + 1, slider));

                        yield break;
                    }
                    // Drops the first and last character before unescaping. A body "XabcY" becomes
                    // "abc". A body must be at least two characters long, or Substring throws.
                    string tempString = WWW.UnEscapeURL(www.text.Substring(1, www.text.Length - 2));

                    if (string.IsNullOrEmpty(tempString))
                    {
                        Debug.LogError("str is null");
                        yield return new WaitForSeconds(5);
                        StartCoroutine(WaitForDownload(new WWW(www.url, webArg), eventHandler, webArg, count + 1, slider));

                        yield break;
                    }
                    // The unescaped text is passed through DescriptionMD5 before WebConnect parses
                    // it as JSON.
                    eventHandler(new PritaDor.WWWProgressEventArgs(www, gFunction.DescriptionMD5(tempString)), null);
                }
                else
                {
                    // Without m_bDescript, empty replies are retried at once, with no 5 s pause,
                    // and the text is neither unescaped nor passed through DescriptionMD5.
                    if (string.IsNullOrEmpty(www.text))
                    {
                        StartCoroutine(WaitForDownload(new WWW(www.url, webArg), eventHandler, webArg, count + 1, slider));
                        yield break;
                    }
                    string tempString = www.text.Substring(1, www.text.Length - 2);
                    if (string.IsNullOrEmpty(tempString))
                    {
                        StartCoroutine(WaitForDownload(new WWW(www.url, webArg), eventHandler, webArg, count + 1, slider));

                        yield break;
                    }
                    eventHandler(new PritaDor.WWWProgressEventArgs(www, tempString), null);
                }
                // One delivered reply ends the coroutine, so the handler runs at most once per
                // attempt chain.
                break;
            }

            if (slider != null)
                slider.value = www.progress;
            // Each poll waits 0.1 s. After m_iConnectLimit polls the attempt is abandoned.
            // Attempts with count 0, 1 and 2 each start a new request. The attempt with count 3
            // hands off to CheckRetryConnect, so with the default limit the prompt appears after
            // about 40 s.
            yield return new WaitForSeconds(0.1f);
            n_iReconnectCount++;
            if (n_iReconnectCount >= m_iConnectLimit)
            {
                Debug.LogError("Connect Retry");
                if (count >= 3)
                {
                    CheckRetryConnect(www, eventHandler, webArg);
                }
                else
                {

                    StartCoroutine(WaitForDownload(new WWW(www.url, webArg), eventHandler, webArg, count + 1, slider));

                }
                break;
            }
        }
    }

    private void CheckRetryConnect(WWW www, PritaDor.MIEventHandler<PritaDor.WWWProgressEventArgs> eventHandler, WWWForm webArg)
    {
        // With a scene open, the user chooses. OK starts a fresh chain with count back to 0,
        // giving four more timed attempts. Cancel quits the application.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            SetLoadingBox(false);
            Form_MessageBox messageBox = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("MINetworkUtil3"), "Notice", true);
            messageBox.Button_OK.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>((arg, obj) =>
            {
                SetLoadingBox(true);
                WWW www2 = new WWW(www.url, webArg);
                StartCoroutine(WaitForDownload(www2, eventHandler, webArg));
                // ClickFinish is called on the pressed button once the retry has been started.
                arg.Button.ClickFinish();
            });
            messageBox.Button_Cancel.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>((arg, obj) =>
            {
                Application.Quit();
            });
        }
        else
        {
            // With no scene to show a prompt on, the request is restarted silently with count 0.
            WWW www2 = new WWW(www.url, webArg);
            StartCoroutine(WaitForDownload(www2, eventHandler, webArg));
        }
    }

    private IEnumerator WaitForMultipleDownload(string url, int thisIndex, int totalCount, PritaDor.MIEventHandler<PritaDor.WWWMultiFileDownloadProgressEventArgs> eventHandler)
    {
        WWW www = new WWW(url);
        while (true)
        {
            if (www.isDone == true)
            {
                // A short wait after completion before the handler is called. The handler in
                // GetResourcesDown reads the file name from UserObject and the bytes from
                // WWWObject.
                yield return new WaitForSeconds(0.01f);

                eventHandler(new PritaDor.WWWMultiFileDownloadProgressEventArgs(www, totalCount, m_iCurrentIndex, url), null);
                break;
            }
            // Each poll yields both a tiny timed wait and a frame.
            yield return new WaitForSeconds(0.001f);
            yield return null;
        }

    }


    /// <summary>
    /// 리소스파일 다운로드
    /// </summary>
    /// <param name="DownloadurlList"></param>
    /// <param name="eventHandler"></param>
    public void GetResourcesDown(List<string> DownloadurlList, int nStartCount, int nTotalCount, PritaDor.MIEventHandler<PritaDor.WWWMultiFileDownloadProgressEventArgs> eventHandler)
    {
        // Downloads DownloadurlList[nStartCount] and, from its callback, calls itself for the next
        // index, so files arrive strictly one after another. The callback uses the login scene's
        // controls without a null check, so this must run while LoginSceneControl is the open
        // scene.
        string url = string.Empty;

        string m_sFolderPath = Application.persistentDataPath + "/Music";
        url = DownloadurlList[nStartCount];

        LoginSceneControl con = GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl;


        StartCoroutine(WaitForMultipleDownload(url, nStartCount + 1, nTotalCount, new PritaDor.MIEventHandler<PritaDor.WWWMultiFileDownloadProgressEventArgs>((o, e) =>
        {
            // After the increment, nStartCount is the number of files finished so far.
            nStartCount++;


            if (con.sl_DownloadBar.gameObject.activeSelf == false)
                con.sl_DownloadBar.gameObject.SetActive(true);

            // With 3 of 12 files done, the bar reads 0.25 and the label shows 25%, truncated to a
            // whole percent.
            con.sl_DownloadBar.value = (float)nStartCount / (float)nTotalCount;



            con.lb_Download.gameObject.SetActive(true);
            con.lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading12") + " ( " + (int)(((float)nStartCount / (float)nTotalCount) * 100) + "% )";

            // The saved name is the last non-empty path segment of the URL: "a/b/c.dat" is saved
            // as "c.dat". An existing file with that name is overwritten.
            string[] temp = o.UserObject.ToString().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string FileName = temp[temp.Length - 1];
            File.WriteAllBytes(m_sFolderPath + @"/" + FileName, o.WWWObject.bytes);

            // The WWW is disposed only after its bytes have been written to disk.
            o.WWWObject.Dispose();
            // The caller's handler runs once, with a null first argument and "DownComplete", after
            // the last file is written.
            if (nTotalCount > nStartCount)
            {
                GetResourcesDown(DownloadurlList, nStartCount, nTotalCount, eventHandler);
            }
            else
            {
                eventHandler(null, "DownComplete");
            }

        })));
    }

    /// <summary>
    /// 폴더에 파일이 있는지 확인하고 다운로드 URL 추가
    /// </summary>
    /// <param name="ResourceInfoList"></param>
    /// <param name="eventHandler"></param>
    public void ResourceFileDownload(List<gStruct.ResourceInfo> ResourceInfoList, PritaDor.MIEventHandler<PritaDor.WWWMultiFileDownloadProgressEventArgs> eventHandler)
    {
        // con is looked up here but is not used in this method.
        LoginSceneControl con = GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl;
        try
        {
            // Downloads go into a Music folder under the persistent data path, which is created if
            // missing.
            string m_sFolderPath = Application.persistentDataPath + @"/Music"; //다운로드할 경로
            if (!Directory.Exists(m_sFolderPath))
                Directory.CreateDirectory(m_sFolderPath);

            List<string> urlList = new List<string>();


            for (int i = 0; i < ResourceInfoList.Count; i++)
            {
                string filePath = gFunction.GetTypeDownLoadForlerName(ResourceInfoList[i].sType.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[0]);

                // A file is queued when it is missing or when its length differs from iFileSize.
                // Matching sizes are trusted without further checks.
                if (File.Exists(m_sFolderPath + @"/" + ResourceInfoList[i].sFileName))
                {
                    FileInfo temp = new FileInfo(m_sFolderPath + @"/" + ResourceInfoList[i].sFileName);
                    if (temp.Length != ResourceInfoList[i].iFileSize)
                    {
                        // Download URLs take the form
                        // CLIENT_RESOURCE_DOWNLOAD_URL/ANDROID/fileName, using the enum name as a
                        // path segment.
                        urlList.Add(GameDataManager.Instance.GameConfig.CLIENT_RESOURCE_DOWNLOAD_URL + "/" + gConstant.DeviceOsType.ANDROID + "/"
                        + ResourceInfoList[i].sFileName);
                    }
                }
                else
                {
                    urlList.Add(GameDataManager.Instance.GameConfig.CLIENT_RESOURCE_DOWNLOAD_URL + "/" + gConstant.DeviceOsType.ANDROID + "/"
                        + ResourceInfoList[i].sFileName);
                }
            }


            // When nothing needs downloading, completion is reported immediately. Otherwise it is
            // reported from the last download, and exceptions from the caller's handler at that
            // point are swallowed.
            if (urlList.Count > 0)
                GetResourcesDown(urlList, 0, urlList.Count, new PritaDor.MIEventHandler<PritaDor.WWWMultiFileDownloadProgressEventArgs>((o, e) =>
                {
                    try
                    {
                        eventHandler(null, "DownComplete");
                    }
                    catch (Exception)
                    {
                    }
                }));
            else
                eventHandler(null, "DownComplete");



        }
        catch (Exception e)
        {
            // An exception during the scan is logged and the caller's handler is not called.
            // Exceptions raised later inside the download coroutine are not caught here.
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// The instance is created lazily: first a component already in the scene is searched for, then
    /// a new GameObject is created to carry one.
    /// </summary>
    public static MINetworkUtil Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MINetworkUtil)) as MINetworkUtil;

                if (_instance == null)
                {
                    _instance = new GameObject("MINetworkUtil").AddComponent<MINetworkUtil>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// After this, the next Instance access searches the scene again or creates a fresh component.
    /// </summary>
    public static void ClearInstance()
    {
        _instance = null;
    }
    #region Unity Event
    /// <summary>
    /// Clearing on destroy stops Instance from returning a destroyed component after a scene
    /// unload.
    /// </summary>
    public void OnDestroy()
    {
        ClearInstance();
    }

    #endregion
}
