/*
 * An NGUI inventory window lists the player's items in a pooled scroll grid, shows details for the
 * picked item, and sells or uses items through the SLDatabase inventory and attendance tables.
 * Start decodes the open slot count, derives how many cells to show, wires the buttons and fills
 * the first cells; the Check coroutine then activates and recycles pooled cells as the scroll view
 * moves. Grid cells call SetItemInfo, which stores the selection that the sell and use handlers
 * read. Each successful sell or use calls RefreshInventory, which stops Check, rebuilds the
 * visible cells from index 0 and starts Check again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gStruct;
using PritaDor;
using System;

public class Form_Inventory : Form_Base
{
	//아이템
	public GameObject m_pf_Grid_Item;
	/// <summary>
	/// Parent of the pooled grid cells; its local y position decides which cell indexes are active.
	/// </summary>
	private Transform m_tScrollView;
	//정보(선택할 경우)
	private GameObject m_gInfoBoxItem;
	private GameObject m_gInfoBox;
	private GameObject m_gSellBox;
	/// <summary>
	/// Points at GameDataManager's inventory list; a cell's index is also its index into this list.
	/// </summary>
	private List<InventoryInfo> m_InvenList;
	private UILabel lb_Info;
	private UILabel lb_Name;
	private UILabel lb_Count;
	private UILabel lb_SellCount;
	private UILabel lb_SellMoney;
	private UILabel lb_InvenCount;
	private UILabel lb_Type;
	private UISprite sp_Item;
	private UISprite sp_ItemBg;
	private UISprite sp_NameBg;
	//버튼
	private MIButton bt_Close;
	private MIButton bt_Sell;
	private MIButton bt_Use;
	private MIButton bt_SellCheck ;
	private MIButton bt_SellCancel ;
	private MIButton bt_Plus ;
	private MIButton bt_Minus ;
	private MIButton bt_Max;
	private MIButton bt_SellAll;
	private MIButton bt_Recipe;
	//초기화
	private int m_iGridHeight = 110;
	private int m_iGridWidth = 120;
	private int m_ifirstCellPosY = 175;
	private int m_ifirstCellPosX = -240;
	//한줄에 배치될 그리드 개수
	private int m_iWidth = 5;
	//세로줄 8줄 출력
	private int m_iMaxLine = 8;
	//저장될 데이터
	private InventoryInfo m_NowChoiceInfo;
	/// <summary>
	/// Cell whose selection sprite is on; cleared by RefreshInventory.
	/// </summary>
	private Grid_Item m_NowChoiceGrid;
	private int m_iSellCount;
	/// <summary>
	/// Number of cells the grid can show: the larger of open slots and item count, plus one for the
	/// extend cell while extension is possible.
	/// </summary>
	private int m_iTotalViewCount;
	/// <summary>
	/// Open slot count, decoded from UserInfo.sInvenSlotCount with gFunction.DescriptionMD5.
	/// </summary>
	private int m_iTotalOpenCount;
	/// <summary>
	/// True while open slots are below MAX_INVENTORYSLOT_COUNT; the last cell then becomes the
	/// extend cell.
	/// </summary>
	private bool m_bExtendState;
	/// <summary>
	/// Read only through bFristChoice, which flips it to true on first read.
	/// </summary>
	private bool m_bFirstChoice;
	LanguageManager lan;
	/// <summary>
	/// One past the highest cell index placed while scrolling down; it also moves down when cells
	/// are added upward.
	/// </summary>
	private int m_GridIndex;
	/// <summary>
	/// Number of cells currently active, kept at or below m_iMaxLine * m_iWidth (40).
	/// </summary>
	private int m_ActiveIndex;

	/// <summary>
	/// Start must run before any click: it fills the labels, counts and button handlers that every
	/// later method uses.
	/// </summary>
	public void Start()
	{
		StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn); 
		lan = GameDataManager.Instance.m_LanguageControl;
		GetLabel("lb_Title").text = lan.XMLGetText("Form_Inventory2");
		GetLabel("InfoBox/bt_Sell/Label").text = lan.XMLGetText("buttonSell");
		GetLabel("InfoBox/bt_Use/Label").text = lan.XMLGetText("buttonUse");
		GetLabel("bt_SellAll/Label").text = lan.XMLGetText("Form_Inventory3");
		GetLabel("SellBox/bt_SellCancel/Label").text = lan.XMLGetText("buttonCancel");
		GetLabel("SellBox/bt_SellCheck/Label").text = lan.XMLGetText("buttonOk");
		GetLabel("SellBox/lb_CountName").text = lan.XMLGetText("Amount");

		m_iSellCount = 0;
		// Example: 30 open slots, 32 items and a maximum of 100 give 33 view cells: indexes 30 and
		// 31 hold overflow items and index 32 is the extend cell.
		m_iTotalOpenCount = int.Parse( gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount));

		//한번이라도 인벤토리에서 해당 물건을 지웠을 경우를 대비한 조치
		if (m_iTotalOpenCount < GameDataManager.Instance.InventoryInfoList.Count)
		{
			m_iTotalViewCount = GameDataManager.Instance.InventoryInfoList.Count;
		}
		else
		{
			m_iTotalViewCount =  m_iTotalOpenCount;
		}

		if (m_iTotalOpenCount >= int.Parse( GameDataManager.Instance.GameConfig.MAX_INVENTORYSLOT_COUNT))
		{
			m_bExtendState = false;
		}
		else
		{
			m_iTotalViewCount = m_iTotalViewCount + 1;
			m_bExtendState = true;
		}

		// 스크롤 사용할라면..
		m_tScrollView = GetGameObject("ScrollView").transform;
		// SetSubPanelDepth is given the scroll view object and 1.
		SetSubPanelDepth(m_tScrollView.gameObject,1);

		//부모
		m_gInfoBoxItem = GetGameObject ("Item");
		m_gInfoBox = GetGameObject ("InfoBox");
		m_gSellBox = GetGameObject ("SellBox");
		//자식
		sp_Item = GetSprite ("Item/sp_Item");
		sp_ItemBg = GetSprite ("Item/sp_ItemBg");
		sp_NameBg = GetSprite ("InfoBox/sp_NameBg");
		lb_Info = GetLabel ("InfoBox/lb_Info");
		lb_Name = GetLabel ("InfoBox/lb_Name");
		lb_Count = GetLabel ("Item/lb_Count");
		lb_InvenCount = GetLabel ("lb_Count");
		lb_SellCount = GetLabel ("SellBox/lb_Count");
		lb_SellMoney = GetLabel ("SellBox/Money/Label");
		lb_Type = GetLabel ("InfoBox/lb_Type");
		int count = GameDataManager.Instance.InventoryInfoList.Count;
		// The [ff6666]...[-] NGUI color tags turn the item count red once it reaches the open slot
		// count.
		lb_InvenCount.text = count >= m_iTotalOpenCount ? "[ff6666]" + count + "[-] / " + m_iTotalOpenCount : count + " / " + m_iTotalOpenCount;
		ActiveItemInfo (false);

		// InitButtons runs before InitGrid, so each button handler exists before the first cells
		// can be clicked.
		InitButtons();
		InitGrid();

		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_25, false);
	}

	/// <summary>
	/// 버튼 초기화
	/// </summary>
	private void InitButtons()
	{
		bt_Close = GetButton ("bt_Close");
		bt_SellAll = GetButton ("bt_SellAll");
		//게임 정보부에있는 버튼들
		bt_Sell = GetButton ("InfoBox/bt_Sell");
		bt_Use = GetButton ("InfoBox/bt_Use");
		//자진해서 판매버튼을 누룰때 사용되는 버튼들.
		bt_SellCheck  = GetButton ("SellBox/bt_SellCheck");
		bt_SellCancel = GetButton ("SellBox/bt_SellCancel");
		bt_Plus  = GetButton ("SellBox/bt_Plus");
		bt_Minus = GetButton ("SellBox/bt_Minus");
		bt_Max = GetButton ("SellBox/bt_Max");

		bt_Close.ButtonClicked += CloseButtonClicked;
		//판매 버튼을 누룰 시.
		bt_Sell.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{	
			// Opening the sell box always starts the amount at 1.
			m_gInfoBox.gameObject.SetActive(false);
			m_gSellBox.gameObject.SetActive(true);
			m_iSellCount = 1;
			SetPrice();
			arg.Button.ClickFinish ();
		};
		//수량 증가 버튼을 누룰 시.
		bt_Plus.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{	
			// The amount can't rise past the selected stack's iCount.
			if(m_iSellCount < m_NowChoiceInfo.iCount)
			{
				m_iSellCount += 1;
				SetPrice();
			}
			arg.Button.m_bDelayFlag = false;
			arg.Button.ClickFinish ();
		};
		//수량 감소 버튼을 누룰 시.
		bt_Minus.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{	
			// The amount can't drop below 1.
			if(m_iSellCount > 1)
			{
				m_iSellCount -= 1;
				SetPrice();
			}

			arg.Button.m_bDelayFlag = false;
			arg.Button.ClickFinish ();
		};
		//최대 수량 버튼을 누룰 시.
		bt_Max.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{	
			m_iSellCount = m_NowChoiceInfo.iCount;
			SetPrice();
			arg.Button.ClickFinish ();
		};

		//판매 확인 버튼을 누룰 시.
		bt_SellCheck.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{	
			SellItem();
			arg.Button.ClickFinish ();
		};

		//판매 취소 버튼을 누룰 시.
		bt_SellCancel.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{	
			// Cancel goes back to the info box and clears the shown amount and price.
			m_gInfoBox.gameObject.SetActive(true);
			m_gSellBox.gameObject.SetActive(false);
			lb_SellCount.text = "0";
			lb_SellMoney.text = "0";
			m_iSellCount = 0;
			arg.Button.ClickFinish ();
		};
		//사용 버튼을 누룰시.
		bt_Use.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{			
			UseItem();
			arg.Button.ClickFinish ();
		};

		//일괄 판매 버튼을 누룰 시
		bt_SellAll.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
		{			
			SellUselessItem();
			arg.Button.ClickFinish();
		};
	}

	/// <summary>
	/// 판매 수량과 금액 표시
	/// </summary>
	private void SetPrice()
	{
		lb_SellCount.text = m_iSellCount.ToString();
		// Example: 3 items at 1500 each give 4500, shown as "4,500".
		var totalPrice = m_iSellCount * m_NowChoiceInfo.itemPrice;
		// The "#,##" format gives an empty string for 0, so a zero total is printed without it.
		if (totalPrice == 0)
		{
			lb_SellMoney.text = totalPrice.ToString();
		}
		else
		{
			lb_SellMoney.text = totalPrice.ToString("#,##");
		}
	}

	/// <summary>
	/// 그리드 초기화
	/// </summary>
	private void InitGrid()
	{
		// Both counters start at 0, so the first AddGridCell places index 0.
		m_GridIndex = 0;
		m_ActiveIndex = 0;

		//탭을 들어올 때마다 리프레쉬가 되도록
		m_InvenList = GameDataManager.Instance.InventoryInfoList;

		//그리드 오브젝트 미리 생성
		for (int i = 0; i < 50; i++)
		{
			// Builds a pool of 50 inactive cells; AddGridCell reuses them through GetUnusedGrid
			// and never creates new ones.
			Transform newGrid = ((GameObject)Instantiate(m_pf_Grid_Item)).transform;
			newGrid.parent = m_tScrollView;
			newGrid.transform.localScale = Vector3.one;
			newGrid.transform.localPosition = new Vector3 (0f, 0f, 0f);
			newGrid.name = m_pf_Grid_Item.name;
			newGrid.gameObject.SetActive (false);
		}

		// Repeats the slot and view-count calculation from Start.
		m_iTotalOpenCount = int.Parse( gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount));

		//한번이라도 인벤토리에서 해당 물건을 지웠을 경우를 대비한 조치
		if (m_iTotalOpenCount < GameDataManager.Instance.InventoryInfoList.Count)
		{
			m_iTotalViewCount = GameDataManager.Instance.InventoryInfoList.Count;
		}
		else
		{
			m_iTotalViewCount =  m_iTotalOpenCount;
		}

		if (m_iTotalOpenCount >= int.Parse( GameDataManager.Instance.GameConfig.MAX_INVENTORYSLOT_COUNT))
		{
			m_bExtendState = false;
		}
		else
		{
			m_iTotalViewCount = m_iTotalViewCount + 1;
			m_bExtendState = true;
		}

		// Twenty cells are placed at once, or every view cell when the list has fewer than 6
		// items; Check adds the rest.
		int maxLoopCount = 20;
		if( m_InvenList.Count < 6 )
		{
			maxLoopCount = m_iTotalViewCount;
		}

		for( int i = 0; i < maxLoopCount;  i++ )
		{
			AddGridCell(true);
		}

		// Check is started by its string name, because StopCoroutine("Check") in RefreshInventory
		// can only stop a coroutine started by name.
		StartCoroutine ("Check");
	}

	//그리드 클릭시. 아이템 정보 페이지 활성화.
	public void SetItemInfo(InventoryInfo info,Grid_Item item)
	{
		//이전 그리드 초기화.
		if (m_NowChoiceGrid != null)
		{
			m_NowChoiceGrid.ChoiceSprice.gameObject.SetActive(false);
		}

		ActiveItemInfo (true);

		// Sell, use and the amount limits all read this stored info until the next selection or a
		// refresh.
		m_NowChoiceInfo = info;
		m_NowChoiceGrid = item;
		item.ChoiceSprice.gameObject.SetActive (true);
		lb_Count.text = info.iCount.ToString ();
		lb_Name.text = info.sItemName;
		// "@N" in the description becomes a CR LF line break.
		lb_Info.text = info.sDescription.Replace("@N", "\r\n");
		sp_Item.spriteName = info.sItemCode;
		// The tests run in order, so a code containing "IGB" gets the first background and type
		// text even if it also fits a later case.
		if (info.sItemCode.Contains ("IGB"))
		{
			sp_ItemBg.spriteName = "inven_slot_1";
			lb_Type.text = lan.XMLGetText("Form_Inventory9");
		}
		else if(info.sItemCode.Contains ("IBOX"))
		{
			sp_ItemBg.spriteName = "inven_slot_4";
			lb_Type.text = lan.XMLGetText("Form_Inventory10");
		}
		else if(info.sItemType == "USE_ITEM" || info.sItemType == "BOX_GOLD" || info.sItemType == "RESET_ATTENDANCE")
		{
			sp_ItemBg.spriteName = "inven_slot_3";
			lb_Type.text = lan.XMLGetText("Form_Inventory11");
		}
		else
		{
			//개별 재료(슬롯강화석, 진화석 )
			sp_ItemBg.spriteName = "inven_slot_2";
			
			if (info.sItemCode.Contains ("IPIECE"))
			{
				lb_Type.text = lan.XMLGetText("Form_Inventory12");
			}
			else if(info.sItemCode.Contains("IMTL02"))
			{
				lb_Type.text = lan.XMLGetText("Form_Inventory13");
			}
			else
			{
				lb_Type.text = lan.XMLGetText("Form_Inventory14");
			}
		}
				
		// Only box codes and the three usable item types show the Use button.
		if (info.sItemCode.Contains ("IBOX")  || info.sItemType == "USE_ITEM" || info.sItemType == "BOX_GOLD" || info.sItemType == "RESET_ATTENDANCE")
		{
			bt_Use.gameObject.SetActive(true);
		}
		else
		{
			bt_Use.gameObject.SetActive(false);
		}
	}

	//정보창 비활성화
	public void ActiveItemInfo(bool state)
	{		
		m_gInfoBoxItem.SetActive(state);
		m_gInfoBox.SetActive(state);
		// The sell box is hidden whether the info panel opens or closes.
		m_gSellBox.SetActive (false);
	}
	
	/// <summary>
	/// Rebuilds the grid after the inventory changes. Check is stopped first so it can't add cells
	/// while every cell is being reset.
	/// </summary>
	public void RefreshInventory()
	{
		//현재 활성화된 그리드 모두 비활성화, 필요한 정보만 표시 되도록.
		StopCoroutine ("Check");
		
		m_iTotalOpenCount = int.Parse( gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount));

		//한번이라도 인벤토리에서 해당 물건을 지웠을 경우를 대비한 조치
		if (m_iTotalOpenCount < GameDataManager.Instance.InventoryInfoList.Count)
		{
			m_iTotalViewCount = GameDataManager.Instance.InventoryInfoList.Count;
		}
		else
		{
			m_iTotalViewCount =  m_iTotalOpenCount;
		}

		if (m_iTotalOpenCount >= int.Parse( GameDataManager.Instance.GameConfig.MAX_INVENTORYSLOT_COUNT))
		{
			m_bExtendState = false;
		}
		else
		{
			m_iTotalViewCount = m_iTotalViewCount + 1;
			m_bExtendState = true;
		}

		// Every cell is deactivated, so GetUnusedGrid can hand them out again and no old cell
		// keeps an index name that FindChild would match.
		for (int i = 0; i < m_tScrollView.childCount; i++)
		{
			GameObject go = m_tScrollView.GetChild(i).gameObject;
			if (go.activeSelf)
			{
				go.SetActive(false);
			}
		}

		int count = GameDataManager.Instance.InventoryInfoList.Count;
		lb_InvenCount.text = count >= m_iTotalOpenCount ? "[ff6666]" + count + "[-] / " + m_iTotalOpenCount : count + " / " + m_iTotalOpenCount;
		m_gInfoBox.SetActive (false);
		m_gInfoBoxItem.SetActive (false);
		m_gSellBox.SetActive (false);

		if (m_NowChoiceGrid != null)
		{
			m_NowChoiceGrid.ChoiceSprice.gameObject.SetActive(false);
			m_NowChoiceGrid = null;
		}

		// 각 그리드 아이템 초기화
		m_GridIndex = 0;
		m_ActiveIndex = 0;

		// Adds cells only while the scroll position is past the threshold for the next index and
		// the index is below the view count. The loop runs at most 100 times.
		for( int i = 0; i < 100;  i++ )
		{
			// The threshold is 22 units per cell (110 / 5 in integer math, so one row is 110)
			// minus 880 for 8 rows. At index 40 it is 0, so a view at y 0 stops after 40 cells.
			if( m_tScrollView.localPosition.y > m_iGridHeight / m_iWidth * m_GridIndex - m_iGridHeight * m_iMaxLine)
			{
				if( m_GridIndex < m_iTotalViewCount)
				{
					AddGridCell(true);
				}
				else
				{
					break;
				}
			}
		}

		// Restarting Check lets scrolling keep filling the grid from the rebuilt state.
		StartCoroutine ("Check");
	}

	public InventoryInfo NowChoiceInfo
	{
		get{return m_NowChoiceInfo;}
	}

	/// <summary>
	/// 아이템 판매
	/// </summary>
	private void SellItem()
	{
		// Sells m_iSellCount units of the selected item.
		SellItemFromSL();
	}

	/// <summary>
	/// 아이템 사용
	/// </summary>
	private void UseItem()
	{
		// dicContents is created and not read afterward.
		Dictionary<string,string> dicContents = new Dictionary<string, string>();

		// 특수 능력치 아이템의 경우 이벤트 레벨업 유닛이 필요
		if(CheckEventLevelUpItem(m_NowChoiceInfo.sItemCode))
		{
			// The five event level-up items ask for confirmation first; the unit check and
			// level-up run only after OK.
			Form_MessageBox msg = MIPopup.Show_MessageBox(lan.XMLGetText("Form_Inventory8"), "Notice", true);
			msg.Button_OK.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
			{
				if(CheckEventLevelUpUnit(m_NowChoiceInfo.sItemCode))
				{
					UseLevelUpUnitFromSL();
				}

				arg.Button.ClickFinish();
			};
		}
		else if(m_NowChoiceInfo.sItemCode != "IUSE0009")
		{
			//보물함1,2 인 경우 슬롯 오버플로우
			if(m_NowChoiceInfo.sItemCode == "IBOX0011" || m_NowChoiceInfo.sItemCode == "IBOX1001")
			{
				// For the two listed box codes, the use is dropped when
				// gFunction.CheckInvenOverflow returns false.
				if(gFunction.CheckInvenOverflow() == false)
				{
					return;
				}
			}

			UseOtherItemFromSL();
		}
		else
		{
			// Any other code goes straight to UseOtherItemFromSL; IUSE0009 instead asks for
			// confirmation, then resets attendance.
			Form_MessageBox msg = MIPopup.Show_MessageBox(lan.XMLGetText("Form_Inventory1"), "Notice", true);
			msg.Button_OK.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
			{
				ResetAttendanceFromSL();
				arg.Button.ClickFinish();
			};
		}
	}

	/// <summary>
	/// 쓸모없는 아이템 판매
	/// </summary>
	private void SellUselessItem()
	{
		// After OK, the bulk sale runs only when some item code contains "IGB"; otherwise the
		// confirmation closes with no sale.
		Form_MessageBox msg = MIPopup.Show_MessageBox(lan.XMLGetText("Form_Inventory6"), "Notice", true);
		msg.Button_OK.ButtonClicked += (ButtonClickEventArgs ar, object ob) =>
		{
			//인벤에 이펙트 재료석이 하나도 없면 패스
			if(GameDataManager.Instance.InventoryInfoList.Exists( ob1 => ob1.sItemCode.Contains("IGB")))
			{
				SellUselessItemFromSL();
			}

			ar.Button.ClickFinish();
		};
	}


	/// <summary>
	/// 이벤트 레벨업 아이템인지 체크하는 거
	/// </summary>
	private bool CheckEventLevelUpItem(string code)
	{
		// Tests the selected item's code, not the code parameter, against the five event level-up
		// codes.
		if(m_NowChoiceInfo.sItemCode == "IUSE0011" || m_NowChoiceInfo.sItemCode == "IUSE0012" || m_NowChoiceInfo.sItemCode == "IUSE0013" ||
		   m_NowChoiceInfo.sItemCode == "IUSE0014" || m_NowChoiceInfo.sItemCode == "IUSE0015")
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 이벤트 레벨업 유닛을 사용할 수 있는지 체크하는 거
	/// </summary>
	/// <returns><c>true</c>, if event level up unit was checked, <c>false</c> otherwise.</returns>
	/// <param name="code">Code.</param>
	private bool CheckEventLevelUpUnit(string code)
	{
		// Maps each level-up code to a slot type; any other code leaves Type empty.
		string Type = string.Empty;

		switch (code) {
		case "IUSE0011":
			Type = "SWORD";
			break;
		case "IUSE0012":
			Type = "HAMMER";
			break;
		case "IUSE0013":
			Type = "BOW";
			break;
		case "IUSE0014":
			Type = "SPEAR";
			break;
		case "IUSE0015":
			Type = "MAGIC";
			break;
		}

		// The item applies to the unit in the slot whose type matches.
		SlotInfo info = GameDataManager.Instance.SlotInfoList.Find (obj => obj.sSlotType == Type);

		// An iUnitID of 0 means that slot has no unit, so a notice is shown and the use is
		// refused.
		if (info.iUnitID == 0) 
		{
			MIPopup.Show_MessageBox(lan.XMLGetText("Form_Inventory4"), "Notice");
			return false;
		}

		gStruct.HaveUnitInfo unitInfo = GameDataManager.Instance.HaveUnitInfoList.Find (obj => obj.ID == info.iUnitID);

		// Units at level 20 or above are refused with a notice.
		if (unitInfo.iUnitLevel >= 20) 
		{
			MIPopup.Show_MessageBox(lan.XMLGetText("Form_Inventory5"), "Notice");
			return false;
		}

		return true;
	}

	/// <summary>
	/// 사용하지 않는 그리드 반환
	/// </summary>
	private Transform GetUnusedGrid ()
	{
		// Returns the first inactive child, or null when all 50 pooled cells are active.
		for (int i = 0; i < m_tScrollView.childCount; i++)
		{
			if (m_tScrollView.GetChild(i).gameObject.activeSelf != true)
			{
				return m_tScrollView.GetChild (i);
			}
		}
		return null;
	}

	/// <summary>
	/// Scroll view automatically updates itself and fills entries into the cells
	/// as you scroll the area up or down.
	/// </summary>
	IEnumerator Check ()
	{
		// Runs until stopped, checking the scroll position each pass; RefreshInventory stops and
		// restarts it.
		while (true)
		{
			// Makes up to five add or remove steps per pass, so a fast scroll catches up over
			// several frames.
			for( int i = 0; i< 5; i++)
			{
				// Scrolled down past the next index's threshold: place the next cell below, unless
				// all view cells are placed.
				if (m_tScrollView.localPosition.y > m_iGridHeight / m_iWidth * m_GridIndex - m_iGridHeight * m_iMaxLine)
				{
					if( m_GridIndex < m_iTotalViewCount)
					{
						AddGridCell(true);
					}
					else{
						break;
					}
				}
				
				// Scrolled back above the previous index's threshold: place a cell at the top, as
				// long as a row above the window exists (m_GridIndex - 41 >= 0).
				if (m_tScrollView.localPosition.y < m_iGridHeight / m_iWidth * (m_GridIndex - 1) - m_iGridHeight * m_iMaxLine)
				{	
					if( m_GridIndex - m_iMaxLine * m_iWidth - 1  >= 0)
					{
						AddGridCell(false);
					}
					else{
						break;
					}
				}
			}
			// WaitForSeconds can't resume in the same frame, so this waits about one frame.
			yield return new WaitForSeconds(0.001f);
		}
	}

	/// <summary>
	/// Activates a pooled cell. Moving down, it fills m_GridIndex and deactivates the cell 41
	/// indexes back; moving up, it fills the cell above the window and deactivates the bottom one.
	/// Either way at most 40 cells stay active.
	/// </summary>
	private void AddGridCell(bool DownMove = true)
	{
		// Callers must keep active cells at or below 50, or this returns null.
		Transform newGrid = GetUnusedGrid ();
		if (DownMove)
		{
			SetGridChild(newGrid,m_GridIndex);
			m_GridIndex++;
			m_ActiveIndex++;

			//최대줄까지만 출력될 수 있도록,
			if(m_ActiveIndex > m_iMaxLine * m_iWidth)
			{
				// Example: after placing index 40, m_GridIndex is 41 and m_ActiveIndex 41, so cell
				// "0" is hidden and the active count goes back to 40.
				m_tScrollView.FindChild( (m_GridIndex - m_iMaxLine * m_iWidth - 1).ToString()).gameObject.SetActive(false);
				m_ActiveIndex --;
			}
		}
		else
		{
			// The index just above the current 40-cell window.
			int index = m_GridIndex - m_iMaxLine * m_iWidth - 1;
			SetGridChild(newGrid,index);
			m_GridIndex --;
			m_ActiveIndex++;
			
			//최대줄까지만 출력될 수 있도록,
			if(m_ActiveIndex > m_iMaxLine * m_iWidth)
			{
				// After the decrement, m_GridIndex names the bottom cell of the window, which is
				// hidden.
				m_tScrollView.FindChild( m_GridIndex.ToString()).gameObject.SetActive(false);
				m_ActiveIndex --;
			}
		}
	}

	/// <summary>
	/// Names the cell by its index (AddGridCell looks cells up by that name), puts it in its row
	/// and column, and picks its state by index range.
	/// </summary>
	private void SetGridChild(Transform ts , int index)
	{
		ts.gameObject.SetActive(true);
		ts.gameObject.name = index.ToString();
		// Example: index 7 has column 2 and row 1, so it sits at (0, 65).
		ts.localPosition = new Vector3 (m_ifirstCellPosX + (index) % m_iWidth * m_iGridWidth, m_ifirstCellPosY - (((int)((index)/ m_iWidth)) * m_iGridHeight), 0f);
		
		// The last view cell becomes the extend button while extension is possible.
		if (m_bExtendState && index >= m_iTotalViewCount-1)	//확장버튼 노출되었을때
		{
			ts.GetComponent<Grid_Item>().Init(Grid_Item.InvenState.EXTEND ,new InventoryInfo(), this);

		}
		else if(index >= m_iTotalOpenCount)
		{
			// Indexes past the open slots but inside the item list show the item as overflow.
			ts.GetComponent<Grid_Item>().Init(Grid_Item.InvenState.OVERFLOW,m_InvenList[index], this);	
		}
		else if (index >= GameDataManager.Instance.InventoryInfoList.Count)
		{
			// Open slots beyond the item list are empty cells.
			ts.GetComponent<Grid_Item>().Init(Grid_Item.InvenState.NOTUSE,new InventoryInfo(), this);
		}
		else
		{
			// The last argument is true only for the first cell placed at index 0 during the
			// form's life. && skips the bFristChoice read for other cells.
			ts.GetComponent<Grid_Item>().Init(Grid_Item.InvenState.USE ,m_InvenList[index], this , m_GridIndex == 0 && !bFristChoice);
        }
	}

	/// <summary>
	/// 인벤토리폼 닫기
	/// </summary>
	public override void Close()
	{
		// The handler restores the lobby's main buttons once the form has closed; it assumes the
		// current scene is a LobbySceneControl.
		this.FormClosed += delegate(string str, object obj) 
		{				
			LobbySceneControl scene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl; 
			scene.MainFormInstance.SetMainButtons(true, true);
		};
		base.Close ();
	}

	public Grid_Item NowChoiceGrid
	{
		get{return m_NowChoiceGrid;}
	}
	
	/// <summary>
	/// Item is Selled From Selled Box
	/// </summary>
	void SellItemFromSL ()
	{
		//재료 판매
		bool ret = MonoSingleton<SLDatabase>.Instance.tbInventory.SellItem(m_NowChoiceInfo.sItemCode, m_iSellCount);
		// The amount is kept only if the database sale succeeds; then the main info is reloaded, a
		// sound plays and the grid is rebuilt.
		if(ret)
		{
			MonoSingleton<SLDatabase>.Instance.SetMainInfo ();

			//사운드
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_4, false);
			//인벤토리 리프레쉬
			RefreshInventory ();
		}
	}

	/// <summary>
	/// Useless Item Selled From Selled Box
	/// </summary>
	void SellUselessItemFromSL ()
	{
		int price = 0, count = 0;
		// price and count are filled by the database call; only count goes into the message.
		bool ret = MonoSingleton<SLDatabase>.Instance.tbInventory.SellUselessItem (ref price, ref count);
		if(ret)
		{
			// The scroll is reset before RefreshInventory, whose thresholds are computed from the
			// scroll position.
			UIScrollView scroll = m_tScrollView.GetComponent<UIScrollView>();
			scroll.ResetPosition();

			MonoSingleton<SLDatabase>.Instance.SetMainInfo ();
			// "@@" in the localized text is replaced by the number of items sold.
			string str = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Inventory15").Replace("@@",  count.ToString());
			MIPopup.Show_MessageBox(str, "Notice");

			//인벤토리 리프레쉬
			RefreshInventory ();
		}
	}

	/// <summary>
	/// Levels up unit with using event level up item
	/// </summary>
	void UseLevelUpUnitFromSL ()
	{
		// 해당 유닛 레벨업
		bool ret = MonoSingleton<SLDatabase>.Instance.tbInventory.UseLevelUpUnit (m_NowChoiceInfo.sItemCode);
		// The success notice and refresh happen only when the database level-up succeeds.
		if(ret)
		{
			MIPopup.Show_MessageBox(lan.XMLGetText("Form_Inventory7"), "Notice");

			//인벤토리 리프레쉬
			RefreshInventory ();
		}
	}

	/// <summary>
	/// Uses the other item.
	/// </summary>
	void UseOtherItemFromSL ()
	{
		int rewardCount = 0;
		string itemCode = null;
		string rewardType = null;
		// The database call returns the reward code, type and count by ref; they are read only
		// when it succeeds.
		bool ret = MonoSingleton<SLDatabase>.Instance.tbInventory.UseOtherItem (m_NowChoiceInfo.sItemCode, ref itemCode, ref rewardType, ref rewardCount);
		if(ret)
		{
			// The reward is shown in the OpenBox form, the grid is rebuilt, and then SetMainInfo
			// reloads the totals.
			Form_OpenBox Form_Open = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.OpenBox,false,true) as Form_OpenBox;
			Form_Open.Init (itemCode, rewardCount, rewardType, false, m_NowChoiceInfo.sItemCode);
			
			//인벤토리 리프레쉬
			RefreshInventory ();

			// 재정산된 정보를 다시 업데이트 함.
			MonoSingleton<SLDatabase>.Instance.SetMainInfo ();
		}
	}

	/// <summary>
	/// Resets the attendance.
	/// </summary>
	void ResetAttendanceFromSL()
	{
		// Nothing changes unless the attendance reset succeeds.
		bool ret = MonoSingleton<SLDatabase>.Instance.tbAttendance.ResetAttendance ();
		if(ret)
		{
			// Clears Form_Attendance.m_bFirstOpen before the attendance form is opened again.
			Form_Attendance.m_bFirstOpen = false;
			GameDataManager.Instance.m_cNowOpenSceneControl.ActiveWhiteEffect(0f, false);
			GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Attendance, false, true);
			(GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).CheckMessage (null);
			
			// One unit of the item is consumed only after the reset and the new form have opened.
			MonoSingleton<SLDatabase>.Instance.tbInventory.UseForItem (m_NowChoiceInfo.sItemCode, 1);
			RefreshInventory ();
		}
	}

	/// <summary>
	/// Returns the old flag and sets it to true, so only the first read ever returns false.
	/// </summary>
	public bool bFristChoice 
	{
		get
		{
			bool ret = m_bFirstChoice;
			if (!m_bFirstChoice)
			{
				m_bFirstChoice = true;
			}
			return ret;
		}
	}
}
