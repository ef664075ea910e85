/*
 * Shows a user's profile popup. Init caches the widgets by hierarchy path, wires every button and
 * fills the nickname, comment, level and profile picture from the server JSON. Four of the
 * handlers follow one pattern: they request /Login/GetUserInfo and, only when the reply succeeds,
 * open another form and pass it the reply JSON. The guest book is filled with instantiated message
 * rows. Their delete buttons are gathered into m_messageDeleteButtonList, which the delete button
 * shows or hides as a group through m_isDelete.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PritaDor;
using System.Linq;

public class Form_UserProfile : Form_Base
{
	public GameObject grid_BoardItem;

	private Transform tf_ScrollView;
	/// <summary>
	/// Filled in Init in step with lb_WishItemButton, so index i in both lists belongs to the same
	/// WishItem(i+1) slot.
	/// </summary>
	private List<UISprite> lb_WishItemList = new List<UISprite>();
	private List<MIButton> lb_WishItemButton = new List<MIButton>();

	private MIButton bt_Close;
	private MIButton bt_GiftDisplay;
	private MIButton bt_BarrackInfo;
	private MIButton bt_FixComment;
	private MIButton bt_BoardWrite;
	private MIButton bt_MessageDelete;


	private UILabel lb_Title;
	private UILabel lb_GiftDisplay;
	private UILabel lb_BarrackInfo;
	private UILabel lb_WifeNickname;
	private UILabel lb_MaritalStatus;
	private UILabel lb_UserName;
	private UILabel lb_Comment;
	private UILabel lb_Level;
	private UILabel lb_WishList;
	private UILabel lb_WishListDescription;
	private UILabel lb_GuestBoard;
	private UILabel lb_GuestBoardDescription;
	private UILabel lb_Empty;
	


	/// <summary>
	/// Number of guest-book rows Init creates; a value of zero shows the empty-state text and box
	/// instead.
	/// </summary>
	int MessageCount = 10;
	private UISprite sp_Empty;
	private UISprite sp_Ring;
	private UITexture tx_Profile;
	/// <summary>
	/// True while the per-row delete buttons are shown; OnMessageDelete flips it and applies it to
	/// every entry of m_messageDeleteButtonList.
	/// </summary>
	private bool m_isDelete = false;
	private List<Transform> m_messageDeleteButtonList = new List<Transform>();

	/// <summary>
	/// Click handlers are subscribed only here, so no button reacts until Init has run. Reads
	/// USER_NICKNAME, USER_COMMENT, CHARACTER and PROFILE_URL from json; the state argument is not
	/// read.
	/// </summary>
	public void Init(JSONObject json, ProfileButton.ProfileState state)
	{
		lb_Empty = GetLabel("Background/GuestBook/EmptyText");
		sp_Empty = GetSprite("Background/GuestBook/EmptyBox");

		sp_Ring = GetSprite("Background/UserInfo/ImageBG/RingImage");
		tx_Profile = this.transform.FindChild("Background/UserInfo/ImageBG/ProfileImage").GetComponent<UITexture>();
		
		tf_ScrollView = GetGameObject("Background/GuestBook/ScrollView").transform;
		SetSubPanelDepth(tf_ScrollView.gameObject, 1);

		//Background - UserInfo - [ Comment / Nickname / ImageBG - ProfileImage,RingImage ]
		lb_UserName = GetLabel("Background/UserInfo/InfoBG/Nickname");
		lb_Comment = GetLabel("Background/UserInfo/CommentBG/Comment");
		lb_Level = GetLabel("Background/UserInfo/InfoBG/LevelBG/Level");

		//Top Button
		bt_Close = GetButton("CloseButton");
		bt_Close.ButtonClicked += OnClose;

		//Background - Button
		bt_BarrackInfo = GetButton("Background/BarrackInfoButton");
		bt_BarrackInfo.ButtonClicked += OnBarrackInfo;

		bt_GiftDisplay = GetButton("Background/GiftDisplayButton");
		bt_GiftDisplay.ButtonClicked += OnGiftDisplay;

		bt_MessageDelete = GetButton("Background/DeleteButton");
		bt_MessageDelete.ButtonClicked += OnMessageDelete;

		bt_FixComment = GetButton("Background/UserInfo/CommentBG/CommentFixButton");
		bt_FixComment.ButtonClicked += OnFixComment;

		//Background - GuestBook - WriteBoardBG - [ WriteButton ]
		bt_BoardWrite = GetButton("Background/GuestBook/WriteBoardBG/WriteButton");
		bt_BoardWrite.ButtonClicked += OnBoardWrite;

		//Background - WishList - WishItem - 5 - Button - [ Item1~5 ]

		for (int i = 0; i < 5; i++)
		{
			// Paths are 1-based: i = 0 looks up WishItem1/Button and its sprite Item1.
			lb_WishItemButton.Add(GetButton("Background/WishList/WishItem"+ (i+1) + "/Button"));
			lb_WishItemList.Add(GetSprite("Background/WishList/WishItem"+ (i+1) + "/Button/Item"+ (i+1)));
		}

		for (int i = 0; i < 5; i++)
		{
			// All five wish buttons share OnWishItem, which does the same thing whichever of them
			// was clicked.
			lb_WishItemButton[i].ButtonClicked += OnWishItem;
		}

		lb_UserName.text = json.GetField("USER_NICKNAME").str;
		// When USER_COMMENT is null or empty, shows the localized Form_UserInfo11 text followed by
		// the nickname. lb_UserName is set on the line above so that this fallback can use it.
		lb_Comment.text = json.GetField("USER_COMMENT").str == null || json.GetField("USER_COMMENT").str == string.Empty ? GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo11") + lb_UserName.text : json.GetField("USER_COMMENT").str;

		JSONObject Character = json.GetField("CHARACTER");
		// The level comes from the numeric iCharacterLevel field of the nested CHARACTER object.
		lb_Level.text = Character.GetField("iCharacterLevel").n.ToString();

		bool ringState = false;

		sp_Ring.gameObject.SetActive(ringState);
		// The picture is loaded by a coroutine, so tx_Profile may fill in on later frames after
		// Init has returned.
		StartCoroutine(gFunction.GetProfileImage(json.GetField("PROFILE_URL").str, tx_Profile));

		// Rows are created only for a nonzero count, and the empty-state text and box are hidden
		// then; with no messages only those two are shown.
		if (MessageCount != 0)
		{
			CreateMessageGrid(MessageCount);
			lb_Empty.gameObject.SetActive(false);
			sp_Empty.gameObject.SetActive(false);
		}
		else
		{
			lb_Empty.gameObject.SetActive(true);
			sp_Empty.gameObject.SetActive(true);
		}

		// Delete mode starts off, which matches the row delete buttons because CreateMessageGrid
		// creates them hidden.
		m_isDelete = false;
	}

	/// <summary>
	/// Instantiates messageCount rows from grid_BoardItem under the scroll view and stacks them 150
	/// units apart from y = 100: row 0 sits at 100, row 1 at -50 and row 2 at -200.
	/// Grid_BoardMessage's delete handler re-lays out the rows with the same formula, so the two
	/// must change together.
	/// </summary>
	void CreateMessageGrid(int messageCount)
	{
		for (int i = 0; i < messageCount; i++)
		{
			GameObject grid = Instantiate(grid_BoardItem) as GameObject;
			Transform tf_grid = grid.transform;
			tf_grid.parent = tf_ScrollView;
			tf_grid.localPosition = new Vector3(0, -i * 150 + 100, 0);
			// Setting the parent keeps the world scale, so the local scale is reset to one
			// afterwards.
			tf_grid.localScale = Vector3.one;
			tf_grid.GetComponent<Grid_BoardMessage>().Init();
			Transform messageDeleteButton = tf_grid.FindChild("bt_Delete");
			// Each row's delete button starts hidden and is stored so that OnMessageDelete can
			// show or hide all of them together.
			messageDeleteButton.gameObject.SetActive(false);
			m_messageDeleteButtonList.Add(messageDeleteButton);
		}
	}

	/// <summary>
	/// Opens the gift display only after /Login/GetUserInfo succeeds and hands it the reply JSON;
	/// on failure nothing opens. ClickFinish runs right after WebConnect is called, without waiting
	/// for the callback.
	/// </summary>
	private void OnGiftDisplay(ButtonClickEventArgs arg, object obj)
	{
		MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null,
		(ResultEventArgs ar, object ob) =>
		{
			if (ar.Result)
			{
				JSONObject OtherInfo = (JSONObject)ob;

				Form_GiftDisplay GiftDisplay =
					GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.GiftDisplay, false, true) as Form_GiftDisplay;
				GiftDisplay.Init(OtherInfo, ProfileButton.ProfileState.USER);
			}
		});

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// Follows the same request-then-open sequence as OnGiftDisplay, but opens the user info form.
	/// </summary>
	private void OnBarrackInfo(ButtonClickEventArgs arg, object obj)
	{
		MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null,
		(ResultEventArgs ar, object ob) =>
		{
			if (ar.Result)
			{
				JSONObject OtherInfo = (JSONObject)ob;

				Form_UserInfo UserInfo =
					GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.UserInfo, false, true) as Form_UserInfo;
				UserInfo.Init(OtherInfo, ProfileButton.ProfileState.USER);
			}

		});

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// Rejects the current comment when it contains any entry of the prohibited word list as a
	/// substring: it shows Form_UserInfo2 and releases the button before returning. Otherwise the
	/// text is posted as the comment parameter to /Message/SetComment, and Form_UserInfo1 is shown
	/// only when that request succeeds.
	/// </summary>
	private void OnFixComment(ButtonClickEventArgs arg, object obj)
	{
		if (GameDataManager.Instance.ProhibitWordList.Exists(Obj => lb_Comment.text.Contains(Obj)))
		{
			MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo2"), "Notice", true, 0);
			arg.Button.ClickFinish();
			return;
		}

		Dictionary<string, string> arrParam = new Dictionary<string, string>();
		arrParam.Add("comment", lb_Comment.text);

		MINetworkUtil.Instance.WebConnect("/Message/SetComment", arrParam,
		(ResultEventArgs ar, object ob) =>
		{
			if (ar.Result)
			{
				MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_UserInfo1"), "Notice", true, 0);
			}

		});

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// Reaches the gift shop through the same user-info request as OnWishItem.
	/// </summary>
	private void OnBoardWrite(ButtonClickEventArgs arg, object obj)
	{
		MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null,
		(ResultEventArgs ar, object ob) =>
		{
			if (ar.Result)
			{
				JSONObject OtherInfo = (JSONObject)ob;

				Form_GiftShop giftShop =
					GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.GiftShop, false, true) as Form_GiftShop;
				giftShop.Init(OtherInfo, ProfileButton.ProfileState.USER);
			}
		});

		arg.Button.ClickFinish();
	}

	private void OnWishItem(ButtonClickEventArgs arg, object obj)
	{
		MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null,
		(ResultEventArgs ar, object ob) =>
		{
			if (ar.Result)
			{
				JSONObject OtherInfo = (JSONObject)ob;

				Form_GiftShop giftShop =
					GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.GiftShop, false, true) as Form_GiftShop;
				giftShop.Init(OtherInfo, ProfileButton.ProfileState.USER);
			}
		});

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// Toggles delete mode and shows or hides every stored row delete button to match. Buttons of
	/// rows that were already deleted stay out of view, because their row object is inactive.
	/// </summary>
	private void OnMessageDelete(ButtonClickEventArgs arg, object obj)
	{
		m_isDelete = !m_isDelete;

		m_messageDeleteButtonList.ForEach(rhs => rhs.gameObject.SetActive(m_isDelete));
		arg.Button.ClickFinish();
	}

	private void OnClose(ButtonClickEventArgs arg, object obj)
	{
		Close();
		arg.Button.ClickFinish();
	}
}
