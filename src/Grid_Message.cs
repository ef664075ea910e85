/*
 * Draws one mailbox message and sends clicks and deletes to the message form. Init sets the title
 * and text and shows either a delete button (received) or the expiry text with a "New" tag. It
 * then picks the reward icon and count from sMessageType and sContent. Clicking opens the message
 * in the form, and plain "MESSAGE" entries are also received at once.
 */
using System;
using System.Linq;
using UnityEngine;

public class Grid_Message : Form_Base
{

	gStruct.Message m_MyMessage;
	UISprite sp_ItemBg;
	UISprite sp_Item;
	UISprite sp_NotItem;
	UISprite sp_Unit;
	UISprite sp_Message;
	UISprite sp_Check;
	UILabel lb_Count;
	UILabel lb_Message;
	UILabel lb_New;
	UILabel lb_Title;
	UILabel lb_Date;
	MIButton bt_Delete;

	bool m_bInit = false;

	Form_Message MessageForm;
	public void Start()
	{
		if (!m_bInit)
		{
			m_bInit = true;
			GetLabel("bt_Delete/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Message1");
			GetLabel("lb_Date").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Message2");
			sp_Item = GetSprite("sp_Item");
			sp_ItemBg = GetSprite("sp_ItemBg");
			sp_Unit = GetSprite("sp_Unit");
			sp_NotItem = GetSprite("sp_NotItem");
			sp_Message = GetSprite("sp_Message");
			sp_Check = GetSprite("sp_Check");
			lb_Count = GetLabel("lb_Count");
			lb_Message = GetLabel("lb_Message");
			lb_New = GetLabel("lb_New");
			lb_Title = GetLabel("lb_Title");
			lb_Date = GetLabel("lb_Date");
			bt_Delete = GetButton("bt_Delete");
			// NowChoiceMessage is set before DeleteMessage so the form's current choice is this
			// row's message when the delete runs.
			bt_Delete.ButtonClicked += (arg, obj) =>
				{
					MessageForm.NowChoiceMessage = m_MyMessage;
					MessageForm.DeleteMessage();
					arg.Button.ClickFinish();
				};
		}
	}
	public void Init(gStruct.Message message, Form_Message form)
	{
		if (!m_bInit)
			Start();

		m_MyMessage = message;
		MessageForm = form;
		lb_Title.text = m_MyMessage.sTitle;
		lb_Message.text = m_MyMessage.sMessage;
		bt_Delete.gameObject.SetActive(m_MyMessage.bReceived);
		lb_Date.gameObject.SetActive(!m_MyMessage.bReceived);

		// span.Days counts whole days only: 2 days 5 hours gives 2 and the Grid_Message3 text; 10
		// hours gives 0 and the Grid_Message4 text, with "@@" replaced by that day count.
		TimeSpan span = DateTime.Parse(message.dtEndDate) - DateTime.Now;
		string st;
		if (span.Days > 0)
			st = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Message3").Replace("@@",span.Days.ToString());
		else
			st = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Message4").Replace("@@", span.Days.ToString());

		lb_Date.text = st;
		lb_New.gameObject.SetActive(!m_MyMessage.bReceived);

		// Every type except "MESSAGE" shows a count and an item background; the unit and item
		// sprites show only for their own type.
		lb_Count.gameObject.SetActive(!m_MyMessage.sMessageType.Equals("MESSAGE"));
		sp_Check.gameObject.SetActive(m_MyMessage.bReceived);
		sp_ItemBg.gameObject.SetActive(!m_MyMessage.sMessageType.Equals("MESSAGE"));
		sp_Message.gameObject.SetActive(m_MyMessage.sMessageType.Equals("MESSAGE"));
		sp_Unit.gameObject.SetActive(m_MyMessage.sMessageType.Equals("UNIT"));
		sp_Item.gameObject.SetActive(m_MyMessage.sMessageType.Equals("ITEM"));
		switch (m_MyMessage.sMessageType)
		{
			case "UNIT":
				sp_NotItem.gameObject.SetActive(false);
				// UNIT and ITEM content is "code,count"; part 0 is the sprite name and part 1 the
				// count.
				string[] unitinfo = m_MyMessage.sContent.Split(','); ;
				sp_Unit.spriteName = unitinfo[0];

				// Unit atlases come from the current scene control cast to LobbySceneControl, in
				// the same UE, A, B, base order as the book cells.
				LobbySceneControl lsc = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;

				if (sp_Unit.spriteName.Contains("UE"))
					sp_Unit.atlas = lsc.at_EType;
				else if (sp_Unit.spriteName.Contains("A"))
					sp_Unit.atlas = lsc.at_AType;
				else if (sp_Unit.spriteName.Contains("B"))
					sp_Unit.atlas = lsc.at_BType;
				else
					sp_Unit.atlas = lsc.at_Base;


				// "#,##" adds group separators: 1234 becomes "1,234", and a count of 0 gives an
				// empty label.
				lb_Count.text = int.Parse(unitinfo[1]).ToString("#,##");
				break;
			case "ITEM":
				sp_NotItem.gameObject.SetActive(false);
				unitinfo = m_MyMessage.sContent.Split(',');
				sp_Item.spriteName = unitinfo[0];
				lb_Count.text = int.Parse(unitinfo[1]).ToString("#,##");
				break;
			case "MESSAGE":
				sp_NotItem.gameObject.SetActive(false);
				break;
			// GOLD, CASH and HEART content is a bare count, shown next to a fixed shop icon on
			// sp_NotItem.
			case "GOLD":
				sp_NotItem.gameObject.SetActive(true);
				sp_NotItem.spriteName = "shop_gold";
				lb_Count.text = int.Parse(m_MyMessage.sContent).ToString("#,##");
				break;
			case "CASH":
				sp_NotItem.gameObject.SetActive(true);
				sp_NotItem.spriteName = "shop_diamond";
				lb_Count.text = int.Parse(m_MyMessage.sContent).ToString("#,##");
				break;
			case "HEART":
				sp_NotItem.gameObject.SetActive(true);
				sp_NotItem.spriteName = "shop_meat";
				lb_Count.text = int.Parse(m_MyMessage.sContent).ToString("#,##");
				break;

		}
	}
	public void OnClick()
	{
		MessageForm.SetMessageBox(m_MyMessage);
		// Only plain "MESSAGE" entries are received on click; the other types are only shown in
		// the message box.
		if (m_MyMessage.sMessageType == "MESSAGE")
			MessageForm.ReceiveMessage(true);
	}
}
