/*
 * Lists the shop characters as grid cells and shows the selected character's level, description
 * and skill values, along with the buy, level-up or use button that fits it. Start creates one
 * Grid_Character per CharacterShopInfoList entry, names each by its list index and gives it this
 * form. SetCharacterInfo records the chosen cell and its level-table row, which the button
 * handlers then read. Buy and level-up first check the player's money. Each handler then calls the
 * SLDatabase character table and, on success, re-inits every cell through RefreshList and updates
 * the Unit or Main forms.
 */
using UnityEngine;
using gStruct;
using static gConstant;

public class Form_Character : Form_Base
{
	public GameObject m_pf_Grid_Character;
	
	#region 변수
	private Transform m_tScrollView;
	
	private UILabel lb_Level;
	private UILabel lb_Name;
	private UILabel lb_Info;
	private UILabel lb_Skill_1;
	private UILabel lb_Skill_2;
	
	private MIButton bt_Close;
	private MIButton bt_Buy;
	private MIButton bt_LevelUp;
	private MIButton bt_Use;
	
	private Grid_Character m_NowChoiceCharacter;
	private CharacterLevelTable m_NowChoiceChTable;
	#endregion

	#region 초기화
	public void Start()
	{
		StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
		
		lb_Level = GetLabel("CharacterInfo/Info_Labels/lb_Level");
		lb_Name = GetLabel("CharacterInfo/Info_Labels/lb_Name");
		lb_Info = GetLabel("CharacterInfo/Info_Labels/lb_Info");
		lb_Skill_1 = GetLabel("CharacterInfo/Info_Labels/lb_Skill_0");
		lb_Skill_2 = GetLabel("CharacterInfo/Info_Labels/lb_Skill_1");
		
		bt_Close = GetButton("bt_Close");
		bt_Buy = GetButton("CharacterInfo/bt_Buy");
		bt_LevelUp = GetButton("CharacterInfo/bt_LevelUp");
		bt_Use = GetButton("CharacterInfo/bt_Use");
		
		GetLabel("CharacterInfo/bt_Buy/lb_Buy").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character1");
		GetLabel("CharacterInfo/bt_LevelUp/lb_LvUp").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character2");
		GetLabel("CharacterInfo/bt_Use/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character3");
		GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character4");
		
		m_tScrollView = GetGameObject("ScrollView").transform;
		SetSubPanelDepth(m_tScrollView.gameObject, 1);
		
		// delegate 만들기
		bt_Close.ButtonClicked += CloseButtonClicked;
		bt_Buy.ButtonClicked += (arg, obj) => {BuyCharacter(arg.Button);};
		bt_LevelUp.ButtonClicked += (arg, obj) => {UpgradeCharacter(arg.Button);};
		bt_Use.ButtonClicked += (arg, obj) => {EquipCharacter(arg.Button);};
		
		for(int i=0; i<GameDataManager.Instance.CharacterShopInfoList.Count; i++)
		{
			Transform grid = (GameObject.Instantiate(m_pf_Grid_Character) as GameObject).transform;
			
			grid.parent = m_tScrollView;
			// Cells run left to right 110 apart from x -230, so index 2 sits at -10; the index
			// name lets RefreshList map a cell back to its list entry.
			grid.localPosition = new Vector3(-230 + i * 110,00,00);
			grid.localScale = Vector3.one;
			grid.gameObject.name = i.ToString();
			grid.GetComponent<Grid_Character>().Init(GameDataManager.Instance.CharacterShopInfoList[i], this);
		}
	}
	
	// 선택한 캐릭터의 정보를 표시한다.
	public void SetCharacterInfo(Grid_Character child, string Code, int level, bool have)
	{
		// Only one cell shows its choice effect at a time, so the previous one is turned off
		// first.
		if(m_NowChoiceCharacter != null)
		{
			m_NowChoiceCharacter.ChoiceEffect.SetActive(false);
		}
		
		m_NowChoiceCharacter = child;
		m_NowChoiceCharacter.ChoiceEffect.SetActive(true);
		
		CharacterShopInfo _MonInfo = m_NowChoiceCharacter.MyCharacterInfo;
		
		// The row for this character at this level supplies the skill values and the gold cost of
		// the next level.
		m_NowChoiceChTable = GameDataManager.Instance.CharacterLevelTable.Find(obj => obj.iCharacterLevel == level && obj.sCharacterNo == Code);
		
		lb_Level.text = "LV" + level;
		lb_Name.text = _MonInfo.sCharacterName;
		// "[000000]" is an NGUI colour tag and "[-]" closes it, so the text before the first
		// parenthesis is coloured and each "(" starts a new line.
		lb_Info.text = "[000000]" + _MonInfo.sDescription.Replace("(", "[-]\r\n(");
		
		if(_MonInfo.sValueDesc1 != null && _MonInfo.sValueDesc1 != string.Empty)
		{
			// A "%" in the description becomes the value plus "%", so "Attack +%" with value 15
			// reads "Attack +15%"; otherwise the value follows after a space.
			if(_MonInfo.sValueDesc1.Contains("%"))
				lb_Skill_1.text = _MonInfo.sValueDesc1.Replace("%", m_NowChoiceChTable.iValue1 + "%");
			else
				lb_Skill_1.text = _MonInfo.sValueDesc1 + " " + m_NowChoiceChTable.iValue1;
		}
		else
		{
			lb_Skill_1.text = string.Empty;
		}
		
		if(_MonInfo.sValueDesc2 != null && _MonInfo.sValueDesc2 != string.Empty)
		{
			if(_MonInfo.sValueDesc2.Contains("%"))
				lb_Skill_2.text = _MonInfo.sValueDesc2.Replace("%", m_NowChoiceChTable.iValue2 + "%");
			else
				lb_Skill_2.text = _MonInfo.sValueDesc2 + " " + m_NowChoiceChTable.iValue2;
		}
		else
		{
			lb_Skill_2.text = string.Empty;
		}
		
		// An owned character shows level-up when it is in use and use otherwise; an unowned one
		// shows only buy, labelled with its price.
		if(have == true)
		{
			bt_Buy.gameObject.SetActive(false);
			bt_LevelUp.gameObject.SetActive(m_NowChoiceCharacter.bUse);
			bt_Use.gameObject.SetActive(!m_NowChoiceCharacter.bUse);
		}
		else
		{
			bt_Buy.gameObject.SetActive(true);
			bt_LevelUp.gameObject.SetActive(false);
			bt_Use.gameObject.SetActive(false);
			
			bt_Buy.Label.text = _MonInfo.iPrice.ToString("#,##");

		}
		
		// Level 20 and above is treated as the cap: the button reads MAX and its collider is
		// disabled so it cannot be clicked.
		if(level >= 20)
		{
			bt_LevelUp.Label.text = "MAX";
			bt_LevelUp.collider.enabled = false;
			
		}
		else
		{
			bt_LevelUp.Label.text = m_NowChoiceChTable.iGoldForNextLevel.ToString("#,##");
			bt_LevelUp.collider.enabled = true;
		}
	}
	#endregion

	#region 델리게이트 / 버튼 함수

	/// <summary>
	/// 캐릭터를 새로 구매한다.
	/// </summary>
	/// <param name="btn">MIButton 클래스</param>
	private void BuyCharacter(MIButton btn)
	{
		// 가지고 있는 캐쉬가 구매하려는 캐릭터의 가격 이상일 때
		if(gFunction.CheckMoneyPakage("CASH", m_NowChoiceCharacter.MyCharacterInfo.iPrice, true))
		{
			BuyCharacterFromSL(btn);
		}
		else
		{
			// Releases the button so it can be clicked again after the failed money check.
			btn.ClickFinish();
		}
	}

	/// <summary>
	/// 캐릭터를 업그레이드한다.
	/// </summary>
	/// <param name="btn">MIButton 클래스</param>
	private void UpgradeCharacter(MIButton btn)
	{
		// 가지고 있는 골드가 강화 가격 이상일 때
		if(gFunction.CheckMoneyPakage("GOLD", m_NowChoiceChTable.iGoldForNextLevel, true))
		{
			UpgradeCharacterFromSL(btn, m_NowChoiceChTable.iGoldForNextLevel);
		}else{
			btn.ClickFinish();
		}
	}

	/// <summary>
	/// 선택한 캐릭터를 장착합니다.
	/// </summary>
	/// <param name="btn">MIButton 클래스</param>
	private void EquipCharacter(MIButton btn)
	{
		EquipCharacterFromSL(btn);
	}
	#endregion

	#region 일반 펑션

	/// <summary>
	/// Form 이 Reponse 를 받아서 Refresh 할 경우 상점 리스트에서 캐릭터의 정보 표시 갱신
	/// </summary>
	private void RefreshList()
	{
		for(int i=0; i<m_tScrollView.childCount; i++)
		{
			var _t = m_tScrollView.GetChild(i);
			// Each cell's name is its index into CharacterShopInfoList, set in Start, so the cell
			// is re-inited with that entry's refreshed data.
			_t.GetComponent<Grid_Character>().Init(GameDataManager.Instance.CharacterShopInfoList[int.Parse(_t.gameObject.name)], this);
		}
	}

	public override void Close ()
	{
		// Before this form closes, the Unit form is moved to its Character window.
		var unitForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
		unitForm.MoveTowerWindow("Character");	
		
		base.Close();
	}
	#endregion

	#region 서버 통신 펑션

	/// <summary>
	/// 캐릭터 구매 서버 통신
	/// </summary>
	/// <param name="btn">버튼 클래스</param>
	private void BuyCharacterFromSL(MIButton btn)
	{
		// Everything below, including releasing the button, depends on this result.
		bool result = MonoSingleton<SLDatabase>.Instance.tbCharacter.BuyCharacter(m_NowChoiceCharacter.MyCharacterInfo);

		// 서버 통신 성공한 경우에만 실행
		if(result == true)
		{
			gFunction.UMEventHero(m_NowChoiceCharacter.MyCharacterInfo.sCharacterNo);
			
			btn.ClickFinish();
			// 값을 갱신한다.
			MonoSingleton<SLDatabase>.Instance.SetMainInfo();
			
			// 캐릭터 정보 Refresh
			RefreshList();
			
			MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Character1"), "Notice", false);
		}
	}
    
	/// <summary>
	/// 캐릭터 업그레이드 서버 통신
	/// </summary>
	/// <param name="btn">버튼 클래스</param>
	/// <param name="upgradePrice">캐릭터 업그레이드 가격</param>
	private void UpgradeCharacterFromSL(MIButton btn, int upgradePrice)
	{
		// The upgrade cost from the current level row is passed along with the character.
		bool result = MonoSingleton<SLDatabase>.Instance.tbCharacter.UpgradeCharacter(m_NowChoiceCharacter.MyCharacterInfo, upgradePrice);

		// 서버 통신 성공한 경우에만 실행
		if(result == true)
		{
			btn.ClickFinish();
			// 값을 갱신한다.
			MonoSingleton<SLDatabase>.Instance.SetMainInfo();

			// 캐릭터 정보 Refresh
			RefreshList();

			var unitForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
			
			// The Unit form refreshes its character animation after the level change.
			unitForm.SetCharacterAni();
		}
	}

	/// <summary>
	/// 캐릭터 장착 서버 통신
	/// </summary>
	private void EquipCharacterFromSL(MIButton btn)
	{
		// Equipping spends nothing, so no money check comes before it; on success both the Unit
		// and Main forms re-init their main character.
		bool result = MonoSingleton<SLDatabase>.Instance.tbCharacter.EquipCharacter(m_NowChoiceCharacter.MyCharacterInfo);

		// 서버 통신 성공한 경우에만 실행
		if(result == true)
		{
			btn.ClickFinish();
			RefreshList();

			var unitForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
			
			unitForm.InitMainCharacter();
			
			var mainForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Main) as Form_Main;
			mainForm.InitMainCharacter();
		}
	}
	#endregion
}
