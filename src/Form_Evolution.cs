/*
 * Shows a unit evolution popup. Init binds the chosen owned unit, finds its grade row, picks the
 * evolution stone code from the unit's slot type and records whether the inventory holds enough
 * stones. Pressing evolve refuses when stones are short; otherwise it checks the gold cost and
 * calls UnitEvolution. On success UnitEvolution shows the resulting unit, refreshes an open unit
 * list and closes the unit info form. Init may run before Unity calls Start, so Start is guarded
 * by m_bInit and Init calls it first.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class Form_Evolution : Form_Base {
    private MIButton bt_Close;
    private MIButton bt_Evolution;
    private MIButton bt_ResultClose;

    private GameObject m_gResult;
    private Grid_Unit m_BaseUnit;
    private Grid_Unit m_ResultUnit;
    private UILabel lb_Count;
    private UILabel lb_ItemName;
    private UISprite sp_Item;
    private UISprite sp_Circle;

    private gStruct.HaveUnitInfo m_MyHaveInfo;
    private gStruct.GradeTable m_MyGradeTable;
    private string m_sStoneCode;

    /// <summary>
    /// Makes Start's bindings run once, whichever of Init or Unity calls it first. A second run
    /// would attach every click handler again.
    /// </summary>
    private bool m_bInit = false;
    /// <summary>
    /// Init sets this from the stone count, and the evolve button reads it at click time.
    /// </summary>
    private bool m_bEnough = false;

    public Form_Evolution() { }

    public void Start() {
        if (!m_bInit) {
            m_bInit = true;
            // Panel depth 250 with the backdrop at 249 keeps the backdrop just under this form.
            var pl = this.gameObject.GetComponent<UIPanel>();
            pl.depth = 250;
            pl.sortingOrder = 250;

            pl = gModalBox.GetComponent<UIPanel>();
            pl.depth = 249;
            pl.sortingOrder = 249;

            this.StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
            bt_Close = GetButton("bt_Close");
            bt_Evolution = GetButton("bt_Evolution");
            bt_ResultClose = GetButton("Result_Success/bt_Close");

            sp_Item = GetSprite("Elemental/sp_Stone");
            sp_Circle = GetSprite("sp_Circle");

            lb_Count = GetLabel("Elemental/lb_Count");
            lb_ItemName = GetLabel("Elemental/lb_Name");

            m_BaseUnit = transform.FindChild("OriginalUnit/Grid_Unit").GetComponent<Grid_Unit>();
            m_ResultUnit = transform.FindChild("Result_Success/Grid_Unit").GetComponent<Grid_Unit>();

            m_gResult = GetGameObject("Result_Success");
            this.SetSubPanelDepth(m_gResult, 2);

            bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(CloseButtonClicked);

            // Gold is checked only after the stone check passes, against the grade row's
            // iGoldForNextEvolution. ClickFinish runs on every branch.
            bt_Evolution.ButtonClicked += delegate (ButtonClickEventArgs arg, object obj) {
                if (!m_bEnough) {
                    MIPopup.Show_MessageBox("진화의 돌이 부족합니다");
                } else {
                    if (gFunction.CheckMoneyPakage("GOLD", m_MyGradeTable.iGoldForNextEvolution, true)) {
                        UnitEvolution();
                    }
                }
                arg.Button.ClickFinish();
            };

            // Closing the success result closes the whole evolution form.
            bt_ResultClose.ButtonClicked += delegate (ButtonClickEventArgs arg, object obj) {
                this.Close();
                arg.Button.ClickFinish();
            };
        }
    }

    public void Init(gStruct.HaveUnitInfo haveInfo) {
        if (!m_bInit) {
            Start();
        }

        m_MyHaveInfo = haveInfo;
        // The grade row is matched on iGrade equal to sGrade. Its gold cost and stone need drive
        // both labels and the m_bEnough check.
        m_MyGradeTable = GameDataManager.Instance.GradeTableList.Find(obj => obj.iGrade == haveInfo.sGrade);

        m_BaseUnit.Init(m_MyHaveInfo, Grid_Unit.MotherForm.Mix);
        // "#,##" groups thousands, so 12500 becomes "12,500". Under this format a cost of 0
        // renders as an empty string.
        bt_Evolution.Label.text = m_MyGradeTable.iGoldForNextEvolution.ToString("#,##");
        // The slot type picks the stone item code. Any other value, including null, falls to the
        // default code.
        switch (haveInfo.sSlotTypeString)
        {
            case "SWORD":
                m_sStoneCode = "IMTL0301";
                break;

            case "HAMMER":
                m_sStoneCode = "IMTL0302";
                break;

            case "BOW":
                m_sStoneCode = "IMTL0303";
                break;

            case "SPEAR":
                m_sStoneCode = "IMTL0304";
                break;

            case "MAGIC":
                m_sStoneCode = "IMTL0305";
                break;

			default:
                m_sStoneCode = "IMTL0306";
                break;
        }

        lb_Count.text = m_MyGradeTable.iNeedForEvolution.ToString();
        
        gStruct.BaseItemInfo itemInfo = GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == m_sStoneCode);
        gStruct.InventoryInfo myItem = GameDataManager.Instance.InventoryInfoList.Find(obj => obj.sItemCode == m_sStoneCode);

        // Enough means the owned stack count is at least iNeedForEvolution, so 5 owned against 5
        // needed passes. Only the shortfall case recolours the count label red.
        m_bEnough = myItem.iCount >= m_MyGradeTable.iNeedForEvolution;
        if (!m_bEnough) {
            lb_Count.color = Color.red;
        }

        lb_ItemName.text = itemInfo.sItemName;
        // The stone code is also used as the sprite name for its icon.
        sp_Item.spriteName = m_sStoneCode;
    }

    private void UnitEvolution() {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("unitID", m_MyHaveInfo.ID.ToString());

        // Only a successful result is handled. The evolved unit is found in HaveUnitInfoList by
        // its new unit number, so that list must already contain it when this callback runs.
        MINetworkUtil.Instance.WebConnect("/Unit/UnitEvolution", args, delegate(ResultEventArgs arg, object obj) {

            if (arg.Result) {
                JSONObject json = (JSONObject)obj;
                Debug.LogError(json);
                string NewUnitNo = json.GetField("NewUnitNo").str;
                gStruct.HaveUnitInfo haveInfo = GameDataManager.Instance.HaveUnitInfoList.Find(ob => ob.sUnitNo == NewUnitNo);
                gStruct.BaseUnitInfo baseUnitInfo = gFunction.SearchUnitInfo(haveInfo.sUnitNo);

                UILabel lb_Desc = m_gResult.transform.FindChild("lb_Info").GetComponent<UILabel>();
                // A fixed placeholder word in the result text is swapped for the new unit's name.
                // Once replaced, the word is gone from that label.
                lb_Desc.text = lb_Desc.text.Replace("무엇인가", baseUnitInfo.sUnitName);

                m_ResultUnit.Init(haveInfo, Grid_Unit.MotherForm.Mix);
                m_gResult.SetActive(true);


                // The unit list is refreshed only if it is open. The unit info form is closed
                // without a null check, so this path expects it to be open.
                Form_UnitListView formUnitListView = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
                if (formUnitListView != null) {
                    formUnitListView.FormRefresh();
                }

                Form_UnitInfo formUnitInfo = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;
                formUnitInfo.Close();

            }
        }, true);
    }
}
