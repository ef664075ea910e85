/*
 * Draws one unit slot in the unit grids. Init fills the labels, sprites, atlas and experience bar
 * from the owned unit and its base record, and the MotherForm value chosen there decides both the
 * extra per-screen setup and what OnClick does. On the upgrade screen the slot's GameObject name
 * is parsed as an integer index into the upgrade form's check states, so SetUpgradeForm must come
 * before Init or a click. The static SetSlot equips or unequips a unit in the current slot and
 * refreshes the open forms.
 */
using UnityEngine;

public class Grid_Unit : Form_Base {

	private gStruct.HaveUnitInfo m_MyHaveInfo;
	private gStruct.BaseUnitInfo m_MyBaseInfo;

	private UILabel lb_Cost;
	private UILabel lb_Unit;
	private UILabel lb_Level;
	private UILabel lb_Count;

	private UISprite sp_Unit;
	private UISprite sp_Type;
	private UISprite sp_Choice;
	private UISprite sp_Background;
	private UISlider m_ExpSlider;

	private bool m_bInit;
	private MotherForm m_MotherForm;
	private Form_UnitUpgrade m_UpgradeForm;

	private GameObject m_gElixir;
	private GameObject m_gEquip;

	private MultiMark m_MultiMark;

	public UIAtlas at_Base,at_AType,at_BType,at_EType;


	public Grid_Unit(){
	}

	// Use this for initialization
	public void Start () {
		// The m_bInit guard lets Init call this before Unity does, and the later Unity call then
		// does nothing.
		if(!m_bInit){
			m_bInit = true;
			lb_Cost = GetLabel("lb_Cost");
			lb_Unit = GetLabel("lb_Unit");
			lb_Level = GetLabel("lb_Level");
			lb_Count = GetLabel("Elixir/lb_Count");

			GetLabel("bt_Choice/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_TotalRank2");
			GetLabel("bt_Unequip/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_TotalRank3");
			
			sp_Unit = GetSprite("sp_Unit");
			sp_Type = GetSprite("Slider/Sprite");
			sp_Choice = GetSprite("sp_Choice");
			sp_Background = GetSprite("Background");
		
			m_ExpSlider = transform.FindChild("Slider").GetComponent<UISlider>();
			m_MultiMark = transform.FindChild("MultiMark").GetComponent<MultiMark>();
			m_MultiMark.gameObject.SetActive(false);

			m_gElixir = GetGameObject("Elixir");
			m_gEquip = GetGameObject("sp_Equip");
		}
	}

	public enum MotherForm{
		UnitListView,
		UnitUpgrade,
		Consume,
		MixList,
		Mix
	}

	public void Init(gStruct.HaveUnitInfo unitInfo,Grid_Unit.MotherForm mother){
		if(!m_bInit){
			Start();
		}
		m_MotherForm = mother;

		m_MyHaveInfo = unitInfo;
		// The base record is looked up by unit number, and its name, cost, grade and slot type
		// drive the display below.
		m_MyBaseInfo = gFunction.SearchUnitInfo(m_MyHaveInfo.sUnitNo);
		sp_Choice.gameObject.SetActive(false);

		lb_Level.text = "LV" + m_MyHaveInfo.iUnitLevel;
		lb_Unit.text = m_MyBaseInfo.sUnitName;

		lb_Cost.text = m_MyBaseInfo.iSlotPoint+"p";
		
		sp_Background.spriteName = "unit_bg_star"+m_MyBaseInfo.sGrade;

		// A slot type containing '/' holds several elements and is shown with MultiMark. A single
		// type picks one block sprite instead.
		if(m_MyBaseInfo.sSlotTypeString.Contains("/")){
			m_MultiMark.gameObject.SetActive(true);
			m_MultiMark.SetElemental(m_MyBaseInfo.sSlotTypeString);
		}
		else{
			m_MultiMark.gameObject.SetActive(false);
			sp_Type.spriteName = 
				"Block_" + gFunction.ReturnElemetal(m_MyBaseInfo.sSlotTypeString).ToString();
		}

		sp_Unit.spriteName = m_MyHaveInfo.sUnitNo;
		
		// Order matters here. A code containing UE goes to the E atlas before the A and B checks
		// run, and a code with none of these falls back to the base atlas.
		if(unitInfo.sUnitNo.Contains("UE")){
			sp_Unit.atlas = at_EType;
		}
		else if(unitInfo.sUnitNo.Contains("A")){
			sp_Unit.atlas = at_AType;
		}
		else if(unitInfo.sUnitNo.Contains("B")){
			sp_Unit.atlas = at_BType;
		}
		else{
			sp_Unit.atlas = at_Base;
		}


		// The elixir badge shows the number of enchant entries, so three entries show +3, and it
		// is hidden when there are none.
		if(m_MyHaveInfo.UnitEnchantList.Count == 0){
			m_gElixir.SetActive(false);
		}
		else{
			m_gElixir.SetActive(true);
			lb_Count.text = "+"+m_MyHaveInfo.UnitEnchantList.Count;
		}
		
		// The level row is matched on both level and grade. The bar value is current experience
		// over the experience needed, so 30 of 120 gives 0.25.
		gStruct.UnitLevelTable levelInfo = 
			GameDataManager.Instance.UnitLevelTableList.Find(obj=>obj.iUnitLevel == m_MyHaveInfo.iUnitLevel && obj.iGrade == m_MyHaveInfo.sGrade);

		m_ExpSlider.value = 
			(float)m_MyHaveInfo.iExp / 
				(float)levelInfo.iNeedExpForNextLevel;

		switch(m_MotherForm){
		case MotherForm.UnitListView:
		{
			m_gEquip.SetActive(

					GameDataManager.Instance.SlotInfoList.Exists(obj=>obj.iUnitID == m_MyHaveInfo.ID)

				);
							
		}	
			break;
		case MotherForm.UnitUpgrade:
		{
			// The grid object's name is the index into the upgrade form's check states.
			sp_Choice.gameObject.SetActive(m_UpgradeForm.GetCheckState(int.Parse(this.gameObject.name)));
		}
			break;
		case MotherForm.Consume:
		{
			lb_Cost.gameObject.SetActive(false);
			sp_Unit.SetDimensions(240,240);
		}
			break;
		case MotherForm.MixList:
		break;
		case MotherForm.Mix:
		break;
		}
	}
			
	public static void SetSlot(MIButton btn, gStruct.HaveUnitInfo haveinfo,bool unequip = false){
		SetSlotFromSL(btn,haveinfo,unequip);
	}

	public void SetUpgradeForm(Form_UnitUpgrade form){
		m_UpgradeForm = form;
	}
	
	public void OnClick(){
		switch(m_MotherForm){
		case MotherForm.UnitListView:
		{
			Form_UnitInfo Form = 
				GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitInfo, false, true) as Form_UnitInfo;
			
			if(Form != null){
				Form.Init(m_MyHaveInfo,m_MyBaseInfo,false,false);	
			}
		}
			break;
		//승급페이지에서 재료선택 창일때
		case MotherForm.UnitUpgrade:
		{
			//선택되었는지  bool값을 바꿔서 저장해 둔다.
			m_UpgradeForm.SetCheckState(int.Parse(gameObject.name));
			//페이지에 반영해준다.
			m_UpgradeForm.CountUseList();
			// The toggled state is saved and counted first, then read back, so the check mark
			// matches the form.
			sp_Choice.gameObject.SetActive(m_UpgradeForm.GetCheckState(int.Parse(gameObject.name)));
		}
			break;
		case MotherForm.MixList:
		{
			Form_Mix formMix = 
				GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Mix) as Form_Mix;

			formMix.SetUnit_2(m_MyHaveInfo);

		}
			break;
		default:
		break;
		}
	}

	public void SetTutoClick(){
		Form_UnitInfo Form = 
			GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitInfo, false, true) as Form_UnitInfo;
		
		if(Form != null){
			Form.Init(m_MyHaveInfo,m_MyBaseInfo,false,false);	
		}
	}

	private static void SetSlotFromSL (MIButton btn, gStruct.HaveUnitInfo haveinfo,bool unequip){
		Form_UnitListView Cform = 
			GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;		
		

		// Unequipping passes 0 instead of the unit's ID to the slot table.
		int UnitID = unequip ? 0 : haveinfo.ID;

		bool SetResult = MonoSingleton<SLDatabase>.Instance.tbSlot.SetSlot(Cform.GetSlotType, UnitID);

		// The forms are refreshed only when the slot table reports success. On failure nothing
		// changes and ClickFinish is not called.
		if(SetResult){
			if(Cform != null)
				Cform.RefreshScrollChild();
			
			Form_UnitInfo infoForm 
				= GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;
			if(infoForm != null){
				infoForm.SetEquip (!unequip);
			}

			Form_Unit unitForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
			unitForm.SetAnimation(Cform.GetSlotType);
			
			btn.ClickFinish();
			return;
		}
	}
}
