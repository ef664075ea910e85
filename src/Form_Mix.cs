/*
 * Drives a two-unit combine screen. Init shows the first owned unit with its chance and bonus, and
 * SetUnit_2 adds the second unit, the summed chance and the gold cost. The mix button then sends
 * both IDs to the local database's unit combine call. Start looks up the widgets once and wires
 * the buttons; Init calls it first when it has not run, so the lookups exist before use. After a
 * combine call returns true, both unit slots tween, and the end of the second tween fills either
 * the success or the failure panel.
 */
using gStruct;
using PritaDor;
using System;
using UnityEngine;

public class Form_Mix : Form_Base
{
	private MIButton bt_Close;

	private Grid_Unit m_Unit_1;

	private Grid_Unit m_Unit_2;

	private MIButton bt_Mix;

	private MIButton bt_Empty;

	private MIButton bt_ResultS_Close;

	private MIButton bt_ResultF_Close;

	private HaveUnitInfo m_MyHaveInfo;

	private HaveUnitInfo m_Unit2HaveInfo;

	private Form_UnitListView m_UnitLiseView;

	/// <summary>
	/// Grade table row for the first unit, chosen by grade and by a level band of five; its chance
	/// and gold cost feed the labels and MixUnit.
	/// </summary>
	private GradeTable m_MyGradeTable;

	/// <summary>
	/// Row for the second unit, found the same way in SetUnit_2 and replaced with an empty
	/// GradeTable when the failure panel is closed.
	/// </summary>
	private GradeTable Unit2GradeTable;

	private GameObject m_gResult_S;

	private GameObject m_gResult_F;

	private UILabel lb_Unit1;

	private UILabel lb_Unit2;

	private UILabel lb_Bonus;

	private UILabel lb_EventPercent;

	private UILabel lb_TotalPercent;

	private TweenPosition tp_Unit_1;

	private TweenPosition tp_Unit_2;

	/// <summary>
	/// Guards Start so a second call, from Init or elsewhere, does not subscribe the click handlers
	/// twice.
	/// </summary>
	private bool m_bInit;

	public Form_Mix()
	{
	}

	public void Init(HaveUnitInfo haveInfo)
	{
		// Start must run before the lines below, since it assigns m_Unit_1 and the labels they
		// use.
		if (!this.m_bInit)
		{
			this.Start();
		}
		this.m_MyHaveInfo = haveInfo;
		this.m_Unit_1.Init(this.m_MyHaveInfo, Grid_Unit.MotherForm.Mix);
		// Matches rows of the same grade whose level falls in the same band of five under integer
		// division: a unit at level 7 gives 7 / 5 = 1, so it matches a row with iLevel 5 through
		// 9.
		this.m_MyGradeTable = GameDataManager.Instance.GradeTableList.Find((GradeTable obj) => {
			if (obj.iGrade != this.m_MyHaveInfo.sGrade)
			{
				return false;
			}
			return this.m_MyHaveInfo.iUnitLevel / 5 == obj.iLevel / 5;
		});
		this.lb_Unit1.text = string.Concat(this.m_MyGradeTable.iCombineChance, "%");
		this.lb_Bonus.text = string.Concat(this.m_MyHaveInfo.iTryCombineBonus, "%");
		// This total is the first unit's chance plus its stored bonus only; SetUnit_2 adds the
		// second unit's chance and caps the displayed sum.
		this.lb_TotalPercent.text = string.Concat(this.m_MyGradeTable.iCombineChance + this.m_MyHaveInfo.iTryCombineBonus, "%");
		// The event bonus is a config string parsed as an integer; zero hides the event label, and
		// any other value is shown after a localized prefix.
		int num = int.Parse(GameDataManager.Instance.GameConfig.EVENT_BONUS_COMBINE_CHANCE);
		if (num != 0)
		{
			this.lb_EventPercent.text = string.Concat(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Mix8"), num, "%");
			this.lb_EventPercent.gameObject.SetActive(true);
		}
		else
		{
			this.lb_EventPercent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the fixed captions by child path; the value labels next to them are set later by Init
	/// and SetUnit_2.
	/// </summary>
	private void InitLabel()
	{
		LanguageManager instance = GameDataManager.Instance.m_LanguageControl;
		base.GetLabel("Information/lb_Info").text = instance.XMLGetText("Form_Mix1");
		base.GetLabel("Information/lb_Info2").text = instance.XMLGetText("Form_Mix2");
		base.GetLabel("lb_Unit1").text = instance.XMLGetText("Form_Mix3");
		base.GetLabel("lb_Unit2").text = instance.XMLGetText("Form_Mix4");
		base.GetLabel("Unit_2/Empty/Label").text = instance.XMLGetText("Form_Mix5");
		base.GetLabel("bt_Mix/lb_Start").text = instance.XMLGetText("Form_Mix6");
		base.GetLabel("Result_Fail/lb_Fail").text = instance.XMLGetText("Form_Mix10");
		base.GetLabel("Result_Fail/bt_Close/Label").text = instance.XMLGetText("buttonOk");
		base.GetLabel("Result_Success/lb_Info").text = instance.XMLGetText("Form_Mix11");
		base.GetLabel("bt_Close/Label").text = instance.XMLGetText("buttonOk");
		base.GetLabel("Percent/lb_Bonus").text = instance.XMLGetText("Form_Mix7");
		base.GetLabel("Percent/lb_Unit1").text = instance.XMLGetText("Form_Mix12");
		base.GetLabel("Percent/lb_Unit2").text = instance.XMLGetText("Form_Mix13");
		base.GetLabel("lb_EventPercent").text = instance.XMLGetText("Form_Mix8");
	}

	private void MixUnit()
	{
		// An ID of 0 counts as no second unit chosen, so a message is shown instead of attempting
		// the combine.
		if (this.m_Unit2HaveInfo.ID == 0)
		{
			MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Mix9"), "Notice", false, 0, string.Empty, false);
		}
		else if (gFunction.CheckMoneyPakage("GOLD", this.m_MyGradeTable.iGoldForNextCombine + this.Unit2GradeTable.iGoldForNextCombine, true))
		{
			// The cost is the sum of both rows' iGoldForNextCombine, the same figure SetUnit_2
			// shows on the mix button; the combine runs only when the gold check returns true.
			this.UnitCombineFromSL(this.m_MyHaveInfo.ID, this.m_Unit2HaveInfo.ID, this.m_MyGradeTable.iGoldForNextCombine + this.Unit2GradeTable.iGoldForNextCombine);
		}
	}

	private void CloseButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		this.Close();
		arg.Button.ClickFinish();
	}

	public override void Close()
	{
		base.Close();
	}

	/// <summary>
	/// Takes the chosen second unit, looks up its grade row as Init does, updates the chance, total
	/// and cost labels, closes the unit list view and shows the second slot. m_MyGradeTable must
	/// already be set by Init.
	/// </summary>
	public void SetUnit_2(HaveUnitInfo haveInfo)
	{
		int num;
		this.m_Unit2HaveInfo = haveInfo;
		this.Unit2GradeTable = GameDataManager.Instance.GradeTableList.Find((GradeTable obj) => {
			if (obj.iGrade != this.m_Unit2HaveInfo.sGrade)
			{
				return false;
			}
			return this.m_Unit2HaveInfo.iUnitLevel / 5 == obj.iLevel / 5;
		});
		this.lb_Unit2.text = string.Concat(this.Unit2GradeTable.iCombineChance, "%");
		// Example: first chance 30, bonus 10 and second chance 70 give 110, which the next line
		// displays as 100%.
		num = this.m_MyGradeTable.iCombineChance + this.m_MyHaveInfo.iTryCombineBonus + this.Unit2GradeTable.iCombineChance;
		this.lb_TotalPercent.text = (num >= 100 ? 100 : num) + "%";
		// The format adds thousands separators, so a cost of 12000 shows as 12,000.
		this.bt_Mix.Label.text = (this.m_MyGradeTable.iGoldForNextCombine + this.Unit2GradeTable.iGoldForNextCombine).ToString("#,##");
		this.m_UnitLiseView.Close();
		this.m_Unit_2.gameObject.SetActive(true);
		this.m_Unit_2.Init(this.m_Unit2HaveInfo, Grid_Unit.MotherForm.Mix);
	}

	public void Start()
	{
		if (!this.m_bInit)
		{
			this.m_bInit = true;
			// The form panel uses 250 and its modal backdrop 249, so the backdrop draws directly
			// beneath the form.
			UIPanel component = base.gameObject.GetComponent<UIPanel>();
			component.depth = 250;
			component.sortingOrder = 250;
			component = this.gModalBox.GetComponent<UIPanel>();
			component.depth = 249;
			component.sortingOrder = 249;
			this.InitLabel();
			this.StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
			this.m_gResult_S = base.GetGameObject("Result_Success");
			this.m_gResult_F = base.GetGameObject("Result_Fail");
			this.SetSubPanelDepth(this.m_gResult_S, 2);
			this.SetSubPanelDepth(this.m_gResult_F, 2);
			this.bt_Close = base.GetButton("bt_Close");
			this.bt_Empty = base.GetButton("Unit_2/Empty");
			this.bt_Mix = base.GetButton("bt_Mix");
			this.bt_ResultS_Close = base.GetButton("Result_Success/bt_Close");
			this.bt_ResultF_Close = base.GetButton("Result_Fail/bt_Close");
			this.lb_Bonus = base.GetLabel("Percent/lb_BonusValue");
			this.lb_Unit1 = base.GetLabel("Percent/lb_Unit1Value");
			this.lb_Unit2 = base.GetLabel("Percent/lb_Unit2Value");
			this.lb_EventPercent = base.GetLabel("lb_EventPercent");
			this.lb_TotalPercent = base.GetLabel("Percent/lb_TotalPercent");
			this.m_Unit_1 = this.transform.FindChild("Unit_1/Grid_Unit").GetComponent<Grid_Unit>();
			this.m_Unit_2 = this.transform.FindChild("Unit_2/Grid_Unit").GetComponent<Grid_Unit>();
			// The tweens sit on the slot parents rather than the Grid_Unit objects, so resetting
			// or playing them moves the whole slot.
			this.tp_Unit_1 = this.m_Unit_1.transform.parent.GetComponent<TweenPosition>();
			this.tp_Unit_2 = this.m_Unit_2.transform.parent.GetComponent<TweenPosition>();
			this.bt_Mix.Label.text = "0";
			this.bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CloseButtonClicked);
			this.bt_Mix.ButtonClicked += (ButtonClickEventArgs arg, object obj) => {
				this.MixUnit();
				arg.Button.ClickFinish();
			};
			// The unit list view is opened and initialized with the first unit only while no view
			// is held.
			this.bt_Empty.ButtonClicked += (ButtonClickEventArgs arg, object obj) => {
				if (this.m_UnitLiseView == null)
				{
					this.m_UnitLiseView = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitListView, false, false, null) as Form_UnitListView;
					this.m_UnitLiseView.Init(this.m_MyHaveInfo);
				}
				arg.Button.ClickFinish();
			};
			this.bt_ResultS_Close.ButtonClicked += (ButtonClickEventArgs arg, object obj) => {
				this.Close();
				arg.Button.ClickFinish();
			};
			// Puts both slots back at their tween start positions, clears the second unit's row,
			// labels and slot, and re-runs Init with the first unit fetched again by ID from
			// HaveUnitInfoList, so values stored there after the combine are shown.
			this.bt_ResultF_Close.ButtonClicked += (ButtonClickEventArgs arg, object obj) => {
				this.tp_Unit_1.transform.localPosition = this.tp_Unit_1.from;
				this.tp_Unit_2.transform.localPosition = this.tp_Unit_2.from;
				this.Unit2GradeTable = new GradeTable();
				this.lb_Unit2.text = "0%";
				this.bt_Mix.Label.text = "0";
				this.m_Unit_2.gameObject.SetActive(false);
				this.Init(GameDataManager.Instance.HaveUnitInfoList.Find((HaveUnitInfo ob) => ob.ID == this.m_MyHaveInfo.ID));
				this.m_gResult_F.gameObject.SetActive(false);
				this.m_Unit2HaveInfo = new HaveUnitInfo();
				arg.Button.ClickFinish();
			};
		}
	}

	/// <summary>
	/// Sends the combine to the local database; the three ref arguments come back as the outcome
	/// flag, the resulting unit number and the item given on failure. When the call returns false,
	/// nothing on screen changes.
	/// </summary>
	private void UnitCombineFromSL(int baseUnitID, int addUnitID, int expenseGold)
	{
		bool flag = false;
		string str = string.Empty;
		SingleItem singleItem = new SingleItem();
		if (MonoSingleton<SLDatabase>.Instance.tbUnit.UnitCombine(baseUnitID, addUnitID, expenseGold, ref flag, ref str, ref singleItem))
		{
			// Restarting both tweens from the beginning plays the merge animation; the result
			// panel appears only when the second tween finishes.
			this.tp_Unit_1.ResetToBeginning();
			this.tp_Unit_2.ResetToBeginning();
			this.tp_Unit_1.enabled = true;
			this.tp_Unit_2.enabled = true;
			this.tp_Unit_1.SetOnFinished(new EventDelegate(() => GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0f, false)));
			this.tp_Unit_2.SetOnFinished(new EventDelegate(() => {
				// The lambda reads flag, str and singleItem after UnitCombine has written them,
				// because C# closures capture the variables themselves.
				if (flag)
				{
					// On success the new unit is found by the unit number returned in str, and its
					// level is set to 1 on that list entry before the result panel shows it; the
					// unit info form is then closed.
					HaveUnitInfo haveUnitInfo = GameDataManager.Instance.HaveUnitInfoList.Find((HaveUnitInfo ob) => ob.sUnitNo == str);
					haveUnitInfo.iUnitLevel = 1;
					BaseUnitInfo baseUnitInfo = gFunction.SearchUnitInfo(haveUnitInfo.sUnitNo);
					Grid_Unit component = this.m_gResult_S.transform.FindChild("Grid_Unit").GetComponent<Grid_Unit>();
					UILabel uILabel = this.m_gResult_S.transform.FindChild("lb_Info").GetComponent<UILabel>();
					uILabel.text = uILabel.text.Replace("@@", baseUnitInfo.sUnitName);
					component.Init(haveUnitInfo, Grid_Unit.MotherForm.Mix);
					this.m_gResult_S.SetActive(true);
					Form_UnitInfo formUnitInfo = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;
					formUnitInfo.Close();
				}
				else
				{
					// On failure the returned item code is looked up in BaseItemInfoList for its
					// name, and the same code serves as the sprite name.
					string str1 = singleItem.sItemCode;
					int num = singleItem.iItemCount;
					BaseItemInfo baseItemInfo = GameDataManager.Instance.BaseItemInfoList.Find((BaseItemInfo ob) => ob.sItemCode == str1);
					this.m_gResult_F.transform.FindChild("lb_ItemName").GetComponent<UILabel>().text = baseItemInfo.sItemName;
					this.m_gResult_F.transform.FindChild("lb_Count").GetComponent<UILabel>().text = num.ToString();
					this.m_gResult_F.transform.FindChild("sp_Item").GetComponent<UISprite>().spriteName = baseItemInfo.sItemCode;
					this.m_gResult_F.SetActive(true);
				}
			}));
			// These refreshes run right after the combine call returns, before either tween
			// finishes.
			Form_UnitListView formUnitListView = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
			if (formUnitListView != null)
			{
				formUnitListView.FormRefresh();
			}
			MonoSingleton<SLDatabase>.Instance.SetMainInfo();
		}
	}
}
