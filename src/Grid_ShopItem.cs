/*
 * Drives one shop entry that sells either an in-game item priced in gold or diamonds, or a store
 * product priced through the SDK. Each Init overload fills the widgets and sets m_State, which the
 * single buy handler attached in Start reads to pick a flow. The game flow checks funds, asks for
 * confirmation and buys through SLDatabase. The store flow asks for confirmation and passes the
 * product ID to the SDK. Each Init calls Start first when needed, since the widgets and the
 * handler are set up there once.
 */
using UnityEngine;
using PritaDor;

public class Grid_ShopItem : Form_Base
{
	public GameObject iosImage;

	private GameObject	m_gBonus;

	private UILabel	lb_Title;

	private UILabel	lb_Count;

	private UILabel	lb_BonusLeft;

	private UILabel	lb_BonusRight;

	private UISprite	sp_ShopItem;

	private UISprite	sp_Type;

	private	MIButton bt_Buy;

	private gStruct.ItemInfo m_MyItemInfo;

	private gStruct.CashProductInfo m_MyCashProductInfo;

	public enum State
	{
		INAPP,
		GAME
	}

	private State m_State;

	private bool m_bInit;

	public void Start()
	{
		if(!m_bInit)
		{

			// The flag is set before any lookup, so an Init that forces Start and a later Start
			// from Unity cannot attach the buy handler twice.
			m_bInit = true;

			m_gBonus = GetGameObject("Bonus");

			lb_Title = GetLabel("Title/lb_Title");

			lb_Count = GetLabel("lb_Count");

			lb_BonusLeft = GetLabel("Bonus/lb_Left");

			lb_BonusRight = GetLabel("Bonus/lb_Right");
			
			sp_ShopItem = GetSprite("sp_ShopItem");

			sp_Type = GetSprite("bt_Buy/sp_Type");

			bt_Buy = GetButton("bt_Buy");

			bt_Buy.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj) {

				if(m_State == State.GAME)
				{
					if(gFunction.CheckMoneyPakage(m_MyItemInfo.sMoneyType,m_MyItemInfo.itemPrice))
					{
						// sETC holds the item amount, which is parsed for the analytics event and
						// also shown in lb_Count.
						gFunction.UMEventItem(gConstant.UMEventType.CLICK_BUY, m_MyItemInfo.sProductType, int.Parse(m_MyItemInfo.sETC));
						Form_MessageBox form = 	MIPopup.Show_MessageBox(
							GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_ShopItem1").Replace("@@",m_MyItemInfo.sItemName)
							,GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_ShopItem2").Replace("@@",m_MyItemInfo.sItemName)
							,true,m_MyItemInfo.itemPrice,m_MyItemInfo.sMoneyType,false);
						
						form.SetBuyButtons();
						form.Button_Buy.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs ar, object ob) {
							// The outer button's arg is captured so BuyItemFromSL can call
							// ClickFinish on it after a successful purchase.
							BuyItem(arg.Button);
						};
						
						form.Button_Close.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs ar, object ob) {
							gFunction.UMEventItem(gConstant.UMEventType.BUY_CANCEL, m_MyItemInfo.sProductType, int.Parse(m_MyItemInfo.sETC));
							// Cancelling ends the shop button's click, which was left open while
							// the dialog showed.
							arg.Button.ClickFinish();
						};
					}
					else
					{
						arg.Button.ClickFinish();
					}
				} 
				else 
				{
					Form_MessageBox form = 	MIPopup.Show_MessageBox(
						GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_ShopItem1").Replace("@@",m_MyCashProductInfo.sDisplayName)
						,GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_ShopItem2").Replace("@@",m_MyCashProductInfo.sDisplayName)
						,true,0,string.Empty,false);
					
					form.SetBuyButtons();
					form.Button_Buy.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs ar, object ob) {
						gFunction.UMEventItem(gConstant.UMEventType.CLICK_BUY, m_MyCashProductInfo.sCashID,m_MyCashProductInfo.iCashAmount);
						string productID = m_MyCashProductInfo.sCashID;

						// Only the product ID goes to the SDK; this handler neither calls
						// ClickFinish nor shows a result.
						GameDataManager.Instance.m_SDKControl.ShopPurchaseItem(productID);
					};
					
					form.Button_Close.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs ar, object ob) {
						gFunction.UMEventItem(gConstant.UMEventType.BUY_CANCEL, m_MyCashProductInfo.sCashID,m_MyCashProductInfo.iCashAmount);
						arg.Button.ClickFinish();
					};
					
					// In the store flow the shop button's click is ended right away, while the
					// game flow waits for the dialog.
					arg.Button.ClickFinish();
				}
			};
		}

	}

	public void SetFirstBilling()
	{
		// The bonus badge follows the global first-billing flag.
		m_gBonus.SetActive(GameDataManager.Instance.m_bFirstBilling);
	}

	public void Init(gStruct.ItemInfo itemInfo)
	{
		if(!m_bInit)
			Start();

		m_gBonus.SetActive(false);

		m_State = State.GAME;

		m_MyItemInfo = itemInfo;

		lb_Title.text = m_MyItemInfo.sItemName;

		lb_Count.text = "x" + int.Parse(m_MyItemInfo.sETC).ToString("#,##");


		switch(m_MyItemInfo.sMoneyType)
		{
		case "CASH":
			sp_Type.spriteName = "lobby_diamond";
			break;
		case "GOLD":
			sp_Type.spriteName = "lobby_gold";
			break;
		}

		bt_Buy.Label.text = itemInfo.itemPrice.ToString("#,##");

		switch(m_MyItemInfo.sProductType)
		{
		case "HEART":
			sp_ShopItem.spriteName = "shop_meat";
			sp_ShopItem.SetDimensions(120,120);
			break;
		case "GOLD" :
			sp_ShopItem.spriteName = "shop_gold";
			sp_ShopItem.SetDimensions(102,118);
			break;
		}

	}
	
	public void Init(gStruct.CashProductInfo itemInfo,bool cashHeart = false)
	{
		if(!m_bInit)
			Start();

		// Heart products bought with cash never show the bonus badge. Other products show it
		// according to m_bFirstBilling, with localized captions.
		if(!cashHeart)
		{
			m_gBonus.SetActive(GameDataManager.Instance.m_bFirstBilling);
			lb_BonusLeft.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop11");
			lb_BonusRight.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Double");
		}
		else
		{
			m_gBonus.SetActive(false);
		}

		m_State = State.INAPP;

		m_MyCashProductInfo = itemInfo;

		lb_Title.text = m_MyCashProductInfo.sDisplayName;

		lb_Count.text = "x" + m_MyCashProductInfo.iCashAmount.ToString("#,##");

		// The store price arrives as a ready string from the SDK, so the currency icon is hidden
		// and the label is moved to the button origin.
		sp_Type.gameObject.SetActive(false);

		bt_Buy.Label.text = GameDataManager.Instance.m_SDKControl.shopItemPrice(m_MyCashProductInfo,iosImage);

		bt_Buy.Label.transform.localPosition = Vector3.zero;

		sp_ShopItem.spriteName = (cashHeart)?"shop_meat":"shop_diamond";
		sp_ShopItem.SetDimensions(120,120);
	}

	void BuyItem(MIButton btn)
	{

		BuyItemFromSL(btn);

	}

	void BuyItemFromSL(MIButton btn)
	{
		// On success the sound plays, the main info refreshes, the click ends and a message box
		// appears. If the purchase fails, none of this runs.
		bool itemBought = MonoSingleton<SLDatabase>.Instance.tbShop.BuyItem(m_MyItemInfo);

		if(itemBought)
		{
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_4,false);
			MonoSingleton<SLDatabase>.Instance.SetMainInfo();
			btn.ClickFinish();
			
			MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_ShopItem3"),GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_ShopItem4"),false,0,string.Empty,false);
		}
	}
}
