/*
 * Runs the lobby screen where the player views the tower, upgrades it and opens a unit list for
 * each slot. Start looks up the UI children by path and builds the tower prefab for the current
 * level (SetTower). It then pins the slot buttons onto the tower's window sprites and places an
 * animated unit model beside each occupied slot (SetAnimation). Button handlers show or hide
 * sub-panels, open Form_UnitListView or Form_Character, and shrink the matching tower window with
 * a TweenScale, remembering it in ts_NowOpenWindow. Tower level and prices are read from
 * GameDataManager's UserInfo and TowerLevelTableList; upgrades and slot purchases go through
 * SLDatabase, after which SetTower rebuilds the tower. Close first hides the upgrade panel if it
 * is showing, otherwise it walks the main character off before closing the form.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PritaDor;
using gStruct;
using static gConstant;

/// <summary>
/// Every child lookup in this class uses a hierarchy path relative to this form, so the paths in
/// Start, InitButtons and InitTowerBuyUpgrade must match the form's prefab.
/// </summary>
public class Form_Unit : Form_Base
{
    #region Embedded Class Variables

    /// <summary>
    /// Set up in the inspector; Start calls SetInfo once, after the tower and slots are built.
    /// </summary>
    [SerializeField]
    private SoulShotInfo m_SoulSotInfo;

    #endregion Embedded Class Variables

    #region Form Variables
    //GameObject
    GameObject m_gMainCharacter;
    /// <summary>
    /// Lock mark on the tower's top floor (F4). It is shown while UserInfo.bOpenMultislot is false
    /// and is looked up again after every SetTower, because the old mark is destroyed along with
    /// the old tower.
    /// </summary>
    GameObject m_gSpecialLock;
    GameObject m_gTowerLevel;
    /// <summary>
    /// Instance of the LobbyTower prefab for the current level. SetTower destroys and replaces it,
    /// and the slot buttons and their window TweenScales are attached to its children.
    /// </summary>
    GameObject m_gTower;
    GameObject m_gTowerUpgrade;
    /// <summary>
    /// Panel with the per-slot cost labels and the total. ActiveUnitCost(true) shows it when a unit
    /// list opens.
    /// </summary>
    GameObject m_gUnitCost;
    /// <summary>
    /// Special-slot purchase panel. It opens from SpecialButtonClicked only when the slot is locked
    /// and m_SDKControl.SpecialSlot() is true.
    /// </summary>
    GameObject m_gBuySpecial_China;
    /// <summary>
    /// Tower-upgrade purchase panel. It is reached from bt_UpgradeBuy or ShowTowerBuyUpgradeInfo
    /// and is wired in InitTowerBuyUpgrade.
    /// </summary>
    GameObject m_gTowerBuyUpgrade_China;

    //Buttons
    MIButton bt_Character, bt_Close, bt_UpgradeCheck, bt_UpgradeCancel, bt_Tower,
        bt_ARROW, bt_FIST, bt_SPEAR, bt_SWORD, bt_MAGIC, bt_SPECIAL,
        bt_BuyCash, bt_BuyGame, bt_BuyClose;
    MIButton bt_TowerUpgradeBuyCash, bt_TowerUpgradeBuyClose, bt_UpgradeBuy, bt_UpgradeClose;

    //Labels
    UILabel lb_TowerLevel, lb_UpgradeLevel, lb_UpgradePrice,
         lb_VitalBefore, lb_VitalAfter, lb_DefenceBefore, lb_DefenceAfter, lb_UnitBefore, lb_UnitAfter, lb_Character,
         lb_Arrow, lb_Sword, lb_Spear, lb_Magic, lb_Fist, lb_Multi,
         lb_Arrow_Cost, lb_Fist_Cost, lb_Magic_Cost, lb_Spear_Cost, lb_Sword_Cost, lb_TotalCost,
         lb_Next_Tower_Level, lb_MultiDate, lb_FirstTowerUpgrade, lb_UpgradeBuy;

    //TweenScales(Animation)
    TweenScale ts_ARROW, ts_FIST, ts_SPEAR, ts_SWORD, ts_MAGIC, ts_SPECIAL,
        ts_Character, ts_NowOpenWindow;

    //Data
    TowerLevelTable m_TowerUpgradeInfo;

    //Sprites
    UISprite sp_UpgradeType, sp_Tower, sp_Type;

    //Others
    Form_UnitListView m_UnitListView;
    /// <summary>
    /// Set while the character form is open. While either this or m_UnitListView is non-null,
    /// CharacterButtonClicked does nothing.
    /// </summary>
    Form_Character m_CharacterForm;
    /// <summary>
    /// TweenPosition on the TotalCost child. ActiveUnitCost restarts it each time the cost panel is
    /// shown.
    /// </summary>
    TweenPosition m_tpTotalCost;
    /// <summary>
    /// True for 0.5 seconds after OpenUnitListView starts. UnitButtonClicked ignores clicks during
    /// that time; SpecialButtonClicked does not check it.
    /// </summary>
    bool m_bUnitButtonDelay = false;
    #endregion Form Variables

    #region init Function

    /// <summary>
    /// The call order matters. Labels and buttons are fetched before SetTower, which writes
    /// lb_TowerLevel and moves the bt_* buttons onto the new tower. ts_Character and m_gSpecialLock
    /// both need m_gTower. SetAnimation needs the name and cost labels and the button transforms.
    /// </summary>
    public void Start()
    {
        StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);

        // Static captions are localized first; XMLGetText maps each key to text in the current
        // language.
        GetLabel("TowerUpgrade/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Unit4");
        GetLabel("TowerLevel/UnitCost/TotalCost/lb_TotalCostName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat7");
        GetLabel("TowerUpgrade/bt_Cancel/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonCancel");
        GetLabel("TowerUpgrade/bt_Check/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
        GetLabel("TowerUpgrade/Info_Defence/lb_InfoName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat4");
        GetLabel("TowerUpgrade/Info_Unitpoint/lb_InfoName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat7");
        GetLabel("TowerUpgrade/Info_Vital/lb_InfoName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat5");
        GetLabel("TowerLevel/lb_TLevelName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Unit3");
        GetLabel("BuySpecial_China/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_PakageChina3");
        GetLabel("TowerUpgrade/bt_Buy/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("TOWER_BUY_UPGRADE");

        #region GetGameObject
        m_gMainCharacter = GetGameObject("MainCharacter");
        m_gTowerLevel = GetGameObject("TowerLevel");
        m_gTowerUpgrade = GetGameObject("TowerUpgrade");
        m_gUnitCost = GetGameObject("TowerLevel/UnitCost");
        m_gBuySpecial_China = GetGameObject("BuySpecial_China");
        m_gTowerBuyUpgrade_China = GetGameObject("TowerBuyUpgrade_China");
        #endregion GetGameObject
        // The four sub-panel depths rank, from highest to lowest: TowerBuyUpgrade_China 900,
        // BuySpecial_China 15, TowerUpgrade 14, TowerLevel 12. SetTower later gives the tower
        // floors 9, 6, 3 and 0.
        SetSubPanelDepth(m_gTowerBuyUpgrade_China, 900);
        SetSubPanelDepth(m_gBuySpecial_China, 15);
        SetSubPanelDepth(m_gTowerUpgrade, 14);
        SetSubPanelDepth(m_gTowerLevel, 12);
        #region GetSubComponent
        // m_gUnitCost must already be assigned; the TweenPosition found here is the one
        // ActiveUnitCost replays.
        m_tpTotalCost = m_gUnitCost.transform.FindChild("TotalCost").
            GetComponent<TweenPosition>();
        #endregion GetSubComponent
        #region GetLabel
        lb_TowerLevel = GetLabel("TowerLevel/lb_TowerLevel");
        lb_UpgradeLevel = GetLabel("TowerUpgrade/lb_Level");
        lb_UpgradePrice = GetLabel("TowerUpgrade/lb_Price");
        lb_UpgradeBuy = GetLabel("TowerUpgrade/bt_Buy/Label");
        lb_VitalBefore = GetLabel("TowerUpgrade/Info_Vital/lb_Before");
        lb_VitalAfter = GetLabel("TowerUpgrade/Info_Vital/lb_After");
        lb_DefenceBefore = GetLabel("TowerUpgrade/Info_Defence/lb_Before");
        lb_DefenceAfter = GetLabel("TowerUpgrade/Info_Defence/lb_After");
        lb_UnitBefore = GetLabel("TowerUpgrade/Info_Unitpoint/lb_Before");
        lb_UnitAfter = GetLabel("TowerUpgrade/Info_Unitpoint/lb_After");
        lb_Character = GetLabel("TowerLevel/NameLabels/lb_Character");
        lb_Arrow = GetLabel("TowerLevel/NameLabels/lb_Arrow");
        lb_Sword = GetLabel("TowerLevel/NameLabels/lb_Sword");
        lb_Spear = GetLabel("TowerLevel/NameLabels/lb_Spear");
        lb_Magic = GetLabel("TowerLevel/NameLabels/lb_Magic");
        lb_Fist = GetLabel("TowerLevel/NameLabels/lb_Fist");
        lb_Multi = GetLabel("TowerLevel/NameLabels/lb_Multi");
        lb_Arrow_Cost = GetLabel("TowerLevel/UnitCost/lb_Arrow");
        lb_Sword_Cost = GetLabel("TowerLevel/UnitCost/lb_Sword");
        lb_Spear_Cost = GetLabel("TowerLevel/UnitCost/lb_Spear");
        lb_Magic_Cost = GetLabel("TowerLevel/UnitCost/lb_Magic");
        lb_Fist_Cost = GetLabel("TowerLevel/UnitCost/lb_Fist");
        lb_TotalCost = GetLabel("TowerLevel/UnitCost/TotalCost/lb_TotalCost");
        lb_Next_Tower_Level = GetLabel("TowerLevel/Price/lb_Price");
        lb_MultiDate = GetLabel("TowerLevel/lb_MultiDate");
        #endregion GetLabel
        #region GetSingleComponent
        sp_Type = GetSprite("TowerLevel/Price/sp_Type");
        sp_UpgradeType = GetSprite("TowerUpgrade/sp_MoneyType");
        sp_Tower = GetSprite("TowerUpgrade/sp_Tower");
        #endregion GetSingleComponent

        // InitButtons must run before SetTower, because SetButtonPosition repositions the button
        // objects fetched there.
        InitButtons();
        InitMainCharacter();

        //Set character information
        SetTower();
        m_gSpecialLock = m_gTower.transform.FindChild("F4/sp_Mark_SPECIAL").gameObject;
        m_gSpecialLock.SetActive(!GameDataManager.Instance.UserInfo.bOpenMultislot);

        //Animation
        ts_Character = m_gTower.transform.FindChild("F1/sp_F1_Window_02").gameObject.AddComponent<TweenScale>();
        // Slot types here are SlotInfoList types. SetAnimation maps them to buttons: HAMMER to
        // bt_FIST, BOW to bt_ARROW, MULTI to bt_SPECIAL, and the rest to the button of the same
        // name.
        SetAnimation("HAMMER");
        SetAnimation("SPEAR");
        SetAnimation("SWORD");
        SetAnimation("MAGIC");
        SetAnimation("BOW");
        SetAnimation("MULTI");
        // Shows the remaining-days label only when UserInfo has a multislot expiry string.
        SetMultiSlotDate();
        m_SoulSotInfo.SetInfo();
        // Wires the tower purchase panel and sets its tip label from the current tower level.
        InitTowerBuyUpgrade();
        //Sound
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_24, false);
        // Opens the elite unit package form only on the first entry, only when a scene control
        // exists, and only when gFunction.CheckTutorialState is false for all four
        // CLOSE_BATTLEANGEL states. The cast assumes the open scene is a LobbySceneControl.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null && GameDataManager.Instance.m_bFirstEnterUnit &&
            (!gFunction.CheckTutorialState(TutorialState.CLOSE_BATTLEANGEL1) && !gFunction.CheckTutorialState(TutorialState.CLOSE_BATTLEANGEL2) &&
            !gFunction.CheckTutorialState(TutorialState.CLOSE_BATTLEANGEL3) && !gFunction.CheckTutorialState(TutorialState.CLOSE_BATTLEANGEL4)))
        {
            LobbySceneControl Scene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            Scene.ActivePakageEliteUnitForm(true);
        }
    }
    //Method : Button
    private void InitButtons()
    {
        // bt_Tower is the level panel's background sprite, so a click anywhere on that panel opens
        // the upgrade panel.
        bt_Character = GetButton("bt_Character");
        bt_Close = GetButton("TowerLevel/bt_Close");
        bt_UpgradeCheck = GetButton("TowerUpgrade/bt_Check");
        bt_UpgradeCancel = GetButton("TowerUpgrade/bt_Cancel");
        bt_UpgradeBuy = GetButton("TowerUpgrade/bt_Buy");
        bt_UpgradeClose = GetButton("TowerUpgrade/bt_Close");
        bt_Tower = GetButton("TowerLevel/sp_Background");
        bt_FIST = GetButton("UnitButtons/bt_FIST");
        bt_ARROW = GetButton("UnitButtons/bt_ARROW");
        bt_SPEAR = GetButton("UnitButtons/bt_SPEAR");
        bt_SWORD = GetButton("UnitButtons/bt_SWORD");
        bt_MAGIC = GetButton("UnitButtons/bt_MAGIC");
        bt_SPECIAL = GetButton("UnitButtons/bt_SPECIAL");

        bt_BuyCash = GetButton("BuySpecial_China/bt_BuyCash");
        bt_BuyGame = GetButton("BuySpecial_China/bt_BuyGame");
        bt_BuyClose = GetButton("BuySpecial_China/bt_Close");

        // The five regular slot buttons share UnitButtonClicked, which tells them apart by button
        // name. SPECIAL has its own handler because its slot can be locked.
        bt_FIST.ButtonClicked += UnitButtonClicked;
        bt_ARROW.ButtonClicked += UnitButtonClicked;
        bt_SPEAR.ButtonClicked += UnitButtonClicked;
        bt_SWORD.ButtonClicked += UnitButtonClicked;
        bt_MAGIC.ButtonClicked += UnitButtonClicked;
        bt_SPECIAL.ButtonClicked += SpecialButtonClicked;

        bt_Character.ButtonClicked += CharacterButtonClicked;
        bt_Close.ButtonClicked += CloseButtonClicked;

        bt_UpgradeCheck.ButtonClicked += UpgradeTowerButtonClicked;
        // Handlers in this form end with arg.Button.ClickFinish() once their work is done, which
        // completes the MIButton click.
        bt_UpgradeCancel.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            m_gTowerUpgrade.SetActive(false);
            arg.Button.ClickFinish();
        };
        // Swaps the in-game upgrade panel for the cash purchase panel wired in
        // InitTowerBuyUpgrade.
        bt_UpgradeBuy.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            m_gTowerUpgrade.SetActive(false);
            m_gTowerBuyUpgrade_China.SetActive(true);
            arg.Button.ClickFinish();
        };
        bt_UpgradeClose.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            m_gTowerUpgrade.SetActive(false);
            arg.Button.ClickFinish();
        };
        // Closes the character form if it is open, then fills in and shows the upgrade panel. At
        // level 50 or above, SetTowerUpgradeInfo shows a notice instead.
        bt_Tower.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            if (m_CharacterForm != null)
            {
                m_CharacterForm.Close();
            }
            SetTowerUpgradeInfo();
            arg.Button.ClickFinish();
        };

        // Reports the cancel with the "SpecialBlock" tag before hiding the panel, matching the
        // CLICK_BUY report sent by bt_BuyCash.
        bt_BuyClose.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            gFunction.UMEventReport(UMEventType.BUY_CANCEL, "SpecialBlock", 0);
            m_gBuySpecial_China.SetActive(false);
            arg.Button.ClickFinish();
        };

        // Charges 80 CASH through CheckMoneyPakage, and opens the slot through SLDatabase only if
        // that returns true.
        bt_BuyGame.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            if (gFunction.CheckMoneyPakage("CASH", 80, true))
            {
                OpenSpecialSlotFromSL();
            }
            arg.Button.ClickFinish();
        };
        // Hands the purchase to the SDK and closes the whole form, not just the panel.
        bt_BuyCash.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            gFunction.UMEventReport(UMEventType.CLICK_BUY, "SpecialBlock", 0);
            GameDataManager.Instance.m_SDKControl.SpecialItemPurchaseItem();
            Close();
            arg.Button.ClickFinish();
        };

        // Runs the CLOSE_TOWERANGEL tutorial check once every button exists.
        gFunction.CheckTutorial(TutorialState.CLOSE_TOWERANGEL, -1);
    }
    /// <summary>
    /// Refreshes the six slot name labels using the same index-to-type mapping as SetAnimation. The
    /// Find results are used directly, so each slot type must be in SlotInfoList and its unit in
    /// HaveUnitInfoList. A label is shown when the unit level is nonzero but is never hidden here.
    /// </summary>
    public void SetUnitNameLabel()
    {
        for (int i = 0; i < 6; i++)
        {
            string str = string.Empty;
            UILabel label = null;
            switch (i)
            {
                case 0:
                    str = "HAMMER";
                    label = lb_Fist;
                    break;
                case 1:
                    str = "SPEAR";
                    label = lb_Spear;
                    break;
                case 2:
                    str = "SWORD";
                    label = lb_Sword;
                    break;
                case 3:
                    str = "MAGIC";
                    label = lb_Magic;
                    break;
                case 4:
                    str = "BOW";
                    label = lb_Arrow;
                    break;
                case 5:
                    str = "MULTI";
                    label = lb_Multi;
                    break;
            }
            SlotInfo sinfo = GameDataManager.Instance.SlotInfoList.Find(delegate(SlotInfo obj) { return obj.sSlotType == str; });
            HaveUnitInfo hinfo = GameDataManager.Instance.HaveUnitInfoList.Find(delegate(HaveUnitInfo obj) { return obj.ID == sinfo.iUnitID; });
            BaseUnitInfo binfo = gFunction.SearchUnitInfo(hinfo.sUnitNo);
            // NGUI color markup: [eeaa00] starts the color and [-] ends it, so level 12 gives
            // "[eeaa00]LV.12[-] " followed by the unit name.
            label.text = "[eeaa00]LV." + hinfo.iUnitLevel + "[-] " + binfo.sUnitName;
            if (hinfo.iUnitLevel != 0) { label.gameObject.SetActive(true); }
        }
    }
    /// <summary>
    /// The currency comes from bPriceCash and the price from iPriceNextLevelUp of
    /// m_TowerUpgradeInfo, which SetTowerUpgradeInfo set to the current level's row before the
    /// panel opened.
    /// </summary>
    private void UpgradeTowerButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        if (gFunction.CheckMoneyPakage(m_TowerUpgradeInfo.bPriceCash ? "CASH" : "GOLD", m_TowerUpgradeInfo.iPriceNextLevelUp, true))
        {
            UpgradeTowerFromSL(m_TowerUpgradeInfo);
        }
        arg.Button.ClickFinish();
    }

    //Ani : Character button
    private void CharacterButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_5, false);
        // Only one side window may be open at a time: while a unit list or the character form is
        // open, this button is ignored. Otherwise any shrunken tower window is restored first.
        if (m_CharacterForm == null && m_UnitListView == null)
        {
            if (ts_NowOpenWindow != null)
            {
                MoveTowerWindow(ts_NowOpenWindow, false);
            }

            m_CharacterForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Character, false, false, null) as Form_Character;
            // "bt_Character".Substring(3) is "Character", which selects ts_Character in
            // MoveTowerWindow.
            ts_NowOpenWindow = MoveTowerWindow(arg.Button.name.Substring(3), true);
        }
        arg.Button.ClickFinish();
    }

    //Ani : Unit Buttons
    private void UnitButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        // To switch lists, this closes the open one and restores its window, then opens the new
        // list from the old list's FormClosed event so the two never overlap.
        if (!m_bUnitButtonDelay)
        {
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_5, false);
            if (m_UnitListView == null)
            {
                OpenUnitListView(arg.Button);
            }
            else
            {
                m_UnitListView.Close();
                MoveTowerWindow(ts_NowOpenWindow, false);
                m_UnitListView.FormClosed += delegate(string str, object ob) { OpenUnitListView(arg.Button); };
            }
        }
        arg.Button.ClickFinish();
    }
    /// <summary>
    /// Coroutine that sets the click-delay flag for half a second; OpenUnitListView starts it on
    /// every open.
    /// </summary>
    private IEnumerator DelayUnitButton()
    {
        m_bUnitButtonDelay = true;
        yield return new WaitForSeconds(0.5f);
        m_bUnitButtonDelay = false;
    }
    private void OpenUnitListView(MIButton btn)
    {
        // Closes any list that is still open, so at most one Form_UnitListView is tracked.
        if (m_UnitListView != null) { m_UnitListView.Close(); }
        StartCoroutine(DelayUnitButton());
        m_UnitListView = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitListView, false, false, null) as Form_UnitListView;
        // Stripping the "bt_" prefix turns "bt_SWORD" into "SWORD", the key used by both Init and
        // MoveTowerWindow.
        m_UnitListView.Init(btn.name.Substring(3), this);
        ts_NowOpenWindow = MoveTowerWindow(btn.name.Substring(3), true);
        //유닛 레벨 구간
        ActiveUnitCost(true);
    }
    private void SpecialButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_5, false);

        // An unlocked slot behaves like a regular slot button. A locked slot closes any open list
        // and offers a purchase, through the SDK panel or an in-game message box.
        if (GameDataManager.Instance.UserInfo.bOpenMultislot)
        {
            if (m_UnitListView == null)
            {
                OpenUnitListView(arg.Button);
            }
            else
            {
                m_UnitListView.Close();
                MoveTowerWindow(ts_NowOpenWindow, false);
                m_UnitListView.FormClosed += delegate(string str, object ob) { OpenUnitListView(arg.Button); };
            }
        }
        else
        {
            if (m_UnitListView != null) { m_UnitListView.Close(); }
            if (GameDataManager.Instance.m_SDKControl.SpecialSlot())
            {
                m_gBuySpecial_China.SetActive(true);
            }
            else
            {
                // MULTISLOT_PRICE is a config string; int.Parse throws FormatException if it is
                // not numeric. The parsed value is shown in the box and checked again on OK.
                int iPrice = int.Parse(GameDataManager.Instance.GameConfig.MULTISLOT_PRICE);
                Form_MessageBox form = (Form_MessageBox)MIPopup.Show_MessageBox(
                GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Unit2"),
                "Notice", true, iPrice, "CASH", false);

                form.Button_OK.ButtonClicked += delegate(ButtonClickEventArgs ar, object ob)
                {
                    if (gFunction.CheckMoneyPakage("CASH", iPrice, true))
                    {
                        // Unlocks the slot on the server; only when the reply's Result is true is
                        // the lock mark refreshed from UserInfo.bOpenMultislot.
                        MINetworkUtil.Instance.WebConnect("/Unit/OpenSpecialSlot", null,
                            delegate(ResultEventArgs arg1, object obj1)
                            {
                                if (arg1.Result)
                                {
                                    m_gSpecialLock.SetActive(!GameDataManager.Instance.UserInfo.bOpenMultislot);
                                    ar.Button.ClickFinish();
                                }
                            }, true);
                    }
                    else
                    { ar.Button.ClickFinish(); }
                };
            }
        }
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// Tutorial entry point. It opens the SWORD list directly and skips both the click-delay check
    /// and the button click handling.
    /// </summary>
    public void TutobuttonClicked()
    {
        OpenUnitListView(bt_SWORD);
    }
    #endregion init Function

    #region TowerAnimationFunction

    /// <summary>
    /// Rebuilds the tower for the stored level and repositions everything attached to it. It is
    /// called from Start and after each successful upgrade.
    /// </summary>
    private void SetTower()
    {
        if (m_gTower != null)
        {
            Destroy(m_gTower);
        }
        // UserInfo.sTowerLevel passes through gFunction.DescriptionMD5 and then int.Parse. The
        // result is a zero-based level with 50 as the top.
        int towerlevel = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
        //Set the tower image level sprites and button
        //tower level is max?
        if (towerlevel == 50)
        {
            // At the top level the label reads MAX, moves 0.01 world units down, and the
            // next-price group is hidden; m_TowerUpgradeInfo is left unchanged.
            lb_TowerLevel.text = "MAX";
            lb_TowerLevel.transform.position = lb_TowerLevel.transform.position + new Vector3(0, -0.01f, 0);
            lb_Next_Tower_Level.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // Below the top level the shown level is one higher, so a stored 9 shows "10". With
            // "#,##" a price of 12500 becomes "12,500".
            m_TowerUpgradeInfo = GameDataManager.Instance.TowerLevelTableList.Find(delegate(TowerLevelTable obj) { return obj.iTowerLevel == towerlevel; });
            sp_Type.spriteName = m_TowerUpgradeInfo.bPriceCash ? "lobby_diamond" : "lobby_gold";
            lb_TowerLevel.text = (towerlevel + 1).ToString();
            lb_Next_Tower_Level.text = m_TowerUpgradeInfo.iPriceNextLevelUp.ToString("#,##");
        }

        //Tower level sprite ani
        GameObject goTower = Resources.Load("LobbyTower/Tower_" + (towerlevel == 0 ? 0 : towerlevel / 5)) as GameObject;
        // The prefab is chosen by level/5 with integer division: levels 0 to 4 load Tower_0 and
        // level 12 loads Tower_2.
        m_gTower = Instantiate(goTower) as GameObject;
        Transform t_Tower = m_gTower.transform;
        t_Tower.parent = transform;
        // Parents the tower to this form 35 units up at unit scale, so the floor sprites and the
        // buttons placed on them share this form's space.
        t_Tower.localPosition = new Vector3(0, 35, 0);
        t_Tower.localScale = Vector3.one;
        //Depth Setting
        SetSubPanelDepth(t_Tower.FindChild("F1").gameObject, 9);
        // Floor depths drop from F1 (9) to F4 (0).
        SetSubPanelDepth(t_Tower.FindChild("F2").gameObject, 6);
        SetSubPanelDepth(t_Tower.FindChild("F3").gameObject, 3);
        SetSubPanelDepth(t_Tower.FindChild("F4").gameObject, 0);
        //Set button and Tween Components
        SetButtonPosition(bt_FIST, ref ts_FIST, t_Tower, "F2/sp_F2_Window_03");
        // Each slot button is moved onto its window sprite, and a new TweenScale on that sprite is
        // stored through ref in the matching ts_* field.
        SetButtonPosition(bt_ARROW, ref ts_ARROW, t_Tower, "F3/sp_F3_Window_01");
        SetButtonPosition(bt_SPEAR, ref ts_SPEAR, t_Tower, "F2/sp_F2_Window_01");
        SetButtonPosition(bt_SWORD, ref ts_SWORD, t_Tower, "F3/sp_F3_Window_02");
        SetButtonPosition(bt_MAGIC, ref ts_MAGIC, t_Tower, "F2/sp_F2_Window_02");
        SetButtonPosition(bt_SPECIAL, ref ts_SPECIAL, t_Tower, "F4/sp_F4_Window_01");

        // The lock mark belongs to the new tower, so it must be looked up again here.
        m_gSpecialLock = m_gTower.transform.FindChild("F4/sp_Mark_SPECIAL").gameObject;
        m_gSpecialLock.SetActive(!GameDataManager.Instance.UserInfo.bOpenMultislot);
    }

    //Set upgrade text and sprite
    private void SetTowerUpgradeInfo()
    {
        int level = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
        if (level >= 50)
        {
            MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Unit1"), "Notice", false, 0, "", false);
        }
        else
        {
            lb_UpgradeLevel.text = "LV." + (level + 2);//+1 is current level... Next = +2
            m_TowerUpgradeInfo = GameDataManager.Instance.TowerLevelTableList.Find(delegate(TowerLevelTable obj) { return obj.iTowerLevel == level; });
            // Needs a row for level + 1, so at stored level 49 the table must also hold level 50.
            TowerLevelTable nextInfo = GameDataManager.Instance.TowerLevelTableList.Find(delegate(TowerLevelTable obj) { return obj.iTowerLevel == level + 1; });

            lb_UpgradePrice.text = m_TowerUpgradeInfo.iPriceNextLevelUp.ToString("#,##");
            //1
            lb_VitalBefore.text = m_TowerUpgradeInfo.iHealthPoint.ToString("#,##");
            lb_VitalAfter.text = nextInfo.iHealthPoint.ToString("#,##");
            //2
            lb_DefenceBefore.text = m_TowerUpgradeInfo.iDefencePoint == 0 ? "0" : m_TowerUpgradeInfo.iDefencePoint.ToString("#,##");
            // Zero is handled separately because the custom format "#,##" turns 0 into an empty
            // string.
            lb_DefenceAfter.text = nextInfo.iDefencePoint == 0 ? "0" : nextInfo.iDefencePoint.ToString("#,##");
            //3
            lb_UnitBefore.text = m_TowerUpgradeInfo.iMaxSlotPoint.ToString("#,##");
            lb_UnitAfter.text = nextInfo.iMaxSlotPoint.ToString("#,##");
            //Set afterLabel color
            lb_DefenceAfter.color = m_TowerUpgradeInfo.iDefencePoint == nextInfo.iDefencePoint ? Color.white : new Color(0.8f, 1, 0);
            // An after-value that differs from the current one turns yellow-green (0.8, 1, 0); an
            // unchanged one stays white.
            lb_VitalAfter.color = m_TowerUpgradeInfo.iHealthPoint == nextInfo.iHealthPoint ? Color.white : new Color(0.8f, 1, 0);
            lb_UnitAfter.color = m_TowerUpgradeInfo.iMaxSlotPoint == nextInfo.iMaxSlotPoint ? Color.white : new Color(0.8f, 1, 0);
            //Set Sprites
            sp_UpgradeType.spriteName = m_TowerUpgradeInfo.bPriceCash ? "lobby_diamond" : "lobby_gold";
            // Shows the next level's tower: at stored level 4 this is tower_1 while SetTower still
            // loads Tower_0, and level 7 also gives tower_1.
            int towerIndex = (level + 1) / 5;
            sp_Tower.spriteName = "tower_" + towerIndex;

            // The panel is shown only after every label and sprite has been filled.
            m_gTowerUpgrade.SetActive(true);
        }
    }

    //Set Button Position by child's position
    private void SetButtonPosition(MIButton btn, ref TweenScale ts, Transform parent, string childName)
    {
        // Looks up the window sprite by path under the tower; the same child is looked up again
        // for its position.
        Transform child = parent.FindChild(childName);
        UISprite sp = child.GetComponent<UISprite>();
        ts = sp.gameObject.AddComponent<TweenScale>();
        // drawingDimensions holds the sprite's drawn rectangle (left, bottom, right, top). Half of
        // bottom minus top moves the button to the window's lower edge: bottom −40 and top 40 give
        // −40, and dividing by 640 gives −0.0625. The z of −5/640 puts the button in front.
        btn.transform.position = parent.FindChild(childName).position + new Vector3(0, (float)(sp.drawingDimensions.y - sp.drawingDimensions.w) * 0.5f, -5) / 640f;
    }

    /// <summary>
    /// Maps a slot name to its window tween and plays it. An unknown name logs "Not Found Window"
    /// and returns null; callers store the result in ts_NowOpenWindow.
    /// </summary>
    public TweenScale MoveTowerWindow(string m_Type, bool Openstate = false)
    {
        TweenScale m_ts = null;
        switch (m_Type)
        {
            case "SWORD":
                m_ts = ts_SWORD;
                break;
            case "ARROW":
                m_ts = ts_ARROW;
                break;
            case "MAGIC":
                m_ts = ts_MAGIC;
                break;
            case "FIST":
                m_ts = ts_FIST;
                break;
            case "SPEAR":
                m_ts = ts_SPEAR;
                break;
            case "SPECIAL":
                m_ts = ts_SPECIAL;
                break;
            case "Character":
                m_ts = ts_Character;
                break;
        }
        if (m_ts != null)
        {
            MoveTowerWindow(m_ts, Openstate);
        }
        else
        {
            Debug.LogError("Not Found Window");
        }
        return m_ts;
    }

    private void MoveTowerWindow(TweenScale ts, bool OpenState)
    {
        float tweenspeed = 0.2f;
        if (OpenState)
        {
            // Opening squashes the window's y scale to 0 in a time proportional to its current y:
            // from 1 it takes 0.4 s, from 0.5 it takes 0.2 s. Closing restores the scale in (1 −
            // y) × 0.2 s, so from 0 it takes 0.2 s.
            ts.from = ts.transform.localScale;
            ts.to = new Vector3(1, 0, 1);
            ts.duration = ts.transform.localScale.y * tweenspeed * 2;
        }
        else
        {
            ts.from = ts.transform.localScale;
            ts.to = Vector3.one;
            ts.duration = (1 - ts.transform.localScale.y) * tweenspeed;
        }
        // ResetToBeginning followed by enabling restarts the tween from the new from value, even
        // if it was mid-play.
        ts.ResetToBeginning();
        ts.enabled = true;
    }


    #endregion TowerAnimationFunction

    #region Main Character Function
    /// <summary>
    /// Writes the same "[eeaa00]LV.&lt;level&gt;[-] &lt;name&gt;" markup used for unit labels.
    /// </summary>
    public void SetCharacterName(MainCharacterInfo info, CharacterShopInfo shopinfo)
    {
        //1.set information
        lb_Character.text = "[eeaa00]LV." + info.iCharacterLevel + "[-] " + shopinfo.sCharacterName;
    }

    public void InitMainCharacter()
    {
        // Hands the main character setup to gFunction, passing this form and lb_Character.
        gFunction.InitMainCharacter(m_gMainCharacter, this, "LEFT", 10, lb_Character);
    }

    //주의 : Event 읽기쓰기는 해제를 잘 시켜줘야합니다.
    private void MoveCharacter(EventDelegate addEvent)
    {
        // Walks the character to the RIGHT and runs addEvent when the tween finishes; Close relies
        // on this to call base.Close after the walk-off.
        TweenPosition tp = gFunction.MoveMainCharacter(m_gMainCharacter, this, "RIGHT", true, false, 0f);
        tp.SetOnFinished(addEvent);
    }
    #endregion Main Character Function

    #region Unit Animation Function

    //슬름대 name 미리 검색하여 있을시 미리 삭제시켜줘야합니다.
    public Transform SetAnimation(string str)
    {
        // Defaults apply unless a case overrides them. Each case picks the button parent, name
        // label, cost label, x offset, height, z rotation, sorting depth, and a minus of −1 to
        // mirror the model horizontally.
        Transform m_Parent = this.transform;
        UILabel m_Label = null;
        UILabel m_Cost = null;
        float minus = 1;
        float right = 0;
        float height = 0;
        float rotate = 0;
        int depth = 1;
        switch (str)
        {
            case "HAMMER":
                m_Parent = bt_FIST.transform;
                m_Label = lb_Fist;
                m_Cost = lb_Fist_Cost;
                right = 85;
                rotate = -5;
                minus = -1;
                height = -20;
                depth = 7;
                break;
            case "SPEAR":
                m_Parent = bt_SPEAR.transform;
                m_Label = lb_Spear;
                m_Cost = lb_Spear_Cost;
                right = 85;
                rotate = 10;
                depth = 7;
                break;
            case "SWORD":
                m_Parent = bt_SWORD.transform;
                m_Label = lb_Sword;
                m_Cost = lb_Sword_Cost;
                right = 65;
                rotate = -10;
                minus = -1;
                depth = 4;
                break;
            case "MAGIC":
                m_Parent = bt_MAGIC.transform;
                m_Label = lb_Magic;
                m_Cost = lb_Magic_Cost;
                right = 90;
                height = 10;
                depth = 7;
                break;
            case "BOW":
                m_Parent = bt_ARROW.transform;
                m_Label = lb_Arrow;
                m_Cost = lb_Arrow_Cost;
                right = 60;
                rotate = 10;
                depth = 4;
                break;
            // MULTI has no cost label, so m_Cost stays null and the cost steps are skipped.
            case "MULTI":
                m_Parent = bt_SPECIAL.transform;
                m_Label = lb_Multi;
                right = 60;
                minus = -1;
                height = 10;
                break;
        }
        // Labels are hidden first; SetInMoveAnimationSet shows them again only for occupied slots,
        // so an empty slot shows no name or cost.
        m_Label.gameObject.SetActive(false);
        if (m_Cost != null) m_Cost.gameObject.SetActive(false);
        // When the button already has children, the first child is destroyed before a new model is
        // made, so a slot can be refreshed by calling SetAnimation again. Unity applies Destroy at
        // the end of the frame.
        if (m_Parent.childCount != 0)
        {
            Transform output = null;
            BaseUnit tt = m_Parent.GetChild(0).GetComponent<BaseUnit>();
            Destroy(m_Parent.GetChild(0).gameObject);
            output = SetInMoveAnimationSet(str, m_Parent, minus, height, right, rotate, m_Label, m_Cost, depth);
            return output;
        }
        else
        {
            return SetInMoveAnimationSet(str, m_Parent, minus, height, right, rotate, m_Label, m_Cost, depth);
        }
    }

    //slot 이름을 받아서 해당하는 타워 진입에니
    private Transform SetInMoveAnimationSet(string str, Transform parent, float minus, float right, float height, float rotate, UILabel lb_name, UILabel lb_cost, int depth)
    {
        //slotinfo
        SlotInfo info = GameDataManager.Instance.SlotInfoList.Find(delegate(SlotInfo obj)
        {
            // Finds the slot record whose type matches the SetAnimation key, such as "HAMMER" or
            // "MULTI".
            return obj.sSlotType == str;
        });
        //labels
        lb_TotalCost.text = GameDataManager.Instance.UserInfo.iCurrentSlotPoint + "p/" + GameDataManager.Instance.UserInfo.iMaxSlotPoint + "p";
        // The total-cost label is updated before this check, so an empty slot (iUnitID 0) still
        // refreshes it; empty slots return null.
        if (info.iUnitID == 0) { return null; }
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_48, false);

        HaveUnitInfo haveinfo = GameDataManager.Instance.HaveUnitInfoList.Find(delegate(HaveUnitInfo obj)
        {
            return obj.ID == info.iUnitID;
        });
        BaseUnitInfo binfo = gFunction.SearchUnitInfo(haveinfo.sUnitNo);
        // Loads the unit's animation prefab by unit number and parents it to the slot button. It
        // is scaled by 15, with x at −15 when mirrored, then positioned and rotated about z.
        Transform m_unit = (Instantiate(gFunction.LoadUnitAnimation(haveinfo.sUnitNo)) as GameObject).transform;
        m_unit.parent = parent;
        m_unit.localScale = new Vector3(minus * 15, 15, 15);
        m_unit.localPosition = new Vector3(right, -height, 0);
        m_unit.localEulerAngles = new Vector3(0, 0, rotate);
        BaseUnit bus = m_unit.GetComponent<BaseUnit>();
        // Marks the model as a lobby unit and disables the BaseUnit component, so Unity stops
        // calling its per-frame methods.
        bus.m_bLobby = true;
        bus.enabled = false;
        string name = "[eeaa00]LV." + haveinfo.iUnitLevel + "[-] " + binfo.sUnitName;
        // Name text uses the same level markup as SetUnitNameLabel.
        SetLabelName(lb_name, m_unit.position, name);
        SetAnimationDepth(bus.GetAnimationScripts.gameObject, depth);
        if (bus != null)
        {
            if (lb_cost != null && m_unit != null)
            {
                // The cost label sits 0.25 world units above the unit, shifted 0.15 left for BOW
                // and SPEAR and 0.15 right for the others.
                float adder = str == "BOW" || str == "SPEAR" ? -0.15f : 0.15f;
                lb_cost.text = binfo.iSlotPoint + "p";
                lb_cost.transform.position = m_unit.position + new Vector3(adder, 0.25f, 0);
                lb_cost.gameObject.SetActive(true);
            }
            bus.GetAnimationScripts.MecanimTargetState(true, false);
        }
        return m_unit;
    }

    /// <summary>
    /// Fist, Magic and Spear names get fixed local positions. Any other label is placed 0.01 world
    /// units below the unit's world position. The label is then filled and shown.
    /// </summary>
    private void SetLabelName(UILabel targetLabel, Vector3 standardPos, string text)
    {
        switch (targetLabel.name)
        {
            case "lb_Fist": targetLabel.transform.localPosition = new Vector3(280, -80, -5); break;
            case "lb_Magic": targetLabel.transform.localPosition = new Vector3(100, -50, -5); break;
            case "lb_Spear": targetLabel.transform.localPosition = new Vector3(-100, -80, -5); break;
            default: targetLabel.transform.position = standardPos + new Vector3(0, -0.01f, 0); break;
        }
        targetLabel.text = text;
        targetLabel.gameObject.SetActive(true);

    }

    /// <summary>
    /// Runs the fade as a coroutine on this form, so it stops if this form's object is destroyed.
    /// </summary>
    private void MoveTowerAnimationEndEvent(BaseUnit unit, bool InOutState, MIEventHandler<ResultEventArgs> eventHandler)
    {
        StartCoroutine(WaitDelay(unit, InOutState, eventHandler));
    }

    private IEnumerator WaitDelay(BaseUnit unit, bool InOutState, MIEventHandler<ResultEventArgs> eventHandler)
    {
        // Fades all of the unit's sprite renderers. InOutState true runs alpha from 1 to 0 and
        // false runs it from 0 to 1, in 0.05 steps, so about 20 steps of one short wait each.
        List<SpriteRenderer> SpRender = unit.SpriteRender;
        for (int i = 0; i < SpRender.Count; i++) { SpRender[i].color = new Color(SpRender[i].color.r, SpRender[i].color.g, SpRender[i].color.b, InOutState ? 1 : 0); }
        float m_fAlpha = 0;
        while (true)
        {
            m_fAlpha += 0.05f;
            for (int i = 0; i < SpRender.Count; i++)
            {
                SpRender[i].color = new Color(SpRender[i].color.r, SpRender[i].color.g, SpRender[i].color.b, InOutState ? 1 - m_fAlpha : m_fAlpha);
            }
            yield return new WaitForSeconds(0.001f);
            // Stops early if the unit has been destroyed; the handler is still invoked afterwards,
            // with InOutState as its result.
            if (unit == null) { break; }
            if (m_fAlpha >= 1) { break; }
        }
        eventHandler(new ResultEventArgs(InOutState), null);
    }

    #endregion Unit Animation Function

    #region MultiSlot Function
    /// <summary>
    /// Fills the multislot days label only when an expiry string exists, parsing it with
    /// DateTime.Parse.
    /// </summary>
    public void SetMultiSlotDate()
    {
        //Date
        if (!string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtMultislotExpire))
        {
            lb_MultiDate.gameObject.SetActive(true);
            DateTime dt = DateTime.Parse(GameDataManager.Instance.UserInfo.dtMultislotExpire);
            // TimeSpan.Days truncates toward zero and one is added: 2.5 days left gives 3, 0.3
            // gives 1, 1.5 days past gives 0. The result is capped at 7, so 10 days shows 7.
            int leftDays = (dt - DateTime.Now).Days + 1;
            leftDays = leftDays > 7 ? 7 : leftDays;
            lb_MultiDate.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("DayLimit").Replace("@N", leftDays.ToString());
            m_gSpecialLock.SetActive(!GameDataManager.Instance.UserInfo.bOpenMultislot);
        }
    }
    #endregion MultiSlotFunction

    /// <summary>
    /// Acts as a back step: if the upgrade panel is open, only that panel closes. Otherwise any
    /// unit list closes and the character walks off before the form closes.
    /// </summary>
    public override void Close()
    {
        if (m_gTowerUpgrade.activeSelf) { m_gTowerUpgrade.SetActive(false); return; }
        if (m_UnitListView != null) { m_UnitListView.Close(); }
        // The rest runs when the walk-off tween ends: the move flag is cleared, the screen fades
        // in, a main-button restore is attached to FormClosed, and base.Close runs.
        MoveCharacter(new EventDelegate(delegate()
        {
            GameDataManager.Instance.m_bMoveCharacter = false;
                    GameDataManager.Instance.m_cEffectControl.SetFadeIn();
            FormClosed += delegate(string str, object obj)
            {
                LobbySceneControl Scene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
                // Main buttons are restored only if the lobby's bottom bar is still in the UNIT
                // state.
                if (Scene.MainFormInstance.m_NowBottomButtonState == Form_Main.BottomButtonState.UNIT)
                {
                    Scene.MainFormInstance.SetMainButtons(true, true);
                }
            };
            base.Close();
        }));
    }

    /// <summary>
    /// Shows or hides the character name label together with the shadow.
    /// </summary>
    public override void SetCharacterShadow(bool state)
    {
        base.SetCharacterShadow(state);
        lb_Character.gameObject.SetActive(state);
    }

    /// <summary>
    /// Passing false only hides the cost panel. Passing true also replays the TotalCost tween from
    /// its start.
    /// </summary>
    public void ActiveUnitCost(bool state)
    {
        m_gUnitCost.SetActive(state);
        if (state)
        {
            m_tpTotalCost.ResetToBeginning();
            m_tpTotalCost.enabled = state;
        }
    }
    /// <summary>
    /// Fires the ACTION trigger on each child that has a MainCharacterBase; other children are
    /// skipped.
    /// </summary>
    public void SetCharacterAni()
    {
        Transform t_Parent = m_gMainCharacter.transform;
        for (int i = 0; i < t_Parent.childCount; i++)
        {
            MainCharacterBase character = t_Parent.GetChild(i).GetComponent<MainCharacterBase>();
            if (character != null)
            {
                character.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
            }
        }
    }

    #region SL function
    /// <summary>
    /// Applies a paid upgrade through SLDatabase. If it fails, nothing on screen changes. On
    /// success the white effect plays, SetTower rereads the level from UserInfo and rebuilds the
    /// tower, the panel closes, and the slot-point total is redrawn.
    /// </summary>
    private void UpgradeTowerFromSL(TowerLevelTable towerUpgradeInfo)
    {
        bool isSuccess = MonoSingleton<SLDatabase>.Instance.tbTower.UpgradeTower(towerUpgradeInfo);
        if (isSuccess)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0, true);
            SetTower();
            m_gTowerUpgrade.SetActive(false);
            MonoSingleton<SLDatabase>.Instance.SetMainInfo();
            lb_TotalCost.text = GameDataManager.Instance.UserInfo.iCurrentSlotPoint
                + "p/" + GameDataManager.Instance.UserInfo.iMaxSlotPoint + "p";
        }
    }
    private void OpenSpecialSlotFromSL()
    {
        // On success the lock mark and days label are refreshed from UserInfo and the purchase
        // panel closes.
        bool isSuccess = MonoSingleton<SLDatabase>.Instance.tbUnit.OpenSpecialSlot();
        if (isSuccess)
        {
            m_gSpecialLock.SetActive(!GameDataManager.Instance.UserInfo.bOpenMultislot);
            SetMultiSlotDate();
            m_gBuySpecial_China.SetActive(false);
        }
    }
    #endregion SL function

    /// <summary>
    /// Called once from Start. It localizes the panel title, wires the panel's close and buy
    /// buttons, then sets the tip.
    /// </summary>
    private void InitTowerBuyUpgrade()
    {
        GetLabel("TowerBuyUpgrade_China/lb_Title").text =
        GameDataManager.Instance.m_LanguageControl.XMLGetText("TOWER_BUY_UPGRADE");
        lb_FirstTowerUpgrade = GetLabel("TowerBuyUpgrade_China/Label");
        bt_TowerUpgradeBuyCash = GetButton("TowerBuyUpgrade_China/bt_BuyCash");
        bt_TowerUpgradeBuyClose = GetButton("TowerBuyUpgrade_China/bt_Close");
        bt_TowerUpgradeBuyClose.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            gFunction.UMEventReport(UMEventType.BUY_CANCEL, "TowerUpgrade", 0);
            m_gTowerBuyUpgrade_China.SetActive(false);
            arg.Button.ClickFinish();
        };

        bt_TowerUpgradeBuyCash.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
        {
            gFunction.UMEventReport(UMEventType.CLICK_BUY, "TowerUpgrade", 0);
            // Starts the SDK purchase and hides the panel; the tower itself changes only when
            // BuyUpgradeTowerSuccess runs.
            GameDataManager.Instance.m_SDKControl.TowerBuyUpgradeItemPurchaseItem();
            m_gTowerBuyUpgrade_China.SetActive(false);
            arg.Button.ClickFinish();
        };
        CheckFirstTowerBuyUpgrade();
        CheckFirstTowerBuyUpgradeTip();
    }

    private void CheckFirstTowerBuyUpgrade()
    {
        // Sets the shared GameDataManager flag to true for levels 0 to 18 and false from 19 up.
        int towerlevel = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
        if (towerlevel < 19)
        {
            GameDataManager.Instance.m_bFirstTowerBuyUpgrade = true;
        }
        else
        {
            GameDataManager.Instance.m_bFirstTowerBuyUpgrade = false;
        }
    }

    /// <summary>
    /// The tip label simply mirrors m_bFirstTowerBuyUpgrade.
    /// </summary>
    private void CheckFirstTowerBuyUpgradeTip()
    {
        if (GameDataManager.Instance.m_bFirstTowerBuyUpgrade)
        {
            lb_FirstTowerUpgrade.gameObject.SetActive(true);
        }
        else
        {
            lb_FirstTowerUpgrade.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Applies a purchased upgrade through SLDatabase and, on success, refreshes the screen like
    /// UpgradeTowerFromSL. It also recomputes the tip, which hides once the level reaches 19, and
    /// closes the unit list and any open Form_UnitInfo.
    /// </summary>
    public void BuyUpgradeTowerSuccess()
    {
        bool isSuccess = MonoSingleton<SLDatabase>.Instance.tbTower.BuyUpgradeTower();
        if (isSuccess)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0, true);
            SetTower();
            MonoSingleton<SLDatabase>.Instance.SetMainInfo();
            lb_TotalCost.text = GameDataManager.Instance.UserInfo.iCurrentSlotPoint
                + "p/" + GameDataManager.Instance.UserInfo.iMaxSlotPoint + "p";
            CheckFirstTowerBuyUpgrade();
            CheckFirstTowerBuyUpgradeTip();

            if (m_UnitListView != null) { m_UnitListView.Close(); }
            Form_UnitInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;
            if (form != null) { form.Close(); }
        }
    }
    /// <summary>
    /// Public entry that opens the tower purchase panel directly.
    /// </summary>
    public void ShowTowerBuyUpgradeInfo()
    {
        m_gTowerBuyUpgrade_China.SetActive(true);
    }

    //Class - Embedded
    [Serializable]
    private class SoulShotInfo
    {
        #region Variables Definition
        public MIButton bt_SoulItem;
        public UILabel lb_Empty;
        public UILabel lb_Count;
        public UILabel lb_Title;
        public UISprite sp_Item;

        private int equipIndex;
        #endregion Variables Definition

        #region Functions Definition
        #region General Functions Definition
        /// <summary>
        /// Does nothing unless lb_Count and sp_Item are assigned. Otherwise it resets equipIndex,
        /// shows the item or the empty label, and wires the button.
        /// </summary>
        public void SetInfo()
        {
            if (!CheckComponent()) { return; }
            equipIndex = 0;
            SetSoulItem();
            SetButton();
        }
        private void ReplaceLabel()
        {
            if (lb_Empty != null)
            {
                lb_Empty.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }
            if (lb_Title != null)
            {
                lb_Title.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }
        }
        private bool CheckComponent()
        {
            return (lb_Count != null && sp_Item != null);
        }
        #endregion General Functions Definition

        #region Private Functions
        private bool CheckSoulItem()
        {
            // FindIndex returns the first inventory index its predicate matches, or −1 when none
            // match, which makes CheckSoulItem return false.
            equipIndex = GameDataManager.Instance.InventoryInfoList.FindIndex(item => item.sItemType == string.Empty);
            if (equipIndex != -1)
            {
                return true;
            }
            return false;
        }
        private void SetSoulItem()
        {
            bool isEquip = CheckSoulItem();
            ActiveItem(isEquip);
            if (isEquip)
            {
                // equipIndex was just set by CheckSoulItem, so it points at the matched entry; its
                // item code doubles as the sprite name.
                InventoryInfo item = GameDataManager.Instance.InventoryInfoList[equipIndex];
                sp_Item.spriteName = item.sItemCode;
                lb_Count.text = item.iCount.ToString();
            }
        }
        private void SetButton()
        {
            if (bt_SoulItem != null)
            {
                // A handler is added on every SetInfo call; Start calls it once. It opens the
                // SoulShotListView form.
                bt_SoulItem.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
                {
                    GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.SoulShotListView, false, true, null);
                    arg.Button.ClickFinish();
                };
            }
        }
        private void ActiveItem(bool isEquip)
        {
            // The item sprite and the empty label are mutually exclusive: exactly one of the two
            // is active.
            sp_Item.gameObject.SetActive(isEquip);
            lb_Empty.gameObject.SetActive(!isEquip);
        }
        #endregion Private Functions
        #endregion Functions Definition
    }
}
