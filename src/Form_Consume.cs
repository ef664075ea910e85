/*
 * Previews and runs the merge of checked material units into one owned unit, then plays the absorb
 * animation and a result screen. Init stores parallel lists of candidates and check flags and
 * shows the unit's current level and experience. CalcAddExp totals the experience from the checked
 * units, fills m_ResultConsumeList and tp_ConsumeList, and creates an icon for each one.
 * CalcLevelUp shows the predicted level. The check button leads to UnitAbsorb and then
 * UnitAbsorbFromSL, which call the local database, refresh other open forms and fly the icons into
 * the unit. When the last flight finishes, SetResultFromSL opens the result panel. m_bAbsorb
 * blocks repeat absorbs and Close until that panel is dismissed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PritaDor;
using gStruct;

public class Form_Consume : Form_Base {

	public GameObject m_pf_Grid_Unit;

	MIButton bt_Close;
	MIButton bt_Check;

	HaveUnitInfo m_MyHaveInfo;
	BaseUnitInfo m_MyBaseInfo;
	/// <summary>
	/// Indexed in parallel with m_ConsumCheckList: entry i is consumed only when
	/// m_ConsumCheckList[i] is true.
	/// </summary>
	List<HaveUnitInfo> m_ConsumeList;
	/// <summary>
	/// Checked units in list order. UnitAbsorb joins their IDs into the request string.
	/// </summary>
	List<HaveUnitInfo> m_ResultConsumeList = new List<HaveUnitInfo>();
	List<bool> m_ConsumCheckList;
	/// <summary>
	/// Position tweens of the material icons built in CalcAddExp, at most 20, animated in order by
	/// UnitAbsorbFromSL.
	/// </summary>
	List<TweenPosition> tp_ConsumeList = new List<TweenPosition>();

	Form_UnitUpgrade m_UpgradeForm;

	UILabel lb_Unit_Before;
	UILabel lb_Unit_After;
	UILabel lb_Count;
	UILabel lb_Bonus;
	UILabel lb_Percent_Before;
	UILabel lb_Percent_After;
	UILabel lb_UpMark;
	
	UISprite sp_Unit;
	UISprite sp_Type_Before;
	UISprite sp_Type_After;

	UISlider m_ExpSlider_Before;
	UISlider m_ExpSlider_After;
	Transform m_tPanel_Bottom;

	MultiMark m_MultiMark_Before;
	MultiMark m_MultiMark_After;

	GameObject m_gResult;

	TweenScale ts_Unit;

	/// <summary>
	/// Lets Init run Start itself when it is called before Unity has started the component.
	/// </summary>
	bool m_bInit = false;
	bool m_bAbsorb = false;

	public Form_Consume ()
	{
	}

	new public void Start()
	{
		// The guard keeps the lookups and button subscriptions from running twice when both Unity
		// and Init call Start.
		if(m_bInit == false)
		{
			m_bInit = true;

			m_gResult = GetGameObject("Result");
			m_tPanel_Bottom = this.transform.FindChild("Panel_Bottom");
			SetSubPanelDepth(m_tPanel_Bottom.gameObject, 1);
			// The result panel gets depth offset 20 against 1 for the bottom panel, so it covers
			// the material icons.
			SetSubPanelDepth(m_gResult, 20);
			
			lb_Bonus = GetLabel("Bonus/lb_Bonus");
			lb_Count = GetLabel("Panel_Bottom/lb_Count");
			lb_Unit_Before = GetLabel("Panel_Top/UnitImage/Before/lb_Unit");
			lb_Unit_After = GetLabel("Panel_Top/UnitImage/After/lb_Unit");
			lb_UpMark = GetLabel("Panel_Top/UnitImage/After/lb_UpMark");
			lb_Percent_Before = GetLabel("Panel_Top/UnitImage/Before/lb_Percent");
			lb_Percent_After = GetLabel("Panel_Top/UnitImage/After/lb_Percent");
			
			sp_Unit = GetSprite("Panel_Top/UnitImage/sp_Unit");
			sp_Type_Before = GetSprite("Panel_Top/UnitImage/Before/Slider/Sprite");
			sp_Type_After = GetSprite("Panel_Top/UnitImage/After/Slider/Sprite");

			ts_Unit = sp_Unit.GetComponent<TweenScale>();

			GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Consume2");
			GetLabel("Bonus/lb_BonusTitle").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Consume1");
			GetLabel("Panel_Bottom/Title/lb_TitleBottom").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Consume3");
			GetLabel("Panel_Top/Title/lb_TitleTop").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Consume4");
			GetLabel("bt_Check/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
			
			GetLabel("Result/bt_Check/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
			
			m_ExpSlider_Before = this.transform.FindChild("Panel_Top/UnitImage/Before/Slider").GetComponent<UISlider>();
			m_ExpSlider_After = this.transform.FindChild("Panel_Top/UnitImage/After/Slider").GetComponent<UISlider>();
			
			m_MultiMark_Before = this.transform.FindChild("MultiMark_Before").GetComponent<MultiMark>();
			m_MultiMark_After = this.transform.FindChild("MultiMark_After").GetComponent<MultiMark>();
			m_MultiMark_After.gameObject.SetActive(false);
			m_MultiMark_Before.gameObject.SetActive(false);
			
			bt_Close = GetButton("bt_Close");
			bt_Check = GetButton("bt_Check");

			bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(CloseButtonClicked);
			bt_Check.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
			{
				UnitAbsorb();
				arg.Button.ClickFinish();
			};
		}
	}

	/// <summary>
	/// Expects list and checklist to have the same length, since CalcAddExp indexes both with one
	/// counter.
	/// </summary>
	public void Init(List<HaveUnitInfo> list, List<bool> checklist, HaveUnitInfo haveinfo, BaseUnitInfo baseinfo, Form_UnitUpgrade upgradeForm)
	{
		if(m_bInit == false)
		{
			Start();
		}
		
		m_ConsumeList = list;
		m_ConsumCheckList = checklist;
		m_MyHaveInfo = haveinfo;
		m_MyBaseInfo = baseinfo;
		m_UpgradeForm = upgradeForm;
		
		sp_Unit.spriteName = m_MyHaveInfo.sUnitNo;
		
		LobbySceneControl lobbyControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
		
		// "UE" is tested first, so a unit number containing both "UE" and "A" or "B" uses the E
		// atlas.
		if(m_MyHaveInfo.sUnitNo.Contains("UE")) 
		{
			sp_Unit.atlas = lobbyControl.at_EType;
		}
		else if(m_MyHaveInfo.sUnitNo.Contains("A"))
		{
			sp_Unit.atlas = lobbyControl.at_AType;
		}
		else if(m_MyHaveInfo.sUnitNo.Contains("B"))
		{
			sp_Unit.atlas = lobbyControl.at_BType;
		}
		else
		{
			sp_Unit.atlas = lobbyControl.at_Base;
		}
		
		// The label text is the checked count. CalcAddExp parses it back to space the icons.
		lb_Count.text = m_ConsumCheckList.FindAll(obj => obj == true).Count.ToString();
		
		UnitLevelTable u = GameDataManager.Instance.UnitLevelTableList.Find(obj => obj.iUnitLevel == m_MyHaveInfo.iUnitLevel && obj.iGrade == m_MyHaveInfo.sGrade);
		
		lb_Unit_Before.text = "[" + "eeaa00" + "]" + "LV" + m_MyHaveInfo.iUnitLevel + "[-] " + m_MyBaseInfo.sUnitName;
		
		// A slot type string containing "/" has several elements and is drawn with the MultiMark.
		// A single element is drawn as one "Block_" sprite.
		if(m_MyBaseInfo.sSlotTypeString.Contains("/"))
		{
			m_MultiMark_Before.gameObject.SetActive(true);
			m_MultiMark_Before.SetElemental(m_MyBaseInfo.sSlotTypeString);
		}
		else
		{
			m_MultiMark_Before.gameObject.SetActive(false);
			sp_Type_Before.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyBaseInfo.sSlotTypeString).ToString();
		}
		
		// Five percent per checked unit, so 3 checked units show "0~15%".
		lb_Bonus.text = "0~" + m_ConsumCheckList.FindAll(o => o == true).Count * 5 + "%";

		// Fill is current experience over the experience needed for this level and grade. For
		// example, 30 of 120 gives 0.25 and "25%".
		m_ExpSlider_Before.value = (float)m_MyHaveInfo.iExp / (float)u.iNeedExpForNextLevel;
		lb_Percent_Before.text = (int)(m_ExpSlider_Before.value * 100) + "%";
		
		CalcAddExp();
	}
	
	void CalcAddExp() //경험치와 업뎃리스트, 체크이미지
	{
		// Per checked unit: the next-level requirement of the unit's previous level, or half of
		// the level-1 requirement for a level-1 unit. This is halved again when the main unit's
		// slot type string does not contain the material's. A flat level-5 requirement of the
		// material's grade is then added unscaled. For example, a level-3 material with a level-2
		// requirement of 200 and a mismatched element adds 100, plus a level-5 requirement of 500,
		// for 600.
		int addedExp = 0;
		int count = 0;
		for(int i = 0; i < m_ConsumeList.Count; i++)
		{
			if(m_ConsumCheckList[i])
			{
				m_ResultConsumeList.Add(m_ConsumeList[i]);
				int temp_Level = m_ConsumeList[i].iUnitLevel;
				float percent = 1;
				if(m_MyHaveInfo.sSlotTypeString.Contains(m_ConsumeList[i].sSlotTypeString) == false)
				{
					percent = 0.5f;
				}
				if(temp_Level == 1)
				{
					addedExp += (int)(GameDataManager.Instance.UnitLevelTableList.Find(ob => ob.iUnitLevel == 1 && ob.iGrade == m_ConsumeList[i].sGrade).iNeedExpForNextLevel * 0.5 * percent);
				}
				else
				{					
					addedExp += (int)(GameDataManager.Instance.UnitLevelTableList.Find(ob => ob.iUnitLevel == temp_Level - 1 && ob.iGrade == m_ConsumeList[i].sGrade).iNeedExpForNextLevel * percent);
				}
				
				addedExp += GameDataManager.Instance.UnitLevelTableList.Find(obj => obj.iUnitLevel == 5 && obj.iGrade == m_ConsumeList[i].sGrade).iNeedExpForNextLevel;

				// div is the number of checked units, capped at 10 for spacing. Only the first 20
				// materials (count 0 to 19) get icons.
				int div = int.Parse(lb_Count.text);
				if(count <= 19)
				{
					div = div > 10 ? 10 : div;

					Transform ParseObj = ((GameObject)Instantiate(m_pf_Grid_Unit)).transform;
					ParseObj.parent = m_tPanel_Bottom;
					if(div > 3)
					{
						// Integer spacing spreads the icons across the panel. With div 5 the step
						// is 380/5 = 76 and the start is -160 - 15 = -175, giving x = -175, -99,
						// -23 and so on.
						ParseObj.localPosition = new Vector3(count * (380 / div) - 160 - (div * 3), -15, 0);
					}
					else
					{
						// With three or fewer units, the icons sit at -160, 0 and 160.
						ParseObj.localPosition = new Vector3(count * 160 - 160, -15, 0);
					}
					ParseObj.localScale = new Vector3(0.56f, 0.56f, 0.0f);
					ParseObj.GetComponent<Grid_Unit>().Init(m_ConsumeList[i], Grid_Unit.MotherForm.Consume);

					UISprite[] sprites = ParseObj.GetComponentsInChildren<UISprite>();
					UILabel[] labels = ParseObj.GetComponentsInChildren<UILabel>();
					for(int j = 0; j < sprites.Length; j++)
					{
						// Each later icon is raised 15 depth steps, so overlapping icons draw
						// above earlier ones.
						sprites[j].depth += 15 * count;
					}

					UISprite sp_circle = ParseObj.FindChild("sp_Unit/sp_Circle").GetComponent<UISprite>();
					sp_circle.depth += 15 * count;

					TweenPosition tp = ParseObj.FindChild("sp_Unit").gameObject.GetComponent<TweenPosition>();
					// Kept disabled until the absorb succeeds. UnitAbsorbFromSL then sets its
					// endpoints and enables it.
					tp.enabled = false;
					tp_ConsumeList.Add(tp);
					for(int k = 0; k < labels.Length; k++)
					{
						labels[k].depth += 15 * count;
					}
				}				
				count++;
			}
		}

		CalcLevelUp(addedExp);
	}

	/// <summary>
	/// Starting from the unit's current level and experience plus the gained amount, each level
	/// whose requirement fits is paid off and counted, stopping at the first level that does not
	/// fit or above level 19. For example, level 4 with 50 experience gaining 300 has 350. With
	/// requirements of 100, 150 and 200 for levels 4, 5 and 6, it pays 100 and 150 and stops at
	/// level 6 with 100 of 200, showing LV6, 50% and "2Lv Up!".
	/// </summary>
	void CalcLevelUp(int n_iConsumeExp)
	{
		int temp_Exp = n_iConsumeExp + m_MyHaveInfo.iExp;
		int upLevel = 0;
		int remainExp = 0;

		UnitLevelTable uAfter;
		while(true)
		{
			uAfter = GameDataManager.Instance.UnitLevelTableList.Find(obj => obj.iUnitLevel == m_MyHaveInfo.iUnitLevel + upLevel && obj.iGrade == m_MyHaveInfo.sGrade);
			if(uAfter.iNeedExpForNextLevel <= temp_Exp && uAfter.iUnitLevel <= 19)
			{
				upLevel++;
				temp_Exp -= uAfter.iNeedExpForNextLevel;
			}
			else
			{
				remainExp = temp_Exp;
				break;
			}
		}
		
		lb_Unit_After.text = "[" + "eeaa00" + "]" + "LV" + uAfter.iUnitLevel + "[-] " + m_MyBaseInfo.sUnitName;

		if(m_MyBaseInfo.sSlotTypeString.Contains("/"))
		{
			m_MultiMark_After.gameObject.SetActive(true);
			m_MultiMark_After.SetElemental(m_MyBaseInfo.sSlotTypeString);
		}
		else
		{
			m_MultiMark_After.gameObject.SetActive(false);
			sp_Type_After.spriteName = "Block_" + gFunction.ReturnElemetal(m_MyBaseInfo.sSlotTypeString).ToString();
		}
		
		m_ExpSlider_After.value = (float)remainExp / (float)uAfter.iNeedExpForNextLevel;
		lb_Percent_After.text = (int)(m_ExpSlider_After.value * 100) + "%";

		if(upLevel != 0)
		{
			lb_UpMark.text = upLevel + "Lv Up!";
			lb_UpMark.gameObject.SetActive(true);
		}
	}


	void UnitAbsorb()
	{
		// The flag is set before the request, so further clicks and Close do nothing until the
		// result button clears it.
		if(m_bAbsorb == false)
		{
			m_bAbsorb = true;
			string stuffCode = string.Empty;
			for(int i = 0; i < m_ResultConsumeList.Count; i++)
			{
				// IDs are joined with "+" and the trailing "+" is removed, so IDs 12 and 15 become
				// "12+15".
				stuffCode += m_ResultConsumeList[i].ID + "+";
			}
			stuffCode = stuffCode.Substring(0, stuffCode.Length - 1);

			UnitAbsorbFromSL(m_MyHaveInfo.ID, stuffCode);
		}
	}

	/// <summary>
	/// Waits 0.5 s, plays the white effect, and waits 0.5 s again. It then shows the result panel
	/// with the pre-absorb unit and the percent text, and animates its slider from the old fill to
	/// the new one across the gained levels. Finally it redraws the grid with the updated unit and
	/// wires the result button to clear m_bAbsorb and close.
	/// </summary>
	IEnumerator SetResult(HaveUnitInfo before, JSONObject json, int percent)
	{
		yield return new WaitForSeconds(0.5f);
		GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0.0f, false);
		yield return new WaitForSeconds(0.5f);
		Grid_Unit grid = m_gResult.transform.FindChild("Grid_Unit").GetComponent<Grid_Unit>();
		m_gResult.gameObject.SetActive(true);
		grid.Init(before, Grid_Unit.MotherForm.Consume);
		m_gResult.transform.FindChild("lb_Result").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Consume5") + percent + "%[-]";

		UnitLevelTable beforeF = GameDataManager.Instance.UnitLevelTableList.Find(ob => ob.iUnitLevel == before.iUnitLevel && before.sGrade == ob.iGrade);
		UnitLevelTable afterF = GameDataManager.Instance.UnitLevelTableList.Find(ob => ob.iUnitLevel == m_MyHaveInfo.iUnitLevel && m_MyHaveInfo.sGrade == ob.iGrade);
		yield return StartCoroutine(gFunction.SliderAnimation(m_gResult.transform.FindChild("Grid_Unit/Slider").GetComponent<UISlider>(), (float)before.iExp / (float)beforeF.iNeedExpForNextLevel, (float)m_MyHaveInfo.iExp / (float)afterF.iNeedExpForNextLevel, m_MyHaveInfo.iUnitLevel - before.iUnitLevel, 0.5f, null));
		grid.Init(m_MyHaveInfo, Grid_Unit.MotherForm.Consume);

		MIButton bt_ResultClose = GetButton("Result/bt_Check");
		bt_ResultClose.ClickFinish();
		bt_ResultClose.ButtonClicked += delegate(ButtonClickEventArgs ar, object ob) 
		{
			m_bAbsorb =false;
			Close();
		};
	}

	/// <summary>
	/// While an absorb is in progress, both the close button and the result flow's Close are
	/// ignored. The result button's handler clears the flag before calling Close.
	/// </summary>
	public override void Close()
	{
		if(m_bAbsorb == false)
		{
			base.Close();
		}
	}


	#region StandAlone Mode

	/// <summary>
	/// Same result sequence as SetResult. The percent comes from the local database call.
	/// </summary>
	IEnumerator SetResultFromSL(HaveUnitInfo before, int percent)
	{
		yield return new WaitForSeconds(0.5f);
		GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0.0f, false);
		yield return new WaitForSeconds(0.5f);
		Grid_Unit grid = m_gResult.transform.FindChild("Grid_Unit").GetComponent<Grid_Unit>();
		m_gResult.gameObject.SetActive(true);
		grid.Init(before, Grid_Unit.MotherForm.Consume);
		m_gResult.transform.FindChild("lb_Result").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Consume5") + percent + "%[-]";
		
		UnitLevelTable beforeF = GameDataManager.Instance.UnitLevelTableList.Find(ob => ob.iUnitLevel == before.iUnitLevel && before.sGrade == ob.iGrade);
		UnitLevelTable afterF = GameDataManager.Instance.UnitLevelTableList.Find(ob => ob.iUnitLevel == m_MyHaveInfo.iUnitLevel && m_MyHaveInfo.sGrade == ob.iGrade);
		yield return StartCoroutine(gFunction.SliderAnimation(m_gResult.transform.FindChild("Grid_Unit/Slider").GetComponent<UISlider>(), (float)before.iExp / (float)beforeF.iNeedExpForNextLevel, (float)m_MyHaveInfo.iExp / (float)afterF.iNeedExpForNextLevel, m_MyHaveInfo.iUnitLevel - before.iUnitLevel, 0.5f, null));
		grid.Init(m_MyHaveInfo, Grid_Unit.MotherForm.Consume);
		
		MIButton bt_ResultClose = GetButton("Result/bt_Check");
		bt_ResultClose.ClickFinish();
		bt_ResultClose.ButtonClicked += delegate(ButtonClickEventArgs ar, object ob) 
		{
			m_bAbsorb =false;
			Close();
		};
	}

	void UnitAbsorbFromSL(int mainUnitID, string stuffCode)
	{
		int resultUnitID;
		int percent;
		int beforeExp;
		// The local database performs the merge. Only its success flag and percent are used below.
		bool bRet = MonoSingleton<SLDatabase>.Instance.tbUnit.UnitAbsorb(mainUnitID, stuffCode, out resultUnitID, out beforeExp, out percent);
		if(bRet)
		{
			// The old info is kept in before, and m_MyHaveInfo is then taken from HaveUnitInfoList
			// by the same ID. The result screen animates from one to the other.
			gStruct.HaveUnitInfo before = m_MyHaveInfo;
			m_MyHaveInfo = GameDataManager.Instance.HaveUnitInfoList.Find(ob => ob.ID == m_MyHaveInfo.ID);

			// The upgrade, unit info and list forms are refreshed only if open. The unit form is
			// cast and used without a null check.
			Form_UnitUpgrade upgradeForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitUpgrade) as Form_UnitUpgrade;
			if(upgradeForm != null)
			{
				upgradeForm.FormRefresh(m_MyHaveInfo);
			}

			Form_UnitInfo infoForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitInfo) as Form_UnitInfo;
			if(infoForm != null)
			{
				infoForm.Init(m_MyHaveInfo, m_MyBaseInfo, true, false);
			}

			Form_UnitListView listForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.UnitListView) as Form_UnitListView;
			if(listForm != null)
			{
				listForm.FormRefresh();
			}
			
			(GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit) as Form_Unit).SetUnitNameLabel();

			for(int i = 0; i < tp_ConsumeList.Count; i++)
			{
				tp_ConsumeList[i].from = tp_ConsumeList[i].transform.localPosition;
				// Each icon flies to a point derived from the unit sprite's world x scaled by 640
				// and its parent's local x. Its start is staggered by 0.5 + 0.2 × index seconds,
				// so the third icon (index 2) starts at 0.9 s.
				tp_ConsumeList[i].to = new Vector3(sp_Unit.transform.position.x * 640f - tp_ConsumeList[i].transform.parent.localPosition.x * 1.8f + 30, 500, 0);
				tp_ConsumeList[i].delay = 0.2f  * i + 0.5f;
				tp_ConsumeList[i].enabled = true;
				tp_ConsumeList[i].GetComponent<TweenScale>().enabled = true;
				tp_ConsumeList[i].GetComponent<Spin>().enabled = true;
				tp_ConsumeList[i].transform.GetChild(0).gameObject.SetActive(true);
				// Copying the index gives each completion lambda its own value instead of the
				// shared loop variable.
				int j = i;
				tp_ConsumeList[j].SetOnFinished(() =>
		                                      {
					tp_ConsumeList[j].gameObject.SetActive(false);
					ts_Unit.ResetToBeginning();
					ts_Unit.enabled = true;
					// Each finished flight hides its icon and replays the unit's scale pulse. Only
					// the icon with the last index starts the result screen.
					if(j == tp_ConsumeList.Count - 1)
					{
						StartCoroutine(SetResultFromSL(before, percent));
					}
				});
			}
			
		}
	}

	#endregion
}
