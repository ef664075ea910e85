/*
 * Drives the upgrade screen for one owned unit. It shows the unit's stats, level, experience and
 * elixir enchant count, lets the player pick other unplaced units to consume, and lets the player
 * apply elixir items. Start builds the widget references and a pool of ten reusable grid cells
 * once; Init, which runs Start itself if needed, loads the unit, then SetElixirInfo and
 * InitHaveList fill the two bottom tabs. The candidate list m_TypeHaveList and the parallel flag
 * list m_ConsumeChoiceList are shared by the check methods, the select-all button and the consume
 * button, which hands both to Form_Consume. The Check coroutine keeps a sliding window of grid
 * cells in step with the scroll position, and elixir use runs through UseElixirFromSL and then
 * RefreshElixirInfo.
 */
using PritaDor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Form_UnitUpgrade : Form_Base
{

	// don't change here
	public GameObject m_pf_Grid_Unit;
	
	/// <summary>
	/// Parent of the pooled grid cells and of the NotHave placeholder; its local x position is what
	/// Check compares against to decide which cells to show.
	/// </summary>
	private Transform m_tScorllView;
	/// <summary>
	/// Tooltip panel for elixir buttons, toggled and moved by each button's press handler in
	/// SetElixirInfo.
	/// </summary>
	private Transform m_tInformation;

	private GameObject m_gConsumeList;
	private GameObject m_gElixirList;
	/// <summary>
	/// Confirmation panel shown when an owned elixir is clicked; hidden again by cancel or by a
	/// successful use.
	/// </summary>
	private GameObject m_gUseElixir;
	private GameObject m_gResultElixir;
	private GameObject m_gElixir;

	/// <summary>
	/// Static data of the unit being upgraded, set once per Init.
	/// </summary>
	private gStruct.BaseUnitInfo m_MyBaseInfo;
	/// <summary>
	/// Owned record of that unit, replaced by FormRefresh and RefreshElixirInfo.
	/// </summary>
	private gStruct.HaveUnitInfo m_MyHaveInfo;
	/// <summary>
	/// Owned units that sit in no slot and are not the unit itself; grid cell names are indices
	/// into this list.
	/// </summary>
	private List<gStruct.HaveUnitInfo> m_TypeHaveList;

	private MIButton bt_Close;
	private MIButton bt_Consume;
	private MIButton bt_ChoiceAll;

	private MIButton bt_ConsumeList;
	private MIButton bt_ElixirList;
	private MIButton bt_UseElixir;
	private MIButton bt_Cancel;

	private UILabel lb_ElixirCheck;
	private UILabel lb_ElixirResult;
	
	private UILabel lb_Cost;
	private UILabel lb_Unit;
	private UILabel lb_Price;
	private UILabel lb_ConsumeCount;
	private UILabel lb_Level;
	private UILabel lb_Count;

	private UILabel lb_AttackDamage;
	private UILabel lb_AttackRange;
	private UILabel lb_AttackSpeed;
	private UILabel lb_DefencePower;
	private UILabel lb_HealthPower;
	private UILabel lb_MoveSpeed;

	private UILabel lb_InfoName;
	private UILabel lb_InfoDesc;

	private UISprite sp_Unit;
	private UISprite sp_Type;
	private UISprite sp_ResultElixir;
	private UISprite sp_UseElixir;
	private UISprite sp_UnitBg;

	private UISlider m_ExpSlider;
	private MultiMark m_MultiMark;

	/// <summary>
	/// Five elixir buttons, where index i matches item code IMTL020 followed by i + 1.
	/// </summary>
	private List<MIButton> m_ElixirList;

	/// <summary>
	/// One past the highest list index shown at the right edge of the cell window; once the window
	/// is full, cells GridIndex - 8 to GridIndex - 1 are visible.
	/// </summary>
	private int m_GridIndex;
	/// <summary>
	/// Count of active cells in the window, held at 8 by AddGridCell.
	/// </summary>
	private int m_ActiveIndex;
	/// <summary>
	/// Negative step, so cell n sits at x = 27 + 240 * n; for example, n = 3 sits at 747.
	/// </summary>
	private int m_iGridWidth = -240;
	private int m_ifirstGridCellPosition = 27;
	private bool m_bInit;
	private bool m_bChoiceAllState = false;
	/// <summary>
	/// Selection flags parallel to m_TypeHaveList, with at most 20 set to true at once.
	/// </summary>
	private List<bool> m_ConsumeChoiceList;
	private gStruct.BaseItemInfo m_nowChoiceElixirInfo;
	private Form_UnitInfo UnitInfoForm;

	/// <summary>
	/// Guarded by m_bInit because Init calls it directly before Unity may have run it, and a second
	/// run would duplicate the cell pool.
	/// </summary>
	public void Start()
	{	
		if( false == m_bInit )
		{
			StartShowAnimation( false, 0.6f, 0f, UITweener.Method.BounceIn );
			
			m_bInit = true;

			m_tScorllView = transform.FindChild( "BottomView/ConsumeList/ScrollView" );

			SetSubPanelDepth( m_tScorllView.gameObject, 1 );

			m_gConsumeList = GetGameObject( "BottomView/ConsumeList" );
			m_gElixirList = GetGameObject( "BottomView/ElixirList" );
			m_gUseElixir = GetGameObject( "UseElixir" );
			m_gResultElixir = GetGameObject( "ResultElixir" );

			m_gElixir = GetGameObject( "UnitImage/Elixir" ); 

			m_tInformation = transform.FindChild( "Information" );

			SetSubPanelDepth( m_tInformation.gameObject, 2 );

			SetSubPanelDepth( m_gResultElixir, 165 );
			SetSubPanelDepth( m_gUseElixir, 160 );

			sp_Unit = GetSprite( "UnitImage/sp_Unit" ); 
			sp_UnitBg = GetSprite( "UnitImage/Background" );
			sp_Type = GetSprite( "UnitImage/Slider/Sprite" );
			sp_ResultElixir = GetSprite( "ResultElixir/sp_Elixir" ); 
			sp_UseElixir = GetSprite( "UseElixir/sp_Elixir" ); 

			m_ExpSlider = transform.FindChild( "UnitImage/Slider" ).GetComponent< UISlider >();

			m_MultiMark = transform.FindChild( "MultiMark" ).GetComponent< MultiMark >();
			m_MultiMark.gameObject.SetActive( false );

			InitLabels();
			InitButtons();

			m_GridIndex = 0;
			m_ActiveIndex = 0;

			// Builds a pool of ten hidden cells for AddGridCell to reuse; the window holds at most
			// nine active cells at any moment, so a free one is always found.
			for( int i = 0; i < 10; i++ )
			{
				Transform to_Grid_Cell = ( Instantiate( m_pf_Grid_Unit ) as GameObject ).transform;
				to_Grid_Cell.parent = m_tScorllView;
				to_Grid_Cell.localScale = new Vector3( 0.9f, 0.9f, 1.0f );
				to_Grid_Cell.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				to_Grid_Cell.gameObject.name = m_pf_Grid_Unit.name;
				to_Grid_Cell.GetComponent< Grid_Unit >().SetUpgradeForm( this );
				to_Grid_Cell.gameObject.SetActive( false );
			}
			
			// Children must be named Elixir_Button_0 to Elixir_Button_4, otherwise FindChild
			// returns null and the GetComponent call throws.
			Transform buttons = m_gElixirList.transform;

			m_ElixirList = new List< MIButton >();

			for( int i = 0; i < 5; i++ )
			{
				MIButton button = buttons.FindChild( "Elixir_Button_" + i ).GetComponent< MIButton >();

				m_ElixirList.Add( button );
			}
		}
	}

	private void InitLabels()
	{
		lb_Cost	= GetLabel( "UnitImage/lb_Cost" );
		lb_Unit	= GetLabel( "UnitImage/lb_Unit" );
		lb_Level = GetLabel( "UnitImage/lb_Level" );
		lb_Count = GetLabel( "UnitImage/Elixir/lb_Count" );
		
		lb_InfoName = GetLabel( "Information/lb_ItemName" );
		lb_InfoDesc = GetLabel( "Information/lb_ItemInfo" );
		
		lb_AttackDamage = GetLabel( "UnitStatus/Values/lb_AttackDamage" );
		lb_AttackRange = GetLabel( "UnitStatus/Values/lb_AttackRange" );
		lb_AttackSpeed = GetLabel( "UnitStatus/Values/lb_AttackSpeed" );
		lb_DefencePower = GetLabel( "UnitStatus/Values/lb_DefencePower" );
		lb_HealthPower = GetLabel( "UnitStatus/Values/lb_HealthPower" );
		lb_MoveSpeed = GetLabel( "UnitStatus/Values/lb_MoveSpeed" );

		lb_ElixirCheck = GetLabel( "UseElixir/Message/Label" );
		lb_ElixirResult = GetLabel( "ResultElixir/Message/Label" );

		lb_ConsumeCount = GetLabel( "BottomView/ConsumeList/lb_Count" );


		// Multi language 
		LanguageManager lm = GameDataManager.Instance.m_LanguageControl;

		// Localised captions for static labels, looked up by key in the language table.
		GetLabel ("BottomView/bt_ConsumeList/Label").text = lm.XMLGetText ("Form_UnitUpgrade9");
		GetLabel ("BottomView/bt_ElixirList/Label").text = lm.XMLGetText ("Form_UnitUpgrade10");
		GetLabel ("BottomView/ConsumeList/bt_ChoiceAll/Label").text = lm.XMLGetText ("Form_UnitUpgrade11");
		GetLabel ("BottomView/ConsumeList/bt_Consume/Label").text = lm.XMLGetText ("Form_UnitUpgrade12");
		GetLabel ("BottomView/ConsumeList/lb_Info").text = lm.XMLGetText ("Form_UnitUpgrade13");
		GetLabel ("BottomView/ConsumeList/ScrollView/NotHave/sp_bgNotHave/lb_NotHave").text = lm.XMLGetText ("Form_UnitUpgrade14");
		GetLabel ("BottomView/ElixirList/lb_Info_Bottom").text = lm.XMLGetText ("Form_UnitUpgrade15");
		GetLabel ("BottomView/ElixirList/lb_Info_Top").text = lm.XMLGetText ("Form_UnitUpgrade16");
		GetLabel ("Title/lb_Title").text = lm.XMLGetText ("Form_UnitInfo17");
		GetLabel ("UnitImage/lb_UnitTitle").text = lm.XMLGetText ("Form_UnitUpgrade17");
		GetLabel ("BottomView/ConsumeList/lb_Info2").text = lm.XMLGetText ("Form_UnitUpgrade19");
		GetLabel ("UnitStatus/Names/lb_AttackDamage").text = lm.XMLGetText ("Stat1");
		GetLabel ("UnitStatus/Names/lb_AttackRange").text = lm.XMLGetText ("Stat2");
		GetLabel ("UnitStatus/Names/lb_AttackSpeed").text = lm.XMLGetText ("Stat3");
		GetLabel ("UnitStatus/Names/lb_DefencePower").text = lm.XMLGetText ("Stat4");
		GetLabel ("UnitStatus/Names/lb_HealthPower").text = lm.XMLGetText ("Stat5");
		GetLabel ("UnitStatus/Names/lb_MoveSpeed").text = lm.XMLGetText ("Stat6");
		GetLabel ("UseElixir/Message/bt_Cancel/Label").text = lm.XMLGetText ("buttonCancel");
		GetLabel ("UseElixir/Message/bt_Use/Label").text = lm.XMLGetText ("buttonUse");
		// Set Text
		lb_ElixirCheck.text = lm.XMLGetText ("Form_UnitUpgrade7");	// 성스러운 영약@@을(를) 사용하여 해당 유닛의 능력치를 상승 시키겠습니까?
	}

	private void InitButtons()
	{
		bt_Close = GetButton( "bt_Close" );

		bt_ConsumeList = GetButton( "BottomView/bt_ConsumeList" );
		bt_ElixirList = GetButton( "BottomView/bt_ElixirList" );
		bt_ChoiceAll = GetButton( "BottomView/ConsumeList/bt_ChoiceAll" );
		bt_Consume = GetButton( "BottomView/ConsumeList/bt_Consume" );
		bt_UseElixir = GetButton( "UseElixir/Message/bt_Use" );
		bt_Cancel = GetButton( "UseElixir/Message/bt_Cancel" );

		bt_Close.ButtonClicked += CloseButtonClicked;
		// Tab buttons swap which bottom list is shown; each lambda handler here ends with
		// ClickFinish on its button.
		bt_ConsumeList.ButtonClicked += ( arg, obj ) => {

			ChangeTab( true );

			arg.Button.ClickFinish();
		};

		bt_ElixirList.ButtonClicked += ( arg, obj ) => {
			
			ChangeTab( false );
			
			arg.Button.ClickFinish();
		};

		bt_UseElixir.ButtonClicked += ( arg, obj ) => {
			
			UseElixir();

			arg.Button.ClickFinish();
		};

		bt_Cancel.ButtonClicked += ( arg, obj ) => {

			// Restores the template text, because the click handler in SetElixirInfo replaced its
			// @@ placeholder in place and the next choice needs the placeholder again.
			lb_ElixirCheck.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_UnitUpgrade7"); 
			m_gUseElixir.SetActive( false );
			
			arg.Button.ClickFinish();
		};

		bt_Consume.ButtonClicked += ( arg, obj ) => {
			
			// Level 20 acts as the cap, so no consumption is offered at or above it.
			if( m_MyHaveInfo.iUnitLevel >= 20 )
			{	
			
				MIPopup.Show_MessageBox( GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_UnitUpgrade21"), "Notice", false );
			}
			else
			{
				// Form_Consume opens only if at least one unit is selected; it receives these same
				// list objects, plus this form.
				if( m_ConsumeChoiceList.FindAll( ( ob ) => { return ob == true;} ).Count == 0 )
				{
					MIPopup.Show_MessageBox( GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_UnitUpgrade8"), "Notice", false );
				}
				else
				{
					Form_Consume form_Consume = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm( BaseSceneControl.FormName.Consume, false, true ) as Form_Consume;
					
					form_Consume.Init( m_TypeHaveList, m_ConsumeChoiceList, m_MyHaveInfo, m_MyBaseInfo, this );
				}
			}
			arg.Button.ClickFinish();
		};

		bt_ChoiceAll.ButtonClicked += ( arg, obj ) => {

			m_bChoiceAllState = !m_bChoiceAllState;

			// Selects unselected units from the start of the list until 20 are chosen. For
			// example, with 25 candidates and 3 already picked, the first 17 unpicked ones are
			// set. At 20 or more, nothing changes.
			int countBonusCost = m_ConsumeChoiceList.FindAll( ( ob ) => { return ob == true;} ).Count;
			if( countBonusCost < 20 )
			{
				// You can select only 20 units at a time.
				for( int i = 0; i < m_ConsumeChoiceList.Count; i++ )
				{
					if( m_ConsumeChoiceList[i] == false )
					{
						m_ConsumeChoiceList[i] = true;
						countBonusCost++;
						if( countBonusCost >= 20 ) 
							break;
					}
				}

				// Re-runs Init on each visible cell, whose name is its list index, so the cells
				// redraw the new flags; NotHave is skipped because its name is not a number.
				for( int i = 0 ; i < m_tScorllView.childCount; i++ )
				{
					GameObject child = m_tScorllView.GetChild( i ).gameObject;

					if( child.activeSelf && child.name != "NotHave" )
					{
						child.GetComponent< Grid_Unit >().Init( m_TypeHaveList[ int.Parse( child.name ) ], Grid_Unit.MotherForm.UnitUpgrade );
					}
				}
				
				CountUseList();
			}

			arg.Button.ClickFinish();
		};
	}

	// Form UnitInfo 에서 textur 를 넘기지 않기 때문에 정보 값만 파라 메타로 넘겨받는걸로.
	public void Init( gStruct.HaveUnitInfo haveInfo, gStruct.BaseUnitInfo baseInfo, Form_UnitInfo infoForm )
	{
		// Loads one unit into the form and rebuilds both tabs. The order matters: InitStatus reads
		// m_MyHaveInfo, and InitHaveList excludes the unit by its ID.
		if( m_bInit == false )
		{
			Start();
		}

		UnitInfoForm = infoForm;
		m_MyBaseInfo = baseInfo;
		m_MyHaveInfo = haveInfo;
		// Stats come from the info returned by gFunction.CalcSlotEnchant; the bonus shown beside
		// each stat is derived in InitStatus.
		InitStatus( gFunction.CalcSlotEnchant( m_MyHaveInfo ) );

		lb_Cost.text = m_MyBaseInfo.iSlotPoint + "p";
		lb_Level.text = "LV" + m_MyHaveInfo.iUnitLevel;
		lb_Unit.text = m_MyBaseInfo.sUnitName;


		// MultiMark receives the whole string; the single case builds a sprite name from Block_
		// plus the element returned by ReturnElemetal.
		if( m_MyBaseInfo.sSlotTypeString.Contains( "/" ) )
		{	
			// 만약에 SlotTypeString에 "/"가 있으면 
			m_MultiMark.gameObject.SetActive( true );
			m_MultiMark.SetElemental( m_MyBaseInfo.sSlotTypeString );
		}
		else
		{	
			// "/"가 없으면 
			m_MultiMark.gameObject.SetActive( false );
			sp_Type.spriteName = "Block_" + gFunction.ReturnElemetal( m_MyBaseInfo.sSlotTypeString );
		}

		// The static sprite is hidden, and a live unit model is spawned under the same parent,
		// scaled up 15 times.
		sp_Unit.gameObject.SetActive( false );
		Transform newUnitAnim = ( Instantiate( gFunction.LoadUnitAnimation( m_MyHaveInfo.sUnitNo ) ) as GameObject ).transform;
		newUnitAnim.parent = sp_Unit.transform.parent;
		newUnitAnim.localScale = new Vector3( 15, 15, 15 );
		newUnitAnim.localPosition = new Vector3( 15, -30, 0 );

		BaseUnit baseUnit = newUnitAnim.GetComponent<BaseUnit> ();
		baseUnit.m_bLobby = true;
		baseUnit.enabled = false;

		// The model's first child must hold the Animator; its UnitTargetState flag is set and it
		// gets depth 2 through SetAnimationDepth.
		Transform originalChild = newUnitAnim.GetChild( 0 );
		originalChild.GetComponent< Animator >().SetBool( "UnitTargetState", true );
		SetAnimationDepth( originalChild.gameObject, 2 );

		sp_UnitBg.spriteName = "unit_bg_star" + m_MyBaseInfo.sGrade;

		// The elixir badge shows the number of applied enchants, such as +3, and is hidden at
		// zero.
		if( m_MyHaveInfo.UnitEnchantList.Count == 0 )
		{ 
			m_gElixir.SetActive( false );
		}
		else
		{
			m_gElixir.SetActive( true );
			lb_Count.text = "+" + m_MyHaveInfo.UnitEnchantList.Count;
		}

		// The experience fill is exp divided by the amount needed at this level and grade; for
		// example, 150 / 600 gives 0.25.
		gStruct.UnitLevelTable nowLevelTable = GameDataManager.Instance.UnitLevelTableList.Find( (obj) => {
			return ( obj.iUnitLevel == m_MyHaveInfo.iUnitLevel && obj.iGrade == m_MyHaveInfo.sGrade );
		} );

		m_ExpSlider.value =  (float)m_MyHaveInfo.iExp / (float)nowLevelTable.iNeedExpForNextLevel;

		m_gConsumeList.gameObject.SetActive( true );
		m_gElixirList.gameObject.SetActive( false );

		// Opens on the consume tab; SetElixirInfo then wires the elixir buttons, and InitHaveList
		// fills the grid.
		ChangeTab( true );

		SetElixirInfo();

		InitHaveList();
	}


	/// <summary>
	/// Redraws level, stats and experience from a new record of the same unit. It also rebuilds the
	/// candidate list, which clears every selection flag and restarts the cell window at the left.
	/// </summary>
	public void FormRefresh( gStruct.HaveUnitInfo haveInfo )
	{
		m_MyHaveInfo = haveInfo;

		lb_Level.text = "LV" + m_MyHaveInfo.iUnitLevel;
		lb_Unit.text = m_MyBaseInfo.sUnitName;
		
		InitStatus( gFunction.CalcSlotEnchant( m_MyHaveInfo ) );
		
		gStruct.UnitLevelTable nowLevelTable = GameDataManager.Instance.UnitLevelTableList.Find( (obj) => {
			return ( obj.iUnitLevel == m_MyHaveInfo.iUnitLevel && obj.iGrade == m_MyHaveInfo.sGrade );
		} );
		
		m_ExpSlider.value =  (float)m_MyHaveInfo.iExp / (float)nowLevelTable.iNeedExpForNextLevel;

		InitHaveList( true );
	}

	void InitHaveList( bool refresh = false )
	{
		// Candidates are owned units whose ID matches no slot's iUnitID, minus the unit being
		// upgraded.
		List<gStruct.HaveUnitInfo> tempList = GameDataManager.Instance.HaveUnitInfoList;
		m_TypeHaveList = new List< gStruct.HaveUnitInfo >();
		for( int i = 0; i < tempList.Count; i++ )
		{
			if( !GameDataManager.Instance.SlotInfoList.Exists( (ob)=> { return ob.iUnitID == tempList[i].ID; } ) )
			{
				if(tempList[i].ID != m_MyHaveInfo.ID )
				{
					m_TypeHaveList.Add( tempList[i] );
				}
			}
		}

		// Fresh flags, all false, one per candidate; index i matches m_TypeHaveList[i].
		m_ConsumeChoiceList = new List< bool >();
		for( int i = 0; i < m_TypeHaveList.Count; i++ )
		{
			m_ConsumeChoiceList.Add( false );
		}
		
		CountUseList();
		
		// Up to six cells are placed at once; Check adds the rest as the view scrolls.
		int countNumber = 6;
		if( m_TypeHaveList.Count < 6 )
		{
			countNumber = m_TypeHaveList.Count;
		}
		
		// Hides every child, including NotHave, and stops Check so it cannot add cells while the
		// indices reset.
		for( int i = 0; i < m_tScorllView.childCount; i++ )
		{
			m_tScorllView.GetChild( i ).gameObject.SetActive( false );
		}
		StopCoroutine( "Check" );
		m_GridIndex = 0;
		m_ActiveIndex = 0;
		if( m_TypeHaveList.Count == 0 )
		{
			m_tScorllView.FindChild("NotHave").gameObject.SetActive(true);
			StopCoroutine("Check");
		}
		else
		{
			for( int i = 0; i < countNumber; i++ )
			{
				AddGridCell();
			}
		}

		// Check is restarted even with no candidates; its add test needs GridIndex below the list
		// count, so it adds nothing in that case.
		m_tScorllView.GetComponent< UIScrollView >().ResetPosition();		
		StartCoroutine( "Check" );
	}

	/// <summary>
	/// Fills the stat labels: each shows the rounded value and, in the bonus colour, the enchant
	/// part. The range label is plain text, and health uses whole numbers.
	/// </summary>
	private void InitStatus( gStruct.UnitInfo info )
	{
		lb_AttackRange.text = info.m_sDistance;
		lb_AttackDamage.text = GetRoundFloat( info.m_sAttackPower ) + CalcEnchantValue( float.Parse( info.m_sAttackPower ), gFunction.GetEhchantValue( ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER ) );
		lb_AttackSpeed.text = GetRoundFloat( info.m_sAttackSpeed ) + CalcEnchantValue( float.Parse( info.m_sAttackSpeed ), gFunction.GetEhchantValue( ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_SPEED ) );
		lb_DefencePower.text = GetRoundFloat( info.m_sDefencePower ) + CalcEnchantValue( float.Parse( info.m_sDefencePower ), gFunction.GetEhchantValue( ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.DEFENCE_POWER ) );
		lb_MoveSpeed.text = GetRoundFloat( info.m_sSpeed ) + CalcEnchantValue( float.Parse( info.m_sSpeed ), gFunction.GetEhchantValue( ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.MOVE_SPEED ) );
		// The health bonus is floor(v / (p + 100) * p); for v = 1150 and p = 15 that is 150, shown
		// as 1150 (+150).
		int healthEnchantPercent = gFunction.GetEhchantValue( ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.HEALTH_POINT );
		// 강화값 Mathf.FloorToInt 사용. 각 value값도 표기 안에서 처리. [eeff00] >> 연두.
		lb_HealthPower.text = Mathf.FloorToInt( float.Parse( info.m_sVitalPower ) ) + " [eeff00](+" + Mathf.FloorToInt( float.Parse( info.m_sVitalPower ) / ( healthEnchantPercent + 100 ) * healthEnchantPercent ) + ")[-]";
	}

	/// <summary>
	/// Rounds to two places and tags the decimal point so the fraction is drawn in another colour;
	/// for example, 3.14159 becomes 3[ffaacc].14, and a whole 5 stays 5.
	/// </summary>
	private string GetRoundFloat( string value )
	{
		string returnValue = System.Math.Round( float.Parse( value ), 2 ).ToString();;
		returnValue = returnValue.Replace( ".", "[ffaacc]." );
		return returnValue;
	}

	/// <summary>
	/// Treats plus as already including the enchant percentage and splits that share out: plus /
	/// (100 + enchant) * enchant, rounded to two places. With plus 110 and enchant 10, this gives
	/// 10, shown as (+10). The minus flag only changes the sign shown.
	/// </summary>
	private string CalcEnchantValue( float plus, int enchant, bool minus = false )
	{
		int enchantPercent = gFunction.GetEhchantValue( ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER );
		if( minus )
			return " [eeff00](-" + System.Math.Round( plus / ( 100 + enchant ) * enchant, 2 ) + ")[-]";
		else
			return " [eeff00](+" + System.Math.Round( plus / ( 100 + enchant ) * enchant, 2 ) + ")[-]";

	}


	/// <summary>
	/// Shows the chosen count over the candidate count, for example 4/12.
	/// </summary>
	public void CountUseList()
	{	
		lb_ConsumeCount.text = m_ConsumeChoiceList.FindAll( (obj) => { return obj == true; } ).Count + "/" + m_TypeHaveList.Count;
	}

	/// <summary>
	/// Shows one bottom list and styles the tab buttons: the active one is white at depth 3, raised
	/// to y 295, and the other is gray at depth 1, at y 285.
	/// </summary>
	private void ChangeTab( bool consume = true )
	{
		MIButton highButton = bt_ConsumeList;
		MIButton lowButton = bt_ElixirList;
 
		if( consume == false )
		{
			highButton = bt_ElixirList;
			lowButton = bt_ConsumeList;
		}

		m_gConsumeList.SetActive( consume );
		m_gElixirList.SetActive( !consume );
		highButton.Sprite.depth = 3;
		highButton.Sprite.color = Color.white;
		highButton.Label.color = Color.white;
		highButton.transform.localPosition = new Vector3( highButton.transform.localPosition.x, 295, 0 );
		
		lowButton.Sprite.depth = 1;
		lowButton.Sprite.color = Color.gray;
		lowButton.Label.color = Color.gray;
		lowButton.transform.localPosition = new Vector3( lowButton.transform.localPosition.x, 285, 0 );
	}

	/// <summary>
	/// For each of the five elixir codes, a click handler is attached only if the item is in the
	/// inventory, while the tooltip press handler is attached to all five. baseItemInfo is declared
	/// inside the loop, so each handler captures its own item rather than the last one.
	/// </summary>
	public void SetElixirInfo()
	{
		for( int i = 0; i < 5; i++ )
		{
			gStruct.BaseItemInfo baseItemInfo = GameDataManager.Instance.BaseItemInfoList.Find( ( obj ) => {
				return obj.sItemCode == "IMTL020" + ( i + 1 );
			} );

			if( GameDataManager.Instance.InventoryInfoList.Exists( (obj) => {
					return obj.sItemCode == "IMTL020" + ( i + 1 );
				} ) == true )
			{
				// Opens the confirmation with the item's icon and name, and records the item as
				// the one UseElixir will apply.
				m_ElixirList[ i ].ButtonClicked += ( arg, obj ) => {

					m_gUseElixir.SetActive( true );
					m_nowChoiceElixirInfo = baseItemInfo;
					sp_UseElixir.spriteName = baseItemInfo.sItemCode;
					sp_ResultElixir.spriteName = baseItemInfo.sItemCode;

					lb_ElixirCheck.text = lb_ElixirCheck.text.Replace( "@@", baseItemInfo.sItemName ); //"를(을)" 조합.

					arg.Button.ClickFinish();
				};
			}

			m_ElixirList[ i ].ButtonPressed += ( arg, obj ) => {

				// Each press flips tooltip visibility, then pins it under the button with x held
				// between -130 and 130 and y at -345; for example, a button at local x -200 puts
				// it at -130.
				m_tInformation.gameObject.SetActive( !m_tInformation.gameObject.activeSelf );
				m_tInformation.position = arg.Button.transform.position;

				if( m_tInformation.localPosition.x <= -130 )
				{
					m_tInformation.localPosition = new Vector3( -130, -345, 0 );
				}
				else if( m_tInformation.localPosition.x >= 130 )
				{
					m_tInformation.localPosition = new Vector3( 130, -345, 0 );
				}
				else
				{
					m_tInformation.localPosition = new Vector3( m_tInformation.localPosition.x, -345, 0 );
				}

				lb_InfoName.text = baseItemInfo.sItemName;
				lb_InfoDesc.text = baseItemInfo.sDescription;
			};
		}

		SetElixirButtonState();

	}

	/// <summary>
	/// Reloads this unit's record from GameDataManager's owned list by ID. It then redraws stats,
	/// badge and button counts, and passes the record to the Form_UnitInfo given in Init.
	/// </summary>
	public void RefreshElixirInfo( )
	{
		m_MyHaveInfo = GameDataManager.Instance.HaveUnitInfoList.Find( ( ob ) => { return ob.ID == m_MyHaveInfo.ID; } );
		
		InitStatus( gFunction.CalcSlotEnchant( m_MyHaveInfo ) );
		
		if( m_MyHaveInfo.UnitEnchantList.Count == 0 )
		{ 
			m_gElixir.SetActive( false );
		}
		else
		{
			m_gElixir.SetActive( true );
			lb_Count.text = "+" + m_MyHaveInfo.UnitEnchantList.Count;
		}
		
		SetElixirButtonState();
		
		UnitInfoForm.RefreshInfomation( m_MyHaveInfo );
	}

	/// <summary>
	/// Elixirs in the inventory show their owned count on stage_item_off_1, and the rest show 0 on
	/// stage_item_on_1; only the first inventory entry with a given code is read.
	/// </summary>
	private void SetElixirButtonState()
	{
		for( int i = 0; i < 5; i++ )
		{
			if( GameDataManager.Instance.InventoryInfoList.Exists( (obj) => {
				return obj.sItemCode == "IMTL020" + ( i + 1 );
			} ) == true )
			{
				gStruct.InventoryInfo myInfo = GameDataManager.Instance.InventoryInfoList.Find( (obj) => {
					return obj.sItemCode == "IMTL020" + ( i + 1 );
				} );

				m_ElixirList[ i ].transform.FindChild( "sp_Elixir" ).GetComponent< UISprite >().spriteName = myInfo.sItemCode;
				m_ElixirList[ i ].Label.text = myInfo.iCount.ToString();
				m_ElixirList[ i ].Sprite.spriteName = "stage_item_off_1";
			}
			else
			{
				gStruct.BaseItemInfo baseItemInfo = GameDataManager.Instance.BaseItemInfoList.Find( ( obj ) => {
					return obj.sItemCode == "IMTL020" + ( i + 1 );
				} );

				m_ElixirList[ i ].transform.FindChild( "sp_Elixir" ).GetComponent< UISprite >().spriteName = baseItemInfo.sItemCode;
				m_ElixirList[ i ].Label.text = 0.ToString();

				m_ElixirList[ i ].Sprite.spriteName = "stage_item_on_1";
			}
		}
	}

	/// <summary>
	/// Five applied enchants is the cap; at five or more, a notice is shown and nothing is used.
	/// </summary>
	private void UseElixir()
	{
		if( m_MyHaveInfo.UnitEnchantList.Count >= 5 )
		{
			MIPopup.Show_MessageBox( GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitUpgrade18"), "NOTICE", false );
		}
		else
		{
            UseElixirFromSL( m_MyHaveInfo.ID, m_nowChoiceElixirInfo.sItemCode );
		}
	}

	/// <summary>
	/// Reads the flag for candidate index num, which must be within the range of m_TypeHaveList.
	/// </summary>
	public bool GetCheckState( int num )
	{
		// true / false 리턴
		return m_ConsumeChoiceList[ num ];
	}

	/// <summary>
	/// Toggles the flag for candidate num. Turning a flag on is refused with a notice once 20 are
	/// already on, while turning one off always succeeds. The count label is not updated here.
	/// </summary>
	public void SetCheckState( int num )
	{
		if( m_ConsumeChoiceList[ num ] == false )
		{
			if( m_ConsumeChoiceList.FindAll( ( obj ) => { return obj == true; } ).Count < 20 )
			{
				m_ConsumeChoiceList[ num ] = true;
			}
			else
			{
				// You can select only 20 units at a time.

				MIPopup.Show_MessageBox( GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_UnitUpgrade20"), "Notice", false );
			}
		}
		else
		{
			m_ConsumeChoiceList[ num ] = false;
		}
	}

	/// <summary>
	/// Builds the result message from a type-specific prefix, the value and a shared suffix, shows
	/// the panel for two seconds, then hides it. An unmatched type leaves the previous text in
	/// place.
	/// </summary>
	private IEnumerator ShowElixirResult( string type, int value )
	{
		LanguageManager lm = GameDataManager.Instance.m_LanguageControl;
		switch( type )
		{
		case "ATTACK_POWER" :
			lb_ElixirResult.text = lm.XMLGetText ("Form_UnitUpgrade1") + value + lm.XMLGetText ("Form_UnitUpgrade6");
			break;
			
		case "ATTACK_SPEED" :
			lb_ElixirResult.text = lm.XMLGetText ("Form_UnitUpgrade2") + value + lm.XMLGetText ("Form_UnitUpgrade6");
			break;
		case "DEFENCE_POWER" :
            lb_ElixirResult.text = lm.XMLGetText ("Form_UnitUpgrade3") + value + lm.XMLGetText ("Form_UnitUpgrade6");
			break;
		case "HEALTH_POINT" :
			lb_ElixirResult.text = lm.XMLGetText ("Form_UnitUpgrade4") + value + lm.XMLGetText ("Form_UnitUpgrade6");
			break;
		case "MOVE_SPEED" :
			lb_ElixirResult.text = lm.XMLGetText ("Form_UnitUpgrade5") + value + lm.XMLGetText ("Form_UnitUpgrade6");
			break;
		}

		
		m_gResultElixir.SetActive( true );

		yield return new WaitForSeconds( 2.0f );

		m_gResultElixir.SetActive( false );
	}

	/// <summary>
	/// Returns the first hidden pooled cell, skipping NotHave, or null if every cell is active.
	/// </summary>
	private Transform GetUnusedGrid()
	{
		for( int i = 0; i < m_tScorllView.childCount; i++ )
		{
			if( m_tScorllView.GetChild( i ).gameObject.name != "NotHave" && m_tScorllView.GetChild( i ).gameObject.activeSelf == false )
			{
				return m_tScorllView.GetChild( i );
			}
		}

		return null;
	}

	/// <summary>
	/// Polls every 0.02 seconds. With width -240, the right test fires when x &lt; 1200 - 240 *
	/// GridIndex (for example, below -240 when GridIndex is 6) and adds the next cell while any
	/// remain. The left test fires when x &gt; 1440 - 240 * GridIndex and a cell exists left of the
	/// window (for example, above -720 at GridIndex 9).
	/// </summary>
	private IEnumerator Check()
	{
		while( true )
		{
			if( m_tScorllView.localPosition.x < ( m_iGridWidth * m_GridIndex ) - ( m_iGridWidth * 5 ) && m_GridIndex < m_TypeHaveList.Count )
			{
				AddGridCell();
			}

			if( m_tScorllView.localPosition.x > ( m_iGridWidth * m_GridIndex ) - ( m_iGridWidth * 6 ) && m_GridIndex - 9 >= 0 )
			{
				AddGridCell( false );
			}
			yield return new WaitForSeconds( 0.02f );
		}
	}

	/// <summary>
	/// A right move shows candidate GridIndex at the right edge and advances; a left move shows
	/// candidate GridIndex - 9 and steps back. Once more than eight cells are active, the cell at
	/// the opposite end is hidden by its index name. For example, after cells 0 to 8 are added,
	/// cell 0 is hidden and cells 1 to 8 remain.
	/// </summary>
	private void AddGridCell( bool RightMove = true )
	{
		Transform buttonTransform = GetUnusedGrid();
		if( RightMove )
		{
			buttonTransform.gameObject.SetActive( true );
			// The name records the list index, which ChoiceAll and the hiding step below depend
			// on.
			buttonTransform.gameObject.name = m_GridIndex.ToString();
			buttonTransform.localPosition = new Vector3( m_ifirstGridCellPosition - ( m_GridIndex * m_iGridWidth ), 50, 0 );

			buttonTransform.GetComponent< Grid_Unit >().Init( m_TypeHaveList[ m_GridIndex ], Grid_Unit.MotherForm.UnitUpgrade );
			m_GridIndex++;
			m_ActiveIndex++;

			if( m_ActiveIndex > 8 )
			{
				m_tScorllView.FindChild( ( m_GridIndex - 9 ).ToString() ).gameObject.SetActive(false);
				m_ActiveIndex--;
			}
		}
		else
		{
			buttonTransform.gameObject.SetActive( true );
			buttonTransform.gameObject.name = ( m_GridIndex - 9 ).ToString();
			buttonTransform.localPosition = new Vector3( m_ifirstGridCellPosition - ( ( m_GridIndex - 9 ) * m_iGridWidth ), 50, 0 );
			
			buttonTransform.GetComponent< Grid_Unit >().Init( m_TypeHaveList[ m_GridIndex - 9 ], Grid_Unit.MotherForm.UnitUpgrade );
			m_GridIndex--;
			m_ActiveIndex++;
			
			if( m_ActiveIndex > 8 )
			{
				m_tScorllView.FindChild( m_GridIndex.ToString() ).gameObject.SetActive(false);
				m_ActiveIndex--;
			}
		}
	}

	/// <summary>
	/// After the base close, the open scene control is cast to LobbySceneControl to reset the main
	/// form's buttons.
	/// </summary>
	public override void Close ()
	{
		base.Close ();

		( GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl ).MainFormInstance.SetMainButtons( false, true );
	}

	/// <summary>
	/// Applies the elixir through the SLDatabase enchant table, which returns the stat type and
	/// amount through ref parameters. On success, the result pops up, the view refreshes, the
	/// confirmation template is restored and the panel hides; on failure, the confirmation stays
	/// open unchanged.
	/// </summary>
	private void UseElixirFromSL( int unitID, string itemCode )
	{
		string resultClass = string.Empty;
		int resultValue = 0;

		bool isSuccess = MonoSingleton<SLDatabase>.Instance.tbUnitEnchant.UseElixir( unitID, itemCode, ref resultClass, ref resultValue );

		if ( isSuccess )
		{
			StartCoroutine( ShowElixirResult( resultClass, resultValue ) );

			RefreshElixirInfo();
			
			lb_ElixirCheck.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_UnitUpgrade7");
			
			bt_UseElixir.ClickFinish();
			m_gUseElixir.SetActive( false );
		}
	}
}
