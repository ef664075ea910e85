/*
 * Offers a single cash package (hearts, diamonds or gold) in a popup drawn above lower panels,
 * filling its title sprite, item icon, count and a localized message from either a product record
 * or the fixed gold product. Static flags record whether the popup is showing, whether a purchase
 * started from it and whether it was opened in-game; each Init resets them. On close, FromInGame
 * and the infinity recovery state decide what gameplay to resume. The package name chosen in Init
 * also picks the purchase route and labels the analytics events.
 */
using UnityEngine;
using System.Linq;

public class Form_PakageYouMeng : Form_Base 
{
		
	private MIButton bt_Check;
	private MIButton bt_Close;
    private UILabel lb_Message;
    private UISprite sp_Title;

	private bool m_bInit = false;
	
	private string pakageItemName;

	private GiftItem m_gGiftItem;

	public static bool Appear = true;
	public static bool BuyFromPakage = false;
	public static bool FromInGame = false;

    private gStruct.CashProductInfo m_MyCashProductInfo;

	// Use this for initialization
	public void Start () {

		if(!m_bInit)
		{
            // A depth and sorting order of 900 put this panel over NGUI panels with lower values.
            UIPanel panel = this.gameObject.GetComponent<UIPanel>();
            panel.depth = 900;
            panel.sortingOrder = 900;

			StartShowAnimation (false, 0.6f, 0, UITweener.Method.BounceIn);
		
			m_bInit = true;

            lb_Message = GetLabel("lb_Message");
            sp_Title = GetSprite("sp_Title");
			m_gGiftItem = GetGameObject("GiftItem").GetComponent<GiftItem>();

			bt_Check = GetButton("bt_Check");
			bt_Close = GetButton("bt_Close");

			bt_Check.ButtonClicked += FormCheckEvent;
			bt_Close.ButtonClicked += FormCloseEvent;

			Appear = true;
			BuyFromPakage = false;
		}
	}

    /// <summary>
    /// Init resets FromInGame to false, so a caller opening the popup in-game must set that flag
    /// after calling Init.
    /// </summary>
    public void Init(gStruct.CashProductInfo info)
    {
        if (!m_bInit)
        {
            Start();
        }

        Appear = true;
        FromInGame = false;
        BuyFromPakage = false;
        m_MyCashProductInfo = info;
        
        pakageItemName = "HEART";
        string titleType = "title_pakage_heart";
        string itemTypeLocalize = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend11");
        string messageLocalize = GameDataManager.Instance.m_LanguageControl.XMLGetText("PAKAGE_MESSAGE_01");

        // The ID is tested for "F" before "C", so an ID containing both is treated as hearts; an
        // ID with neither keeps the heart title and icon but leaves "XX" unreplaced in the
        // message.
        if(m_MyCashProductInfo.sCashID.Contains("F"))
        {
            pakageItemName = "HEART";
            titleType = "title_pakage_heart";
            itemTypeLocalize = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop3");
            messageLocalize = messageLocalize.Replace("XX", itemTypeLocalize);
        }
        else if(m_MyCashProductInfo.sCashID.Contains("C"))
        {
            pakageItemName = "DIAMOND";
            titleType = "title_pakage_cash";
            itemTypeLocalize = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop1");
            messageLocalize = messageLocalize.Replace("XX", itemTypeLocalize);
        }
        // The message template has "XX" swapped for the item type above and "OO" swapped for the
        // price here.
        lb_Message.text = messageLocalize.Replace("OO", m_MyCashProductInfo.iCashPrice.ToString());
        sp_Title.spriteName = titleType;
        sp_Title.MakePixelPerfect();
        m_gGiftItem.SetItemImage(pakageItemName);
        m_gGiftItem.SetCount(m_MyCashProductInfo.iCashAmount);
    }

    public void Init()
    {
        if (!m_bInit)
        {
            Start();
        }
        
        Appear = true;
        FromInGame = false;
        BuyFromPakage = false;

        pakageItemName = "GOLD";

        // The gold package always reads its price and amount from the special product whose ID is
        // "P6".
        gStruct.CashProductInfo info = GameDataManager.Instance.SpecialCashProductInfoList.Find(obj => obj.sCashID == "P6");

        string itemTypeLocalize = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop2");
        string messageLocalize = GameDataManager.Instance.m_LanguageControl.XMLGetText("PAKAGE_MESSAGE_01").Replace("XX", itemTypeLocalize);

        lb_Message.text = messageLocalize.Replace("OO", info.iCashPrice.ToString());
        sp_Title.spriteName = "title_pakage_gold";
        sp_Title.MakePixelPerfect();
        m_gGiftItem.SetItemImage(pakageItemName);
        m_gGiftItem.SetCount(info.iCashAmount);
    }

	private void FormCloseEvent(PritaDor.ButtonClickEventArgs arg, object obj)
	{
		gFunction.UMEventPakage(gConstant.UMEventType.BUY_CANCEL, pakageItemName);

		// In-game state is resumed first; otherwise an infinity stage that is not already
		// recovering and that came through recovery continues its recovery.
		if(FromInGame && GameDataManager.Instance.m_cInGameUIControl != null)
		{
			GameDataManager.Instance.m_cInGameUIControl.SetGameState (false);
		}
		else if(GameDataManager.Instance.m_bInfinityStageState && !GameDataManager.Instance.m_bInfinityRecoveryState && GameDataManager.Instance.m_cInGameUIControl != null 
		        && RecoveryControl.FromRecovery)
		{
			GameDataManager.Instance.m_cInGameUIControl.ContinueRecovery();
		}

		Appear = false;
		FromInGame = false;
		BuyFromPakage = false;
		this.gameObject.SetActive(false);
		arg.Button.ClickFinish();
	}

	private void FormCheckEvent(PritaDor.ButtonClickEventArgs arg, object obj)
	{
		gFunction.UMEventPakage(gConstant.UMEventType.CLICK_BUY, pakageItemName);

		// The flag is raised before the SDK call and stays set until closing, Disappear or the
		// next Init clears it.
		BuyFromPakage = true;
		if(pakageItemName.Equals("GOLD"))
		{
            GameDataManager.Instance.m_SDKControl.PakageGoldItemPurchaseItem();
        }
		else
		{
            GameDataManager.Instance.m_SDKControl.PurchaseItem(m_MyCashProductInfo);
        }

		arg.Button.ClickFinish();
	}

	public void Disappear()
	{
		Appear = false;
		BuyFromPakage = false;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Declared with new, so this reset runs only when Close is called through a Form_PakageYouMeng
	/// reference; a call through a Form_Base reference goes straight to the base Close.
	/// </summary>
	public new void Close()
	{
		Appear = false;
		BuyFromPakage = false;
		base.Close ();
	}
}
