/*
 * Draws one inventory cell in one of four states and routes clicks either to the inventory form or
 * to buying another slot. Init stores the item and form and restores the form's current selection
 * onto this cell. It then shows the item icon and count or the extend widgets, and sets the
 * background for the state. Buying a slot asks for confirmation with the cash price, checks the
 * player's cash, opens the slot in the local database, then refreshes main info and the inventory
 * form.
 */
using System;
using System.Linq;
using UnityEngine;

public class Grid_Item : Form_Base
{

	/// <summary>
	/// USE and OVERFLOW cells hold an item and can be selected; OVERFLOW adds an overflow marker
	/// and dotted line. NOTUSE is an inert cell. EXTEND is the buy-a-slot cell.
	/// </summary>
	public enum InvenState
	{
		USE,
		NOTUSE,
		EXTEND,
		OVERFLOW
	}

	gStruct.InventoryInfo m_MyInventoryInfo;

	GameObject m_gExtend;

	UILabel lb_Count;
	UILabel lb_Price;
	UISprite sp_Item;
	UISprite sp_ItemBg;
	UISprite sp_Choice;
	UISprite sp_Overflow;
	UISprite sp_DotLine;

	Form_Inventory m_InventoryForm;
	InvenState m_InvenState;

	bool m_bInit = false;
	public UISprite ChoiceSprice { get { return sp_Choice; } }
	public void Start()
	{
		if (!m_bInit)
		{
			m_bInit = true;
			GetLabel("Extend/lb_Buy").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Item1");
			m_gExtend = GetGameObject("Extend");
			lb_Count = GetLabel("lb_Count");
			lb_Price = GetLabel("Extend/lb_Price");
			sp_Item = GetSprite("sp_Item");
			sp_ItemBg = GetSprite("sp_ItemBg");
			sp_Choice = GetSprite("sp_Choice");
			sp_Overflow = GetSprite("sp_Overflow");
			sp_DotLine = GetSprite("sp_DotLine");
		}
	}
	public void Init(InvenState state, gStruct.InventoryInfo info, Form_Inventory form, bool first = false)
	{
		if (!m_bInit)
			Start();

		// The choice sprite is hidden and its alpha reset on every Init, so a reused cell starts
		// unselected until the selection checks below mark it.
		sp_Choice.gameObject.SetActive(false);
		sp_Choice.alpha = 1f;


		m_MyInventoryInfo = info;
		m_InventoryForm = form;
		m_InvenState = state;

		// With first set, a cell holding an item (ID not 0) selects itself in the form.
		if (first && info.ID != 0)
		{
			m_InventoryForm.SetItemInfo(m_MyInventoryInfo, this);
		}
		// If the form already has a selection (ID not 0) and it matches this cell's item ID, the
		// cell reselects itself, so the selection follows the item across a redraw.
		if(m_InventoryForm.NowChoiceInfo.ID != 0)
		{
			if (m_InventoryForm.NowChoiceInfo.ID == info.ID)
				m_InventoryForm.SetItemInfo(m_MyInventoryInfo, this);
		}
		bool bItem = m_InvenState.Equals(InvenState.USE) || m_InvenState.Equals(InvenState.OVERFLOW);

		sp_Item.gameObject.SetActive(bItem);
		lb_Count.gameObject.SetActive(bItem);
		// The extend widgets show for both non-item states, but the NOTUSE case below hides them
		// again, leaving only EXTEND with its price and buy label.
		m_gExtend.SetActive(!bItem);
		sp_DotLine.gameObject.SetActive(false);
		sp_Overflow.gameObject.SetActive(false);


		switch (m_InvenState)
		{
			case InvenState.USE:
				SetItemInfo();
				break;
			case InvenState.NOTUSE:
				m_gExtend.SetActive(false);
				sp_ItemBg.spriteName = "inven_slot_0";
				break;
			case InvenState.EXTEND:
				sp_ItemBg.spriteName = "inven_slot_extend";
				sp_DotLine.gameObject.SetActive(true);
				lb_Price.text = GameDataManager.Instance.GameConfig.INCREASE_CASH_INVENTORYSLOT;
				break;
			case InvenState.OVERFLOW:
				sp_Overflow.gameObject.SetActive(true);
				sp_DotLine.gameObject.SetActive(true);
				SetItemInfo();
				break;

		}



	}

	void SetItemInfo()
	{
		sp_Item.spriteName = m_MyInventoryInfo.sItemCode;
		lb_Count.text = m_MyInventoryInfo.iCount.ToString();
		// Background order matters: "IGB" in the code wins over "IBOX", and both win over the item
		// type checks; any other item gets "inven_slot_2".
		if (m_MyInventoryInfo.sItemCode.Contains("IGB"))
			sp_ItemBg.spriteName = "inven_slot_1";
		else if (m_MyInventoryInfo.sItemCode.Contains("IBOX"))
			sp_ItemBg.spriteName = "inven_slot_4";
		else if (m_MyInventoryInfo.sItemType == "USE_ITEM" || m_MyInventoryInfo.sItemType == "BOX_GOLD" ||m_MyInventoryInfo.sItemType == "RESET_ATTENDANCE")
			sp_ItemBg.spriteName = "inven_slot_3";
		else
			sp_ItemBg.spriteName = "inven_slot_2";
	}
	public void OnClick()
	{
		switch (m_InvenState)
		{
			case InvenState.USE:
				m_InventoryForm.SetItemInfo(m_MyInventoryInfo, this);
				break;
			case InvenState.NOTUSE:
				break;
			case InvenState.EXTEND:
				// The slot price is parsed with int.Parse from the config string and shown as a
				// CASH cost in the confirmation box.
				Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Item2"), GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Item3"), true, int.Parse(GameDataManager.Instance.GameConfig.INCREASE_CASH_INVENTORYSLOT), "CASH");
				form.Button_OK.ButtonClicked += (arg, obj) =>
				{
					ExtendInventory();
					arg.Button.ClickFinish();
				};
				break;
			case InvenState.OVERFLOW:
				m_InventoryForm.SetItemInfo(m_MyInventoryInfo, this);
				break;

		}
	}

	void ExtendInventory()
	{
		// The slot is only opened if CheckMoneyPakage accepts the CASH amount; otherwise nothing
		// else happens here.
		if (gFunction.CheckMoneyPakage("CASH", int.Parse(GameDataManager.Instance.GameConfig.INCREASE_CASH_INVENTORYSLOT), true))
		{
			OpenInventoryFromSL();
			
		}
	}

	void OpenInventoryFromSL()
	{
		// Main info, the sound and the inventory refresh only follow when OpenInventory reports
		// success.
		bool bSuccess = MonoSingleton<SLDatabase>.Instance.tbInventory.OpenInventory();

		if(bSuccess)
		{
			MonoSingleton<SLDatabase>.Instance.SetMainInfo();

			
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_4, false);
			m_InventoryForm.RefreshInventory();
		}

	}

}
