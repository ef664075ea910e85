/*
 * Shows details and purchase buttons for a shop box item, or for a special item bought through the
 * SDK. Start wires the buttons once, guarded by m_bInit, and Init or SpecialInit may call it early
 * so the labels exist before Unity runs Start. Init stores the item and fills the labels; for some
 * codes it also looks up a paired multi-buy entry into m_BoxListInfo. SpecialInit sets m_bSpecial,
 * which switches the check, buy and close handlers to the SDK path. For normal purchases the form
 * closes first, and the money check and the OpenBox form run in a FormClosed handler.
 */
using UnityEngine;
using static gConstant;
using gStruct;

public class Form_BoxInfo : Form_Base
{
	private UILabel lb_Name;
	private UILabel lb_Info;
	private UILabel lb_Price;
	private UILabel lb_Check;
	private UILabel lb_First;
	private UISprite sp_Box;
	private UISprite sp_MoneyType;
	
	MIButton bt_Close;
	MIButton bt_Check;
	MIButton bt_MultiCheck;
	MIButton bt_Buy;
	MIButton bt_Cancel;
	
	/// <summary>
	/// Guards Start so that a second call, from Unity after Init or SpecialInit, does not add the
	/// button handlers again.
	/// </summary>
	private bool m_bInit = false;
	private ItemInfo m_MyItemInfo;
	private ItemInfo m_BoxListInfo;
	
	private bool m_bSpecial = false;
	
	public void Start()
	{
		if(m_bInit == false)
		{
			StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
			
			m_bInit = true;
			
			GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("BoxInfo1");
			GetLabel("bt_Check/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
			GetLabel("bt_Close/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonCancel");
			GetLabel("bt_MultiCheck/lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_BoxInfo5");
			GetLabel("bt_Buy/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character1");
	
			lb_Name = GetLabel("Infomation/lb_Name");
			lb_Info = GetLabel("Infomation/lb_Info");
			lb_Price = GetLabel("Price/lb_Price");
			lb_Check = GetLabel("Price/lb_Check");
			lb_First = GetLabel("Infomation/lb_First");
			sp_Box = GetSprite("sp_Box");
			sp_MoneyType = GetSprite("Price/sp_MoneyType");
			
			bt_Close = GetButton("bt_Close");
			bt_Check = GetButton("bt_Check");
			bt_MultiCheck = GetButton("bt_MultiCheck");
			
			// Reports a cancellation only for the special item, then closes the form and releases
			// the button.
			bt_Close.ButtonClicked += (arg, obj) =>
			{
				if(m_bSpecial == true)
				{
					gFunction.UMEventReport(UMEventType.BUY_CANCEL, "SpecialBox",0);
				}
				
				Close();
				arg.Button.ClickFinish();
			};
			
			bt_Check.ButtonClicked += (arg, obj) =>
			{
				// For the special item the purchase goes to the SDK and the form closes without a
				// money check.
				if(m_bSpecial == true)
				{
					arg.Button.ClickFinish();
					gFunction.UMEventReport(UMEventType.CLICK_BUY, "SpecialBox",0);
					GameDataManager.Instance.m_SDKControl.PurchaseItemSpecialItem();
					Close();
				}
				else
				{
					// The money check and OpenBox run only after this form has closed, from the
					// FormClosed handler; ClickFinish is likewise deferred to the end of that
					// handler.
					Close();
					
					FormClosed += (st,ob) =>
					{
						// Every code except P0000011 is charged and reported with a count of 1.
						// P0000011 first needs CheckInvenOverflow to return true, and it is opened
						// without the success report.
						if(m_MyItemInfo.sShopItemCode != "P0000011")
						{
							if(gFunction.CheckMoneyPakage(m_MyItemInfo.sMoneyType, m_MyItemInfo.itemPrice, true))
							{
								gFunction.UMEventBox(UMEventType.BUY_SUCCESS, m_MyItemInfo.sShopItemCode, 1);
								
								var openForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox;
					
								openForm.Init(m_MyItemInfo, false);
							}
						}
						else
						{
							if(gFunction.CheckInvenOverflow())
							{
								if(gFunction.CheckMoneyPakage(m_MyItemInfo.sMoneyType, m_MyItemInfo.itemPrice, true))
								{
									var openForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox;
						
									openForm.Init(m_MyItemInfo, false);
								}
							}
						}
					
						arg.Button.ClickFinish();	
					};
				}
			};
			
			bt_MultiCheck.ButtonClicked += (arg, obj) =>
			{
				Close();
			
				FormClosed += (st,ob) =>
				{
					// Multi-buy charges the paired entry found by Init, reports a count of 10, and
					// opens OpenBox with its second argument true.
					if(gFunction.CheckMoneyPakage(m_BoxListInfo.sMoneyType, m_BoxListInfo.itemPrice, true))
					{
						gFunction.UMEventBox(UMEventType.BUY_SUCCESS, m_BoxListInfo.sShopItemCode, 10);
						
						var openForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox;
					
						openForm.Init(m_BoxListInfo, true);
					}
					
					arg.Button.ClickFinish();	
					
				};
			};
			
			bt_Buy = GetButton("bt_Buy");
			bt_Cancel = GetButton("bt_Cancel");
			
			bt_Cancel.ButtonClicked += CloseButtonClicked;
			
			// Follows the same flow as bt_Check; bt_Buy and bt_Cancel are the pair shown by
			// SetSpecialButtons.
			bt_Buy.ButtonClicked += (arg, obj) =>
			{
				if(m_bSpecial == true)
				{
					arg.Button.ClickFinish();
					gFunction.UMEventReport(UMEventType.CLICK_BUY, "SpecialBox",0);
					GameDataManager.Instance.m_SDKControl.PurchaseItemSpecialItem();
					Close();
				}
				else
				{
					Close();
					
					FormClosed += (st,ob) =>
					{
						if(m_MyItemInfo.sShopItemCode != "P0000011")
						{
							if(gFunction.CheckMoneyPakage(m_MyItemInfo.sMoneyType, m_MyItemInfo.itemPrice, true))
							{
								gFunction.UMEventBox(UMEventType.BUY_SUCCESS, m_MyItemInfo.sShopItemCode, 1);
								
								var openForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox;
					
								openForm.Init(m_MyItemInfo, false);
							}
						}
						else
						{
							if(gFunction.CheckInvenOverflow())
							{
								if(gFunction.CheckMoneyPakage(m_MyItemInfo.sMoneyType, m_MyItemInfo.itemPrice, true))
								{
									var openForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.OpenBox, false, true) as Form_OpenBox;
						
									openForm.Init(m_MyItemInfo, false);
								}
							}
						}
					
						arg.Button.ClickFinish();	
					};
				}
			};
		}
	}
	
	public void Init(ItemInfo info)
	{
		if(m_bInit == false)
		{
			Start();
		}

		m_MyItemInfo = info;
		
		lb_Name.text = m_MyItemInfo.sItemName;
		// "#,##" groups thousands, so 12500 shows "12,500"; a price of 0 shows an empty string.
		lb_Price.text = m_MyItemInfo.itemPrice.ToString("#,##");
		lb_Info.text = m_MyItemInfo.sDescription;
		// "@@" in the localized text is replaced with the item name.
		lb_Check.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("BoxInfo2").Replace("@@", m_MyItemInfo.sItemName);
		
		// Money types other than CASH and GOLD leave the icon sprite as it was.
		switch(m_MyItemInfo.sMoneyType)
		{
		case "CASH" :
			sp_MoneyType.spriteName = "lobby_diamond";
			break;
		case "GOLD" :
			sp_MoneyType.spriteName = "lobby_gold";
			break;
		}
		
		// Codes not listed here leave the sprite, the name colour and the multi-buy button
		// unchanged.
		switch(m_MyItemInfo.sShopItemCode)
		{
		case "P0000011":
			sp_Box.spriteName = "shop_unit_piecebox";
			lb_Name.color = Color.white;
			break;
			
		case "P0000012":
			sp_Box.spriteName = "shop_unit_randombox_normal";
			lb_Name.color = new Color32(180,255,180,255);
			
			// m_BoxListInfo supplies the price shown on bt_MultiCheck and the item charged by its
			// handler.
			m_BoxListInfo = GameDataManager.Instance.BoxListInfoList.Find(obj => obj.sShopItemCode == "P0000014");
			
			bt_MultiCheck.gameObject.SetActive(true);
			bt_MultiCheck.Label.text = m_BoxListInfo.itemPrice.ToString("#,##");
			
			// The first-purchase note is shown only while the manager's flag is set; its y is
			// moved to -115 here and to -135 in the premium case.
			if(GameDataManager.Instance.m_bFirstNormalBox == true)
			{
				lb_First.transform.localPosition = new Vector3(lb_First.transform.localPosition.x, -115f, 0);
				lb_First.gameObject.SetActive(true);
				lb_First.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("NORMAL_BOX_FIRST");
			}
			
			break;
			
		case "P0000013":
			sp_Box.spriteName = "shop_unit_randombox_premium";
			lb_Name.color = new Color32(213, 170, 255, 255);
			
			m_BoxListInfo = GameDataManager.Instance.BoxListInfoList.Find(obj => obj.sShopItemCode == "P0000015");
			
			bt_MultiCheck.gameObject.SetActive(true);
			bt_MultiCheck.Label.text = m_BoxListInfo.itemPrice.ToString("#,##");
			if(GameDataManager.Instance.m_bFirstPremiumBox== true)
			{
				lb_First.transform.localPosition = new Vector3(lb_First.transform.localPosition.x, -135f, 0);
				lb_First.gameObject.SetActive(true);
				lb_First.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("PREMIUM_BOX_FIRST");
			}
			
		break;
		
		case "P0000016":
			sp_Box.spriteName = "shop_unit_randombox_special";
			lb_Name.color = new Color32(100,252,240,255);
			
			m_BoxListInfo = GameDataManager.Instance.BoxListInfoList.Find(obj => obj.sShopItemCode == "P0000017");
			
			bt_MultiCheck.gameObject.SetActive(true);
			bt_MultiCheck.Label.text = m_BoxListInfo.itemPrice.ToString("#,##");
			break;
		}
	}
	
	public void SpecialInit()
	{
		if(m_bInit == false)
		{
			Start();
		}
		
		m_bSpecial = true;
		
		var lb_Title = GetLabel("lb_Title");
		
		lb_Title.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_BoxInfo1");
		lb_Title.transform.localPosition = new Vector3(-120, 200, 0);
		
		lb_Name.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_BoxInfo2");
		// The SDK supplies the price as ready-made text, so the money icon is hidden below and the
		// label is left-pivoted.
		lb_Price.text = GameDataManager.Instance.m_SDKControl.Price();
		
		lb_Price.pivot = UIWidget.Pivot.Left;
		
		lb_Info.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_BoxInfo3");
		lb_Check.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_BoxInfo4");
		
		sp_MoneyType.gameObject.SetActive(false);
			
		sp_Box.spriteName = "shop_event_item";
		sp_Box.SetDimensions(180, 300);
			
		SetSpecialButtons();
	}
	
	/// <summary>
	/// Hides the confirm/close pair and shows the buy/cancel pair; cancel closes through
	/// CloseButtonClicked rather than the special cancel report.
	/// </summary>
	public void SetSpecialButtons()
	{
		bt_Check.gameObject.SetActive(false);
		bt_Close.gameObject.SetActive(false);
		
		bt_Buy.gameObject.SetActive(true);
		bt_Cancel.gameObject.SetActive(true);
	}
}
