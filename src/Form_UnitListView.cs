/*
 * Shows a horizontally scrolling list of the player's owned units, filtered either by slot type or
 * by eligibility to be mixed with one given unit, and draws each entry with a pooled Grid_Unit
 * cell. Start builds the UI once and creates ten hidden cells; one of the Init overloads then
 * fills m_TypeHaveList and places the first cells. The Check coroutine polls the scroll offset and
 * calls AddGridCell to move cells forward or back, so m_GridIndex and m_ActiveIndex must stay
 * consistent with the names given to the active cells. The refresh methods rebuild the list from
 * GameDataManager and restart that coroutine from index zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PritaDor;
using gStruct;

/// <summary>
/// The list view owns no unit data; every list is rebuilt from GameDataManager.Instance's
/// HaveUnitInfoList and SlotInfoList each time it is filled.
/// </summary>
public class Form_UnitListView : Form_Base {
    /// <summary>
    /// Prefab cloned ten times in Start to form the cell pool; it must contain a Grid_Unit
    /// component and an "sp_Equip/Label" child.
    /// </summary>
    public GameObject m_pf_Grid_Unit;
    /// <summary>
    /// Parent of the pooled cells and of the "NotHave" panel; its localPosition.x is the scroll
    /// offset Check reads.
    /// </summary>
    Transform m_tScorllView;
    Transform m_tTypeInfo;
    Transform m_tMultiInfo;

    MIButton bt_Close;
    MIButton bt_Type;

    UILabel lb_Type;
    UILabel lb_Count;
    List<UILabel> lb_Upgrade;
    UISprite sp_Type;

    bool m_bInit = false;

    /// <summary>
    /// Units shown, in display order; the cell named "n" shows entry n.
    /// </summary>
    List<HaveUnitInfo> m_TypeHaveList;
    string m_MyType;
    /// <summary>
    /// One past the list index of the rightmost active cell.
    /// </summary>
    int m_GridIndex;
    /// <summary>
    /// Number of active cells, kept at eight or fewer by AddGridCell.
    /// </summary>
    int m_ActiveIndex;
    /// <summary>
    /// Negative, so each list index places its cell 270 units further right.
    /// </summary>
    int m_iGridWidth = -270;
    /// <summary>
    /// x position of the cell for index 0; index n sits at -213 + 270 * n, so index 2 is at 327.
    /// </summary>
    int m_ifirstGridCellPosition = -213;

    Form_Unit m_UnitForm;

    /// <summary>
    /// Set by the mix overload of Init; tells each cell which form owns it.
    /// </summary>
    bool m_bMix = false;

    public void Start() {
        // The flag lets Init run this setup before Unity calls Start, and stops the later engine
        // call from creating a second pool or binding the buttons twice.
        if (m_bInit == false) {
            StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
            m_bInit = true;

            m_TypeHaveList = new List<HaveUnitInfo>();
            m_tScorllView = transform.FindChild("ScrollView");
            m_tTypeInfo = transform.FindChild("TypeInfo");
            m_tMultiInfo = transform.FindChild("MultiInfo");
            LanguageManager langManager = GameDataManager.Instance.m_LanguageControl;
            GetLabel("TypeInfo/lb_Type").text = langManager.XMLGetText("Form_UnitListView2");
            GetLabel("bt_Type/Label").text = langManager.XMLGetText("Form_UnitListView2");
            GetLabel("MultiInfo/lb_Info").text = langManager.XMLGetText("Form_UnitListView3");
            GetLabel("MultiInfo/lb_Type").text = langManager.XMLGetText("Form_UnitListView4");
            GetLabel("ScrollView/NotHave/sp_bgNotHave/lb_NotHave").text = langManager.XMLGetText("Form_UnitListView5");
            GetLabel("TypeInfo/lb_Info").text = langManager.XMLGetText("Form_UnitListView6");
            // Gives the scroll view its own sub-panel depth so its cells draw on a separate layer
            // from the form's labels.
            SetSubPanelDepth(m_tScorllView.gameObject, 1);
            lb_Type = GetLabel("TypeInfo/lb_Type");
            lb_Count = GetLabel("lb_Count");
            lb_Upgrade = new List<UILabel>();
            // Three stat labels; SetStat fills from the first one and hides any left over.
            for (int i = 0; i < 3; i++)
                lb_Upgrade.Add(GetLabel("TypeInfo/lb_Upgrade_" + (i + 1)));
            sp_Type = GetSprite("TypeInfo/sp_Type");

            bt_Close = GetButton("bt_Close");
            bt_Type = GetButton("bt_Type");
            bt_Close.ButtonClicked += CloseButtonClicked;
            // Opens the slot upgrade form for the current type; its close callback calls
            // ClickFinish on the button.
            bt_Type.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj) {
                Form_SlotUpgrade form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.SlotUpgrade, false, true, delegate(string st, object ob) { arg.Button.ClickFinish(); }) as Form_SlotUpgrade;
                form.Init(gFunction.GetTypeString(m_MyType), this);
            };
            // Turns the unit-cost display off again whenever this form closes.
            FormClosing += delegate(string st, object ob) {
                if (m_UnitForm != null) {
                    m_UnitForm.ActiveUnitCost(false);
                }
            };

            m_GridIndex = 0;
            m_ActiveIndex = 0;
            // Ten cells: eight visible, one taken during each move before the oldest is hidden,
            // and one spare.
            for (int i = 0; i < 10; i++) {
                Transform grid = (Instantiate(m_pf_Grid_Unit) as GameObject).transform;
                grid.parent = m_tScorllView;
                grid.localScale = Vector3.one;
                grid.localPosition = new Vector3(0f, 0f, 0f);
                // Renaming drops Unity's clone suffix; AddGridCell later renames each cell to its
                // list index.
                grid.gameObject.name = m_pf_Grid_Unit.name;
                grid.FindChild("sp_Equip/Label").GetComponent<UILabel>().text = langManager.XMLGetText("Form_UnitListView7");
                grid.gameObject.SetActive(false);
            }

            // The coroutine is started here and stopped by Close, by an empty list, and by both
            // refresh methods.
            StartCoroutine("Check");
        }
    }
    /// <summary>
    /// Fills the list for a slot type and tells unitForm to turn the unit-cost display off when
    /// this form closes and to move its tower window back when it is closed.
    /// </summary>
    public void Init(string type, Form_Unit unitForm) {
        if (m_bInit == false) {
            Start();
        }
        m_TypeHaveList.Clear();

        m_MyType = type;
        m_UnitForm = unitForm;

        // During tutorial step 5 the type is forced to SWORD and unit costs are shown, whatever
        // type was passed in.
        if (gFunction.CheckTutorial(5, -1, -1)) {
            m_UnitForm.ActiveUnitCost(true);
            m_MyType = "SWORD";
        }

        string sGetTypeString = gFunction.GetTypeString(m_MyType);

        // MULTI lists every owned unit not placed in some other slot type, and hides the per-type
        // info and upgrade button.
        if (sGetTypeString == "MULTI") {
            m_tMultiInfo.gameObject.SetActive(true);
            m_TypeHaveList = new List<HaveUnitInfo>();
            for (int i = 0; i < GameDataManager.Instance.HaveUnitInfoList.Count; i++) {
                // A unit sitting in the MULTI slot itself still counts as available here; only
                // non-MULTI placements exclude it.
                if (GameDataManager.Instance.SlotInfoList.Exists(ob => ob.sSlotType != "MULTI" && ob.iUnitID == GameDataManager.Instance.HaveUnitInfoList[i].ID) == false)
                    m_TypeHaveList.Add(GameDataManager.Instance.HaveUnitInfoList[i]);
            }

            SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
            // A unit already in this slot goes first: with [A, B, C] and C slotted, the list
            // becomes [C, A, B].
            if (thisSlotInfo.iUnitID != 0) {
                HaveUnitInfo temp = m_TypeHaveList.Find(obj => obj.ID == thisSlotInfo.iUnitID);
                m_TypeHaveList.Remove(temp);
                m_TypeHaveList.Insert(0, temp);
            }

            bt_Type.gameObject.SetActive(false);
            m_tTypeInfo.gameObject.SetActive(false);
        } else {
            // Keeps units whose sSlotTypeString contains this type and which are not placed in a
            // slot of a different type.
            m_TypeHaveList = GameDataManager.Instance.HaveUnitInfoList.FindAll(obj => obj.sSlotTypeString.Contains(sGetTypeString) && GameDataManager.Instance.SlotInfoList.Exists(ob => ob.iUnitID == obj.ID && sGetTypeString != ob.sSlotType) == false);

            SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
            if (thisSlotInfo.iUnitID != 0) {
                HaveUnitInfo temp = m_TypeHaveList.Find(obj => obj.ID == thisSlotInfo.iUnitID);
                m_TypeHaveList.Remove(temp);
                m_TypeHaveList.Insert(0, temp);
            }
            // At slot level 0 the level 1 row picks which stats are listed, while the level 0 row
            // supplies their values; otherwise both come from the current level.
            if (thisSlotInfo.iSlotLevel == 0) {
                SlotLevelTable checkInfo = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(sGetTypeString)].Find(obj => obj.iSlotEnchantLevel == thisSlotInfo.iSlotLevel);
                SlotLevelTable myInfo = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(sGetTypeString)].Find(obj => obj.iSlotEnchantLevel == thisSlotInfo.iSlotLevel + 1);
                SetStat(myInfo, checkInfo);
            } else {
                SlotLevelTable myInfo = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(sGetTypeString)].Find(obj => obj.iSlotEnchantLevel == thisSlotInfo.iSlotLevel);
                SetStat(myInfo, myInfo);
            }
            sp_Type.spriteName = "Block_" + m_MyType;
            // The level is drawn in the [eeaa00] color and the [-] tag ends it, giving "LV3"
            // before the slot name at level 3.
            lb_Type.text = "[eeaa00]LV" + thisSlotInfo.iSlotLevel + "[-] " + GeSlotName(gFunction.ReturnElemetal(sGetTypeString));
        }
        // Count label is the localized prefix, a space, and the list size.
        lb_Count.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitListView1") + " " + m_TypeHaveList.Count;


        // At most eight cells are placed up front; Check adds the rest as the user scrolls.
        int iTempCellSize = 8;
        if (m_TypeHaveList.Count < 8)
            iTempCellSize = m_TypeHaveList.Count;

        // With nothing to show, the "NotHave" panel is shown and scroll polling stops.
        if (m_TypeHaveList.Count == 0) {
            m_tScorllView.FindChild("NotHave").gameObject.SetActive(true);
            StopCoroutine("Check");
        } else {
            for (int i = 0; i < iTempCellSize; i++)
                AddGridCell();
        }
    }
    /// <summary>
    /// Mix mode: lists other units of the same grade at unit level 5 or higher that sit in no slot
    /// at all.
    /// </summary>
    public void Init(HaveUnitInfo haveInfo) {
        UIPanel thePanel = gameObject.GetComponent<UIPanel>();

        // Depth and sorting order 280 draw this list above the form it is opened over.
        thePanel.depth = 280;
        thePanel.sortingOrder = 280;
        m_bMix = true;

        if (m_bInit == false) {
            Start();
        }
        m_TypeHaveList.Clear();

        m_tMultiInfo.gameObject.SetActive(false);

        bt_Type.gameObject.SetActive(false);
        m_tTypeInfo.gameObject.SetActive(false);
        // The given unit itself is left out by comparing IDs.
        m_TypeHaveList = GameDataManager.Instance.HaveUnitInfoList.FindAll(obj => obj.sGrade == haveInfo.sGrade && obj.iUnitLevel >= 5 && obj.ID != haveInfo.ID && GameDataManager.Instance.SlotInfoList.Exists(ob => ob.iUnitID == obj.ID) == false);
        lb_Count.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitListView1") + " " + m_TypeHaveList.Count;

        int iTempCellSize = 8;
        if (m_TypeHaveList.Count < 8)
            iTempCellSize = m_TypeHaveList.Count;

        if (m_TypeHaveList.Count == 0) {
            m_tScorllView.FindChild("NotHave").gameObject.SetActive(true);
            StopCoroutine("Check");
        } else {
            for (int i = 0; i < iTempCellSize; i++)
                AddGridCell();
        }
    }

    /// <summary>
    /// Rebuilds the list for the current type, hides every cell and the "NotHave" panel, and lets
    /// Check place the cells again from index 0.
    /// </summary>
    public void FormRefresh() {
        string sGetTypeString = gFunction.GetTypeString(m_MyType);

        if (sGetTypeString == "MULTI") {
            m_TypeHaveList = new List<HaveUnitInfo>();
            for (int i = 0; i < GameDataManager.Instance.HaveUnitInfoList.Count; i++) {
                if (GameDataManager.Instance.SlotInfoList.Exists(ob => ob.sSlotType != "MULTI" && ob.iUnitID == GameDataManager.Instance.HaveUnitInfoList[i].ID) == false)
                    m_TypeHaveList.Add(GameDataManager.Instance.HaveUnitInfoList[i]);
            }

            SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
            if (thisSlotInfo.iUnitID != 0) {
                HaveUnitInfo temp = m_TypeHaveList.Find(obj => obj.ID == thisSlotInfo.iUnitID);
                m_TypeHaveList.Remove(temp);
                m_TypeHaveList.Insert(0, temp);
            }
        } else {
            m_TypeHaveList = GameDataManager.Instance.HaveUnitInfoList.FindAll(obj => obj.sSlotTypeString.Contains(sGetTypeString) && GameDataManager.Instance.SlotInfoList.Exists(ob => ob.iUnitID == obj.ID && sGetTypeString != ob.sSlotType) == false);

            SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
            if (thisSlotInfo.iUnitID != 0) {
                HaveUnitInfo temp = m_TypeHaveList.Find(obj => obj.ID == thisSlotInfo.iUnitID);
                m_TypeHaveList.Remove(temp);
                m_TypeHaveList.Insert(0, temp);
            }
        }

        lb_Count.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitListView1") + " " + m_TypeHaveList.Count;

        int iTempCellSize = 6;
        if (m_TypeHaveList.Count < 6)
            iTempCellSize = m_TypeHaveList.Count;

        m_tScorllView.GetComponent<UIScrollView>().ResetPosition();
        for (int i = 0; i < m_tScorllView.childCount; i++) {
            m_tScorllView.GetChild(i).gameObject.SetActive(false);
        }
        // The coroutine is stopped before the indices are reset so it cannot add a cell with a
        // half-reset index.
        StopCoroutine("Check");
        
        m_GridIndex = 0;
        m_ActiveIndex = 0;

        StartCoroutine("Check");
    }

    /// <summary>
    /// Rebuilds the list like FormRefresh; here the scroll view is reset only after the cells are
    /// hidden and the indices zeroed.
    /// </summary>
    public void RefreshScrollChild() {
      string sGetTypeString = gFunction.GetTypeString(m_MyType);

        if (sGetTypeString == "MULTI") {
            m_TypeHaveList = new List<HaveUnitInfo>();
            for (int i = 0; i < GameDataManager.Instance.HaveUnitInfoList.Count; i++) {
                if (GameDataManager.Instance.SlotInfoList.Exists(ob => ob.sSlotType != "MULTI" && ob.iUnitID == GameDataManager.Instance.HaveUnitInfoList[i].ID) == false)
                    m_TypeHaveList.Add(GameDataManager.Instance.HaveUnitInfoList[i]);
            }

            SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
            if (thisSlotInfo.iUnitID != 0) {
                HaveUnitInfo temp = m_TypeHaveList.Find(obj => obj.ID == thisSlotInfo.iUnitID);
                m_TypeHaveList.Remove(temp);
                m_TypeHaveList.Insert(0, temp);
            }
        } else {
            m_TypeHaveList = GameDataManager.Instance.HaveUnitInfoList.FindAll(obj => obj.sSlotTypeString.Contains(sGetTypeString) && GameDataManager.Instance.SlotInfoList.Exists(ob => ob.iUnitID == obj.ID && sGetTypeString != ob.sSlotType) == false);

            SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
            if (thisSlotInfo.iUnitID != 0) {
                HaveUnitInfo temp = m_TypeHaveList.Find(obj => obj.ID == thisSlotInfo.iUnitID);
                m_TypeHaveList.Remove(temp);
                m_TypeHaveList.Insert(0, temp);
            }
        }

        lb_Count.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitListView1") + " " + m_TypeHaveList.Count;

        int iTempCellSize = 6;
        if (m_TypeHaveList.Count < 6)
            iTempCellSize = m_TypeHaveList.Count;

        for (int i = 0; i < m_tScorllView.childCount; i++) {
            m_tScorllView.GetChild(i).gameObject.SetActive(false);
        }
        StopCoroutine("Check");
        
        m_GridIndex = 0;
        m_ActiveIndex = 0;
        m_tScorllView.GetComponent<UIScrollView>().ResetPosition();

        StartCoroutine("Check");
    }

    /// <summary>
    /// Redraws only the stat labels, slot icon and level title from the current slot level, leaving
    /// the list untouched.
    /// </summary>
    public void RefreshSlotInfo() {
        string sGetTypeString = gFunction.GetTypeString(m_MyType);

        SlotInfo thisSlotInfo = GameDataManager.Instance.SlotInfoList.Find(obj => obj.sSlotType == sGetTypeString);
        if (thisSlotInfo.iSlotLevel == 0) {
            SlotLevelTable checkInfo = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(sGetTypeString)].Find(obj => obj.iSlotEnchantLevel == thisSlotInfo.iSlotLevel);
            SlotLevelTable myInfo = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(sGetTypeString)].Find(obj => obj.iSlotEnchantLevel == thisSlotInfo.iSlotLevel + 1);
            SetStat(myInfo, checkInfo);
        } else {
            SlotLevelTable myInfo = GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(sGetTypeString)].Find(obj => obj.iSlotEnchantLevel == thisSlotInfo.iSlotLevel);
            SetStat(myInfo, myInfo);
        }

        sp_Type.spriteName = "Block_" + m_MyType;
        lb_Type.text = "[eeaa00]LV" + thisSlotInfo.iSlotLevel + "[-] " + GeSlotName(gFunction.ReturnElemetal(sGetTypeString));
    }

    /// <summary>
    /// Maps a slot element to its localized slot name.
    /// </summary>
    public string GeSlotName(GameManager.Elemental ele)
    {
        switch (ele)
        {
            case GameManager.Elemental.SWORD:
                return GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade14");
            case GameManager.Elemental.SPEAR:
                return GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade15");
            case GameManager.Elemental.ARROW:
                return GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade13");
            case GameManager.Elemental.MAGIC:
                return GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade16");
            case GameManager.Elemental.FIST:
                return GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_SlotUpgrade20");
        }
        // Elements other than the five handled above get an empty name.
        return string.Empty;
    }

    /// <summary>
    /// Relies on the first cell still being named "0", which holds after Init placed it.
    /// </summary>
    public void OpenTutoFirstUnit() {
        m_tScorllView.FindChild("0").GetComponent<Grid_Unit>().SetTutoClick();
    }

    /// <summary>
    /// Stops polling before closing and tells the unit form to move its tower window back for this
    /// type.
    /// </summary>
    public override void Close()
    {
        StopCoroutine("Check");
        if (m_UnitForm != null) {
            m_UnitForm.MoveTowerWindow(m_MyType, false);
        }
        base.Close();
    }

    /// <summary>
    /// Labels fill in stat order; every stat whose value in check is nonzero takes the next label,
    /// showing the value from info as a percent.
    /// </summary>
    void SetStat(SlotLevelTable check, SlotLevelTable info) {
        int count = 0;

        for (int i = 0; i < 3; i++)
            lb_Upgrade[i].gameObject.SetActive(true);

        count = SetStatLabel(count, check.iAttackPower, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat1"), info.iAttackPower);
        count = SetStatLabel(count, check.iAttackRange, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat2"), info.iAttackRange);
        count = SetStatLabel(count, check.iAttackSpeed, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat3"), info.iAttackSpeed);
        count = SetStatLabel(count, check.iDefencePower, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat4"), info.iDefencePower);
        count = SetStatLabel(count, check.iHealthPoint, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat5"), info.iHealthPoint);
        count = SetStatLabel(count, check.iMoveSpeed, GameDataManager.Instance.m_LanguageControl.XMLGetText("Stat6"), info.iMoveSpeed);

        // Hides labels left unused, e.g. with two nonzero stats the third label is hidden.
        if (count < 3)
            for (; count < 3; count++)
                lb_Upgrade[count].gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns count plus one when the stat was written, so the caller's next call targets the next
    /// label.
    /// </summary>
    int SetStatLabel(int count, int check, string stat, int num) {
        if (check != 0) {
            lb_Upgrade[count].text = stat + " [eeaa00]" + num + "%[-]";
            count += 1;
        }
        return count;
    }
    public string GetSlotType {
        get { return gFunction.GetTypeString(m_MyType); }
    }
    /// <summary>
    /// Returns the first hidden pooled cell, skipping "NotHave", or null when every cell is active.
    /// </summary>
    Transform GetUnusedGrid() {
        for (int i = 0; i < m_tScorllView.childCount; i++) {
            if (m_tScorllView.GetChild(i).gameObject.name != "NotHave" && (m_tScorllView.GetChild(i).gameObject.activeSelf == false))
                return m_tScorllView.GetChild(i);
        }

        return null;
    }

    /// <summary>
    /// Polls the scroll offset every 0.02 seconds and moves at most one cell in each direction per
    /// tick.
    /// </summary>
    IEnumerator Check() {
        while (true) {
            // Adds the next cell on the right once the view is dragged past -270 * m_GridIndex +
            // 1620; with m_GridIndex 9 that is x below -810.
            if (m_tScorllView.localPosition.x < m_iGridWidth * m_GridIndex - m_iGridWidth * 6 && m_GridIndex < m_TypeHaveList.Count)
                AddGridCell();

            // Brings back the cell before the window once x rises above -270 * m_GridIndex + 1890,
            // which with m_GridIndex 9 is -540; the gap of one cell width keeps the two branches
            // from firing together.
            if (m_tScorllView.localPosition.x > m_iGridWidth * m_GridIndex - m_iGridWidth * 7 && m_GridIndex - 9 >= 0)
                AddGridCell(false);

            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Forward moves show entry m_GridIndex at the right end; backward moves show entry m_GridIndex
    /// - 9 at the left end.
    /// </summary>
    void AddGridCell(bool RightMove = true) {
        Transform t = GetUnusedGrid();
        if (RightMove == true) {
            t.gameObject.SetActive(true);
            t.gameObject.name = m_GridIndex.ToString();
            // A cell's position comes from its list index, not from the order of cells in the
            // pool, so a reused cell lands in the right place.
            t.localPosition = new Vector3(m_ifirstGridCellPosition - m_GridIndex * m_iGridWidth, 30f, 0f);

            if (m_bMix) {
                t.GetComponent<Grid_Unit>().Init(m_TypeHaveList[m_GridIndex], Grid_Unit.MotherForm.MixList);
            } else {
                t.GetComponent<Grid_Unit>().Init(m_TypeHaveList[m_GridIndex], Grid_Unit.MotherForm.UnitListView);
            }

            m_GridIndex += 1;
            m_ActiveIndex += 1;
            // With nine active cells, the one for index m_GridIndex - 9 is hidden: after index 8
            // is added, cell "0" goes.
            if (m_ActiveIndex > 8) {
                m_tScorllView.FindChild((m_GridIndex - 9).ToString()).gameObject.SetActive(false);
                m_ActiveIndex -= 1;
            }
        } else {
            t.gameObject.SetActive(true);
            // The cell that left the window on the left comes back under its old index.
            t.gameObject.name = (m_GridIndex - 9).ToString();
            t.localPosition = new Vector3(m_ifirstGridCellPosition - (m_GridIndex - 9) * m_iGridWidth, 30f, 0f);
            if (m_bMix) {
                t.GetComponent<Grid_Unit>().Init(m_TypeHaveList[m_GridIndex - 9], Grid_Unit.MotherForm.MixList);
            } else {
                t.GetComponent<Grid_Unit>().Init(m_TypeHaveList[m_GridIndex - 9], Grid_Unit.MotherForm.UnitListView);
            }

            // After moving back, the cell for the new m_GridIndex is one past the window, so it is
            // the one hidden below.
            m_GridIndex -= 1;
            m_ActiveIndex += 1;
            if (m_ActiveIndex > 8) {
                m_tScorllView.FindChild(m_GridIndex.ToString()).gameObject.SetActive(false);
                m_ActiveIndex -= 1;
            }
        }
    }
}
