/*
 * Shows the end-of-stage result panel. InitResultPanel is the entry point: it runs Start if
 * needed, which finds and caches the widgets by hierarchy path. It then sets the title, plays a
 * success or fail sound, animates stars on success and counts up score and gold. It also fills
 * five unit slots with experience-bar animations and up to three dropped-item slots. The Close and
 * Restart buttons are wired in Start to GoLobby and RestartButtonClicked. The flag m_bInit is the
 * only state shared by Start and InitResultPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameResultControl : Form_Base
{
    private MIButton bt_Close;
    private MIButton bt_Restart;
    private ResultState m_ResultState;
    private List<UnitInfo> m_UnitInfoList;
    private List<GetItem> m_GetItemList;
    private List<UISprite> m_StarList;

    private TweenPosition m_TweenP;
    private UILabel lb_Score;
    private UILabel lb_Gold;
    private UILabel lb_Star2;
    private UILabel lb_Star3;

    private UISprite sp_Title;
    /// <summary>
    /// Set in Start so that widget lookup and button subscription happen once. InitResultPanel may
    /// call Start before Unity does, and Unity's later call then returns without adding the click
    /// handlers a second time.
    /// </summary>
    private bool m_bInit;
    public void Start()
    {
        if (!m_bInit)
        {
            GameDataManager.Instance.m_cSoundControl.StopBGAudio();
            m_bInit = true;
            m_TweenP = gameObject.GetComponent<TweenPosition>();
            bt_Close = GetButton("bt_Close");
            bt_Restart = GetButton("bt_Restart");

            bt_Close.ButtonClicked += GoLobby;
            bt_Restart.ButtonClicked += RestartButtonClicked;

            lb_Gold = GetLabel("ResultInfo_Top/Gold/lb_GoldValue");
            lb_Score = GetLabel("ResultInfo_Top/Score/lb_ScoreValue");
            lb_Star2 = GetLabel("Stars/StarInfo/Star2/lb_Star_2");
            lb_Star3 = GetLabel("Stars/StarInfo/Star3/lb_Star_3");

            GetLabel("ResultInfo_Top/Score/lb_ScoreText").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("GameResultControl1");
            GetLabel("bt_Restart/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Restart");

            sp_Title = GetSprite("sp_Title");

            // A last stage number of 0 only turns off the restart button's collider, so the button
            // still shows but cannot be clicked.
            if (GameDataManager.Instance.m_iLastStageNumber == 0)
                bt_Restart.collider.enabled = false;

            m_StarList = new List<UISprite>();
            // Star sprites are stored in order Star_0, Star_1, Star_2, and SetStars turns them on
            // by this index.
            for (int i = 0; i < 3; i++)
            {
                m_StarList.Add(transform.FindChild("Stars/Star_" + i + "/Star").GetComponent<UISprite>());
            }

            m_UnitInfoList = new List<UnitInfo>();
            // Five unit slots. SetExpSliderInfo casts each index to GameManager.Elemental, so slot
            // i shows the unit for the i-th element value.
            for (int i = 0; i < 5; i++)
            {
                UnitInfo m_UnitInfo = new UnitInfo();

                GetLabel("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/lb_Empty").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("GameResultControl2");

                m_UnitInfo.lb_Empty = GetGameObject("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/lb_Empty");
                m_UnitInfo.lb_Level = GetLabel("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/lb_Level");
                m_UnitInfo.lb_Name = GetLabel("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/lb_Name");
                m_UnitInfo.lb_Percent = GetLabel("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/lb_Percent");
                m_UnitInfo.sp_Mark = GetSprite("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/sp_Mark");
                m_UnitInfo.sp_Unit = GetSprite("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/sp_Unit");
                m_UnitInfo.sp_Background = GetSprite("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/sp_Background");
                m_UnitInfo.m_Slider = GetGameObject("ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/Slider").GetComponent<UISlider>();

                m_UnitInfoList.Add(m_UnitInfo);
            }

            m_GetItemList = new List<GetItem>();
            // Three item slots. SetDropItemInfo hides any slot with no matching entry.
            for (int i = 0; i < 3; i++)
            {
                GetItem m_Item = new GetItem();

                m_Item.lb_Name = GetLabel("ResultInfo_Bottom/GetItems/GetItem_" + i + "/lb_Name");
                m_Item.sp_Item = GetSprite("ResultInfo_Bottom/GetItems/GetItem_" + i + "/sp_Item");
                m_Item.lb_Count = GetLabel("ResultInfo_Bottom/GetItems/GetItem_" + i + "/lb_Count");

                m_GetItemList.Add(m_Item);
            }
        }
    }

    /// <summary>
    /// With enough hearts, this opens the stage item panel for the last played stage. Otherwise it
    /// opens the package panel with the cash product whose sCashID is "F60". Both paths then clear
    /// m_bDelayFlag and call ClickFinish on the pressed button.
    /// </summary>
    public void RestartButtonClicked(PritaDor.ButtonClickEventArgs arg, object obj)
    {

        if (gFunction.CheckHeartCount())
        {
            GameDataManager.Instance.m_cInGameUIControl.m_StageItem.gameObject.SetActive(true);
            GameDataManager.Instance.m_cInGameUIControl.m_StageItem.SetStageNumber(GameDataManager.Instance.m_iLastStageNumber);
        }
        else
        {
            Form_PakageYouMeng m_Panel = GameDataManager.Instance.m_cInGameUIControl.m_PakageYouMeng;
            m_Panel.gameObject.SetActive(true);
            if (m_Panel != null)
                m_Panel.Init(GameDataManager.Instance.CashProductInfoList.Find(ob => ob.sCashID.Equals("F60")));
        }
        arg.Button.m_bDelayFlag = false;
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// Start must have run before the cached lists are used, hence the m_bInit check. The best
    /// parameter names an element whose slot gets the lb_Best label, and an empty string marks
    /// none.
    /// </summary>
    public void InitResultPanel(ResultState state, int score, int exp, int gold, string dropItem, int[] unitLevelUp, string best)
    {
        if (!m_bInit)
            Start();

        m_ResultState = state;
        gameObject.SetActive(true);
        GameDataManager.Instance.m_cPuzzleGameControl.StopAllEvent();
        SetTitle();                        //Title
        if (state == ResultState.SUCCESS)
        {
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_16, false);
            // Stars are only animated on success. A failed stage shows no stars.
            StartCoroutine(SetStars(score));                  //Stars
        }

        else
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_17, false);

        SetScore(score, gold);                //Score
        SetExpSliderInfo(exp, best);            //Exp
        SetDropItemInfo(dropItem);        //Item
    }

    /// <summary>
    /// For each slot index i, this finds the slot whose type matches element i, then the owned unit
    /// with that slot's unit ID, its base info and its level-table row by level and grade. A slot
    /// whose iUnitID is 0 gets a beige background and the "empty" label, hides the unit widgets and
    /// keeps only the element mark.
    /// </summary>
    private void SetExpSliderInfo(int exp, string best)
    {
        for (int i = 0; i < m_UnitInfoList.Count; i++)
        {
            gStruct.SlotInfo slotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == gFunction.GetTypeString(((GameManager.Elemental)i).ToString()));
            gStruct.HaveUnitInfo haveUnitInfo = GameDataManager.Instance.HaveUnitInfoList.Find(obj => obj.ID == slotInfo.iUnitID);
            gStruct.BaseUnitInfo baseUnitInfo = gFunction.SearchUnitInfo(haveUnitInfo.sUnitNo);
            gStruct.UnitLevelTable unitLevelTable = GameDataManager.Instance.UnitLevelTableList.Find(obj => obj.iUnitLevel == haveUnitInfo.iUnitLevel && obj.iGrade == haveUnitInfo.sGrade);

            if (slotInfo.iUnitID == 0)
            {
                m_UnitInfoList[i].sp_Background.spriteName = "result_bg_beige";
                m_UnitInfoList[i].lb_Empty.SetActive(true);

                m_UnitInfoList[i].lb_Level.gameObject.SetActive(false);
                m_UnitInfoList[i].lb_Name.gameObject.SetActive(false);
                m_UnitInfoList[i].lb_Percent.gameObject.SetActive(false);
                m_UnitInfoList[i].sp_Unit.gameObject.SetActive(false);
                m_UnitInfoList[i].m_Slider.gameObject.SetActive(false);

                m_UnitInfoList[i].sp_Mark.spriteName = "Block_" + (GameManager.Elemental)i;
                continue;
            }

            // The atlas is picked by the unit number's text. "A" is tested before "B", so a number
            // containing both uses at_UnitA, and one with neither uses at_Unit.
            if (haveUnitInfo.sUnitNo.Contains("A"))
                m_UnitInfoList[i].sp_Unit.atlas = GameDataManager.Instance.m_cInGameUIControl.at_UnitA;

            else if (haveUnitInfo.sUnitNo.Contains("B"))
                m_UnitInfoList[i].sp_Unit.atlas = GameDataManager.Instance.m_cInGameUIControl.at_UnitB;

            else
                m_UnitInfoList[i].sp_Unit.atlas = GameDataManager.Instance.m_cInGameUIControl.at_Unit;

            // The sprite name inside the chosen atlas is the unit number itself.
            m_UnitInfoList[i].sp_Unit.spriteName = haveUnitInfo.sUnitNo;
            m_UnitInfoList[i].lb_Name.text = baseUnitInfo.sUnitName;
            m_UnitInfoList[i].lb_Level.text = "LV" + haveUnitInfo.iUnitLevel;
            m_UnitInfoList[i].sp_Mark.spriteName = "Block_" + (GameManager.Elemental)i;

            // lb_LvUp and lb_Best are only ever switched on in this file, never back off.
            if (SetExpSliderAnimation(haveUnitInfo, unitLevelTable, exp, i, m_UnitInfoList[i].lb_Percent))
                m_UnitInfoList[i].sp_Unit.transform.parent.FindChild("lb_LvUp").gameObject.SetActive(true);

            if (best != string.Empty && gFunction.ReturnElemetal(best) == (GameManager.Elemental)i)
                m_UnitInfoList[i].sp_Unit.transform.parent.FindChild("lb_Best").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Compares the unit's stored pre-stage copy in beforeList with its current data. Example:
    /// before 30 of 100 exp gives 0.3 and the label "30%". After, at one level higher, 20 of 120
    /// gives about 0.167 with lvUpCount 1. SliderAnimation gets these over 2 seconds, and any
    /// nonzero level difference returns true.
    /// </summary>
    private bool SetExpSliderAnimation(gStruct.HaveUnitInfo haveInfo, gStruct.UnitLevelTable levelInfo, int exp, int num, UILabel label)
    {
        gStruct.HaveUnitInfo beforeInfo = GameDataManager.Instance.m_cInGameUIControl.beforeList.Find(obj => obj.ID == haveInfo.ID);
        gStruct.UnitLevelTable beforeLevelInfoInfo = GameDataManager.Instance.UnitLevelTableList.Find(obj => obj.iUnitLevel == beforeInfo.iUnitLevel && obj.iGrade == beforeInfo.sGrade);

        float beforeExp = (float)beforeInfo.iExp / (float)beforeLevelInfoInfo.iNeedExpForNextLevel;
        float afterExp = (float)haveInfo.iExp / (float)levelInfo.iNeedExpForNextLevel;
        int lvUpCount = haveInfo.iUnitLevel - beforeInfo.iUnitLevel;
        // The int cast truncates the percentage, so 30.5% shows as "30%".
        label.text = (int)(((float)beforeInfo.iExp / (float)beforeLevelInfoInfo.iNeedExpForNextLevel) * 100f) + "%";

        StartCoroutine(gFunction.SliderAnimation(m_UnitInfoList[num].m_Slider, beforeExp, afterExp, lvUpCount, 2.0f, label));

        return lvUpCount != 0;
    }

    private void SetScore(int score, int gold)
    {
        // The "#,##" format adds group separators, so 12000 becomes "12,000" under a comma
        // culture, and a threshold of 0 formats as an empty string.
        lb_Star2.text = GameDataManager.Instance.OpenStageInfo.iRankScore2.ToString("#,##") + GameDataManager.Instance.m_LanguageControl.XMLGetText("GameResultControl3");
        lb_Star3.text = GameDataManager.Instance.OpenStageInfo.iRankScore3.ToString("#,##") + GameDataManager.Instance.m_LanguageControl.XMLGetText("GameResultControl3");
        // Score and gold count up concurrently, each over 1 second.
        StartCoroutine(gFunction.StartCountZero(lb_Score, score, 1.0f));
        StartCoroutine(gFunction.StartCountZero(lb_Gold, gold, 1.0f));
    }

    /// <summary>
    /// Star count is 3 when score reaches iRankScore3, 2 when it reaches iRankScore2, else 1. For
    /// example, thresholds 5000 and 9000 with a score of 7000 give 2 stars. Each star waits 0.5 s
    /// before appearing, so the second shows at 1.0 s.
    /// </summary>
    private IEnumerator SetStars(int score)
    {
        int sibal = 1;

        if (GameDataManager.Instance.OpenStageInfo.iRankScore3 <= score)
            sibal = 3;

        else if (GameDataManager.Instance.OpenStageInfo.iRankScore2 <= score)
            sibal = 2;

        for (int i = 0; i < sibal; i++)
        {
            yield return new WaitForSeconds(0.5f);
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_18, false);
            // Copies the loop index because the lambda runs later, when the shared for variable i
            // would already equal sibal and index past the shown stars.
            int j = i;
            m_StarList[j].gameObject.SetActive(true);
            // When a star's own tween ends, its spin stops, its rotation resets, and the panel's
            // TweenPosition replays from the start.
            m_StarList[j].GetComponent<TweenPosition>().SetOnFinished(new EventDelegate(() =>
            {
                m_StarList[j].GetComponent<Spin>().enabled = false;
                m_StarList[j].transform.localEulerAngles = Vector3.zero;
                m_TweenP.ResetToBeginning();
                m_TweenP.enabled = true;
            }));
        }
    }

    /// <summary>
    /// Entries have the form "code,count" separated by '/'. Example: "X,2/Y,5" fills slots 0 and 1
    /// and hides slot 2. Entries beyond the third are ignored, and an empty string hides every
    /// slot.
    /// </summary>
    private void SetDropItemInfo(string dropItem)
    {
        if (dropItem == string.Empty)
        {
            for (int i = 0; i < m_GetItemList.Count; i++)
            {
                m_GetItemList[i].lb_Name.gameObject.SetActive(false);
                m_GetItemList[i].sp_Item.gameObject.SetActive(false);
                m_GetItemList[i].lb_Count.gameObject.SetActive(false);
            }
            return;
        }

        // RemoveEmptyEntries keeps a trailing or doubled '/' from producing a blank entry that
        // would fill a slot.
        string[] items = dropItem.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < m_GetItemList.Count; i++)
        {
            //아이템이 없으면 끈다
            if (i > items.Length - 1)
            {
                m_GetItemList[i].lb_Name.gameObject.SetActive(false);
                m_GetItemList[i].sp_Item.gameObject.SetActive(false);
                m_GetItemList[i].lb_Count.gameObject.SetActive(false);
            }

            else
            {
                // The pickup sound plays once per shown item, so up to three times in a row.
                GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_20, false);
                // The item code doubles as the sprite name, and the name label is the
                // BaseItemInfoList entry with that code.
                m_GetItemList[i].sp_Item.spriteName = items[i].Split(new char[] { ',' })[0];
                m_GetItemList[i].lb_Name.text = GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == items[i].Split(new char[] { ',' })[0]).sItemName;
                m_GetItemList[i].lb_Count.text = items[i].Split(new char[] { ',' })[1].ToString();
            }
        }
    }

    public void SetTitle()
    {
        switch (m_ResultState)
        {
            case ResultState.SUCCESS:
                sp_Title.spriteName = "ingame_success";                                break;
            case ResultState.FAIL:
                sp_Title.spriteName = "ingame_fail";
                break;
        }
    }

    /// <summary>
    /// Checked in order. With a result gift pending and the stage cleared, the gift is shown. If
    /// the stage was not cleared and the elite unit is unfinished, with the tutorial check for 8
    /// false, the elite package opens. If it was not cleared and the elite unit is finished, the
    /// block gift is shown. Every other case loads the lobby.
    /// </summary>
    public void GoLobby(PritaDor.ButtonClickEventArgs arg, object obj)
    {
        if (TWGiftManager.Instance.IsResultGiftAppear && GameDataManager.Instance.m_bStageClear)
        {
            GameDataManager.Instance.m_cInGameUIControl.ShowResultGift();
        }
        else
        {
            if (!GameDataManager.Instance.m_bStageClear && !GameDataManager.Instance.m_bFinishEliteUnit && !gFunction.CheckTutorialState(8))
            {
                Form_PakageEliteUnit.GameResultAppear = true;
                GameDataManager.Instance.m_cInGameUIControl.m_PakageEliteUnit.gameObject.SetActive(true);
            }
            else
            if (!GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bFinishEliteUnit)
            {
                GameDataManager.Instance.m_cInGameUIControl.ShowResultBlockGift();
            }
            else
                gFunction.ChangeScene(Loading.LoadScene.LOBBY);
        }
        // Runs after every branch, including when a popup opens instead of the scene change.
        TWGiftManager.Instance.ResetStageSpecialBlock();
        arg.Button.ClickFinish();
    }

    public enum ResultState
    {
        SUCCESS,
        FAIL
    }

    /// <summary>
    /// UnitInfo is a struct, so list reads return copies. The code only changes the widgets its
    /// reference fields point to, never the struct fields themselves.
    /// </summary>
    struct UnitInfo
    {
        public GameObject lb_Empty;
        public UILabel lb_Level;
        public UILabel lb_Name;
        public UILabel lb_Percent;
        public UISlider m_Slider;
        public UISprite sp_Mark;
        public UISprite sp_Unit;
        public UISprite sp_Background;
    }

    struct GetItem
    {
        public UILabel lb_Name;
        public UISprite sp_Item;
        public UILabel lb_Count;
    }
}
