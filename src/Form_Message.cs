/*
 * Shows the player's message inbox as a scrolling list of recycled cells, with a detail panel for
 * one selected message whose receive and delete actions go to the local notice table. Start clones
 * 15 hidden cells under the scroll view and wires the buttons. InitGrid then fills the first rows
 * from GameDataManager's MessageList and starts the Check coroutine, which shows or hides one cell
 * per pass as the view scrolls. SetMessageBox stores the selection in m_NowChoiceMessage, and the
 * receive and delete paths read its ID. After a successful table call, a CheckMessage callback
 * rebuilds the grid with InitGrid(true) and replaces the selection with a new Message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gStruct;
using PritaDor;

public class Form_Message : Form_Base	// 메시지 UI
{
	#region Constant
	private const string FORM_MESSAGE_01 = "Form_Message1";
	private const string FORM_MESSAGE_02 = "Form_Message2";
	private const string FORM_MESSAGE_03 = "Form_Message3";
	private const string FORM_MESSAGE_04 = "Form_Message4";
	private const string FORM_MESSAGE_05 = "Form_Message5";
	private const string FORM_MESSAGE_06 = "Form_Message6";
	private const string FORM_MESSAGE_07 = "Form_Message7";
	private const string FORM_MESSAGE_08 = "Form_Message8";
	private const string FORM_MESSAGE_09 = "Form_Message9";
	private const string FORM_MESSAGE_10 = "Form_Message10";
	private const string FORM_MESSAGE_11 = "Form_Message11";
	#endregion

	private MIButton bt_Close;
	#region Button
	private MIButton bt_BoxClose;		// 닫기
	private MIButton bt_BoxCheck;		// 수령
	private MIButton bt_BoxDelete;		// 삭제
	#endregion
	#region Label
	private UILabel lb_Count;			// 개수
	#region Message
	private UILabel lb_BoxDate;			// 날짜
	private UILabel lb_BoxFrom;			// 보낸이
	private UILabel lb_BoxMessage;		// 메시지
	private UILabel lb_BoxTitle;		// 제목
	private UILabel lb_BoxCount;		// 개수
	#endregion
	#endregion
	#region Sprite
	#region Message
	private UISprite sp_ItemBg;			// 아이템 BG
	private UISprite sp_Item;			// 아이템
	private UISprite sp_NotItem;		// 돈

	private UISprite sp_Unit;			// 유닛
	private UISprite sp_Message;		// 메시지
	#endregion
	#endregion
	private MIButton bt_DelAll;
	private MIButton bt_GetAll;

	private Transform m_tScrollView;
	/// <summary>
	/// Row height in local units. SetGridChild uses it to place cells and Check uses it for scroll
	/// thresholds, so a change moves both together.
	/// </summary>
	private int m_iGridHeight = 150;
	private int m_iGridWidth = 580;

	private int m_ifirstCellPosX = 0;
	/// <summary>
	/// Cell index i is placed at y = 600 - i*150 while m_iWidth is 1, so index 0 sits at 600 and
	/// index 4 at 0.
	/// </summary>
	private int m_ifirstCellPosY = 600;
	/// <summary>
	/// Cells per row. At 1, index % m_iWidth is always 0, so every cell keeps x at
	/// m_ifirstCellPosX.
	/// </summary>
	private int m_iWidth = 1;
	/// <summary>
	/// Rows kept active at once. AddGridCell shows a new cell before hiding the old one, so up to
	/// 11 cells can be active for a moment, which the pool of 15 covers.
	/// </summary>
	private int m_iMaxLine = 10;

	/// <summary>
	/// One past the list index of the bottom active cell. Check compares it with the scroll offset.
	/// </summary>
	private int m_GridIndex;
	/// <summary>
	/// Number of currently active cells, held at m_iMaxLine * m_iWidth once the window is full.
	/// </summary>
	private int m_ActiveIndex;

	public GameObject m_pfGrid_Message;

	private GameObject m_gNotHave;
	private GameObject m_gMessage;

	/// <summary>
	/// Re-read from GameDataManager on every InitGrid, so the grid follows whatever list
	/// CheckMessage leaves there.
	/// </summary>
	private List<Message> messageList;

	private Message m_NowChoiceMessage;

	public Message NowChoiceMessage
	{
		get { return m_NowChoiceMessage; }
		set { this.m_NowChoiceMessage = value; }
	}

	public void Start()
	{
		StartShowAnimation(); 

		m_tScrollView = this.transform.FindChild("ScrollView");
		m_gNotHave = this.GetGameObject("NotHave");
		m_gMessage = this.GetGameObject("Message");

		SetSubPanelDepth(m_tScrollView.gameObject, 1);
		SetSubPanelDepth(m_gMessage, 2);

		this.lb_Count = this.GetLabel("lb_Count");
		this.lb_BoxDate = this.GetLabel("Message/MessageBox/lb_Date");
		this.lb_BoxFrom = this.GetLabel("Message/MessageBox/lb_From");
		this.lb_BoxMessage = this.GetLabel("Message/MessageBox/lb_Message");
		this.lb_BoxTitle = this.GetLabel("Message/MessageBox/lb_Title");
		this.lb_BoxCount = this.GetLabel("Message/Item/lb_Count");

		this.sp_Item = this.GetSprite("Message/Item/sp_Item");
		this.sp_ItemBg = this.GetSprite("Message/Item/sp_ItemBg");
		this.sp_NotItem = this.GetSprite("Message/Item/sp_NotItem");
		this.sp_Unit = this.GetSprite("Message/Item/sp_Unit");
		this.sp_Message = this.GetSprite("Message/Item/sp_Message");

		this.bt_Close = this.GetButton("bt_Close");
		this.bt_BoxClose = this.GetButton("Message/bt_Close");
		this.bt_BoxCheck = this.GetButton("Message/bt_Check");
		this.bt_BoxDelete = this.GetButton("Message/bt_Delete");
		this.bt_GetAll = this.GetButton("bt_GetAll");
		this.bt_DelAll = this.GetButton("bt_DelAll");

		// Keys 01 to 09 label the static texts here; 10 and 11 are used later by the delete
		// popups.
		GetLabel("Background/lb_info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_01);
		GetLabel("bt_DelAll/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_02);
		GetLabel("bt_GetAll/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_03);
		GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_04);
		GetLabel("Message/bt_Check/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_05);
		GetLabel("Message/bt_Delete/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_06);
		GetLabel("Message/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_07);
		GetLabel("Message/MessageBox/lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_08);
		GetLabel("NotHave/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_09);

		bt_Close.ButtonClicked += CloseButtonClicked;
		bt_BoxCheck.ButtonClicked += BoxCheckButtonClicked;
		bt_BoxClose.ButtonClicked += BoxCloseButtonClicked;
		bt_BoxDelete.ButtonClicked += BoxDeleteButtonClicked;
		bt_DelAll.ButtonClicked += DelAllButtonClicked;
		bt_GetAll.ButtonClicked += GetAllButtonClicked;

		// The pool is built once. AddGridCell later finds cells by the list index they are renamed
		// to, so each cell keeps its prefab name only until it is first used.
		for(int i = 0; i < 15; i++)
		{
			Transform child = ((GameObject)Instantiate(m_pfGrid_Message)).transform;
			child.parent = m_tScrollView;
			child.localScale = Vector3.one;
			child.localPosition = new Vector3(0, 0, 0);
			child.name = m_pfGrid_Message.name;
			child.gameObject.SetActive(false);
		}

		InitGrid();
	}

	/// <summary>
	/// Rebuilds the window from the top. With refresh set, it first hides every cell and stops
	/// Check, because the StartCoroutine at the end would otherwise leave two loops moving the same
	/// counters.
	/// </summary>
	private void InitGrid(bool refresh = false)
	{
		if(refresh)
		{
			for(int i = 0; i < m_tScrollView.childCount; i++)
			{
				m_tScrollView.GetChild(i).gameObject.SetActive(false);
			}

			StopCoroutine("Check");
		}

		m_GridIndex = 0;
		m_ActiveIndex = 0;

		// Scrolls back to the top so Check's offsets line up with m_GridIndex starting again at 0.
		m_tScrollView.GetComponent<UIScrollView>().ResetPosition();

		messageList = GameDataManager.Instance.MessageList;

		// Count against a fixed 100, for example "37/100".
		lb_Count.text = messageList.Count + "/100";

		// The first fill is capped at the list length. m_iMaxLine itself keeps its size, so the
		// window is the same again once the list grows.
		int LogCount = m_iMaxLine;

		if(messageList.Count < LogCount)
		{
			LogCount = messageList.Count;
		}

		// With an empty list, the NotHave panel shows and no cell or coroutine runs.
		if(messageList.Count == 0)
		{
			m_gNotHave.SetActive(true);
			StopCoroutine("Check");
		}
		else
		{
			m_gNotHave.SetActive(false);
			// Each call places cell m_GridIndex and advances it. For 25 messages this leaves cells
			// 0 to 9 active, m_GridIndex at 10 and m_ActiveIndex at 10.
			for(int i = 0; i < LogCount; i++)
			{
				AddGridCell();
			}
			StartCoroutine("Check");
		}
	}
	
	/// <summary>
	/// Closes only the detail panel with no table call, and clears the selection.
	/// </summary>
	private void BoxCloseButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		m_gMessage.SetActive(false);
		this.m_NowChoiceMessage = new Message();
		arg.Button.ClickFinish();
	}

	/// <summary>
	/// Uses the default message=false, so success also closes the panel, refreshes the inventory
	/// and plays the effect sound.
	/// </summary>
	private void BoxCheckButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		this.ReceiveMessage();
		arg.Button.ClickFinish();
	}

	/// <summary>
	/// An unreceived message first shows a warning popup with cancel mode on, and is deleted only
	/// if its OK button is clicked. A received message is deleted at once.
	/// </summary>
	private void BoxDeleteButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		if(!m_NowChoiceMessage.bReceived)
		{
			Form_MessageBox wForm = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_11), "Warning", true);
			wForm.Button_OK.ButtonClicked += delegate(ButtonClickEventArgs ar, object ob)
			{
				this.DeleteMessage();
				ar.Button.ClickFinish();
			};
		}
		else
		{
			this.DeleteMessage();
		}
		
		// Runs in both branches, right away, before any popup answer.
		arg.Button.ClickFinish();
	}

	private void DelAllButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		// Skips the table call when the list is empty, so the click only finishes.
		if(messageList.Count != 0) this.DeleteMessageAllFromSL();
		arg.Button.ClickFinish();
	}

	private void GetAllButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		if(messageList.Count != 0) this.ReceiveMessageAllFromSL();
		arg.Button.ClickFinish();
	}

	/// <summary>
	/// With message true, success only rebuilds the grid and clears the selection. It leaves the
	/// panel, the inventory form and the sound alone.
	/// </summary>
	public void ReceiveMessage(bool message = false)
	{
		this.ReceiveMessageFromSL(message);
	}

	public void DeleteMessage()
	{
		this.DeleteMessageFromSL();
	}

	/// <summary>
	/// Fills and opens the detail panel. The type picks which icons show: "ITEM" shows lb_BoxCount,
	/// sp_ItemBg and sp_Item, while "MESSAGE" shows only sp_Message. sp_NotItem is handled in the
	/// switch below.
	/// </summary>
	public void SetMessageBox(Message message)
	{
		this.m_NowChoiceMessage = message;
		this.lb_BoxFrom.text = "From. " + m_NowChoiceMessage.sSenderUserID;							// 보낸이
		this.lb_BoxTitle.text = "[" + m_NowChoiceMessage.sTitle + "]";								// 제목
		this.lb_BoxMessage.text = "[704532]" + m_NowChoiceMessage.sMessage + "[-]";					// 메시지
		this.lb_BoxDate.text = m_NowChoiceMessage.dtPostDate;										// 출현 날짜

		this.lb_BoxCount.gameObject.SetActive(!m_NowChoiceMessage.sMessageType.Equals("MESSAGE"));	// 아이템 개수 오브젝트
		this.sp_ItemBg.gameObject.SetActive(!m_NowChoiceMessage.sMessageType.Equals("MESSAGE"));	// 아이템 BG 오브젝트
		this.sp_Unit.gameObject.SetActive(m_NowChoiceMessage.sMessageType.Equals("UNIT"));			// 유닛 오브젝트
		this.sp_Message.gameObject.SetActive(m_NowChoiceMessage.sMessageType.Equals("MESSAGE"));	// 메시지 오브젝트
		this.sp_Item.gameObject.SetActive(m_NowChoiceMessage.sMessageType.Equals("ITEM"));			// 아이템 오브젝트

		string[] strResult;
		// A type that matches no case changes neither sp_NotItem nor lb_BoxCount text, so both
		// keep what an earlier message set.
		switch(m_NowChoiceMessage.sMessageType)
		{
		case "UNIT":

			this.sp_NotItem.gameObject.SetActive(false);
			// sContent here is "name,count". For "X,1500" the sprite becomes "X" and the label
			// "1,500". With "#,##", a count of 0 formats as an empty string.
			strResult = m_NowChoiceMessage.sContent.Split(','); // 유닛 이름과 개수
			this.sp_Unit.spriteName = strResult[0]; // 유닛 이름

			// The cast expects the open scene to be the lobby. The atlas tests run in order, so a
			// name containing "UE" uses at_EType even if it also contains "A", and a name with
			// both "A" and "B" uses at_AType.
			LobbySceneControl wNowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
			if(this.sp_Unit.spriteName.Contains("UE"))
			{
				this.sp_Unit.atlas = wNowScene.at_EType;
			}
            else if (this.sp_Unit.spriteName.Contains("A"))
            {
                this.sp_Unit.atlas = wNowScene.at_AType;
            }
            else if (this.sp_Unit.spriteName.Contains("B"))
            {
                this.sp_Unit.atlas = wNowScene.at_BType;
            }
            else
            {
                this.sp_Unit.atlas = wNowScene.at_Base;
            }

			this.lb_BoxCount.text = int.Parse(strResult[1]).ToString("#,##");				// 유닛 개수

			break;
		case "ITEM":

			this.sp_NotItem.gameObject.SetActive(false);
			strResult = m_NowChoiceMessage.sContent.Split(','); // 아이템 이름과 개수
			this.sp_Item.spriteName = strResult[0];												// 아이템 이름
			this.lb_BoxCount.text = int.Parse(strResult[1]).ToString("#,##");				// 아이템 개수

			break;
		case "MESSAGE":

			this.sp_NotItem.gameObject.SetActive(false);

			break;
		case "GOLD":

			this.sp_NotItem.gameObject.SetActive(true);
			this.sp_NotItem.spriteName = "shop_gold";									// 골드 이미지
			// For GOLD, CASH and HEART, sContent is a bare number rather than a name,count pair.
			this.lb_BoxCount.text = int.Parse(m_NowChoiceMessage.sContent).ToString("#,##");			// 돈 개수

			break;
		case "CASH":

			this.sp_NotItem.gameObject.SetActive(true);
			this.sp_NotItem.spriteName = "shop_diamond";								// 다이아 이미지
			this.lb_BoxCount.text = int.Parse(m_NowChoiceMessage.sContent).ToString("#,##");			// 돈 개수

			break;
		case "HEART":

			this.sp_NotItem.gameObject.SetActive(true);
			this.sp_NotItem.spriteName = "shop_meat";									// 하트 이미지
			this.lb_BoxCount.text = int.Parse(m_NowChoiceMessage.sContent).ToString("#,##");			// 하트 개수

			break;
		}

		// The receive button is clickable and yellow only for an unreceived message that is not a
		// plain MESSAGE. An unreceived MESSAGE gets the brown sprite with a white label; any
		// received message gets a gray label.
		this.bt_BoxCheck.collider.enabled = !m_NowChoiceMessage.bReceived && m_NowChoiceMessage.sMessageType != "MESSAGE";
		this.bt_BoxCheck.Sprite.spriteName = !m_NowChoiceMessage.bReceived && m_NowChoiceMessage.sMessageType != "MESSAGE" ? "btn_yellow_m" : "btn_brown_m";
		this.bt_BoxCheck.Label.color = m_NowChoiceMessage.bReceived ? Color.gray : Color.white;

		this.m_gMessage.SetActive(true);
	}

	/// <summary>
	/// Returns the first inactive child in sibling order, or null when every child is active.
	/// </summary>
	private Transform GetUnusedGrid()
	{
		for(int i = 0; i < m_tScrollView.childCount; i++)
		{
			if(!m_tScrollView.GetChild(i).gameObject.activeSelf)
				return m_tScrollView.GetChild(i);
		}
		return null;
	}
	
	/// <summary>
	/// Started and stopped by name, which is what lets InitGrid's StopCoroutine("Check") reach it.
	/// Each pass yields at least one frame.
	/// </summary>
	private IEnumerator Check()
	{
		while(true)
		{
			// Cells are added while the view's y has scrolled past the bottom edge of the active
			// window (row m_GridIndex minus m_iMaxLine rows), and removed when it moves back above
			// the edge one row up. With 150-pixel rows and 10 lines, at m_GridIndex 12 the
			// threshold is 150*12 - 1500 = 300.
			if((m_tScrollView.localPosition.y > m_iGridHeight / m_iWidth * m_GridIndex - m_iGridHeight * m_iMaxLine) && m_GridIndex < messageList.Count)
			{
				// Only one cell moves per pass, so a fast scroll catches up over several passes.
				AddGridCell(true);
			}

			// The second guard requires m_GridIndex to be at least 11, because the row above the
			// window is m_GridIndex - 11 and must not be negative.
			if((m_tScrollView.localPosition.y < m_iGridHeight / m_iWidth * (m_GridIndex - 1) - m_iGridHeight * m_iMaxLine) && (m_GridIndex - m_iMaxLine * m_iWidth - 1 >= 0))
			{
				AddGridCell(false);
			}

			yield return new WaitForSeconds(0.001f);
		}
	}
	
	/// <summary>
	/// Moving down appends cell m_GridIndex at the bottom. Once more than 10 cells are active, the
	/// top one is hidden by name. Example: index 10 with 10 active shows cell 10, sets index 11 and
	/// active 11, then hides "0" (11-10-1) and drops active back to 10.
	/// </summary>
	private void AddGridCell(bool DownMove = true)
	{
		Transform newChild = GetUnusedGrid();

		if(DownMove)
		{
			SetGridChild(newChild, m_GridIndex);

			m_GridIndex++;
			m_ActiveIndex++;

			if(m_ActiveIndex > m_iMaxLine * m_iWidth)
			{
				m_tScrollView.FindChild((m_GridIndex - m_iMaxLine * m_iWidth - 1).ToString()).gameObject.SetActive(false);
				m_ActiveIndex--;
			}
		}
		else
		{
			// Moving up with m_GridIndex 11 (window 1 to 10): GridRow is 0, so cell 0 is shown,
			// the index drops to 10, and the cell named "10" is hidden, leaving window 0 to 9.
			int GridRow = m_GridIndex - m_iMaxLine * m_iWidth - 1;

			SetGridChild(newChild, GridRow);

			m_GridIndex--;
			m_ActiveIndex++;

			if(m_ActiveIndex > m_iMaxLine * m_iWidth)
			{
				m_tScrollView.FindChild(m_GridIndex.ToString()).gameObject.SetActive(false);
				m_ActiveIndex--;
			}
		}
	}

	/// <summary>
	/// Renames the cell to its list index so AddGridCell can find it later. Index 3 lands at (0,
	/// 600-450 = 150). The cell receives its message and this form.
	/// </summary>
	private void SetGridChild(Transform ts, int index)
	{
		ts.gameObject.SetActive(true);
		ts.gameObject.name = index.ToString();
		ts.localPosition = new Vector3(m_ifirstCellPosX + (index % m_iWidth) * m_iGridWidth, m_ifirstCellPosY - (index / m_iWidth) * m_iGridHeight, 0);
		ts.GetComponent<Grid_Message>().Init(messageList[index], this);
	}

	/// <summary>
	/// If the detail panel is open, Close only hides it, so a second Close is needed to close the
	/// form itself.
	/// </summary>
	public override void Close()
	{
		if(m_gMessage.activeSelf)
		{
			this.m_gMessage.SetActive(false);
			this.m_NowChoiceMessage = new Message();
		}
		else
		{
			// 폼이 닫힐때 버튼 컨트롤에 스테이트가 남아있으면 실행됨
			this.FormClosed += delegate(string str, object obj)
			{
				LobbySceneControl nowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
				// Clears the main form's info state only when it is still MESSAGE, leaving any
				// other state untouched.
				if(nowScene.MainFormInstance.m_NowInfoButtonState == Form_Main.InfoButtonState.MESSAGE)
				{
					nowScene.MainFormInstance.m_NowInfoButtonState = Form_Main.InfoButtonState.NONE;
				}
			};
			
			base.Close();
		}
	}

	#region SLDatabase

	private void ReceiveMessageFromSL(bool message)
	{
		// Only a true result saves the table and asks the lobby to CheckMessage. On false nothing
		// changes and the panel stays open.
		bool wResult = MonoSingleton<SLDatabase>.Instance.tbNotice.ReceiveMessage(this.m_NowChoiceMessage.ID);
		if(wResult)
		{
			MonoSingleton<SLDatabase>.Instance.tbNotice.Save();
			if(message)
			{
				LobbySceneControl nowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
				nowScene.CheckMessage(delegate (ResultEventArgs arg, object obj)
				{
					this.InitGrid(true);	// 메시지 그리드 새로고침
					this.m_NowChoiceMessage = new Message();
				});
			}
			else
			{
				LobbySceneControl nowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
				nowScene.CheckMessage(delegate (ResultEventArgs arg, object obj)
				{
					this.InitGrid(true);	// 메시지 그리드 새로고침
					this.m_gMessage.SetActive(false);	// 선택한 메시지 유아이 닫음
					this.m_NowChoiceMessage = new Message();
					Form_Inventory wFamInventory = (Form_Inventory)GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Inventory);
					if(wFamInventory != null)
					{
						wFamInventory.RefreshInventory();
					}
					GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_26, false);
				});
			}
		}
	}

	/// <summary>
	/// On success the callback rebuilds the grid and refreshes the inventory form if one is open.
	/// The detail panel and the selection are left as they are.
	/// </summary>
	private void ReceiveMessageAllFromSL()
	{
		bool wResult = MonoSingleton<SLDatabase>.Instance.tbNotice.ReceiveMessageAll();
		if(wResult)
		{
			LobbySceneControl nowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
			nowScene.CheckMessage(delegate (ResultEventArgs ar1, object ob1)
			{
				this.InitGrid(true);	// 메시지 그리드 새로고침
				Form_Inventory wFamInventory = (Form_Inventory)GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Inventory);
				if(wFamInventory != null)
				{
					wFamInventory.RefreshInventory();
				}
			});
		}
	}

	/// <summary>
	/// On success it saves, then the CheckMessage callback shows the FORM_MESSAGE_10 notice,
	/// rebuilds the grid, closes the panel and clears the selection.
	/// </summary>
	private void DeleteMessageFromSL()
	{
		bool wResult = MonoSingleton<SLDatabase>.Instance.tbNotice.DeleteMessage(this.m_NowChoiceMessage.ID);
		if(wResult)
		{
			MonoSingleton<SLDatabase>.Instance.tbNotice.Save();
			LobbySceneControl nowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
			nowScene.CheckMessage(delegate (ResultEventArgs arg, object obj)
			{
				// 삭제 팝업 띄우고
				Form_MessageBox wForm = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText(FORM_MESSAGE_10), "Notice", false);
				this.InitGrid(true);	// 메시지 그리드 새로고침
				this.m_gMessage.SetActive(false);	// 선택한 메시지 유아이 닫음
				this.m_NowChoiceMessage = new Message();
			});
		}
	}

	/// <summary>
	/// On success the callback only rebuilds the grid. On false nothing changes.
	/// </summary>
	private void DeleteMessageAllFromSL()
	{
		bool wResult = MonoSingleton<SLDatabase>.Instance.tbNotice.DeleteMessageAll();
		if(wResult)
		{
			LobbySceneControl nowScene = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
			nowScene.CheckMessage(delegate (ResultEventArgs ar1, object ob1)
			{
				this.InitGrid(true);	// 메시지 그리드 새로고침
			});
		}
	}


	#endregion

}
