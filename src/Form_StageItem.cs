/*
 * Runs the window shown before a stage starts. It shows the stage number, the boss and its clear
 * record, and builds toggleable item buttons from the GameDataManager lists. When the player
 * presses start, it collects the toggled items and their costs and checks inventory space, gold,
 * cash and hearts. It then passes the selection to the stage table and switches to the game scene.
 * Start reads m_iChoiceStageNumber to look up the boss, the rewards and the tutorial, so
 * SetStageNumber has to set it first. When m_cNowOpenSceneControl is null, the form keeps its own
 * currency panel and hides itself on close instead of returning to the stage list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PritaDor;

public class Form_StageItem : Form_Base {

	/// <summary>
	/// Prefab cloned once per item button. Each clone needs an ItemButton component. The clones in
	/// the three item rows also need a UIToggle, because CheckBuyingItem and CheckUsingItem read
	/// toggle state from every child of those rows.
	/// </summary>
	public GameObject m_pfItemButton;

	private MIButton bt_StartGame;			// 게임 시작
	private MIButton bt_Close;				// 닫기

	/// <summary>
	/// Start hooks a click handler on each toggle's MIButton, and NotUseBlockDisable clears all
	/// five values.
	/// </summary>
	private UIToggle bt_Block_SWORD;		// 미사용 블럭 세팅
	private UIToggle bt_Block_ARROW;
	private UIToggle bt_Block_SPEAR;
	private UIToggle bt_Block_FIST;
	private UIToggle bt_Block_MAGIC;

	private Transform m_tItems_Active;		// 사용아이템
	private Transform m_tItems_Buff;		// 버프아이템
	private Transform m_tItems_Special;		// 특수아이템

	/// <summary>
	/// Active only when the inventory holds no USE_BUFF entry.
	/// </summary>
	private GameObject m_gEmptyItem;		// 특수아이템 미보유 시

	private GameObject m_gItemInfoView;		// 클릭할 경우 개별차감 정보표시
	private GameObject m_gNotUseBlock;		// 미사용 블럭 세팅창
	private GameObject m_gStageNumber;		// 스테이지 넘버
	private GameObject m_gGetItemInfo;		// 스테이지 결과 보상 아이템

	private UISprite sp_InfoType;			// 개별차감 정보
	private UISprite sp_Pivot;

	private UILabel lb_InfoName;
	private UILabel lb_InfoPrice;

	private UILabel lb_Infomation;
	private UILabel lb_GetItemname;
	private UILabel lb_GetItemInfo;

	/// <summary>
	/// These are assigned only in Start when m_cNowOpenSceneControl is null. SetInfo and
	/// SetCheckItemInfo write to these labels.
	/// </summary>
	private GameObject m_gInfo;				// 재화정보
	private UILabel lb_Gold;
	private UILabel lb_Cash;
	private UILabel lb_Heart;

	private int m_iChoiceStageNumber;		// 선택한 스테이지 번호
	/// <summary>
	/// Comma-separated shop item codes with no trailing comma. CheckBuyingItem rebuilds it on each
	/// start press.
	/// </summary>
	private string m_sBuyingItem;			// 구입한 개별차감아이템
	/// <summary>
	/// Comma-separated inventory item codes of the toggled special items, also without a trailing
	/// comma.
	/// </summary>
	private string m_sUsingItem;			// 사용할 특수아이템
	/// <summary>
	/// Totals count only items whose shop count is zero or less. They are passed on as strings when
	/// the stage starts.
	/// </summary>
	private int m_iSpendMoney;				// 사용할 돈
	private int m_iSpendCash;				// 사용할 캐쉬

	/// <summary>
	/// Set only in SetStageNumber when a scene control exists. Close and StartPlayStageFromSL
	/// depend on it in that mode.
	/// </summary>
	private Form_Stage m_StageForm;			// 스테이지 목록

	public Form_StageItem () {}

	public void Start () {
		StartShowAnimation( false, 0.6f, 0, UITweener.Method.BounceIn );

		// Resets the selection state so a reused form starts with no spending and no chosen items.
		m_iSpendMoney		= 0;
		m_iSpendCash		= 0;
		m_sBuyingItem		= string.Empty;
		m_sUsingItem		= string.Empty;

		// Fills static captions with localized text fetched by key from the language control.
		GetLabel ("Background/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem4");
		GetLabel ("GetItems/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem5");
		GetLabel ("Items_Active/Title/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem6");
		GetLabel ("Items_Buff/Title/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem7");
		GetLabel ("Items_Special/EmptyItem/lb_Empty").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem8");
		GetLabel ("Items_Special/Title/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem9");
		GetLabel ("NotUseBlock/lb_Infomation").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem10");

		GetLabel ("NotUseBlock/lb_InfoName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Effect2");

		// With no scene control the stage list form is absent, so this form binds its own gold,
		// cash and heart labels and fills them.
		if (GameDataManager.Instance.m_cNowOpenSceneControl == null) {
			m_gInfo = GetGameObject ("Info");
			lb_Cash = GetLabel ("Info/Cash/lb_Cash");
			lb_Gold = GetLabel ("Info/Gold/lb_Gold");
			lb_Heart = GetLabel ("Info/Heart/lb_Heart");

			SetInfo ();
		}

		m_tItems_Active = transform.FindChild ("Items_Active/ItemButtons");
		m_tItems_Buff = transform.FindChild ("Items_Buff/ItemButtons");
		m_tItems_Special = transform.FindChild ("Items_Special/ItemButtons");

		bt_StartGame	= GetButton( "bt_StartGame" );
		bt_StartGame.SetButtonAudioClip(SoundControl.PlayAudioName.SFX_15);
		bt_Close		= GetButton( "bt_Close" );

		bt_Block_SWORD	= transform.FindChild ("NotUseBlock/Toggle_SWORD").GetComponent<UIToggle> ();
		bt_Block_ARROW	= transform.FindChild ("NotUseBlock/Toggle_ARROW").GetComponent<UIToggle> ();
		bt_Block_SPEAR	= transform.FindChild ("NotUseBlock/Toggle_SPEAR").GetComponent<UIToggle> ();
		bt_Block_MAGIC	= transform.FindChild ("NotUseBlock/Toggle_MAGIC").GetComponent<UIToggle> ();
		bt_Block_FIST	= transform.FindChild ("NotUseBlock/Toggle_FIST").GetComponent<UIToggle> ();

		m_gEmptyItem 	= GetGameObject ("Items_Special/EmptyItem");

		m_gItemInfoView = GetGameObject ("ItemInfoView");
		SetSubPanelDepth (m_gItemInfoView, 50);

		m_gNotUseBlock	= GetGameObject ("NotUseBlock");
		SetSubPanelDepth (m_gNotUseBlock, 50);

		m_gGetItemInfo = GetGameObject ("GetItemInfo");
		SetSubPanelDepth (m_gGetItemInfo, 50);

		sp_InfoType 	= GetSprite ("ItemInfoView/sp_InfoType"); 
		sp_Pivot 		= GetSprite ("ItemInfoView/sp_Pivot"); 

		lb_InfoName 	= GetLabel ("ItemInfoView/lb_InfoName");
		lb_InfoPrice 	= GetLabel ("ItemInfoView/lb_InfoPrice");

		lb_Infomation 	= GetLabel ("ItemInfoView/lb_Infomation");
		lb_GetItemInfo	= GetLabel ("GetItemInfo/lb_Info");
		lb_GetItemname	= GetLabel ("GetItemInfo/lb_Name");

		// Each press recomputes the selection from the current toggles. The checks short-circuit
		// in order: inventory overflow, gold, cash, then hearts. Any failure leaves the form open.
		// ClickFinish runs whether or not the stage starts.
		bt_StartGame.ButtonClicked += ( (PritaDor.ButtonClickEventArgs arg, object obj) => {

			CheckBuyingItem ();

			CheckUsingItem ();		

			if(gFunction.CheckInvenOverflow() && gFunction.CheckMoneyPakage ("GOLD", m_iSpendMoney, true)
			   && gFunction.CheckMoneyPakage ("CASH", m_iSpendCash, true) && gFunction.CheckHeartCount()) {

				// If the purchase list contains this code, the block picker opens instead. The
				// stage then starts from a toggle's click in NotUseBlockButtonClicked, using the
				// fields computed just above.
				if (m_sBuyingItem.Contains ("P0000022")) {
					NotUseBlock.SetActive (true);		
				} else {
					StartPlayStage (m_iChoiceStageNumber, m_sBuyingItem, m_sUsingItem, m_iSpendMoney.ToString(), m_iSpendCash.ToString());
				}
			}
			
			arg.Button.ClickFinish();
		});

		// Each element toggle gets a handler that records its element as the removed block and
		// starts the stage.
		NotUseBlockButtonClicked (bt_Block_SWORD.GetComponent<MIButton> (), GameManager.Elemental.SWORD);	// 미사용 블럭 선택
		NotUseBlockButtonClicked (bt_Block_ARROW.GetComponent<MIButton> (), GameManager.Elemental.ARROW);	// 미사용 블럭 선택
		NotUseBlockButtonClicked (bt_Block_SPEAR.GetComponent<MIButton> (), GameManager.Elemental.SPEAR);	// 미사용 블럭 선택
		NotUseBlockButtonClicked (bt_Block_MAGIC.GetComponent<MIButton> (), GameManager.Elemental.MAGIC);	// 미사용 블럭 선택
		NotUseBlockButtonClicked (bt_Block_FIST.GetComponent<MIButton> (), GameManager.Elemental.FIST);		// 미사용 블럭 선택

		bt_Close.ButtonClicked += CloseButtonClicked;

		// Item rows and the boss display are built after all lookups above. The info popups are
		// hidden only after that.
		SetAllItemButtons ();
		SetTarget ();

		m_gNotUseBlock.SetActive (false);
		m_gItemInfoView.SetActive (false);

		CheckStageItemTutorial ();
	}

	/// <summary>
	/// Finds the StageViewInfo whose iArea equals the chosen stage number. It then instantiates the
	/// boss animation under Wanted/Target, sizes it, labels it and fills the reward row.
	/// </summary>
	private void SetTarget() {

		gStruct.StageViewInfo targetInfo = GameDataManager.Instance.StageViewInfo.Find (obj => obj.iArea == m_iChoiceStageNumber);

		Transform targetAnimAssets			= ( (GameObject)UnityEngine.Object.Instantiate (gFunction.LoadUnitAnimation (targetInfo.sUnitNo_Boss))).transform;
		targetAnimAssets.parent 			= transform.FindChild("Wanted/Target");
		targetAnimAssets.localPosition 		= new Vector3 (15, 15, 0);

		// Parses the characters of the boss unit code from index 6 onward as an integer. For
		// example, a suffix "45" yields 45 and the scale 20 below, and a suffix "12" yields the
		// default 15.
		int val = System.Convert.ToInt32(targetInfo.sUnitNo_Boss.Substring (6));

		// Listed values get x/y scale 8, 45 gets 20, and all others get 15. The z scale stays 15
		// in every case.
		if (val == 11 || val == 22 || val == 33 || val == 44 || val == 56 || val == 67 || val == 78 || val == 89) {
			targetAnimAssets.localScale	= new Vector3 (8, 8, 15);
		} else {
			if (val == 45) {
				targetAnimAssets.localScale	= new Vector3 (20, 20, 15);
			} else {
				targetAnimAssets.localScale	= new Vector3 (15, 15, 15);
			}
		}

		SetAnimationDepth( targetAnimAssets.gameObject, 1 );

		UILabel monsterNameLabel = GetLabel ("Wanted/Name/lb_Name");

		// NGUI color markup: [eeaa00] colors the "LV.n" part and [-] returns to the label's color.
		// Level 30 renders as "LV.30" in that color, followed by the unit name.
		monsterNameLabel.text = "[eeaa00]" + "LV." + targetInfo.iLevel_Boss + "[-] " + gFunction.SearchUnitInfo(targetInfo.sUnitNo_Boss).sUnitName;

		SetSubPanelDepth (monsterNameLabel.transform.parent.gameObject, 48);

		SetItemInfo (targetInfo);
	}

	private void SetItemInfo(gStruct.StageViewInfo info) {

		// Rewards show only when the stage number is a multiple of 50, such as 50, 100 or 150.
		// Otherwise the whole GetItems group is hidden.
		if(m_iChoiceStageNumber % 50 == 0) {	// 50 스테이지마다 보상 표시

			for(int i = 0 ; i < info.sItemCodeList.Count ; i++) {
				
				// Reward i goes into the child named by its index under GetItems. There must be
				// one slot per entry in sItemCodeList.
				UISprite given_itemImg		= GetSprite ("GetItems/" + i + "/sp_Item");
				given_itemImg.gameObject.SetActive (true);
				given_itemImg.spriteName	= info.sItemCodeList [i];
				given_itemImg.transform.parent.collider.enabled = true;

				// Declared inside the loop, so each button's closure below keeps its own item
				// rather than the last one.
				gStruct.BaseItemInfo m_MyInventoryInfo = GameDataManager.Instance.BaseItemInfoList.Find (obj => obj.sItemCode == info.sItemCodeList [i]);

				UISprite given_itemBg	 = GetSprite ("GetItems/" + i + "/sp_ItemBg");

				// Code checks come before type checks. An IGB or IBOX code picks slot 1 or 4 even
				// if its type is one of the three listed for slot 3.
				if (m_MyInventoryInfo.sItemCode.Contains ("IGB")) {
					given_itemBg.spriteName = "inven_slot_1";
				} else if (m_MyInventoryInfo.sItemCode.Contains ("IBOX")) {
					given_itemBg.spriteName = "inven_slot_4";
				} else if (m_MyInventoryInfo.sItemType == "USE_ITEM" || m_MyInventoryInfo.sItemType == "BOX_GOLD" || m_MyInventoryInfo.sItemType == "RESET_ATTENDANCE") {
					given_itemBg.spriteName = "inven_slot_3";
				} else {
					given_itemBg.spriteName = "inven_slot_2";
				}

				// Each press flips the shared reward popup. Opening it fills the name and
				// description and moves it to the pressed button's world position. The next press
				// on any reward button hides it.
				given_itemImg.transform.parent.GetComponent<MIButton>().ButtonPressed += ( ( PritaDor.ButtonClickEventArgs arg, object obj ) => {

					m_gGetItemInfo.SetActive(!m_gGetItemInfo.activeSelf);

					if(m_gGetItemInfo.activeSelf) {
						lb_GetItemname.text 		= m_MyInventoryInfo.sItemName;
						lb_GetItemInfo.text 		= m_MyInventoryInfo.sDescription;
						m_gGetItemInfo.transform.position = arg.Button.transform.position;
					}
				});
			}
		} else {
			transform.FindChild ("GetItems").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The handler reads the selection fields when clicked, not when hooked. It therefore uses the
	/// values from the latest start press that opened this panel.
	/// </summary>
	private void NotUseBlockButtonClicked(MIButton btn, GameManager.Elemental ele) {
		btn.ButtonClicked += ((PritaDor.ButtonClickEventArgs arg, object obj) => {
			
			GameDataManager.Instance.RemoveBlock = ele;
			
			NotUseBlockDisable();
			
			StartPlayStage(m_iChoiceStageNumber, m_sBuyingItem, m_sUsingItem, m_iSpendMoney.ToString(), m_iSpendCash.ToString());
			
			arg.Button.ClickFinish();
		});
	}

	/// <summary>
	/// Clears every element toggle and hides the picker, so a later reopening shows no prior
	/// choice.
	/// </summary>
	private void NotUseBlockDisable() {
		bt_Block_SWORD.value				= false;
		bt_Block_ARROW.value				= false;
		bt_Block_SPEAR.value				= false;
		bt_Block_MAGIC.value				= false;
		bt_Block_FIST.value					= false;
		m_gNotUseBlock.SetActive(false);		// 미사용 블럭 비활성
	}

	/// <summary>
	/// Stores the stage number and draws it with digit sprites, sp_Num0 being the units digit. For
	/// 123, firstPos is 3, and sp_Num0..2 show 3, 2 and 1 while sp_Num3 is hidden.
	/// </summary>
	public void SetStageNumber(int num) {

		m_iChoiceStageNumber = num;
		m_gStageNumber = GetGameObject ("Title/StageNumber");
		int firstPos = 1;

		if (m_iChoiceStageNumber >= 1000) {
			firstPos = 4;
		} else if (m_iChoiceStageNumber >= 100) {
			firstPos = 3;
		} else if (m_iChoiceStageNumber >= 10) {
			firstPos = 2;
		}

		for(int i = 0 ; i < 4; i ++) {
			if(firstPos > i) {
				int num2;
				if (i == 0) {
					num2 = m_iChoiceStageNumber % 10;
				} else if (i == 1) {
					num2 = m_iChoiceStageNumber % 100 / 10;
				} else if (i == 2) {
					num2 = m_iChoiceStageNumber % 1000 / 100;
				} else {
					num2 = m_iChoiceStageNumber / 1000;
				}
				GetSprite ("Title/StageNumber/sp_Num" + i).spriteName = "infinite_" + num2;
			} else {
				GetSprite ("Title/StageNumber/sp_Num" + i).gameObject.SetActive(false);
			}
		}
		// Shifts the digit group right by 45 per extra digit. For 123 the x is 45 × 2 = 90.
		m_gStageNumber.transform.localPosition = new Vector3 (45 * (firstPos-1), 115, 0);

		// Only inside the stage scene: registers this form with the stage list, lights one star
		// per rank point (rank 2 activates sp_Star_0 and sp_Star_1) and shows the best score.
		if (GameDataManager.Instance.m_cNowOpenSceneControl != null) {
			m_StageForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Stage) as Form_Stage;
			m_StageForm.m_NowOpenStageForm = this;
			
			gStruct.MyStageRecord stageinfo = m_StageForm.GetStageClearInfo(m_iChoiceStageNumber);
			
			for(int i = 0 ; i < stageinfo.iRank ; i++) {
				GetGameObject ("ClearInfo/sp_Star_" + i).SetActive(true);
			}
			
			GetLabel ("ClearInfo/lb_Score").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem1") + " " + stageinfo.iScore;
		}
	}

	/// <summary>
	/// Walks the active and buff rows. Every toggled child adds its shop code, and costs it only
	/// when SLDatabase's shop table reports a count of zero or less. CASH prices go to cash and any
	/// other money type goes to gold. For example, toggled A (CASH 10, count 0) and B (GOLD 500,
	/// count 2) give "A,B", cash 10 and gold 0.
	/// </summary>
	private void CheckBuyingItem() {
		m_sBuyingItem = string.Empty;
		m_iSpendCash = 0;
		m_iSpendMoney = 0;

		for (int i = 0; i < m_tItems_Active.childCount; ++ i) {
			if(m_tItems_Active.GetChild(i).GetComponent<UIToggle>().value == true) {
				gStruct.ItemInfo tempInfo = m_tItems_Active.GetChild(i).GetComponent<ItemButton> ().MyItemInfo;

				m_sBuyingItem += tempInfo.sShopItemCode + ",";

				if(MonoSingleton<SLDatabase>.Instance.tbShop.GetShopItemCount (tempInfo.sShopItemCode) <= 0) {
					if (tempInfo.sMoneyType == "CASH") {
						m_iSpendCash += tempInfo.itemPrice;
					} else {
						m_iSpendMoney += tempInfo.itemPrice;
					}
				}

			}
		}

		for (int i = 0; i < m_tItems_Buff.childCount; ++ i) {
			if(m_tItems_Buff.GetChild(i).GetComponent<UIToggle>().value == true) {
				gStruct.ItemInfo tempInfo = m_tItems_Buff.GetChild(i).GetComponent<ItemButton> ().MyItemInfo;
				
				m_sBuyingItem += tempInfo.sShopItemCode + ",";
				
				if(MonoSingleton<SLDatabase>.Instance.tbShop.GetShopItemCount (tempInfo.sShopItemCode) <= 0) {
					if (tempInfo.sMoneyType == "CASH") {
						m_iSpendCash += tempInfo.itemPrice;
					} else {
						m_iSpendMoney += tempInfo.itemPrice;
					}
				}				
			}
		}

		// Drops the trailing comma. An empty selection stays empty.
		if (m_sBuyingItem != string.Empty) {
			m_sBuyingItem = m_sBuyingItem.Substring(0, m_sBuyingItem.Length - 1);
		}
	}

	/// <summary>
	/// Collects the inventory item codes of toggled special buttons the same way, with no cost,
	/// since these come from the inventory.
	/// </summary>
	private void CheckUsingItem() {
		
		m_sUsingItem = string.Empty;
		
		for (int i = 0; i < m_tItems_Special.childCount; ++ i) {
			if(m_tItems_Special.GetChild(i).GetComponent<UIToggle>().value == true) {
				gStruct.InventoryInfo tempInfo = m_tItems_Special.GetChild(i).GetComponent<ItemButton> ().MySpecialItemInfo;
				
				m_sUsingItem += tempInfo.sItemCode + ",";
			}
		}
		
		if (m_sUsingItem != string.Empty) {
			m_sUsingItem = m_sUsingItem.Substring(0, m_sUsingItem.Length - 1);
		}
	}

	/// <summary>
	/// Builds the active and buff rows from the game data lists. The special row shows USE_BUFF
	/// inventory entries merged by item code with counts summed, so entries X(2), Y(1), X(3) become
	/// X(5), Y(1).
	/// </summary>
	private void SetAllItemButtons() {

		SetActiveItemButtons (GameDataManager.Instance.IngameItemInfoList, m_tItems_Active);
		SetItemButtons (GameDataManager.Instance.BuffItemInfoList, m_tItems_Buff);

		if(GameDataManager.Instance.InventoryInfoList.Exists (obj => obj.sItemType == "USE_BUFF")) {
			m_gEmptyItem.SetActive(false);

			List<gStruct.InventoryInfo> bList			= GameDataManager.Instance.InventoryInfoList.FindAll (obj => obj.sItemType == "USE_BUFF");
			List<gStruct.InventoryInfo> icount			= new List<gStruct.InventoryInfo>();

			if(bList.Count > 0) {
				for(int i = 0 ; i < bList.Count ; i++) {
					if (icount.Exists ( obj =>  obj.sItemCode == bList[i].sItemCode)) {
						for (int j = 0 ; j < icount.Count ; j++) {
							if(icount[j].sItemCode == bList[i].sItemCode) {
								// Takes the matching entry, adds this entry's count and writes the
								// result back at index j.
								gStruct.InventoryInfo sendInfo		= icount[j];
								sendInfo.iCount				= sendInfo.iCount + bList[i].iCount;
								icount[j]					= sendInfo;
							}
						}
					} else {
						icount.Add(bList[i]);
					}
				}
			}
			SetSpecialItemButtons (icount, m_tItems_Special, true);
		} else {
			m_gEmptyItem.SetActive(true);
		}
	}

	/// <summary>
	/// Lays buttons in one row at y 20, 130 apart, starting at x −130. Indexes 0, 1 and 2 sit at
	/// −130, 0 and 130.
	/// </summary>
	private void SetItemButtons(List<gStruct.ItemInfo> list, Transform parent, bool special = false) {

		for ( int i = 0; i < list.Count; ++ i ) {

			Transform newButton					= ( (GameObject)UnityEngine.Object.Instantiate( m_pfItemButton ) ).transform;
			newButton.parent					= parent;
			newButton.localScale				= Vector3.one;

			newButton.localPosition				= new Vector3(0 + 130 * (float)(i - 1), 20f, 0f);

			newButton.gameObject.name			= m_pfItemButton.name;
			
			newButton.GetComponent<ItemButton>().Init(list[i], this, special);
		}
	}

	private void SetSpecialItemButtons(List<gStruct.InventoryInfo> list, Transform parent, bool special = false) {
		
		for ( int i = 0; i < list.Count; ++ i ) {
			
			Transform newButton					= ( (GameObject)UnityEngine.Object.Instantiate( m_pfItemButton ) ).transform;
			newButton.parent					= parent;
			newButton.localScale				= Vector3.one;
			
			// Three-column grid. Column i % 3 gives x −130, 0 or 130, and each row i / 3 drops 120
			// from y 55. Index 4 lands at (0, −65).
			newButton.localPosition				= new Vector3(0 + 130 * (float)(i % 3 - 1), 55 - 120 * (float)(i / 3), 0f);

			newButton.gameObject.name			= m_pfItemButton.name;
			
			newButton.GetComponent<ItemButton>().Init(list[i], this, special);
		}
	}

	/// <summary>
	/// Forwards unchanged to StartPlayStageFromSL.
	/// </summary>
	public void StartPlayStage( int stagenum, string buyingItems, string useItems, string spendmoney, string spendcash) {

		StartPlayStageFromSL (stagenum, buyingItems, useItems, spendmoney, spendcash);
	}

	public void ActiveItemInfoView(bool state) {
		m_gItemInfoView.SetActive (state);	
	}

	/// <summary>
	/// Fills the per-item popup. Special items show a count followed by a localized word and hide
	/// the currency icon. Others show the price with thousands separators and a gold or diamond
	/// icon. Any other type keeps the previous sprite.
	/// </summary>
	public void SetItemInfoView(string name, string info, int price, string type, float posX, float posY, bool special) {

		lb_InfoName.text = name;
		lb_Infomation.text = info;

		if(special) {
			lb_InfoPrice.text = price + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem2");
			sp_InfoType.gameObject.SetActive(false);
		} else {
			lb_InfoPrice.text = price.ToString("#,##");
			sp_InfoType.gameObject.SetActive(true);
			switch(type) {
			case "CASH" :
				sp_InfoType.spriteName = "lobby_diamond";
				break;
			case "GOLD" :
				sp_InfoType.spriteName = "lobby_gold";
				break;
			}
		}
		
		// The popup sits 300 above the given y. Its pivot sprite tracks the given x at a fixed y
		// of −252.
		m_gItemInfoView.transform.localPosition = new Vector3 (0, posY + 300, 0);
		sp_Pivot.transform.localPosition = new Vector3 (posX, -252, 0);
	}

	/// <summary>
	/// Copies one stage record from JSON into GameDataManager.OpenStageInfo. Numeric fields are
	/// read from .n and truncated to int; unit codes and the script are read from .str.
	/// </summary>
	private void SetStageInfo(JSONObject stageInfo) {
		GameDataManager.Instance.OpenStageInfo.iArea					= (int)stageInfo.GetField ("iArea").n;

		GameDataManager.Instance.OpenStageInfo.iDefaultExp				= (int)stageInfo.GetField ("iDefaultExp").n;
		GameDataManager.Instance.OpenStageInfo.iDefaultGold				= (int)stageInfo.GetField ("iDefaultGold").n;
		GameDataManager.Instance.OpenStageInfo.iDefaultScore			= (int)stageInfo.GetField ("iDefaultScore").n;
		GameDataManager.Instance.OpenStageInfo.iMaxRewardItemCount		= (int)stageInfo.GetField ("iMaxRewardItemCount").n;
		GameDataManager.Instance.OpenStageInfo.iRankScore2				= (int)stageInfo.GetField ("iRankScore2").n;
		GameDataManager.Instance.OpenStageInfo.iRankScore3				= (int)stageInfo.GetField ("iRankScore3").n;		
		GameDataManager.Instance.OpenStageInfo.iMaxRewardItemCount		= (int)stageInfo.GetField ("iMaxRewardItemCount").n;

		GameDataManager.Instance.OpenStageInfo.sScript					= 	 stageInfo.GetField ("sScript").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_A				= 	 stageInfo.GetField ("sUnitNo_A").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_B				= 	 stageInfo.GetField ("sUnitNo_B").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_C				= 	 stageInfo.GetField ("sUnitNo_C").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_D				= 	 stageInfo.GetField ("sUnitNo_D").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_E				= 	 stageInfo.GetField ("sUnitNo_E").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_F				= 	 stageInfo.GetField ("sUnitNo_F").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_G				= 	 stageInfo.GetField ("sUnitNo_G").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_H				= 	 stageInfo.GetField ("sUnitNo_H").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_I				= 	 stageInfo.GetField ("sUnitNo_I").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_J				= 	 stageInfo.GetField ("sUnitNo_J").str;
		GameDataManager.Instance.OpenStageInfo.sUnitNo_Boss				= 	 stageInfo.GetField ("sUnitNo_Boss").str;

		GameDataManager.Instance.OpenStageInfo.iLevel_A					= (int)stageInfo.GetField ("iLevel_A").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_B					= (int)stageInfo.GetField ("iLevel_B").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_C					= (int)stageInfo.GetField ("iLevel_C").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_D					= (int)stageInfo.GetField ("iLevel_D").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_E					= (int)stageInfo.GetField ("iLevel_E").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_F					= (int)stageInfo.GetField ("iLevel_F").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_G					= (int)stageInfo.GetField ("iLevel_G").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_H					= (int)stageInfo.GetField ("iLevel_H").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_I					= (int)stageInfo.GetField ("iLevel_I").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_J					= (int)stageInfo.GetField ("iLevel_J").n;
		GameDataManager.Instance.OpenStageInfo.iLevel_Boss				= (int)stageInfo.GetField ("iLevel_Boss").n;
	}

	/// <summary>
	/// Adjusts the shown gold or cash by price, which is negative to deduct. It strips commas,
	/// adds, and reformats: "1,200" with −200 becomes "1,000". The type is matched
	/// case-insensitively, and other types change nothing.
	/// </summary>
	public void SetCheckItemInfo(string type, int price) {
		switch (type.ToUpper ()) {
		case "GOLD" :
			// "#,##" formats zero as an empty string, hence the explicit "0" branch.
			lb_Gold.text = int.Parse (lb_Gold.text.Replace (",", string.Empty)) + price == 0 ? "0" : (int.Parse (lb_Gold.text.Replace (",", string.Empty)) + price).ToString ("#,##");
			break;
		case "CASH" :
			lb_Cash.text = int.Parse (lb_Cash.text.Replace (",", string.Empty)) + price == 0 ? "0" : (int.Parse (lb_Cash.text.Replace (",", string.Empty)) + price).ToString ("#,##");
			break;
		}
	}

	/// <summary>
	/// Each currency is stored as a string in UserInfo. It is passed through
	/// gFunction.DescriptionMD5 and parsed with int.Parse before display; a zero shows as "0" for
	/// the same format reason.
	/// </summary>
	public void SetInfo() {
		int userCash = int.Parse (gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sCashMoney));
		lb_Cash.text = userCash == 0 ? "0" : userCash.ToString ("#,##");

		int userGold = int.Parse (gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sGameMoney));
		lb_Gold.text = userGold == 0 ? "0" : userGold.ToString ("#,##");

		int userHeart = int.Parse (gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sHeart));
		lb_Heart.text = userHeart == 0 ? "0" : userHeart.ToString ("#,##");
	}

	/// <summary>
	/// Inside the stage scene, the base close runs and the stage list's move buttons and currency
	/// display are restored. Otherwise the form refreshes its own labels and just deactivates, so
	/// it can be shown again.
	/// </summary>
	public override void Close() {

		if (GameDataManager.Instance.m_cNowOpenSceneControl != null) {
						
			base.Close ();

			m_StageForm.SetStageMoveButton(true);
			m_StageForm.SetInfo();

		} else {

			SetInfo();		

			base.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Exposes the block picker so the start handler can open it.
	/// </summary>
	public GameObject NotUseBlock {
		get { return m_gNotUseBlock; }
	}

	/// <summary>
	/// Restores normal time scale and sends the stage number, item strings and spend amounts to the
	/// stage table. It then records the selection and flags in GameDataManager, remembers the stage
	/// per user, and finally switches to the game scene.
	/// </summary>
	public void StartPlayStageFromSL( int stagenum, string buyingItems, string useItems, string spendmoney, string spendcash) {

		Time.timeScale = 1f;
		
		Dictionary<string, string> sendDictionaryInfo = new Dictionary<string, string> ();

		sendDictionaryInfo.Add ("stageNum", stagenum.ToString ());
		sendDictionaryInfo.Add ("buyingItems", buyingItems);
		sendDictionaryInfo.Add ("useItems", useItems);
		sendDictionaryInfo.Add ("spendGold", spendmoney);
		sendDictionaryInfo.Add ("spendCash", spendcash);

		SLDatabase.Instance.tbStage.SetStageInfo (sendDictionaryInfo);

		GameDataManager.Instance.GameID					= "YOUR_GAME_ID";
		
		GameDataManager.Instance.StageItemBuyInfo		= buyingItems;
		GameDataManager.Instance.StageItemUseInfo		= useItems;
		
		GameDataManager.Instance.m_bStartedGame			= true;

		// Marks an attempt at the last open stage only when the stage list form exists to report
		// it.
		if(m_StageForm != null && GameDataManager.Instance.m_cNowOpenSceneControl != null) {
			if(stagenum == m_StageForm.GetLastOpenStage()) {
				GameDataManager.Instance.m_bTryLastStage		= true;
			}
		}

		GameDataManager.Instance.m_iLastStageNumber		= stagenum;
		// Stores the stage number minus one under the user ID plus "_LastStageNumber", so stage 12
		// saves 11.
		PlayerPrefs.SetInt(GameDataManager.Instance.UserInfo.sUserID + "_LastStageNumber", GameDataManager.Instance.m_iLastStageNumber - 1);

		gFunction.ChangeScene( Loading.LoadScene.GAME );
	}

	/// <summary>
	/// If tutorial 102 reports true, nothing else runs. Otherwise, on stage 4 only, tutorial 2 is
	/// checked.
	/// </summary>
	private void CheckStageItemTutorial() {
		if (gFunction.CheckTutorial(102, -1, -1) == true) {
			return;
		}

		if (m_iChoiceStageNumber == 4) {
			gFunction.CheckTutorial (2, -1, -1);
		}
	}

	/// <summary>
	/// Overload that uses the stage number already stored by SetStageNumber.
	/// </summary>
	public void StartPlayStage( string buyingItems, string useItems, string spendmoney, string spendcash) {
		StartPlayStage (m_iChoiceStageNumber, buyingItems, useItems, spendmoney, spendcash);
	}

	/// <summary>
	/// Same single-row layout as SetItemButtons, but always non-special. It also calls
	/// SetChecker(false) on every button it creates.
	/// </summary>
	private void SetActiveItemButtons(List<gStruct.ItemInfo> list, Transform parent) {
		
		for ( int i = 0; i < list.Count; ++ i ) {
			
			Transform newButton						= ( (GameObject)UnityEngine.Object.Instantiate( m_pfItemButton ) ).transform;
			newButton.parent						= parent;
			newButton.localScale					= Vector3.one;
			
			newButton.localPosition					= new Vector3(0 + 130 * (float)(i - 1), 20f, 0f);
			
			newButton.gameObject.name				= m_pfItemButton.name;
			
			newButton.GetComponent<ItemButton>().Init(list[i], this, false);
			newButton.GetComponent<ItemButton>().SetChecker(false);
		}
	}

}
