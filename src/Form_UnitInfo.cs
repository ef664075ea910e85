using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PritaDor;

public class Form_UnitInfo : Form_Base
{
	private MIButton bt_Close;
	private MIButton bt_Choice;
	private MIButton bt_Disassemble;
	private MIButton bt_Upgrade;
	private MIButton bt_Unequip;
	private MIButton bt_Elixir;
	private MIButton bt_DisCheck;
	private MIButton bt_Mix;
	private MIButton bt_Evolution;
	private MIButton bt_Info;

	private bool m_bInit = false;
	private bool m_bElixirInfoChecker = false;

	private gStruct.BaseUnitInfo m_MyBaseInfo;
	private gStruct.HaveUnitInfo m_MyHaveInfo;

	private GameObject m_gElixirInfo;
	private GameObject m_gDisassemble;
	private GameObject m_gResult;
	private GameObject m_gWaiting;
	private GameObject m_gInfo;
	private GameObject m_gDisInfo;

	private UILabel lb_Info;
	private UILabel lb_Cost;
	private UILabel lb_Unit;
	private UILabel lb_Level;

	private UILabel lb_DisUnit;
	private UILabel lb_DisLevel;
	private UILabel lb_DisCost;

	private UILabel lb_ElixirCount;
	private UILabel lb_Desc;

	private UILabel lb_DisInfoName;
	private UILabel lb_DisInfoDesc;

	private UILabel lb_AttackDamage;
	private UILabel lb_AttackRange;
	private UILabel lb_AttackSpeed;
	private UILabel lb_DefencePower;
	private UILabel lb_HealthPower;
	private UILabel lb_MoveSpeed;

	private UILabel lb_Elixir_AttackDamage;
	private UILabel lb_Elixir_AttackSpeed;
	private UILabel lb_Elixir_DefencePower;
	private UILabel lb_Elixir_HealthPower;
	private UILabel lb_Elixir_MoveSpeed;

	private UILabel name_Elixir_AttackDamage;
	private UILabel name_Elixir_AttackSpeed;
	private UILabel name_Elixir_DefencePower;
	private UILabel name_Elixir_HealthPower;
	private UILabel name_Elixir_MoveSpeed;

	private UISprite sp_Unit;
	private UISprite sp_Type;

	private UISprite sp_DisUnit;
	private UISprite sp_DisType;
	private UISprite sp_DisCircle;
	private UISprite sp_DisEffect;
	private UISprite sp_UnitBg;
	private UISprite sp_DisUnitBg;

	private UISlider m_ExpSlider;
	private UISlider m_DisExpSlider;
	private UISlider m_DisSlider;

	private List<UISprite> m_StarList;
	private List<UISprite> m_DisItemList;
	private List<UILabel> m_DisItemCountList;

	private MultiMark m_MultiMark;
	private MultiMark m_DisMultiMark;

	public void Start()
	{
		if (!m_bInit)
		{
			StartShowAnimation();

			m_bInit = true;

			m_gElixirInfo = GetGameObject("ElixirInfo");
			m_gElixirInfo.SetActive(false);

			m_gDisassemble = GetGameObject("Disassemble");
			m_gResult = GetGameObject("Disassemble/Result");
			m_gWaiting = GetGameObject("Disassemble/Waiting");
			m_gInfo = GetGameObject("Information");
			m_gDisInfo = GetGameObject("MaterialTab");

			// The overlay depths are stacked so that the element info popup draws over the
			// material tooltip, and the tooltip over the disassemble overlay.
			SetSubPanelDepth(m_gDisassemble, 4);
			SetSubPanelDepth(m_gDisInfo, 5);
			SetSubPanelDepth(m_gElixirInfo, 6);

			sp_Unit = GetSprite("UnitImage/sp_Unit");
			sp_Type = GetSprite("UnitImage/Slider/Sprite");
			sp_UnitBg = GetSprite("UnitImage/Background");

			sp_DisUnit = GetSprite("Disassemble/Waiting/UnitBox/sp_Unit");
			sp_DisType = GetSprite("Disassemble/Waiting/UnitBox/Slider/Sprite");
			sp_DisCircle = GetSprite("Disassemble/sp_Circle");
			sp_DisEffect = GetSprite("Disassemble/sp_Effect");
			sp_DisUnitBg = GetSprite("Disassemble/Waiting/UnitBox/Background");

			m_ExpSlider = transform.FindChild("UnitImage/Slider").GetComponent<UISlider>();
			m_DisExpSlider = transform.FindChild("Disassemble/Waiting/UnitBox/Slider").GetComponent<UISlider>();
			m_DisSlider = transform.FindChild("Disassemble/Waiting/Slider").GetComponent<UISlider>();

			m_MultiMark = transform.FindChild("MultiMark").GetComponent<MultiMark>();
			m_DisMultiMark = transform.FindChild("Disassemble/Waiting/MultiMark").GetComponent<MultiMark>();
			m_MultiMark.gameObject.SetActive(false);
			m_DisMultiMark.gameObject.SetActive(false);

			m_StarList = new List<UISprite>();

			// Five star sprites are expected, named sp_Star_0 to sp_Star_4. Init indexes this list
			// from 0 to 4.
			for (int i = 0; i < 5; i++)
			{
				m_StarList.Add(GetSprite("UnitImage/Stars/sp_Star_" + i));
			}

			InitLabels();

			InitButtons();

			m_DisItemList = new List<UISprite>();
			m_DisItemCountList = new List<UILabel>();
			// Three reward slots, Item_0 to Item_2. Both SetDisItem methods loop over this count.
			for (int i = 0; i < 3; i++)
			{
				UISprite sp = GetSprite("Disassemble/Result/Item_" + i + "/sp_Item");
				m_DisItemList.Add(sp);

				UILabel lb = GetLabel("Disassemble/Result/Item_" + i + "/lb_Count");
				m_DisItemCountList.Add(lb);
			}

			gFunction.CheckTutorial(gConstant.TutorialStep.Unit_DisCheck);
		}
	}

	/// <summary>
	/// Labels init
	/// </summary>
	private void InitLabels()
	{
		var mContantLoader = GameDataManager.Instance.m_LanguageControl;

		GetLabel("Disassemble/Result/MessageBox/bt_Check/Label").text = mContantLoader.XMLGetText("buttonOk");
		GetLabel("Disassemble/Result/lb_Title").text = mContantLoader.XMLGetText("Form_UnitInfo10");
		GetLabel("Disassemble/Result/MessageBox/Label").text = mContantLoader.XMLGetText("Form_UnitInfo11");
		GetLabel("Disassemble/Waiting/lb_Wait").text = mContantLoader.XMLGetText("Form_UnitInfo12");

		GetLabel("lb_Title").text = mContantLoader.XMLGetText("Form_UnitInfo13");

		GetLabel("UnitInfo/bt_Unequip/Label").text = mContantLoader.XMLGetText("Form_UnitInfo16");

		GetLabel("UnitStatus/Names/lb_AttackDamage").text = mContantLoader.XMLGetText("Stat1");
		GetLabel("UnitStatus/Names/lb_AttackRange").text = mContantLoader.XMLGetText("Stat2");
		GetLabel("UnitStatus/Names/lb_AttackSpeed").text = mContantLoader.XMLGetText("Stat3");
		GetLabel("UnitStatus/Names/lb_DefencePower").text = mContantLoader.XMLGetText("Stat4");
		GetLabel("UnitStatus/Names/lb_HealthPower").text = mContantLoader.XMLGetText("Stat5");
		GetLabel("UnitStatus/Names/lb_MoveSpeed").text = mContantLoader.XMLGetText("Stat6");

		GetLabel("UnitInfo/bt_Disassemble/Label").text = mContantLoader.XMLGetText("Form_UnitInfo20");
		GetLabel("UnitInfo/bt_Upgrade/Label").text = mContantLoader.XMLGetText("Form_UnitInfo21");
		GetLabel("UnitInfo/bt_Mix/Label").text = mContantLoader.XMLGetText("Form_UnitInfo22");

		GetLabel("Information/lb_Info").text = mContantLoader.XMLGetText("Form_UnitInfo23");
		GetLabel("UnitInfo/bt_Choice/Label").text = mContantLoader.XMLGetText("Form_UnitInfo24");
		GetLabel("UnitInfo/Title_Description/Label").text = mContantLoader.XMLGetText("Form_UnitInfo19");
		GetLabel("UnitInfo/Title_Information/Label").text = mContantLoader.XMLGetText("Form_UnitInfo18");

		lb_Info = GetLabel("UnitInfo/lb_Info");
		lb_Cost = GetLabel("UnitImage/lb_Cost");
		lb_Unit = GetLabel("UnitImage/lb_Unit");
		lb_Level = GetLabel("UnitImage/lb_Level");
		lb_Desc = GetLabel("UnitInfo/lb_Desc");

		lb_ElixirCount = GetLabel("UnitImage/Elixir/lb_Count");
		lb_AttackDamage = GetLabel("UnitStatus/Values/lb_AttackDamage");
		lb_AttackRange = GetLabel("UnitStatus/Values/lb_AttackRange");
		lb_AttackSpeed = GetLabel("UnitStatus/Values/lb_AttackSpeed");
		lb_DefencePower = GetLabel("UnitStatus/Values/lb_DefencePower");
		lb_HealthPower = GetLabel("UnitStatus/Values/lb_HealthPower");
		lb_MoveSpeed = GetLabel("UnitStatus/Values/lb_MoveSpeed");

		lb_Elixir_AttackDamage = GetLabel("ElixirInfo/Values/lb_Elixir_AttackDamage");
		lb_Elixir_AttackSpeed = GetLabel("ElixirInfo/Values/lb_Elixir_AttackSpeed");
		lb_Elixir_DefencePower = GetLabel("ElixirInfo/Values/lb_Elixir_DefencePower");
		lb_Elixir_HealthPower = GetLabel("ElixirInfo/Values/lb_Elixir_HealthPower");
		lb_Elixir_MoveSpeed = GetLabel("ElixirInfo/Values/lb_Elixir_MoveSpeed");

		name_Elixir_AttackDamage = GetLabel("ElixirInfo/Names/lb_Elixir_AttackDamage");
		name_Elixir_AttackSpeed = GetLabel("ElixirInfo/Names/lb_Elixir_AttackSpeed");
		name_Elixir_DefencePower = GetLabel("ElixirInfo/Names/lb_Elixir_DefencePower");
		name_Elixir_HealthPower = GetLabel("ElixirInfo/Names/lb_Elixir_HealthPower");
		name_Elixir_MoveSpeed = GetLabel("ElixirInfo/Names/lb_Elixir_MoveSpeed");

		lb_DisCost = GetLabel("Disassemble/Waiting/UnitBox/lb_Cost");
		lb_DisUnit = GetLabel("Disassemble/Waiting/UnitBox/lb_Unit");
		lb_DisLevel = GetLabel("Disassemble/Waiting/UnitBox/lb_Level");

		lb_DisInfoName = GetLabel("MaterialTab/lb_ItemName");
		lb_DisInfoDesc = GetLabel("MaterialTab/lb_ItemInfo");
	}

	/// <summary>
	/// Buttons init
	/// </summary>
	private void InitButtons()
	{
		bt_Close = GetButton("bt_Close");

		bt_Upgrade = GetButton("UnitInfo/bt_Upgrade");

		bt_Choice = GetButton("UnitInfo/bt_Choice");
		bt_Unequip = GetButton("UnitInfo/bt_Unequip");

		bt_Disassemble = GetButton("UnitInfo/bt_Disassemble");

		bt_Mix = GetButton("UnitInfo/bt_Mix");
		bt_Evolution = GetButton("UnitInfo/bt_Evolution");

		bt_Elixir = GetButton("UnitImage/Elixir");
		bt_DisCheck = GetButton("Disassemble/Result/MessageBox/bt_Check");

		bt_Info = GetButton("UnitInfo/bt_Info");

		bt_Close.ButtonClicked += CloseButtonClicked;
		bt_Upgrade.ButtonClicked += UpgradeButtonClicked;
		bt_Disassemble.ButtonClicked += DisassembleButtonClicked;
		bt_Elixir.ButtonPressed += ElixirButtonClicked;

		bt_Choice.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{
			// 슬롯 가격 체크
			Form_UnitListView uForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;

			// Looks up the unit now equipped in the slot type chosen in the unit list view, then
			// reads its base slot point cost so that cost can be freed in the capacity check
			// below.
			int oriSlotPoint = gFunction.SearchUnitInfo(GameDataManager.Instance.HaveUnitInfoList.Find((gStruct.HaveUnitInfo ob1) =>
			{
				return ob1.ID == GameDataManager.Instance.SlotInfoList.Find((gStruct.SlotInfo ob) =>
				{
					return ob.sSlotType == uForm.GetSlotType;
				}).iUnitID;
			}).sUnitNo).iSlotPoint;

			// Slot capacity check: the new unit's point cost must fit into the max minus what is
			// used once the unit now in the selected slot is taken out. Example: max 30, current
			// 28, slot holds a 6p unit, so 30 - (28 - 6) = 8 and a 9p unit is refused. A "MULTI"
			// slot skips the check.
			if (m_MyBaseInfo.iSlotPoint > GameDataManager.Instance.UserInfo.iMaxSlotPoint - (GameDataManager.Instance.UserInfo.iCurrentSlotPoint - oriSlotPoint) && uForm.GetSlotType != "MULTI")
			{
				Form_Unit uF = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit;
				if (uF != null)
				{
					uF.ShowTowerBuyUpgradeInfo();
				}
				else
				{
					MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitInfo9"));
				}

				arg.Button.ClickFinish();
			}
			else
			{
				Grid_Unit.SetSlot(arg.Button, m_MyHaveInfo, false);
			}
		};

		bt_Unequip.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{
			Grid_Unit.SetSlot(arg.Button, m_MyHaveInfo, true);
		};

		bt_DisCheck.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{
			// This must come before Close; otherwise the Close override would refuse to close
			// because the overlay is still active.
			m_gDisassemble.SetActive(false);
			Close();

			Form_UnitListView uForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
			if (uForm != null)
			{
				uForm.RefreshScrollChild();
			}

			arg.Button.ClickFinish();
		};

		bt_Mix.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{
			if (CheckMixEvolution())
			{
				Form_Mix form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Mix, false) as Form_Mix;

				form.Init(m_MyHaveInfo);
			}

			arg.Button.ClickFinish();
		};

		bt_Evolution.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{
			if (CheckMixEvolution(false))
			{
				Form_Evolution form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Evolution, false, true) as Form_Evolution;

				form.Init(m_MyHaveInfo);
			}

			arg.Button.ClickFinish();
		};

		bt_Info.ButtonPressed += (ButtonClickEventArgs arg, object obj) =>
		{
			m_gInfo.SetActive(!m_gInfo.activeSelf);
			
			arg.Button.ClickFinish();
		};
	}

	/// <summary>
	/// 합성 및 진화 조건 체크
	/// </summary>
	/// <param name="mix"></param>
	/// <returns></returns>
	private bool CheckMixEvolution(bool mix = true)
	{
		var mContantLoader = GameDataManager.Instance.m_LanguageControl;

		// 진화가 가능한 유닛인지 체크
		if (!mix)
		{
			bool exist = false;
			for (int i = 0; i < GameDataManager.Instance.BaseUnitInfoList.Length; i++)
			{
				if (GameDataManager.Instance.BaseUnitInfoList[i].Exists((gStruct.BaseUnitInfo ob) =>
				{
					// Evolution needs a base unit in the same group at exactly one grade higher.
					// Every list in BaseUnitInfoList is searched.
					return ob.sGroup == m_MyBaseInfo.sGroup && ob.sGrade == m_MyBaseInfo.sGrade + 1;
				}))
				{
					exist = true;
					break;
				}
			}

			if (!exist)
			{
				MIPopup.Show_MessageBox(mContantLoader.XMLGetText("Form_UnitInfo25"));
				return false;
			}
		}

		// 레벨 체크
		if (m_MyHaveInfo.iUnitLevel < 5)
		{
			MIPopup.Show_MessageBox(mContantLoader.XMLGetText("Form_UnitInfo26"));
			return false;
		}

		// 덱오브젝트 전용
		if (GameDataManager.Instance.SlotInfoList.Exists((gStruct.SlotInfo ob) =>
		{
			return ob.iUnitID == m_MyHaveInfo.ID;
		}))
		{
			MIPopup.Show_MessageBox(mContantLoader.XMLGetText("Form_UnitInfo27"));
			return false;
		}

		// 성급 체크
		if (m_MyHaveInfo.sGrade >= 3)
		{
			MIPopup.Show_MessageBox(mContantLoader.XMLGetText("Form_UnitInfo28"));
			return false;
		}

		return true;
	}

	/// <summary>
	/// 강화 버튼을 눌렀을 때
	/// </summary>
	/// <param name="arg"></param>
	/// <param name="obj"></param>
	private void UpgradeButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		Form_UnitUpgrade form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UnitUpgrade, false) as Form_UnitUpgrade;

		form.Init(m_MyHaveInfo, m_MyBaseInfo, this);

		(GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance.SetMainButtons();

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// 분해 버튼을 눌렀을 때
	/// </summary>
	/// <param name="arg"></param>
	/// <param name="obj"></param>
	private void DisassembleButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		// An equipped unit cannot be broken down; only a notice is shown. Otherwise the overlay is
		// filled in after the player confirms.
		if (GameDataManager.Instance.SlotInfoList.Exists((gStruct.SlotInfo ob) =>
		{
			return ob.iUnitID == m_MyHaveInfo.ID;
		}))
		{
			Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitInfo6"), "NOTICE");
		}
		else
		{
			Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitInfo7"), GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UnitInfo8"), true);
			form.Button_OK.ButtonClicked += (ButtonClickEventArgs ar, object ob) =>
			{
				m_gDisassemble.SetActive(true);

				sp_DisUnit.spriteName = m_MyBaseInfo.sUnitNo;
				LobbySceneControl lsc = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;

				// The atlas is picked by substring of the unit number. "UE" must be checked before
				// "A" and "B" because a code could contain more than one of them.
				if (m_MyHaveInfo.sUnitNo.Contains("UE"))
					sp_DisUnit.atlas = lsc.at_EType;
				else if (m_MyHaveInfo.sUnitNo.Contains("A"))
					sp_DisUnit.atlas = lsc.at_AType;
				else if (m_MyHaveInfo.sUnitNo.Contains("B"))
					sp_DisUnit.atlas = lsc.at_BType;
				else
					sp_DisUnit.atlas = lsc.at_Base;

				// The background sprite name carries the grade number, for example grade 3 gives
				// "unit_bg_star3".
				sp_DisUnitBg.spriteName = "unit_bg_star" + (int)m_MyBaseInfo.sGrade;

				// 복합 속성 여부 체크
				if (m_MyBaseInfo.sSlotTypeString.Contains("/"))
				{
					m_DisMultiMark.gameObject.SetActive(true);
					m_DisMultiMark.SetElemental(m_MyBaseInfo.sSlotTypeString);
				}
				else
				{
					m_DisMultiMark.gameObject.SetActive(false);
					sp_DisType.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyBaseInfo.sSlotTypeString);
				}

				lb_DisUnit.text = m_MyBaseInfo.sUnitName;
				lb_DisLevel.text = "LV" + m_MyHaveInfo.iUnitLevel;
				lb_DisCost.text = m_MyBaseInfo.iSlotPoint + "p";

				gStruct.UnitLevelTable table = GameDataManager.Instance.UnitLevelTableList.Find((gStruct.UnitLevelTable ob1) =>
				{
					return ob1.iUnitLevel == m_MyHaveInfo.iUnitLevel && ob1.iGrade == m_MyHaveInfo.sGrade;
				});

				// The table row is matched by level and grade. If no row matches, Find returns the
				// default value, and its zero requirement would make this division infinite or
				// NaN.
				m_DisExpSlider.value = (float)m_MyHaveInfo.iExp / (float)table.iNeedExpForNextLevel;

				DisassembleUnit();

				ar.Button.ClickFinish();
			};
		}

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// 엘릭서 버튼을 눌렀을 때
	/// </summary>
	/// <param name="arg"></param>
	/// <param name="obj"></param>
	private void ElixirButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		// The flag, not activeSelf, tracks whether the element info panel is open. Turn the panel
		// on only through this toggle so the two stay in step.
		m_bElixirInfoChecker = !m_bElixirInfoChecker;

		m_gElixirInfo.SetActive(m_bElixirInfoChecker);

		arg.Button.ClickFinish();
	}

	#region Functions
	/// <summary>
	/// 유닛 정보를 초기화 한다.
	/// </summary>
	/// <param name="haveInfo"></param>
	/// <param name="baseInfo"></param>
	public void Init(gStruct.HaveUnitInfo haveInfo, gStruct.BaseUnitInfo baseInfo, bool refresh = false, bool other = false)
	{
		// Init can be called before Unity runs Start, so the child lookups are done here on
		// demand. m_bInit keeps them from running twice.
		if (!m_bInit) { Start(); }

		m_MyBaseInfo = baseInfo;
		m_MyHaveInfo = haveInfo;

		// Label
		InitStatus(gFunction.CalcSlotEnchant(m_MyHaveInfo));
		InitElixirInfo();
		lb_Cost.text = m_MyBaseInfo.iSlotPoint + "p";
		lb_Level.text = "LV" + m_MyHaveInfo.iUnitLevel;
		lb_Unit.text = m_MyBaseInfo.sUnitName;
		lb_Info.text = baseInfo.sDescription;

		SetDescription();

		if (m_MyBaseInfo.sSlotTypeString.Contains("/"))
		{
			m_MultiMark.gameObject.SetActive(true);
			m_MultiMark.SetElemental(m_MyBaseInfo.sSlotTypeString);
		}
		else
		{
			m_MultiMark.gameObject.SetActive(false);
			sp_Type.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyBaseInfo.sSlotTypeString);
		}

		lb_ElixirCount.text = "+" + m_MyHaveInfo.UnitEnchantList.Count;

		// star init
		for (int i = 0; i < 5; i++)
		{
			// Grade n lights the first n of the five stars. A grade above 5 lights all five.
			if (i < m_MyHaveInfo.sGrade)
			{
				m_StarList[i].gameObject.SetActive(true);
			}
			else
			{
				m_StarList[i].gameObject.SetActive(false);
			}
		}

		gStruct.UnitLevelTable table = GameDataManager.Instance.UnitLevelTableList.Find((gStruct.UnitLevelTable obj) =>
		{
			return obj.iUnitLevel == m_MyHaveInfo.iUnitLevel && obj.iGrade == m_MyHaveInfo.sGrade;
		});
		m_ExpSlider.value = (float)m_MyHaveInfo.iExp / (float)table.iNeedExpForNextLevel;

		SetEquip(GameDataManager.Instance.SlotInfoList.Exists((gStruct.SlotInfo obj) =>
		{
			return obj.iUnitID == m_MyHaveInfo.ID;
		}));

		if (other)
		{
			SetOtherUnit();
		}

		// A refresh keeps the preview model already spawned. A fresh Init hides the static sprite
		// and puts in an animated clone with its unit logic turned off.
		if (!refresh)
		{
			sp_Unit.gameObject.SetActive(false);

			Transform cloneTransfrom = (Instantiate(gFunction.LoadUnitAnimation(m_MyHaveInfo.sUnitNo)) as GameObject).transform;
			cloneTransfrom.parent = sp_Unit.transform.parent;
			cloneTransfrom.localScale = new Vector3(15f, 15f, 15f);
			cloneTransfrom.localPosition = new Vector3(10f, -50f, 0f);
			BaseUnit baseUnit = cloneTransfrom.GetComponent<BaseUnit>();

			// The clone is for display only: it is marked as lobby and its BaseUnit is disabled so
			// it runs no battle behaviour.
			baseUnit.m_bLobby = true;
			baseUnit.enabled = false;

			Transform childTransform = cloneTransfrom.GetChild(0);

			childTransform.GetComponent<Animator>().SetBool("UnitTargetState", true);
			SetAnimationDepth(childTransform.gameObject, 2);
		}

		sp_UnitBg.spriteName = "unit_bg_star" + (int)m_MyBaseInfo.sGrade;
	}

	/// <summary>
	/// 유닛 정보를 초기화 한다.
	/// </summary>
	/// <param name="baseInfo"></param>
	public void Init(gStruct.BaseUnitInfo baseInfo)
	{
		if (!m_bInit) { Start(); }

		// SetOtherUnit is called before the fields are set because it only changes panel depth and
		// buttons. A catalogue view hides every action button.
		SetOtherUnit();
		m_MyBaseInfo = baseInfo;
		// A catalogue unit has no owned record, so a placeholder is built at level 20 with no
		// enchants and the base grade. Its exp stays 0, so the exp bar shows empty.
		m_MyHaveInfo = new gStruct.HaveUnitInfo();

		m_MyHaveInfo.sSlotTypeString = m_MyBaseInfo.sSlotTypeString;
		m_MyHaveInfo.sUnitNo = m_MyBaseInfo.sUnitNo;
		m_MyHaveInfo.UnitEnchantList = new List<gStruct.UnitEnchant>();
		m_MyHaveInfo.iUnitLevel = 20;
		m_MyHaveInfo.sGrade = m_MyBaseInfo.sGrade;


		// Label
		InitStatus(gFunction.CalcUnitEnchant(m_MyHaveInfo));
		InitElixirInfo();
		lb_Cost.text = m_MyBaseInfo.iSlotPoint + "p";
		lb_Level.text = "LV" + m_MyHaveInfo.iUnitLevel;
		lb_Unit.text = m_MyBaseInfo.sUnitName;
		lb_Info.text = baseInfo.sDescription;

		SetDescriptionBase(baseInfo);

		if (m_MyBaseInfo.sSlotTypeString.Contains("/"))
		{
			m_MultiMark.gameObject.SetActive(true);
			m_MultiMark.SetElemental(m_MyBaseInfo.sSlotTypeString);
		}
		else
		{
			m_MultiMark.gameObject.SetActive(false);
			sp_Type.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyBaseInfo.sSlotTypeString);
		}

		sp_Unit.gameObject.SetActive(false);

		Transform cloneTransfrom = (Instantiate(gFunction.LoadUnitAnimation(m_MyHaveInfo.sUnitNo)) as GameObject).transform;
		cloneTransfrom.parent = sp_Unit.transform.parent;

		// These unit numbers use their own preview scales; every other unit uses 15.
		if (m_MyHaveInfo.sUnitNo == "UE000011" || m_MyHaveInfo.sUnitNo == "UE000022" || m_MyHaveInfo.sUnitNo == "UE000033" ||
			m_MyHaveInfo.sUnitNo == "UE000044" || m_MyHaveInfo.sUnitNo == "UE000056" || m_MyHaveInfo.sUnitNo == "UE000067" ||
			m_MyHaveInfo.sUnitNo == "UE000078" || m_MyHaveInfo.sUnitNo == "UE000089" || m_MyHaveInfo.sUnitNo == "US000001")
		{
			cloneTransfrom.localScale = new Vector3(8, 8, 15);
		}
		else if (m_MyHaveInfo.sUnitNo == "US000045")
		{
			cloneTransfrom.localScale = new Vector3(20, 20, 15);
		}
		else
		{
			cloneTransfrom.localScale = new Vector3(15f, 15f, 15f);
		}
		
		cloneTransfrom.localPosition = new Vector3(10f, -50f, 0f);
		BaseUnit baseUnit = cloneTransfrom.GetComponent<BaseUnit>();

		baseUnit.m_bLobby = true;
		baseUnit.enabled = false;

		Transform childTransform = cloneTransfrom.GetChild(0);

		childTransform.GetComponent<Animator>().SetBool("UnitTargetState", true);
		SetAnimationDepth(childTransform.gameObject, 2);

		lb_ElixirCount.text = "+" + m_MyHaveInfo.UnitEnchantList.Count;

		// star init
		for (int i = 0; i < 5; i++)
		{
			if (i < m_MyHaveInfo.sGrade)
			{
				m_StarList[i].gameObject.SetActive(true);
			}
			else
			{
				m_StarList[i].gameObject.SetActive(false);
			}
		}

		gStruct.UnitLevelTable table = GameDataManager.Instance.UnitLevelTableList.Find((gStruct.UnitLevelTable obj) =>
		{
			return obj.iUnitLevel == 20 && obj.iGrade == m_MyHaveInfo.sGrade;
		});

		m_ExpSlider.value = (float)m_MyHaveInfo.iExp / (float)table.iNeedExpForNextLevel;

		sp_UnitBg.spriteName = "unit_bg_star" + (int)m_MyBaseInfo.sGrade;
	}

	/// <summary>
	/// 다른 유닛의 정보를 확인 하는 경우 버튼 비활성화 및 depth 조절
	/// </summary>
	private void SetOtherUnit()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();

		// The form is put at 260 and its modal backdrop at 259, so the view draws over other
		// panels with its backdrop right behind it.
		panel.depth = 260;
		panel.sortingOrder = 260;

		panel = gModalBox.GetComponent<UIPanel>();
		panel.depth = 259;
		panel.sortingOrder = 259;

		bt_Upgrade.gameObject.SetActive(false);
		bt_Disassemble.gameObject.SetActive(false);
		bt_Mix.gameObject.SetActive(false);
		bt_Evolution.gameObject.SetActive(false);
		bt_Elixir.gameObject.SetActive(false);
		bt_Info.gameObject.SetActive(false);
		bt_Choice.gameObject.SetActive(false);
		bt_Unequip.gameObject.SetActive(false);

		bt_Close.transform.localPosition = new Vector3(0f, -400f, -5f);
		bt_Close.Label.gameObject.SetActive(true);
		bt_Close.Sprite.spriteName = "btn_yellow_m";
		bt_Close.Sprite.SetDimensions(178, 76);
		(bt_Close.collider as BoxCollider).size = new Vector3(178, 76, -5f);
		bt_Close.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");

		lb_Info.SetDimensions(500, 120);
		lb_Desc.SetDimensions(500, 120);
	}

	/// <summary>
	/// 기본 정보에 있는 유닛 옵션
	/// </summary>
	/// <param name="baseInfo"></param>
	private void SetDescriptionBase(gStruct.BaseUnitInfo baseInfo)
	{
		if (!string.IsNullOrEmpty(baseInfo.sDescription2))
		{
			string[] op = baseInfo.sDescription2.Split('|');
			string sResult = string.Empty;
			List<string> optionList = new List<string>();

			if (!string.IsNullOrEmpty(baseInfo.sUnitOption))
			{
				optionList.AddRange(baseInfo.sUnitOption.Split('|'));
			}

			for (int i = 0; i < op.Length; i++)
			{
				// 설명옵션 체크
				gStruct.BaseOption baseOp = GameDataManager.Instance.BaseOptionList.Find((gStruct.BaseOption obj) =>
				{
					return obj.sOptionCode == op[i];
				});

				string optionDesc = baseOp.sOptionDesc;

				if (optionList.Exists((string obj) =>
				{
					// The match is by substring, so a code that is contained in a longer code can
					// pick up the wrong entry. Find returns the first entry that matches.
					return obj.Contains(baseOp.sOptionCode);
				}))
				{
					string targetStr = optionList.Find((string obj) =>
					{
						return obj.Contains(baseOp.sOptionCode);
					});

					// The option entry is expected as "code,values", with the values joined by
					// '-'. Only the part after the first comma is used.
					string[] arrTargetStr = targetStr.Split(',')[1].Split('-');

					for (int j = 0; j < arrTargetStr.Length; j++)
					{
						// Placeholders are written as "@O" plus a two-digit index, so indexes
						// below 10 get a leading zero: j = 3 matches "@O03" and j = 12 matches
						// "@O12".
						string cmpStr = j < 10 ? "@O0" : "@O";
						string[] arrTwo = arrTargetStr[j].Split('~');
						// A range whose two ends are equal, such as "5~5", is shown as the single
						// value. Otherwise the raw "min~max" text is shown. An entry with no '~'
						// has only one element, so reading arrTwo[1] needs the '~' to be there.
						if (arrTwo[0] == arrTwo[1])
						{
							optionDesc = optionDesc.Replace(cmpStr + j, arrTwo[0]);
						}
						else
						{
							optionDesc = optionDesc.Replace(cmpStr + j, arrTargetStr[j]);
						}
					}
				}

				// A line break goes between option lines only, not after the last one.
				sResult += op.Length - 1 == i ? optionDesc : optionDesc + "\r\n";
			}

			// "[302518]" is an NGUI colour tag that sets the colour of the whole description. "@N"
			// in option text stands for a line break.
			lb_Desc.text = "[302518]" + sResult.Replace("@N", "\r\n");
		}
		else
		{
			lb_Desc.text = "[302518]  -";
		}
	}

	/// <summary>
	/// 유닛 옵션정보 text set
	/// </summary>
	private void SetDescription()
	{
		if (!string.IsNullOrEmpty(m_MyBaseInfo.sDescription2))
		{
			string[] op = m_MyBaseInfo.sDescription2.Split('|');
			string sResult = string.Empty;

			for (int i = 0; i < op.Length; i++)
			{
				// 설명옵션 체크

				gStruct.BaseOption baseOp = GameDataManager.Instance.BaseOptionList.Find((gStruct.BaseOption obj) =>
				{
					return obj.sOptionCode == op[i];
				});

				string optionDesc = baseOp.sOptionDesc;

				if (m_MyHaveInfo.UnitOptionList.Exists((gStruct.UnitOption obj) =>
				{
					return obj.sOptionCode == baseOp.sOptionCode;
				}))
				{
					string tempBuff = m_MyHaveInfo.UnitOptionList.Find((gStruct.UnitOption obj) =>
					{
						return obj.sOptionCode == baseOp.sOptionCode;
					}).sValue;

					string[] tempArr = tempBuff.Split('-');

					for (int j = 0; j < tempArr.Length; j++)
					{
						// Same two-digit placeholder rule as in SetDescriptionBase. Here the owned
						// unit's option value is put in as it is, with no "min~max" collapsing.
						string cmpStr = j < 10 ? "@O0" : "@O";
						optionDesc = optionDesc.Replace(cmpStr + j, tempArr[j]);
					}
				}

				sResult += op.Length - 1 == i ? optionDesc : optionDesc + "\r\n";
			}
			lb_Desc.text = "[302518]" + sResult.Replace("@N", "\r\n");
		}
		else
		{
			lb_Desc.text = "[302518]  -";
		}
	}

	/// <summary>
	/// 유닛 능력치 표시
	/// </summary>
	private void InitStatus(gStruct.UnitInfo info)
	{
		lb_AttackRange.text = info.m_sDistance;
		lb_AttackDamage.text = GetRoundFloat(info.m_sAttackPower) + CalcEnchantValue(float.Parse(info.m_sAttackPower), gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER));
		lb_AttackSpeed.text = GetRoundFloat(info.m_sAttackSpeed) + CalcEnchantValue(float.Parse(info.m_sAttackSpeed), gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_SPEED));
		lb_DefencePower.text = GetRoundFloat(info.m_sDefencePower) + CalcEnchantValue(float.Parse(info.m_sDefencePower), gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.DEFENCE_POWER));
		lb_MoveSpeed.text = GetRoundFloat(info.m_sSpeed) + CalcEnchantValue(float.Parse(info.m_sSpeed), gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.MOVE_SPEED));

		int elixirPercent = gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.HEALTH_POINT);
		// Health uses its own enchant percentage. The bonus shown is the share of the already
		// enchanted value that comes from the enchant: base / (100 + p) * p. Example: 1100 vital
		// with p = 10 shows 1100 (+100).
		lb_HealthPower.text = Mathf.FloorToInt(float.Parse(info.m_sVitalPower)) + " [eeff00](+" + Mathf.FloorToInt(float.Parse(info.m_sVitalPower) / (elixirPercent + 100) * elixirPercent) + ")[-]";
	}

	private string GetRoundFloat(string value)
	{
		// Rounds to two decimals. The text from the decimal point on is given the "[ffaacc]"
		// colour tag, so the fraction shows in a different colour. This depends on the current
		// culture using "." as the decimal separator.
		string halfStr = System.Math.Round(float.Parse(value), 2).ToString();

		halfStr = halfStr.Replace(".", "[ffaacc].");

		return halfStr;
	}

	private string CalcEnchantValue(float plus, int enchant, bool minus = false)
	{
		// This value is not used in the result; the enchant passed in as the argument drives the
		// calculation.
		int elixirPercent = gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER);

		if (minus)
			return " [eeff00](-" + System.Math.Round((plus / (100 + enchant) * enchant), 2).ToString() + ")[-]";
		else
			return " [eeff00](+" + System.Math.Round((plus / (100 + enchant) * enchant), 2).ToString() + ")[-]";
	}

	/// <summary>
	/// 강화횟수 표시
	/// </summary>
	private void InitElixirInfo()
	{
		var mContantLoader = GameDataManager.Instance.m_LanguageControl;

		name_Elixir_AttackDamage.text = mContantLoader.XMLGetText("Form_UnitInfo1") + gFunction.GetEhchantCount(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER);
		name_Elixir_AttackSpeed.text = mContantLoader.XMLGetText("Form_UnitInfo2") + gFunction.GetEhchantCount(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_SPEED);
		name_Elixir_DefencePower.text = mContantLoader.XMLGetText("Form_UnitInfo3") + gFunction.GetEhchantCount(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.DEFENCE_POWER);
		name_Elixir_HealthPower.text = mContantLoader.XMLGetText("Form_UnitInfo4") + gFunction.GetEhchantCount(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.HEALTH_POINT);
		name_Elixir_MoveSpeed.text = mContantLoader.XMLGetText("Form_UnitInfo5") + gFunction.GetEhchantCount(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.MOVE_SPEED);

		lb_Elixir_AttackDamage.text = "(+" + gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_POWER) + "%)";
		// Attack speed is shown with a minus sign, unlike the other stats.
		lb_Elixir_AttackSpeed.text = "(-" + gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.ATTACK_SPEED) + "%)";
		lb_Elixir_DefencePower.text = "(+" + gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.DEFENCE_POWER) + "%)";
		lb_Elixir_HealthPower.text = "(+" + gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.HEALTH_POINT) + "%)";
		lb_Elixir_MoveSpeed.text = "(+" + gFunction.GetEhchantValue(ref m_MyHaveInfo.UnitEnchantList, gConstant.EnchatType.MOVE_SPEED) + "%)";
	}

	/// <summary>
	/// 튜토리얼용
	/// </summary>
	public void SetTutoSelect()
	{
		Grid_Unit.SetSlot(bt_Choice, m_MyHaveInfo, false);
	}

	/// <summary>
	/// 강화 끝난 후에 정보변경
	/// </summary>
	/// <param name="haveInfo"></param>
	public void RefreshInfomation(gStruct.HaveUnitInfo haveInfo)
	{
		m_MyHaveInfo = haveInfo;

		InitStatus(gFunction.CalcSlotEnchant(m_MyHaveInfo));
		InitElixirInfo();

		lb_ElixirCount.text = "+" + m_MyHaveInfo.UnitEnchantList.Count;

		// Unlike the other places, the list view is found by searching the lobby form container,
		// not through GetForm.
		Form_UnitListView uForm = GameDataManager.Instance.m_cNowOpenSceneControl.transform.FindChild("LobbyFormContainer").GetComponentInChildren<Form_UnitListView>();
		if (uForm != null)
		{
			uForm.RefreshScrollChild();
		}
	}

	/// <summary>
	/// 장착상태 버튼활성변경
	/// </summary>
	public void SetEquip(bool state)
	{
		// Only one of Choice and Unequip is shown at a time, depending on whether the unit is in a
		// slot.
		bt_Choice.gameObject.SetActive(!state);
		bt_Unequip.gameObject.SetActive(state);
	}

	/// <summary>
	/// 유닛 분해를 한다.
	/// </summary>
	private void DisassembleUnit()
	{
		m_DisSlider.value = 0f;

		DisassembleUnitFromSL();
	}

	private IEnumerator StartDisassemble(JSONObject jo)
	{
		yield return StartCoroutine(gFunction.SliderAnimation(m_DisSlider, 0f, 1f, 0));

		m_gResult.gameObject.SetActive(true);
		m_gWaiting.gameObject.SetActive(false);
		sp_DisEffect.gameObject.SetActive(true);
		sp_DisCircle.GetComponent<Spin>().enabled = false;

		SetDisItem(jo);
	}

	/// <summary>
	/// 분해형태에 따른 아이템 정보 생성
	/// </summary>
	/// <param name="jo"></param>
	private void SetDisItem(JSONObject jo)
	{
		for (int i = 0; i < m_DisItemList.Count; i++)
		{
			// A reward slot whose item code is an empty string is treated as empty and hidden.
			if (jo.GetField("Item" + (i + 1)).GetField("Item1").str != string.Empty)
			{
				m_DisItemList[i].spriteName = jo.GetField("Item" + (i + 1)).GetField("Item1").str;
				m_DisItemCountList[i].text = jo.GetField("Item" + (i + 1)).GetField("Item2").n.ToString();

				// hardcoding 재접근시 delegate오류
				int count = i;
				gStruct.BaseItemInfo info = GameDataManager.Instance.BaseItemInfoList.Find((gStruct.BaseItemInfo obj) =>
				{
					return obj.sItemCode == m_DisItemList[count].spriteName;
				});

				// A ButtonPressed handler is added each time results are shown and is never
				// removed, so showing results again on the same form stacks the handlers.
				m_DisItemList[count].transform.parent.GetComponent<MIButton>().ButtonPressed += (ButtonClickEventArgs ar, object ob) =>
				{
					m_gDisInfo.transform.position = ar.Button.transform.position + new Vector3(0f, 0.05f, 0f);
					m_gDisInfo.SetActive(!m_gDisInfo.activeSelf);

					lb_DisInfoName.text = info.sItemName;
					lb_DisInfoDesc.text = info.sDescription;
				};
			}
			else
			{
				m_DisItemList[i].gameObject.SetActive(false);
				m_DisItemCountList[i].gameObject.SetActive(false);
			}
		}
	}

	public override void Close()
	{
		// The form does not close while the disassemble overlay is active. The confirm button
		// turns the overlay off first and only then calls Close.
		if (!m_gDisassemble.activeSelf)
		{
			base.Close();
		}
	}
	#endregion

	#region SL
	/// <summary>
	/// 분해 하는 부분을 SL로 함
	/// </summary>
	private void DisassembleUnitFromSL()
	{
		List<gStruct.SingleItem> disItems = new List<gStruct.SingleItem>();
		// The disassembly is done locally through SLDatabase. The unit list is refreshed and the
		// result animation is started only when this returns success; on failure the overlay stays
		// in its waiting state.
		bool res = MonoSingleton<SLDatabase>.Instance.tbUnit.DisassembleUnit(m_MyHaveInfo, ref disItems);

		if (res)
		{
			StartCoroutine(StartDisassembleFromSL(disItems));

			Form_UnitListView uForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
			if (uForm != null)
			{
				uForm.FormRefresh();
			}
		}
	}

	private IEnumerator StartDisassembleFromSL(List<gStruct.SingleItem> disItems)
	{
		// The results are shown only after the progress slider has filled from 0 to 1.
		yield return StartCoroutine(gFunction.SliderAnimation(m_DisSlider, 0f, 1f, 0));

		m_gResult.gameObject.SetActive(true);
		m_gWaiting.gameObject.SetActive(false);
		sp_DisEffect.gameObject.SetActive(true);
		sp_DisCircle.GetComponent<Spin>().enabled = false;

		SetDisItemFromSL(ref disItems);
	}

	private void SetDisItemFromSL(ref List<gStruct.SingleItem> disItems)
	{
		for (int i = 0; i < m_DisItemList.Count; i++)
		{
			// There are three reward slots. Slots with no reward are hidden; if the server returns
			// more than three items, the extra ones are not shown.
			if (i < disItems.Count)
			{
				m_DisItemList[i].spriteName = disItems[i].sItemCode;
				m_DisItemCountList[i].text = disItems[i].iItemCount.ToString();

				// hardcoding 재접근시 delegate오류
				int count = i;
				gStruct.BaseItemInfo info = GameDataManager.Instance.BaseItemInfoList.Find((gStruct.BaseItemInfo obj) =>
				{
					return obj.sItemCode == m_DisItemList[count].spriteName;
				});

				m_DisItemList[count].transform.parent.GetComponent<MIButton>().ButtonPressed += (ButtonClickEventArgs ar, object ob) =>
				{
					m_gDisInfo.transform.position = ar.Button.transform.position + new Vector3(0f, 0.05f, 0f);
					m_gDisInfo.SetActive(!m_gDisInfo.activeSelf);

					lb_DisInfoName.text = info.sItemName;
					lb_DisInfoDesc.text = info.sDescription;
				};
			}
			else
			{
				m_DisItemList[i].gameObject.SetActive(false);
				m_DisItemCountList[i].gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
