/*
 * Drives the lobby's main screen. It finds its labels, buttons and panels by child path, shows the
 * player's level, experience, currencies and count of messages not yet received, and runs a
 * one-second countdown for the next heart. Most navigation slides the main character away with
 * MoveCharacter and then does its work in the tween's finish callback: it clears
 * GameDataManager.m_bMoveCharacter, switches the button groups with SetMainButtons and opens a
 * form through the current scene control. m_NowBottomButtonState and m_NowInfoButtonState record
 * which form is open, so a repeat click only finishes the button and a different click closes the
 * last form before opening the new one. Start reads GameDataManager flags to reopen the inventory,
 * the heart shop or the stage view directly.
 */
using UnityEngine;
using System.Collections;
using gStruct;
using System;
using PritaDor;
using System.Collections.Generic;

/// <summary>
/// Lobby form. Its Close override has an empty body, so closing it does nothing and it stays up
/// while other forms open over it.
/// </summary>
public class Form_Main : Form_Base
{
	//Object
	private GameObject m_gInfoBox;
    private GameObject m_gBtns_Main;
    /// <summary>
    /// ActiveMainButtons hides this group by moving it 800 units to the right rather than
    /// deactivating it.
    /// </summary>
    private GameObject m_g1st;
	private GameObject m_gBtns_Side;
	private GameObject m_gBtns_Bottom;
	/// <summary>
	/// Root of the lobby character. MoveCharacter tweens it away, and a click sends ACTION to each
	/// child that has a MainCharacterBase.
	/// </summary>
	private GameObject m_gMainCharacter;
	/// <summary>
	/// Heart countdown panel. It is shown only while the heart count is below DEFAULT_HEART_COUNT.
	/// </summary>
	private GameObject m_gHeartGen;
	/// <summary>
	/// Hot-time popup. Each press of bt_HotTime toggles it.
	/// </summary>
	private GameObject m_gHotTimeInfo;

    //Button
    private MIButton bt_Stage;
    private MIButton bt_Multi;
    private MIButton bt_Infinity;
    private MIButton bt_Bag;
    private MIButton bt_Quest;
    private MIButton bt_Shop;
    private MIButton bt_Unit;
    private MIButton bt_WorldMap;
    private MIButton bt_Message;
    private MIButton bt_Setting;
    private MIButton bt_Friend;
	private MIButton bt_Attendance;
	private MIButton bt_NoticeList;
	private MIButton bt_EventStage;
	private MIButton bt_HotTime;
	private MIButton bt_Coupon;
	private MIButton bt_Pakage;
	private MIButton bt_Userinfo;
	private MIButton bt_Book;
	private MIButton bt_MoreGame;

    //Label
    private UILabel lb_UserID;
    private UILabel lb_Cash;
    private UILabel lb_Gold;
    private UILabel lb_Heart;
    private UILabel lb_MessageCount;
	private UILabel lb_HeartGen;
	private UILabel lb_HotTimeInfo;
	private UILabel lb_UserLevel;
	private UILabel lb_UserExp;
	public UILabel osj_Label;

	private UISprite sp_HotTimeInfoBg;

	private UITexture tx_UserProfile;
	private UISlider sl_UserLevel;

	/// <summary>
	/// Bottom-bar form that is open now. NONE means the lobby itself is showing. BottomBtnClicked
	/// uses it to ignore a repeat click and to choose between sliding the character and swapping
	/// forms.
	/// </summary>
	public BottomButtonState m_NowBottomButtonState;
	/// <summary>
	/// Side or info form that is open now. It is set by InfoButtonClicked.
	/// </summary>
	public InfoButtonState m_NowInfoButtonState;

	private MainFormAnimationControl m_AniCon;

    public enum BottomButtonState
    {
        NONE = 0,
        SHOP = 1,
        BAG = 2,
        QUEST = 3,
        UNIT = 4,
        WORLDMAP = 5
    }

    public enum InfoButtonState
    {
        NONE = 0,
        FRIEND = 1,
        MESSAGE = 2,
        SETTING = 3,
        QUEST = 4
    }

    public void Start()
    {
        // BGM_4 starts only on a fresh lobby entry. When m_bStartedGame is set, the last branch of
        // Start handles the return from a game instead.
        if (!GameDataManager.Instance.m_bStartedGame)
        {
            GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);
        }

		GameDataManager.Instance.m_bFormAniState = true;

		// Must run before InitLabels, because the hot-time background sprite that InitLabels
		// resizes is found here.
		InitMemberObject();

        InitLabels();

        InitButtons();

		tx_UserProfile = transform.FindChild ("InfoBox/tx_UserProfile").GetComponent<UITexture> ();

		// Loads the image at the player's platform URL into the profile texture as a coroutine, so
		// the rest of Start does not wait for it.
		StartCoroutine (gFunction.GetProfileImage (GameDataManager.Instance.UserInfo.sPlatformURL, tx_UserProfile));

		m_NowBottomButtonState = BottomButtonState.NONE;
		m_NowInfoButtonState = InfoButtonState.NONE;

		// Fills the level, currency and message labels and starts the heart countdown check. It
		// needs the labels and panels found above.
		SetMainInfo (true, true);
		InitMainCharacter ();
		SetAnimationDepth (m_AniCon.m_Ani_Bird_1.gameObject, 1);
		SetAnimationDepth (m_AniCon.m_Ani_Bird_2.gameObject, 1);

		// The two bird animations get their depth before the animation controller is initialised.
		m_AniCon.Init();

		// Requests to return to a form are checked in this order. If both flags were set, only the
		// inventory opens. Each flag is cleared inside its callback, after its form has opened.
		if (GameDataManager.Instance.m_bOpenInventory) 
		{
			// Called while the open flag is still set. SetMainButtons therefore shows the
			// character and info box but skips showing the main buttons and moving the character
			// back.
			SetMainButtons (true, true);
			// The inventory opens only after the character's slide-out tween has finished.
			MoveCharacter (new EventDelegate (delegate {

				GameDataManager.Instance.m_bMoveCharacter = false;

				m_NowBottomButtonState = BottomButtonState.BAG;
				SetMainButtons (false, true);
				GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Inventory);

				GameDataManager.Instance.m_bOpenInventory = false;
			}));
		} 
		else if(GameDataManager.Instance.m_bOpenHeartShop)
		{
			SetMainButtons (true, true);
			MoveCharacter (new EventDelegate (delegate {
				
				GameDataManager.Instance.m_bMoveCharacter = false;

				m_NowBottomButtonState = BottomButtonState.SHOP;
				SetMainButtons (false, true);
				Form_Shop form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Shop) as Form_Shop;

				GameDataManager.Instance.m_bOpenHeartShop = false;

				// The heart list is opened from the shop's FormOpened event, so it waits until the
				// shop form has opened.
				form.FormOpened += delegate(string st1, object ob1) {
					form.OpenShopListView ( Form_ShopListView.ListState.HEART);
				};

			}));
		}
        else if (GameDataManager.Instance.m_bStartedGame)
        {            
			TweenPosition tp = m_gInfoBox.GetComponent<TweenPosition> ();
			tp.enabled = false;

			m_gInfoBox.transform.localPosition = tp.to;

			GameDataManager.Instance.m_bMoveCharacter = false;
			GameDataManager.Instance.m_bStartedGame = false;
			SetMainButtons (false, false);
			GetMyStageInfo ();
        }
    }

    private void InitMemberObject()
    {
        m_gInfoBox = GetGameObject("InfoBox");
        m_gBtns_Main = GetGameObject("Btns_Main");
        m_g1st = GetGameObject("Btns_Main/1st");
		m_gBtns_Side = GetGameObject("Btns_Side");
		m_gBtns_Bottom = GetGameObject("Btns_Bottom");
        m_gMainCharacter = GetGameObject("MainCharacter");

        m_gHotTimeInfo = GetGameObject("Btns_Side/HotTimeInfo");
		sp_HotTimeInfoBg = GetSprite ("Btns_Side/HotTimeInfo/sp_Bg");

		sl_UserLevel = transform.FindChild("InfoBox/UserLevel/sl_UserLevel").GetComponent<UISlider>();

		m_AniCon = gameObject.GetComponent<MainFormAnimationControl> ();

		// Triggers the ACTION animation on every direct child that has a MainCharacterBase.
		// Children without one are skipped.
		m_gMainCharacter.GetComponent<MIButton> ().ButtonClicked += delegate (ButtonClickEventArgs arg, object obj) {

			Transform tr = m_gMainCharacter.transform;

			for(int i = 0; i < tr.childCount; i++)
			{
				MainCharacterBase mcb = tr.GetChild(i).GetComponent<MainCharacterBase>();

				if(mcb != null)
				{
					mcb.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
				}
			}

			arg.Button.ClickFinish();
		};

		m_gHeartGen = GetGameObject ("InfoBox/CostInfo/HeartGen");

		// The hot-time popup gets a depth one above the info box (151 against 150), and the side
		// buttons get 3.
		SetSubPanelDepth (m_gInfoBox, 150);
		SetSubPanelDepth (m_gHotTimeInfo, 151);
		SetSubPanelDepth (m_gBtns_Side, 3);

		// CheckSpecial needs the side button group to exist, so it runs at the end of member
		// setup.
		CheckSpecial ();
    }

    private void InitLabels()
    {
        lb_UserID = GetLabel("lb_UserID");
        lb_Cash = GetLabel("lb_Cash");
        lb_Gold = GetLabel("lb_Gold");
        lb_Heart = GetLabel("lb_Heart");
        lb_MessageCount = GetLabel("lb_Count");
		lb_HeartGen = GetLabel ("InfoBox/CostInfo/HeartGen/lb_HeartGen");
		lb_HotTimeInfo = GetLabel ("Btns_Side/HotTimeInfo/lb_Info");

		lb_UserLevel = GetLabel ("InfoBox/UserLevel/lb_Level");
		lb_UserExp = GetLabel ("InfoBox/UserLevel/sl_UserLevel/lb_Percent");

		// Only events with bUse set are listed, numbered from 1 and separated by CRLF with no
		// trailing break. For example, two events give "1. A\r\n2. B".
		List<EventState> evList = GameDataManager.Instance.EventStateList.FindAll (obj => obj.bUse == true);

		string str = string.Empty;

		for (int i = 0; i < evList.Count; i++) 
		{
			if( i != evList.Count - 1)
			{
				str += (i + 1) + ". " + evList [i].sDescription + "\r\n";
			}
			else
			{
				str += (i + 1) + ". " + evList [i].sDescription;
			}
		}

		lb_HotTimeInfo.text = str;

		// The background is 370 wide and grows by 36 per event. Two events give a height of 172,
		// and no events leave an empty label with a height of 100.
		sp_HotTimeInfoBg.SetDimensions (370, 100 + evList.Count * 36);

		// Button captions are localised text looked up by key through the language control.
		GetLabel ("Btns_Bottom/bt_Bag/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main2");
		GetLabel ("Btns_Bottom/bt_Quest/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main3");
		GetLabel ("Btns_Bottom/bt_Shop/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main4");
		GetLabel ("Btns_Bottom/bt_Unit/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main5");

		GetLabel ("Btns_Side/bt_Coupon/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main7");
		GetLabel ("Btns_Side/bt_Pakage/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main6");
		GetLabel ("Btns_Side/bt_Attendance/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main8");
		GetLabel ("Btns_Side/bt_NoticeList/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Notice1");
		GetLabel ("Btns_Side/bt_MoreGame/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Setting18");
    }

    private void InitButtons()
    {
        bt_Stage = GetButton("bt_Stage");
        // The field names differ from the child names: bt_Multi is "bt_Pvp" and bt_Infinity is
        // "bt_Infinite".
        bt_Multi = GetButton("bt_Pvp");
        bt_Infinity = GetButton("bt_Infinite");
		bt_Userinfo = GetButton ("tx_UserProfile");
        bt_Bag = GetButton("bt_Bag");
        bt_Quest = GetButton("bt_Quest");
        bt_Shop = GetButton("bt_Shop");
        bt_Unit = GetButton("bt_Unit");
        bt_WorldMap = GetButton("bt_WorldMap");

        bt_Friend = GetButton("Btns_Side/bt_Friend");
        bt_Message = GetButton("Btns_Side/bt_Message");
        bt_Setting = GetButton("InfoBox/bt_Setting");
		bt_Attendance = GetButton ("Btns_Side/bt_Attendance");
		bt_NoticeList = GetButton ("Btns_Side/bt_NoticeList");
		bt_EventStage = GetButton ("Btns_Side/bt_EventStage");
		bt_HotTime = GetButton ("Btns_Side/bt_HotTime");
		bt_Coupon = GetButton ("Btns_Side/bt_Coupon");
		bt_Pakage = GetButton ("Btns_Side/bt_Pakage");
		bt_MoreGame = GetButton ("Btns_Side/bt_MoreGame");

		// Hot time is visible only if any event has bUse. The event stage is visible only when
		// EVENT_MAGPIE_STAGE is exactly "TRUE", a case-sensitive match unlike the ToUpper check in
		// CheckPakage.
		bt_HotTime.gameObject.SetActive (GameDataManager.Instance.EventStateList.Exists (obj => obj.bUse == true));
		bt_EventStage.gameObject.SetActive (GameDataManager.Instance.GameConfig.EVENT_MAGPIE_STAGE.Equals("TRUE"));

		bt_Book = GetButton ("InfoBox/bt_Book");

        bt_Multi.ButtonClicked += (MultiGameButtonClicked);
        bt_Stage.ButtonClicked += (StageGameButtonClicked);
        bt_Infinity.ButtonClicked += (InfinityButtonClicked);
		bt_Userinfo.ButtonClicked += (UserIndfoButtonClicked);
		bt_Unit.ButtonClicked += (UnitButtonClicked);
        bt_Shop.ButtonClicked += (ShopButtonClicked);
        bt_Bag.ButtonClicked += (BagButtonClicked);
        bt_Quest.ButtonClicked += (QuestButtonClicked);
		bt_WorldMap.ButtonClicked += (WorldMapButtonClicked);
        bt_Setting.ButtonClicked += (SettingButtonClicked);
        bt_Message.ButtonClicked += (MessageButtonClicked);
        bt_Friend.ButtonClicked += (FriendButtonClicked);
		bt_Attendance.ButtonClicked += (AttendanceButtonClicked);
		bt_NoticeList.ButtonClicked += (NoticeListButtonClicked);
		bt_EventStage.ButtonClicked += (EventStageButtonClicked);
		bt_Coupon.ButtonClicked += (CouponButtonClicked);
		bt_Pakage.ButtonClicked += (PakageButtonClicekd);
		bt_MoreGame.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj) {

			GameDataManager.Instance.m_SDKControl.MoreGame();
			arg.Button.ClickFinish();
			
		};

		// The world map button is hidden here, even though its click handler was attached just
		// above.
		bt_WorldMap.gameObject.SetActive (false);

		bt_Book.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj) {

			GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Book);
			arg.Button.ClickFinish();

		};

		// Uses ButtonPressed rather than ButtonClicked, and each press flips the popup's active
		// state.
		bt_HotTime.ButtonPressed += delegate(ButtonClickEventArgs arg, object obj) {

			m_gHotTimeInfo.SetActive(!m_gHotTimeInfo.activeSelf);

			arg.Button.ClickFinish();
		};

		// The sprite reflects m_bInfinityOepn, the same flag InfinityButtonClicked checks before
		// doing anything.
		if(GameDataManager.Instance.m_bInfinityOepn)
		{
			bt_Infinity.Sprite.spriteName = "lobby_mode_2";
		}
		else
		{
			bt_Infinity.Sprite.spriteName = "lobby_mode_2_off";
		}

		GameDataManager.Instance.m_SDKControl.FriendSetActive (this);

		// Runs after the SDK control call. This check can only hide the package button, never show
		// it.
		CheckPakageButton ();

		(GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).StartQuestClearView();

		bt_MoreGame.gameObject.SetActive (GameDataManager.Instance.m_SDKControl.GetMoreGameState ());
    }

	/// <summary>
	/// Hides the package button once both dtBuyPackage1 and dtBuyPackage2 are non-empty. If either
	/// is empty, the button keeps its current state.
	/// </summary>
	public void CheckPakageButton()
	{
		if(bt_Pakage.gameObject.activeSelf 
		   && !string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage1)
		   && !string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage2) )
		{
			bt_Pakage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the special info only while PensionRemained is above 0, and never hides it. "@@" in
	/// the localised text is replaced by the count, so a value of 5 puts "5" in the label.
	/// </summary>
	public void CheckSpecial()
	{
		if (GameDataManager.Instance.PensionRemained > 0) 
		{
			GetGameObject ("Btns_Side/SpecialInfo").SetActive (true);

			string str = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Main9").Replace("@@", GameDataManager.Instance.PensionRemained.ToString());

			GetLabel ("Btns_Side/SpecialInfo/lb_Date").text = str;
		}
	}

	/// <summary>
	/// With china true, the friend button is hidden and the coupon button is shown. The package
	/// button needs both china and usePakage. With china false, only the friend button is shown.
	/// </summary>
	public void SetChinaUI(bool china, bool usePakage)
	{
		bt_Friend.gameObject.SetActive (!china);
		bt_Coupon.gameObject.SetActive (china);
		bt_Pakage.gameObject.SetActive (china && usePakage);
		bt_Coupon.gameObject.SetActive (china);
	}

	/// <summary>
	/// Does nothing once the hearts are at the maximum. With a last-generation timestamp it
	/// restarts the countdown from that server-adjusted time. Without one, CheckHeartFromSL only
	/// shows the panel and no countdown runs.
	/// </summary>
	private void HeartGenTimeCheck()
	{
		if(CheckHeartCount())
		{
			if(GameDataManager.Instance.UserInfo.dtLastHeartGen != string.Empty)
			{
				// The coroutine is stopped by name before it is started again, so only one
				// countdown runs. The string overload is needed because StopCoroutine(string)
				// stops only coroutines started by that same name.
				StopCoroutine("CheckGenTime");
				StartCoroutine("CheckGenTime", gFunction.CalcServerTime(GameDataManager.Instance.UserInfo.dtLastHeartGen));
            }
            else
            {
				CheckHeartFromSL();
            }
        }            
    }

	private bool CheckHeartCount()
	{
		// Decodes the stored heart value with gFunction.DescriptionMD5 and compares it with the
		// configured default. For example, 3 against 5 returns true. int.Parse throws if either
		// text is not a whole number.
		return int.Parse(gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sHeart)) < int.Parse(GameDataManager.Instance.GameConfig.DEFAULT_HEART_COUNT);
	}

	/// <summary>
	/// Remaining seconds are HEART_REFRESH_TIME minus the seconds since the last generation, with
	/// m_iTimeDefference added to local time. For example, 600 with 130 elapsed gives 470. It
	/// counts down once a second, and at zero or below it hands off to CheckGenTimeFromSL, which
	/// adds a heart.
	/// </summary>
	private IEnumerator CheckGenTime(System.DateTime datetime)
	{
		m_gHeartGen.SetActive (true);

		TimeSpan time = System.DateTime.Now.AddSeconds(GameDataManager.Instance.m_iTimeDefference) - datetime;

		int i = int.Parse(GameDataManager.Instance.GameConfig.HEART_REFRESH_TIME) - (int)time.TotalSeconds;

		while(true)
		{
			// Shows minutes and seconds, each padded to two digits, so 470 is shown as "07:50".
			lb_HeartGen.text = (i/60).ToString().PadLeft(2, '0') + ":" + (i%60).ToString().PadLeft(2, '0');

			if(i <= 0)
			{
				CheckGenTimeFromSL ();
				break;
			}

			i--;

			yield return new WaitForSeconds(1.0f);
		}
	}

	private void EventStageButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.EventStage);
		arg.Button.ClickFinish ();
	}
	//Button클릭 이벤트
	#region
	private void MultiGameButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        Debug.Log("StartConnect");

        arg.Button.ClickFinish();
    }

	private void UserIndfoButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		GetUserInfoFromSL ();

		arg.Button.ClickFinish();
	}

	/// <summary>
	/// ClickFinish is delayed until the character has slid out and the stage view has opened, so
	/// the button stays busy during the tween.
	/// </summary>
	public void StageGameButtonClicked(ButtonClickEventArgs arg, object obj)
    {
 		MoveCharacter (new EventDelegate (delegate {
		
			GameDataManager.Instance.m_bMoveCharacter = false;
			
			SetMainButtons (false, false);			
			GetMyStageInfo ();
			
			arg.Button.ClickFinish ();
		}));
    }

    /// <summary>
    /// When infinity mode is locked, the click is finished at once and the character does not move.
    /// </summary>
    private void InfinityButtonClicked(ButtonClickEventArgs arg, object obj)
    {
		if(GameDataManager.Instance.m_bInfinityOepn)
		{
			MoveCharacter (new EventDelegate (delegate {
				
				GameDataManager.Instance.m_bMoveCharacter = false;
				
				SetMainButtons (false, false);
				GetInfinityRankingFromSL (arg);
			}));
		}
		else
		{
			arg.Button.ClickFinish ();
		}
    }

	private void UnitButtonClicked(ButtonClickEventArgs arg, object obj)
    {
		BottomBtnClicked (BottomButtonState.UNIT, BaseSceneControl.FormName.Unit, arg.Button);
    }

	private void ShopButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        BottomBtnClicked(BottomButtonState.SHOP, BaseSceneControl.FormName.Shop, arg.Button);
    }

	private void BagButtonClicked(ButtonClickEventArgs arg, object obj)//Inventory
    {
        BottomBtnClicked(BottomButtonState.BAG, BaseSceneControl.FormName.Inventory, arg.Button);
    }

	/// <summary>
	/// Quest state comes from the local database before the quest form is opened.
	/// </summary>
	private void QuestButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        GetQuestStateFromSL(arg, obj);
    }

	private void WorldMapButtonClicked(ButtonClickEventArgs arg, object obj)
    {
		MoveCharacter(new EventDelegate(delegate
		{
		    GameDataManager.Instance.m_bMoveCharacter = false;

		    SetMainButtons(false, false); 
			GetMyWorldMapInfo();

			arg.Button.ClickFinish();
		}));
    }

	/// <summary>
	/// The SDK control handles this click, and it is given this form and the click arguments.
	/// </summary>
	private void SettingButtonClicked(ButtonClickEventArgs arg, object obj)
    {
		GameDataManager.Instance.m_SDKControl.InfoButtonClickEvent (this, arg);
    }

	private void MessageButtonClicked(ButtonClickEventArgs arg, object obj)
    {
		(GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).CheckMessage (delegate(ResultEventArgs ar, object ob) {

			// The message form opens through InfoButtonClicked only from CheckMessage's callback.
			InfoButtonClicked(InfoButtonState.MESSAGE, BaseSceneControl.FormName.Message, arg.Button);
			
		});  
    }

	private void FriendButtonClicked(ButtonClickEventArgs arg, object obj)
    {
		// The friend list is fetched first. A failed request only finishes the click. On success,
		// the JSON is handed to the friend form through the open callback, once that form exists.
		MINetworkUtil.Instance.WebConnect ("/Message/GetFriendList", null, delegate(ResultEventArgs ar, object o) {
			
			if(!ar.Result)
			{
				arg.Button.ClickFinish();
				return;
			}

			if(ar.Result)
			{
				JSONObject json = (JSONObject)o;
				
				InfoButtonClicked(InfoButtonState.FRIEND, BaseSceneControl.FormName.Friend, arg.Button, new MIFormEvent(delegate(string str, object ob1) {
					(GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Friend) as Form_Friend).SetFriendList(json, true);
				}));
			}
			
		});
	
	  }

	private void AttendanceButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Attendance);
		arg.Button.ClickFinish ();
	}

	private void NoticeListButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.NoticeList);
		arg.Button.ClickFinish ();
	}

	private void CouponButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Coupon);
		arg.Button.ClickFinish ();
	}

	private void PakageButtonClicekd(ButtonClickEventArgs arg, object obj)
	{
		GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.PakageChina);
		arg.Button.ClickFinish ();
	}
	#endregion

	/// <summary>
	/// A repeat click on the open state only finishes the click. From NONE, the character slides
	/// away and then the form opens. From another open state, the last opened form is closed and
	/// the new form opens from its FormClosed handler.
	/// </summary>
	private void BottomBtnClicked(BottomButtonState state, BaseSceneControl.FormName name, MIButton btn)
	{
		if (m_NowBottomButtonState != state) 
		{		
			if(m_NowBottomButtonState != BottomButtonState.NONE)
			{
				Form_Base form = GameDataManager.Instance.m_cNowOpenSceneControl.GetLastOpenForm();

				// When a shop list view is on top, the click is finished and nothing else changes,
				// so m_NowBottomButtonState keeps its old value.
				if(form.GetComponent<Form_ShopListView>() != null)
				{
					btn.ClickFinish();
				}
				else
				{
					// A character form opened from the unit screen is closed first, and the unit
					// form underneath becomes the one to close.
					if(form.GetComponent<Form_Character>() != null)
					{
						form.Close();

						form = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Unit);
					}

					form.DeleteClosedEvent();
					form.Close();
					// The state change and the new form wait for the old form's FormClosed event,
					// so the two forms are never swapped mid-close.
					form.FormClosed += delegate(string st, object ob) {

						btn.ClickFinish();

						m_NowBottomButtonState = state;
						SetMainButtons (false, true);

						GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(name, false, false, delegate(string st1, object ob1) {

							SetMainButtons (false, true);

						});
					};					
				}
			}
			else
			{
				MoveCharacter (new EventDelegate (delegate {
					
					GameDataManager.Instance.m_bMoveCharacter = false;
					
					// A fade-in runs unless the current or the requested state is BAG, so opening
					// the bag from the lobby has no fade.
					if(m_NowBottomButtonState != BottomButtonState.BAG && state != BottomButtonState.BAG)
					{
						GameDataManager.Instance.m_cEffectControl.SetFadeIn ();
					}

					m_NowBottomButtonState = state;
					SetMainButtons (false, true);
					
					GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (name);                    
					
					btn.ClickFinish();
				}));
			}
		} 
		else
		{
			btn.ClickFinish();
		}
	}

    /// <summary>
    /// Works like BottomBtnClicked, but it never moves the character. addEvent is passed to
    /// OpenForm, and callers use it to fill the form after it opens. The state is set before the
    /// old form's close finishes.
    /// </summary>
    public void InfoButtonClicked(InfoButtonState state, BaseSceneControl.FormName name, MIButton btn, MIFormEvent addEvent = null)
    {
		if (m_NowInfoButtonState != state) 
		{
			if(m_NowInfoButtonState != InfoButtonState.NONE)
			{
				Form_Base form = GameDataManager.Instance.m_cNowOpenSceneControl.GetLastOpenForm();
				m_NowInfoButtonState = state;

				form.DeleteClosedEvent();
				form.Close();
				form.FormClosed += delegate {
					
					GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(name, false, true, addEvent);					

					btn.ClickFinish();

				};
			}
			else
			{
				m_NowInfoButtonState = state;
				
				GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(name, false, true, addEvent);
				
				btn.ClickFinish();
			}
		}
		else
		{
			btn.ClickFinish();
		}
    }

	/// <summary>
	/// Opens the unit form like the Unit button does from the lobby, but without the fade-in and
	/// with no button to finish.
	/// </summary>
	public void TutoUnitButtonClick()
	{
		MoveCharacter (new EventDelegate (delegate {
			
			GameDataManager.Instance.m_bMoveCharacter = false;
			
			m_NowBottomButtonState = BottomButtonState.UNIT;
			SetMainButtons (false, true);
			
			GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Unit);
		}));
	}

	/// <summary>
	/// Reads a ranking response. The rank list is left empty when "Ranking" has no items, or when
	/// its first item's text is empty or "NULL" in any case. Numeric fields are cast from the JSON
	/// number to int. "MyRanking" is always read.
	/// </summary>
	private void SetInfinityInfo(JSONObject json)
	{
		JSONObject allJson = json.GetField ("Ranking");

		List<InfinityRank> infiRankList = new List<InfinityRank>();

		if(allJson.list.Count != 0 && !string.IsNullOrEmpty(allJson.list[0].ToString()) && allJson.list[0].ToString().ToUpper() != "NULL")
		{
			for(int i = 0; i < allJson.list.Count; i++)
			{
				JSONObject rank = (JSONObject)allJson.list[i];
				
				InfinityRank infi = new InfinityRank();

				infi.sUserID = rank.GetField("sUserID").str;
				infi.sPlatformURL = rank.GetField("sPlatformURL").str;
				infi.sNickName = rank.GetField("sNickName").str;
				infi.sComment = rank.GetField("sComment").str;
				infi.sCharacterNo = rank.GetField("sCharacterNo").str;
				infi.iLastLevel = (int)rank.GetField("iLastLevel").n;
				infi.iScore = (int)rank.GetField("iScore").n;
				infi.Ranking = (int)rank.GetField("Ranking").n;

				infiRankList.Add(infi);
			}
		}

		InfinityMyRank myInfi = new InfinityMyRank();
		
		JSONObject myRank = json.GetField ("MyRanking");

		myInfi.sUserID = myRank.GetField ("sUserID").str;
		myInfi.iScore = (int)myRank.GetField ("iScore").n;
		myInfi.iLastLevel = (int)myRank.GetField ("iLastLevel").n;
		myInfi.myRank = (int)myRank.GetField ("Ranking").n;
		myInfi.myRankPercent = (int)myRank.GetField ("myRankPercent").n;

		GameDataManager.Instance.m_cEffectControl.SetFadeIn();
		
		Form_Infinity form_Infi = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Infinity, false, false) as Form_Infinity;
		
		form_Infi.SetRankInfo (myInfi, infiRankList);
	}

	/// <summary>
	/// Decides whether to offer the package. The result is false when the feature is off or a
	/// purchase was made within 7 days. On the first check ever, or when the last offer is more
	/// than 7 days old, it records an offer and returns true. Otherwise it makes a random roll.
	/// </summary>
	public bool CheckPakage()
	{
		if(GameDataManager.Instance.GameConfig.EVENT_LUCKYPACKAGE_ENABLE.ToUpper() != "TRUE")
		{
			return false;
		}

		// The PlayerPrefs keys are made from the user ID, so each account on the device keeps its
		// own dates.
		string lastOpen = PlayerPrefs.GetString(GameDataManager.Instance.UserInfo.sUserID + "_LastOpenPakage");
		string lastBuy = PlayerPrefs.GetString(GameDataManager.Instance.UserInfo.sUserID + "_LastBuyPakage");
		string lastTry = PlayerPrefs.GetString(GameDataManager.Instance.UserInfo.sUserID + "_LastTryPakage");

		if(string.IsNullOrEmpty(lastOpen) && string.IsNullOrEmpty(lastBuy) && string.IsNullOrEmpty(lastTry))
		{
			PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastOpenPakage", DateTime.Now.ToString());
			PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastTryPakage", DateTime.Now.ToString());

			return true;
		}

		if(!string.IsNullOrEmpty(lastBuy))
		{
			DateTime lastDate = DateTime.Parse(lastBuy);

			if((DateTime.Now - lastDate).Days < 7)
			{
				return false;
			}
		}

		if(!string.IsNullOrEmpty(lastOpen))
		{
			DateTime lastDate = DateTime.Parse(lastOpen);

			// TimeSpan.Days counts whole days, so a last offer made 1 to 7 whole days ago falls
			// through to the roll.
			if((DateTime.Now - lastDate).Days < 1)
			{
				return false;
			}

			if((DateTime.Now - lastDate).Days > 7)
			{
				PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastOpenPakage", DateTime.Now.ToString());
				PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastTryPakage", DateTime.Now.ToString());
				return true;
			}
		}

		DateTime lastDate2 = DateTime.Parse(lastTry);

		// The chance grows with the whole hours since the last roll. probTime is hours + 5 out of
		// 200, so 15 hours gives 20/200, which is 10%, and 195 hours or more always succeeds.
		int interTime = (int)(DateTime.Now - lastDate2).TotalHours;
			
		int probTime = interTime + 5;

		int low = 0;
		int high = 200;

		// UnityEngine.Random.Range with ints excludes the upper bound, so rand is between 0 and
		// 199.
		int rand = UnityEngine.Random.Range (low, high);

		// The try time is reset on every roll, win or lose, so the next roll starts again from a
		// chance near 5/200.
		PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastTryPakage", DateTime.Now.ToString());

		if(rand - low < probTime)
		{
			PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_LastOpenPakage", DateTime.Now.ToString());
			return true;
		}

		return false;
	}

	public void InitMainCharacter()
    {
		gFunction.InitMainCharacter (m_gMainCharacter, this, "LEFT", 1);
    }

	public void MoveCharacter(EventDelegate addEvent)
	{
		// The tween comes from gFunction.MoveMainCharacter. Callers run their next step in
		// addEvent, which fires when the tween finishes, and clear m_bMoveCharacter there.
		TweenPosition tp = gFunction.MoveMainCharacter (m_gMainCharacter, this, "LEFT", true);

		tp.SetOnFinished (addEvent);
    }

    /// <summary>
    /// state shows or hides the lobby (character and main buttons), and info shows or hides the
    /// info box. For example, SetMainButtons(false, true) opens a bottom form with only the info
    /// box visible.
    /// </summary>
    public void SetMainButtons(bool state = false, bool info = true)
    {
		m_gMainCharacter.SetActive (state);

		// The buttons are always hidden when state is false. They are shown only when neither the
		// heart shop flag nor the inventory flag is set.
		if(!state || (!GameDataManager.Instance.m_bOpenHeartShop && !GameDataManager.Instance.m_bOpenInventory))
		{
			ActiveMainButtons (state);
		}

		// Only when returning to the lobby with no open request is the bottom state reset to NONE
		// and the character moved back.
		if (state && !GameDataManager.Instance.m_bOpenHeartShop && !GameDataManager.Instance.m_bOpenInventory) {

			m_NowBottomButtonState = BottomButtonState.NONE;
			gFunction.MoveMainCharacter(m_gMainCharacter, this, "LEFT", false, true);
        }

		m_gInfoBox.SetActive (info);
    }

	public void GetMyStageInfo()
    {
        GetMyStageInfoFromSL();
    }

    public void GetMyWorldMapInfo()
    {
		Form_WorldMap form_map = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.WorldMap, false, false) as Form_WorldMap;
    }

	public void SetMainInfo(bool heartCheck = false, bool first = false)
    {
		lb_UserID.text = GameDataManager.Instance.UserInfo.sNickName;

		lb_UserLevel.text = GameDataManager.Instance.UserInfo.iAccountLevel.ToString();

		AccountLevelTable ta = GameDataManager.Instance.AccountLevelTableList.Find(obj => obj.iAccountLevel == GameDataManager.Instance.UserInfo.iAccountLevel);

		// Experience as a fraction of the current level's need. For example, 30 of 120 gives 0.25,
		// which is shown as "25%" and sets the slider to 0.25.
		float per = (float)GameDataManager.Instance.UserInfo.iAccountExp / (float)ta.iExpForNextLevel;

		lb_UserExp.text = (int)(per * 100) + "%";
		sl_UserLevel.value = per;

		int cash = int.Parse(gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sCashMoney));
		int gold = int.Parse(gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sGameMoney));
		int heart = int.Parse(gFunction.DescriptionMD5 (GameDataManager.Instance.UserInfo.sHeart));

        // The "#,##" format turns 0 into an empty string, so zero is written out explicitly. 12345
        // becomes "12,345" with the current culture's separator.
        lb_Cash.text = cash == 0 ? "0" : cash.ToString("#,##");
        lb_Gold.text = gold == 0 ? "0" : gold.ToString("#,##");
        lb_Heart.text = heart == 0 ? "0" : heart.ToString("#,##");
		lb_MessageCount.text = GameDataManager.Instance.MessageList.FindAll (obj => obj.bReceived == false).Count.ToString ();

		HeartGenTimeCheck ();

		// The panel is hidden here when the hearts are already full, after HeartGenTimeCheck has
		// had its chance to show it.
		if(m_gHeartGen.activeSelf && !CheckHeartCount())
		{
			m_gHeartGen.SetActive(false);
		}
    }

	public void ActiveMainButtons(bool state)
	{
		// The first group is shifted off screen by 800 units instead of being deactivated, while
		// the side group is deactivated.
		m_g1st.transform.localPosition = state ? Vector3.zero : new Vector3(800, 0, 0);
		m_gBtns_Side.SetActive (state);
	}

    public override void Close()
    {

    }

	private void GetMyStageInfoFromSL()
	{
		Form_Stage stageForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Stage, false, false) as Form_Stage;

		stageForm.SetStageInfoFromSL ();

		// The box info form appears when the best area is 5 or more and PensionRemained is 0 or
		// less. m_bFirstOpenStage is cleared, so it shows only once while that flag stays false.
		if(SLDatabase.Instance.tbStage.bestStageRecord.iArea >= 5 && GameDataManager.Instance.PensionRemained <= 0 && GameDataManager.Instance.m_bFirstOpenStage)
		{
			GameDataManager.Instance.m_bFirstOpenStage = false;

			Form_BoxInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.BoxInfo) as Form_BoxInfo;

			form.SpecialInit();
		}
	}
	
	private void GetQuestStateFromSL(ButtonClickEventArgs arg, object obj)
	{
		List<QuestState> m_QuestList;

		// The quest list is read from the local database. Only on success is the quest form opened
		// and given the list through its open callback.
		bool m_isSuccess = SLDatabase.Instance.tbQuest.GetQuestState(out m_QuestList);

		if (m_isSuccess)
		{
			InfoButtonClicked(InfoButtonState.QUEST, BaseSceneControl.FormName.Quest, arg.Button, new MIFormEvent(delegate(string str, object ob1) {

				(GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Quest) as Form_Quest).InitFromSL(ref m_QuestList);
				
			}));
		}
    }
    
	private void GetUserInfoFromSL()
	{
		Form_UserInfo form_Info = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.UserInfo) as Form_UserInfo;

		form_Info.InitFromSL(ProfileButton.ProfileState.USER);
	}

	private void GetInfinityRankingFromSL( ButtonClickEventArgs arg )
	{
		SetInfinityInfoFromSL ();
		arg.Button.ClickFinish ();
	}

	/// <summary>
	/// Shows a single local entry at rank 1, built from the player's nickname, equipped character
	/// and local infinity record. The player's own rank uses the same score, at rank 1 with 0
	/// percent.
	/// </summary>
	private void SetInfinityInfoFromSL()
	{
		List<InfinityRank> infiRankList = new List<InfinityRank>();
		
		InfinityRank rank = new InfinityRank();
		
		rank.sUserID = "123456";
		rank.sNickName = GameDataManager.Instance.UserInfo.sNickName;
		rank.sComment = "来打我呀！！！！";
		rank.sCharacterNo = GameDataManager.Instance.EquipCharacter.sCharacterNo;
		rank.iLastLevel = SLDatabase.Instance.tbInfinity.iLastLvel;
		rank.iScore = SLDatabase.Instance.tbInfinity.iScore;
		rank.Ranking = 1;
		
		infiRankList.Add (rank);
		
		InfinityMyRank myInfi = new InfinityMyRank ();
		
		myInfi.sUserID = "123456";
		myInfi.iScore = SLDatabase.Instance.tbInfinity.iScore;
		myInfi.iLastLevel = SLDatabase.Instance.tbInfinity.iLastLvel; 
		myInfi.myRank = 1;
		myInfi.myRankPercent = 0;
		
		GameDataManager.Instance.m_cEffectControl.SetFadeIn();
		
		Form_Infinity form_Infi = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.Infinity, false, false) as Form_Infinity;
		
		form_Infi.SetRankInfo (myInfi, infiRankList);
	}

	/// <summary>
	/// Shows the countdown panel when hearts are below the maximum. The countdown starts only when
	/// a last-generation timestamp exists.
	/// </summary>
	private void CheckHeartFromSL()
	{
		if(CheckHeartCount())
		{
			m_gHeartGen.SetActive (true);

			if(GameDataManager.Instance.UserInfo.dtLastHeartGen != string.Empty)
			{
				StopCoroutine("CheckGenTime");
				StartCoroutine("CheckGenTime", gFunction.CalcServerTime(GameDataManager.Instance.UserInfo.dtLastHeartGen));
			}
		}
	}

	/// <summary>
	/// Runs when the countdown reaches zero. It adds one heart in the local user table, and if
	/// still below the maximum it stamps the current time as the last generation. For example, with
	/// a maximum of 5, 3 becomes 4 and the countdown restarts, while 4 becomes 5 and the panel is
	/// hidden.
	/// </summary>
	private void CheckGenTimeFromSL()
	{
		bool isInc = false;

		int iHeart = SLDatabase.Instance.tbUser.GetInt ("iHeart");

		iHeart++;

		int iMaxHeart = int.Parse (GameDataManager.Instance.GameConfig.DEFAULT_HEART_COUNT);

		if (iHeart < iMaxHeart)
		{
			isInc = true;
			SLDatabase.Instance.tbUser.SetValue<string>( "dtLastHeartGen", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") );
		}

		SLDatabase.Instance.tbUser.SetValue<string>( "iHeart", iHeart.ToString() );

		// Saves the new values. HeartGenTimeCheck then reads GameDataManager's UserInfo, so the
		// restart depends on SetUserInfo having updated that copy.
		SLDatabase.Instance.tbUser.SetUserInfo ();

		if(isInc)
		{
			m_gHeartGen.SetActive(true);
			HeartGenTimeCheck ();
		} 
		else
		{
			m_gHeartGen.SetActive(false);
		}
	}

	/// <summary>
	/// Returns false only when both package purchase dates are non-empty, the same test
	/// CheckPakageButton uses to hide the button.
	/// </summary>
	public bool CheckPakageChina()
	{
		if(!string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage1)
		   && !string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage2) )
		{
			return false;
		}

		return true;
	}
}
