/*
 * Shows a player's profile popup with their main character, tower level, nickname and comment,
 * stage and infinity records, and up to five equipped units. Start runs its body only once,
 * guarded by m_bInit: it lifts the panel above its modal box, fills the fixed localized captions,
 * caches widget references and builds the five unit slot entries. Init fills the view from a
 * server JSON object, and InitFromSL fills it from local game data and the SLDatabase tables. Both
 * call Start first if it has not run, then match owned units to slots by element index and make
 * each filled slot open the unit detail form. The comment button sends the edited comment to the
 * server after a prohibited-word check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Form_UserInfo : Form_Base
{
    /// <summary>
    /// 유닛의 정보를 담고있는 구조체
    /// </summary>
    private struct UnitInfo
    {
        /// <summary>
        /// gUnitInfo and gUnitImage are the child groups hidden when a slot has no unit; gStars is
        /// the parent of the sp_Star_N children that are switched on, one per enchant.
        /// </summary>
        public GameObject gUnitInfo;
        public GameObject gUnitImage;
        public GameObject gStars;
        public UILabel lb_Level;
        public UISprite sp_UnitImage;
        public UISprite sp_Bg;
        public MIButton bt_Unit;
    }

    /// <summary>
    /// 버튼
    /// </summary>
    private MIButton bt_Close;
    private MIButton bt_Send;
    private MIButton bt_Comment;

    /// <summary>
    /// 라벨
    /// </summary>
    private UILabel lb_TowerName;
    private UILabel lb_TowerLevel;
    private UILabel lb_CharacterName;
    private UILabel lb_CharacterLevel;
    private UILabel lb_UserName;
    private UILabel lb_Comment;

    private UILabel lb_BattleWin;
    private UILabel lb_BattleLose;
    private UILabel lb_BattleChain;
    private UILabel lb_InfitinityRound;
    private UILabel lb_InfitinityScore;
    private UILabel lb_Rank;
    private UILabel lb_Score;

    /// <summary>
    /// 스프라이트
    /// </summary>
    private UISprite sp_Tower;
    private UISprite sp_Character;

    private UITexture tx_Profile;

    /// <summary>
    /// 유닛의 정보를 담는 리스트
    /// </summary>
    private List<UnitInfo> m_UnitInfoList;
    /// <summary>
    /// Rebuilt from scratch on each Init or InitFromSL call, then searched by element to fill the
    /// five slots in m_UnitInfoList.
    /// </summary>
    private List<gStruct.HaveUnitInfo> m_UnitHaveInfoList;

    /// <summary>
    /// Which context opened the form; only USER keeps the comment label and comment button usable.
    /// </summary>
    private ProfileButton.ProfileState m_ProfileState;

    /// <summary>
    /// Set at the top of Start, so the one-time setup runs once even when Init or InitFromSL call
    /// Start before Unity does.
    /// </summary>
    private bool m_bInit;

    public void Start()
    {
        if (!m_bInit)
        {
            m_bInit = true;

            UIPanel pn_Current = this.gameObject.GetComponent<UIPanel>();

            // The form gets 220 and its modal box 219 for both depth and sortingOrder, so the
            // popup always draws just above its own dimming backdrop.
            pn_Current.depth = 220;
            pn_Current.sortingOrder = 220;

            UIPanel pn_Modal = gModalBox.GetComponent<UIPanel>();

            pn_Modal.depth = 219;
            pn_Modal.sortingOrder = 219;

            GetLabel("Info_Character/lb_Character").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo3");
            GetLabel("Info_Tower/lb_Tower").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo4");
            GetLabel("Info_Tower/lb_TowerName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo4");

            GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo5");

            GetLabel("StateInfo/Battle/lb_Battle").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo6");
            GetLabel("StateInfo/Battle/lb_ChainName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo8");
            GetLabel("StateInfo/Battle/lb_RecordName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo7");

            GetLabel("StateInfo/Infinity/lb_Infinity").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo9");
            GetLabel("StateInfo/Infinity/lb_RoundName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo10");
            GetLabel("StateInfo/Infinity/lb_ScoreName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo8");

            GetLabel("bt_Close/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");

            // The title texts above are set only once; the labels cached from here on are
            // rewritten by every Init or InitFromSL call.
            lb_TowerName = GetLabel("Info_Tower/lb_TowerName");
            lb_TowerLevel = GetLabel("Info_Tower/lb_TowerLevel");
            lb_CharacterName = GetLabel("Info_Character/lb_CharacterName");
            lb_CharacterLevel = GetLabel("Info_Character/lb_CharacterLevel");
            lb_UserName = GetLabel("BaseInfo/lb_UserName");
            lb_Comment = GetLabel("BaseInfo/Comment/lb_Comment");

            lb_InfitinityRound = GetLabel("StateInfo/Infinity/lb_Round");
            lb_InfitinityScore = GetLabel("StateInfo/Infinity/lb_Score");

            lb_Score = GetLabel("StateInfo/Battle/lb_Score");
            lb_Rank = GetLabel("StateInfo/Battle/lb_Rank");

            // Found through transform.FindChild instead of the label helpers because it is a
            // UITexture; only InitFromSL loads an image into it.
            tx_Profile = transform.FindChild("BaseInfo/bt_Profile/tx_Profile").GetComponent<UITexture>();

            bt_Close = GetButton("bt_Close");
            bt_Send = GetButton("BaseInfo/bt_Send");
            bt_Comment = GetButton("BaseInfo/Comment/bt_Comment");

            sp_Tower = GetSprite("Info_Tower/sp_Tower");
            sp_Character = GetSprite("Info_Character/sp_Character");

            m_UnitInfoList = new List<UnitInfo>();
            // Five slots, Unit_0 to Unit_4. The slot index is later compared with the integer from
            // gFunction.ReturnElemetal, so this count also limits the slot loops in Init and
            // InitFromSL.
            for (int i = 0; i < 5; ++i)
            {
                UnitInfo stList_Info = new UnitInfo();
                stList_Info.gUnitImage = GetGameObject("Units/Unit_" + i.ToString() + "/UnitImage");
                stList_Info.gUnitInfo = GetGameObject("Units/Unit_" + i.ToString() + "/UnitInfo");
                stList_Info.gStars = GetGameObject("Units/Unit_" + i.ToString() + "/UnitInfo/Elixir/Stars");
                stList_Info.sp_UnitImage = GetSprite("Units/Unit_" + i.ToString() + "/UnitImage/sp_UnitImage");
                stList_Info.sp_Bg = GetSprite("Units/Unit_" + i.ToString() + "/sp_Bg");
                stList_Info.lb_Level = GetLabel("Units/Unit_" + i.ToString() + "/UnitInfo/lb_Level");
                stList_Info.bt_Unit = GetButton("Units/Unit_" + i.ToString());
                
                // The image group gets sub-depth 1 and the info group 2, so level text and stars
                // get the higher value and sit over the unit picture.
                this.SetSubPanelDepth(stList_Info.gUnitImage, 1);
                this.SetSubPanelDepth(stList_Info.gUnitInfo, 2);

                m_UnitInfoList.Add(stList_Info);
            }

            // Attached only once because the enclosing block runs once; the unit buttons get their
            // handlers later, in Init and InitFromSL.
            bt_Close.ButtonClicked += CloseButtonClicked;
            bt_Comment.ButtonClicked += CommentButtonClick;
        }
    }

    /// <summary>
    /// 코멘트 부분 버튼 클릭 처리
    /// </summary>
    /// <param name="arg"></param>
    /// <param name="obj"></param>
    private void CommentButtonClick(PritaDor.ButtonClickEventArgs arg, object obj)
    {
        // Exists returns true as soon as any prohibited word is a case-sensitive substring of the
        // comment, so a banned word inside a longer word also blocks sending.
        if (!GameDataManager.Instance.ProhibitWordList.Exists(Obj => lb_Comment.text.Contains(Obj)))
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("comment", lb_Comment.text);

            // The comment is posted under the key "comment". The success notice appears only when
            // ar.Result is true; a failed request shows nothing here.
            MINetworkUtil.Instance.WebConnect("/Message/SetComment", parameters,
                delegate (PritaDor.ResultEventArgs ar, object ob)
                {
                    if (ar.Result)
                    {
                        MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo1"), "Notice");
                    }
                });
        }
        else
        {
            MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo2"), "Notice");
        }
        // Runs right away in both branches, so the button is released while the web request may
        // still be pending.
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// InfoJson을 이용해 UI 상황에 맞게 정보를 설정한다.
    /// </summary>
    /// <param name="json">유저정보</param>
    /// <param name="state">오픈 상태 (프로필/랭킹/튜토리얼)</param>
    public void Init(JSONObject json, ProfileButton.ProfileState state)
    {
        // Init may run right after the form is opened, before Unity calls Start, and the cached
        // labels and buttons must exist before they are used below.
        if(!m_bInit)
        {
            Start();
        }

        m_ProfileState = state;

        // 본인 프로필이 아니면 코멘트 수정을 제한
        if (m_ProfileState != ProfileButton.ProfileState.USER)
        {
            // Turning off the collider keeps the label from receiving touches, so other players'
            // comments can't be edited.
            lb_Comment.GetComponent<BoxCollider>().enabled = false;
            bt_Comment.gameObject.SetActive(false);
        }

        JSONObject tempCharInfo = json.GetField("CHARACTER");

        #region json에서 대표 캐릭터 정보 및 타워 레벨 설정
        sp_Character.spriteName = tempCharInfo.GetField("sCharacterNo").str;

        // Gives each known character sprite its own pixel size; any other code keeps the sprite's
        // current dimensions.
        switch (sp_Character.spriteName)
        {
            case "CHAR0001":
                {
                    sp_Character.SetDimensions(246, 234);
                }
                break;
            case "CHAR0002":
                {
                    sp_Character.SetDimensions(277, 238);
                }
                break;
            case "CHAR0003":
                {
                    sp_Character.SetDimensions(291, 216);
                }
                break;
            case "CHAR0004":
                {
                    sp_Character.SetDimensions(390, 225);
                }
                break;
            case "CHAR0005":
                {
                    sp_Character.SetDimensions(232, 216);
                }
                break;
            case "CHAR0006":
                {
                    sp_Character.SetDimensions(240, 229);
                }
                break;
        }

        // The level is a JSON number read as a float and concatenated, so a level of 12 shows as
        // "Lv.12".
        lb_CharacterLevel.text = "Lv." + tempCharInfo.GetField("iCharacterLevel").n;
        lb_CharacterName.text = tempCharInfo.GetField("sCharacterName").str;

        int towerLevel = (int)json.GetField("TOWER_LEVEL").n;
        
        // Tower level is zero-based in the data, so 0 is shown as "Lv.1".
        lb_TowerLevel.text = "Lv." + (towerLevel + 1);

        // Integer division groups tower levels in fives: levels 0 to 4 use tower_0, 7 uses
        // tower_1, and 12 uses tower_2.
        int Index = towerLevel / 5;

        sp_Tower.spriteName = "tower_" + Index;
        #endregion

        lb_UserName.text = json.GetField("USER_NICKNAME").str;
        // A null or empty comment is replaced by localized text followed by the nickname. This
        // relies on lb_UserName having been set on the line above.
        lb_Comment.text = json.GetField("USER_COMMENT").str == null || json.GetField("USER_COMMENT").str == string.Empty ?
            GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo11") +
             lb_UserName.text : json.GetField("USER_COMMENT").str;

        // The second bt_Send call overrides the first, so the send button ends hidden whatever the
        // state.
        bt_Comment.gameObject.SetActive(m_ProfileState.Equals(ProfileButton.ProfileState.USER));
        bt_Send.gameObject.SetActive(m_ProfileState.Equals(ProfileButton.ProfileState.FRIEND));
        bt_Send.gameObject.SetActive(false);

        int recodeScore = 0;

        // When the record has no iScore, the rank and score labels keep whatever text they already
        // had.
        if (json.GetField("STAGE_RECORD").GetField("iScore") != null)
        {
            recodeScore = (int)json.GetField("STAGE_RECORD").GetField("iScore").n;            
            lb_Rank.text = json.GetField("STAGE_RECORD").GetField("iArea").n.ToString();
            // The "#,##" format turns 0 into an empty string, so zero is written out explicitly;
            // 1234567 becomes "1,234,567" with the current culture's group separator.
            lb_Score.text = recodeScore == 0 ? "0" : recodeScore.ToString("#,##");
        }

        recodeScore = 0;

        if (json.GetField("INFINITY_RECORD").GetField("iScore") != null)
        {
            recodeScore = 0;
            recodeScore = (int)json.GetField("INFINITY_RECORD").GetField("iScore").n;
            
            lb_InfitinityRound.text = json.GetField("INFINITY_RECORD").GetField("iLastLevel").n.ToString();
            lb_InfitinityScore.text = recodeScore == 0 ? "0" : recodeScore.ToString("#,##");
        }

        LobbySceneControl lobbyScene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;

        m_UnitHaveInfoList = new List<gStruct.HaveUnitInfo>();
        // SLOT counts as empty when it has no entries or its first entry is null, empty, or prints
        // as the JSON literal null, whatever its letter case.
        if(json.GetField("SLOT").list.Count != 0 && json.GetField("SLOT").list[0] != null && !String.IsNullOrEmpty(json.GetField("SLOT").list[0].ToString()) && json.GetField("SLOT").list[0].ToString().ToUpper() != "NULL")
        {
            for(int i = 0; i < json.GetField("SLOT").list.Count; ++i)
            {
                JSONObject infoTemp = (JSONObject)json.GetField("SLOT").list[i];

                gStruct.HaveUnitInfo unitInfoTemp = new gStruct.HaveUnitInfo();

                // JSON numbers arrive as floats and are cast to int, so any fractional part is
                // dropped.
                unitInfoTemp.ID = (int)infoTemp.GetField("ID").n;
                unitInfoTemp.sUnitNo = infoTemp.GetField("sUnitNo").str;
                unitInfoTemp.iUnitLevel = (int)infoTemp.GetField("iUnitLevel").n;
                unitInfoTemp.iExp = (int)infoTemp.GetField("iExp").n;
                unitInfoTemp.sGrade = (int)infoTemp.GetField("sGrade").n;
                unitInfoTemp.sSlotTypeString = infoTemp.GetField("sSlotTypeString").str;
                unitInfoTemp.sSlotType = infoTemp.GetField("sSlotType").str;

                unitInfoTemp.UnitEnchantList = new List<gStruct.UnitEnchant>();
                unitInfoTemp.UnitOptionList = new List<gStruct.UnitOption>();

                // The same null check as for SLOT guards the enchant list, whose entry count later
                // decides how many stars a slot shows.
                if (infoTemp.GetField("UnitEnchantList").list[0] != null && infoTemp.GetField("UnitEnchantList").list[0].ToString().ToUpper() != "NULL")
                {
                    for (int j = 0; j < infoTemp.GetField("UnitEnchantList").list.Count; ++j)
                    {
                        JSONObject infoTemp2 = (JSONObject)infoTemp.GetField("UnitEnchantList").list[j]; 
                        
                        gStruct.UnitEnchant enchantTemp = new gStruct.UnitEnchant();

                        enchantTemp.sEnchantStat = infoTemp2.GetField("sEnchantStat").str;
                        enchantTemp.iValue = (int)infoTemp2.GetField("iValue").n;

                        unitInfoTemp.UnitEnchantList.Add(enchantTemp);
                    }
                }

                if (infoTemp.GetField("UnitOptionList").list[0] != null && infoTemp.GetField("UnitOptionList").list[0].ToString().ToUpper() != "NULL")
                {
                    for (int j = 0; j < infoTemp.GetField("UnitOptionList").list.Count; ++j)
                    {
                        JSONObject infoTemp2 = (JSONObject)infoTemp.GetField("UnitOptionList").list[j];
                        gStruct.UnitOption optionTemp = new gStruct.UnitOption();

                        optionTemp.sOptionCode = infoTemp2.GetField("sOptionCode").str;
                        optionTemp.sValue = infoTemp2.GetField("sValue").str;

                        unitInfoTemp.UnitOptionList.Add(optionTemp);
                    }
                }


                m_UnitHaveInfoList.Add(unitInfoTemp);
            }
        }
        

        for(int i = 0; i < m_UnitInfoList.Count; ++i)
        {
            // For each slot index, the first non-MULTI unit whose element maps to that index is
            // shown. MULTI units are never placed, and later units with the same element are
            // ignored.
            if (m_UnitHaveInfoList.Exists(obj => obj.sSlotType != "MULTI" && i == (int)gFunction.ReturnElemetal(obj.sSlotType)))
            {
                gStruct.HaveUnitInfo haveinfo = m_UnitHaveInfoList.Find(obj => obj.sSlotType != "MULTI" && i == (int)gFunction.ReturnElemetal(obj.sSlotType));

                m_UnitInfoList[i].lb_Level.text = "Lv." + haveinfo.iUnitLevel;

                m_UnitInfoList[i].sp_UnitImage.spriteName = haveinfo.sUnitNo;

                // The order of checks matters: a name containing "UE" goes to the E atlas even if
                // it also has "A" or "B", and a name with none of them uses the base atlas. All
                // atlases come from the current scene cast to LobbySceneControl.
                if (m_UnitInfoList[i].sp_UnitImage.spriteName.Contains("UE"))
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_EType;
                else if (m_UnitInfoList[i].sp_UnitImage.spriteName.Contains("A"))
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_AType;
                else if (m_UnitInfoList[i].sp_UnitImage.spriteName.Contains("B"))
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_BType;
                else
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_Base;

                // One star per enchant: three enchants turn on sp_Star_0 to sp_Star_2. Stars are
                // only switched on here, never off.
                if (haveinfo.UnitEnchantList.Count != 0)
                {
                    for (int j = 0; j < haveinfo.UnitEnchantList.Count; ++j)
                        m_UnitInfoList[i].gStars.transform.FindChild("sp_Star_" + j).gameObject.SetActive(true);
                }

                // The lambda captures haveinfo, which is declared inside the loop body, so each
                // slot button opens the detail form for its own unit.
                m_UnitInfoList[i].bt_Unit.ButtonClicked += (ar, ob) =>
                {
                    Form_UnitInfo uForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;

                    uForm.Init(haveinfo, gFunction.SearchUnitInfo(haveinfo.sUnitNo), false, true);

                    ar.Button.ClickFinish();
                };
            }
            else
            {
                // A slot with no matching unit hides its picture and info groups and switches to
                // the plain background sprite.
                m_UnitInfoList[i].gUnitInfo.SetActive(false);
                m_UnitInfoList[i].gUnitImage.SetActive(false);
                m_UnitInfoList[i].sp_Bg.spriteName = "ingame_bg_unit1";
            }
        }
    }

    /// <summary>
    /// Fills the same layout as Init, but reads the profile from local sources, the GameDataManager
    /// lists and the SLDatabase tables, instead of a JSON object.
    /// </summary>
    public void InitFromSL(ProfileButton.ProfileState state)
    {
        if (!m_bInit)
        {
            Start();
        }

        m_ProfileState = state;

        // 본인 프로필이 아니면 코멘트 수정을 제한
        if (m_ProfileState != ProfileButton.ProfileState.USER)
        {
            lb_Comment.GetComponent<BoxCollider>().enabled = false;
            bt_Comment.gameObject.SetActive(false);
        }
        // The representative character is the one equipped locally; its code picks both the sprite
        // and the name lookup below.
        gStruct.MainCharacterInfo mainChar = GameDataManager.Instance.EquipCharacter;

        #region 대표 캐릭터 정보 및 타워 레벨 설정
        sp_Character.spriteName = mainChar.sCharacterNo;

        switch (sp_Character.spriteName)
        {
            case "CHAR0001":
                {
                    sp_Character.SetDimensions(246, 234);
                }
                break;
            case "CHAR0002":
                {
                    sp_Character.SetDimensions(277, 238);
                }
                break;
            case "CHAR0003":
                {
                    sp_Character.SetDimensions(291, 216);
                }
                break;
            case "CHAR0004":
                {
                    sp_Character.SetDimensions(390, 225);
                }
                break;
            case "CHAR0005":
                {
                    sp_Character.SetDimensions(232, 216);
                }
                break;
            case "CHAR0006":
                {
                    sp_Character.SetDimensions(240, 229);
                }
                break;
        }
        
        // The coroutine runs on this MonoBehaviour and loads an image into tx_Profile; it stops if
        // this object is disabled or destroyed first.
        StartCoroutine(gFunction.GetProfileImage("http://d.lanrentuku.com/down/png/1406/40xiaodongwu/whale.png", tx_Profile));

        lb_CharacterLevel.text = "Lv." + mainChar.iCharacterLevel;
        // The display name comes from the shop list entry whose character code matches the
        // equipped character.
        lb_CharacterName.text = GameDataManager.Instance.CharacterShopInfoList.Find(ob => ob.sCharacterNo == mainChar.sCharacterNo).sCharacterName;

        // This tower level is also zero-based and is grouped in fives for the sprite, the same as
        // in Init.
        int towerLevel = MonoSingleton<SLDatabase>.Instance.tbUser.GetTowerLevel();

        lb_TowerLevel.text = "Lv." + (towerLevel + 1);

        int Index = towerLevel / 5;

        sp_Tower.spriteName = "tower_" + Index;
        #endregion

        lb_UserName.text = GameDataManager.Instance.UserInfo.sNickName;
        // The local path never reads a stored comment, so it always shows the localized fallback
        // followed by the nickname.
        lb_Comment.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo11") +
             lb_UserName.text;

        bt_Comment.gameObject.SetActive(m_ProfileState.Equals(ProfileButton.ProfileState.USER));
        bt_Send.gameObject.SetActive(m_ProfileState.Equals(ProfileButton.ProfileState.FRIEND));
        bt_Send.gameObject.SetActive(false);

        int recodeScore = 0;

        // Read straight from the local tables with no presence check, unlike the JSON path, so the
        // labels are always overwritten.
        recodeScore = MonoSingleton<SLDatabase>.Instance.tbStage.bestStageRecord.iScore;
        lb_Rank.text = MonoSingleton<SLDatabase>.Instance.tbStage.bestStageRecord.iArea.ToString();
        lb_Score.text = recodeScore == 0 ? "0" : recodeScore.ToString("#,##");

        recodeScore = 0;

        recodeScore = MonoSingleton<SLDatabase>.Instance.tbInfinity.iScore;

        lb_InfitinityRound.text = MonoSingleton<SLDatabase>.Instance.tbInfinity.iLastLvel.ToString();
        // The same zero handling as the stage score keeps "#,##" from leaving the label blank.
        lb_InfitinityScore.text = recodeScore == 0 ? "0" : recodeScore.ToString("#,##");

        LobbySceneControl lobbyScene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;

        m_UnitHaveInfoList = new List<gStruct.HaveUnitInfo>();
        // Slot entries with iUnitID 0 are treated as empty; the others are looked up by ID in the
        // owned-unit list and added in slot-list order.
        foreach (gStruct.SlotInfo info in GameDataManager.Instance.SlotInfoList)
        {
            if(info.iUnitID != 0)
            {
                gStruct.HaveUnitInfo unitInfoTemp = GameDataManager.Instance.HaveUnitInfoList.Find(ob => ob.ID == info.iUnitID);

                m_UnitHaveInfoList.Add(unitInfoTemp);
            }
        }

        for (int i = 0; i < m_UnitInfoList.Count; ++i)
        {
            // Same matching as Init: the first non-MULTI unit per element index fills that slot,
            // and unmatched slots are hidden further down.
            if (m_UnitHaveInfoList.Exists(obj => obj.sSlotType != "MULTI" && i == (int)gFunction.ReturnElemetal(obj.sSlotType)))
            {
                gStruct.HaveUnitInfo haveinfo = m_UnitHaveInfoList.Find(obj => obj.sSlotType != "MULTI" && i == (int)gFunction.ReturnElemetal(obj.sSlotType));

                m_UnitInfoList[i].lb_Level.text = "Lv." + haveinfo.iUnitLevel;

                m_UnitInfoList[i].sp_UnitImage.spriteName = haveinfo.sUnitNo;

                if (m_UnitInfoList[i].sp_UnitImage.spriteName.Contains("UE"))
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_EType;
                else if (m_UnitInfoList[i].sp_UnitImage.spriteName.Contains("A"))
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_AType;
                else if (m_UnitInfoList[i].sp_UnitImage.spriteName.Contains("B"))
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_BType;
                else
                    m_UnitInfoList[i].sp_UnitImage.atlas = lobbyScene.at_Base;

                if (haveinfo.UnitEnchantList.Count != 0)
                {
                    for (int j = 0; j < haveinfo.UnitEnchantList.Count; ++j)
                        m_UnitInfoList[i].gStars.transform.FindChild("sp_Star_" + j).gameObject.SetActive(true);
                }

                // Each call adds one more handler to the slot button, and the captured haveinfo
                // decides which unit the detail form shows.
                m_UnitInfoList[i].bt_Unit.ButtonClicked += (ar, ob) =>
                {
                    Form_UnitInfo uForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;

                    uForm.Init(haveinfo, gFunction.SearchUnitInfo(haveinfo.sUnitNo), false, true);

                    ar.Button.ClickFinish();
                };
            }
            else
            {
                // Hides the empty slot's groups and uses the plain background, as in Init.
                m_UnitInfoList[i].gUnitInfo.SetActive(false);
                m_UnitInfoList[i].gUnitImage.SetActive(false);
                m_UnitInfoList[i].sp_Bg.spriteName = "ingame_bg_unit1";
            }
        }
    }
}
