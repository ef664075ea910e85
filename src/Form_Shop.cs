/*
 * Builds the shop screen. On Start it localizes the labels and wires the cash, gold and heart
 * buttons to one list opener. It also wires four box buttons to the box info form and shows the
 * timed special button and the first-billing banner. m_ShopListView is the one list panel this
 * form tracks: box clicks open the info form only while it is null, and list clicks swap panels by
 * closing the current one first. Closing moves the main character away and only then runs the base
 * close.
 */
using UnityEngine;
using SimpleJSON;

public class Form_Shop : Form_Base
{

	private MIButton bt_Close;			// 닫기 버튼
	private MIButton bt_Cash;			// 캐쉬 버튼
	private MIButton bt_Gold;			// 골드 버튼
	private MIButton bt_Heart;			// 하트 버튼
	private MIButton bt_Special;		// 스페셜 버튼
	private MIButton bt_PieceBox;		// 조각상자 버튼
	private MIButton bt_NormalBox;		// 일반상자 버튼
	private MIButton bt_PremiumBox;		// 프리미엄 버튼
	private MIButton bt_SpecialBox;		// 스페셜박스 버튼

	public UISprite sp_Special;			// 스페셜 쳐러덕
	public UISprite sp_Title;
	
	private UILabel lb_Piece;			// 조각상자 가격 라벨
	private UILabel lb_Normal;			// 일반상자 가격 라벨
	private UILabel lb_Premium;			// 프리미엄상자 가격 라벨
	private UILabel lb_Special;			// 스페셜상자 가격 라벨
	
	/// <summary>
	/// The list panel opened by OpenShopListView; null until the first cash, gold or heart click,
	/// and read by every box and list click to decide what to open.
	/// </summary>
	private Form_ShopListView m_ShopListView = null;
	// 메인 케릭터 관련
	private GameObject m_gMainCharacter;

	// 최초결제
	private GameObject m_gFirstBilling;

	public Form_Shop()
	{
	}
	
	//. 폼 초기화
	public void Start()
	{
		this.StartShowAnimation(false, 0.6f, 0.0f);

		GameDataManager.Instance.m_SDKControl.ChineImageControl(this);

		// 메인 케릭터
		m_gMainCharacter = this.GetGameObject( "MainCharacter" );

		// 최조 결제
		m_gFirstBilling = this.GetGameObject( "FirstBilling" );

		// 가격 라벨 가져오기
		lb_Piece = this.GetLabel( "Buttons/bt_PieceBox/Label/lb_Price" );
		lb_Normal = this.GetLabel( "Buttons/bt_NormalBox/Label/lb_Price" );
		lb_Premium = this.GetLabel( "Buttons/bt_PremiumBox/Label/lb_Price" );
		lb_Special = this.GetLabel( "Buttons/bt_SpecialBox/Label/lb_Price" );

		// 라벨 내용 다시 세팅
		LanguageManager ins = GameDataManager.Instance.m_LanguageControl;


		this.GetLabel("Buttons/bt_Cash/Label").text = ins.XMLGetText("Form_Shop1");
		this.GetLabel("Buttons/bt_Gold/Label").text = ins.XMLGetText("Form_Shop2");
		this.GetLabel("Buttons/bt_Heart/Label").text = ins.XMLGetText("Form_Shop3");

		//. 2014-10-06 업적보상변경(24단계) : 일반상자, 준비상자, 프리미엄 상자 이름바꿈
		this.GetLabel("Buttons/bt_NormalBox/Label").text = ins.XMLGetText("Form_Shop4");
		this.GetLabel("Buttons/bt_PieceBox/Label").text = ins.XMLGetText("Form_Shop5");
		this.GetLabel("Buttons/bt_PremiumBox/Label").text = ins.XMLGetText("Form_Shop6");

		GameDataManager.Instance.m_SDKControl.FormShopEventLabelSetting(this.GetLabel("FirstBilling/lb_Bottom"), this.GetLabel("FirstBilling/lb_Top"));

		// 버튼 가져오기
		bt_Close = this.GetButton("bt_Close");
		bt_Cash = this.GetButton("Buttons/bt_Cash");
		bt_Gold = this.GetButton("Buttons/bt_Gold");
		bt_Heart = this.GetButton("Buttons/bt_Heart");
		bt_Special = this.GetButton("bt_Special");
		bt_PieceBox = this.GetButton("Buttons/bt_PieceBox");
		bt_NormalBox = this.GetButton("Buttons/bt_NormalBox");
		bt_PremiumBox = this.GetButton("Buttons/bt_PremiumBox");
		bt_SpecialBox = this.GetButton("Buttons/bt_SpecialBox");

		// 닫기 버튼
		bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(this.CloseButtonClicked);
		// 버튼을 눌렀을 때
		bt_Cash.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(BuyListButtonClicked);
		// All three list buttons share one handler that tells them apart by the button's
		// GameObject name, so renaming them in the scene changes which list opens.
		bt_Gold.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(BuyListButtonClicked);
		bt_Heart.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(BuyListButtonClicked);
		// While PensionRemained is above zero only a message is shown; otherwise the box info form
		// opens in its special mode, and the click is released in both cases.
		bt_Special.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj)
		{
			// 특별보상 관련 설명
			if( GameDataManager.Instance.PensionRemained > 0)
			{
				MIPopup.Show_MessageBox( GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop8"));
			}else{
				Form_BoxInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.BoxInfo) as Form_BoxInfo;
				form.SpecialInit();
			}

			arg.Button.ClickFinish();
		};

		// 조각 상자 세팅
		SetBoxButtons( bt_PieceBox, lb_Piece, GameDataManager.Instance.BoxItemInfoList.Find(obj=>obj.sShopItemCode == "P0000011") );
		// 일반 상자 세팅
		SetBoxButtons( bt_NormalBox, lb_Normal, GameDataManager.Instance.BoxItemInfoList.Find(obj=>obj.sShopItemCode == "P0000012") );
		// 프리미엄 상자 세팅
		SetBoxButtons( bt_PremiumBox, lb_Premium, GameDataManager.Instance.BoxItemInfoList.Find(obj=>obj.sShopItemCode == "P0000013") );
		// 스페셜 상자 세팅
		SetBoxButtons( bt_SpecialBox, lb_Special, GameDataManager.Instance.BoxItemInfoList.Find(obj=>obj.sShopItemCode == "P0000016") );

		// 메인 케릭터 세팅
		gFunction.InitMainCharacter(m_gMainCharacter, this, "RIGHT", 1, null);

		// 특별 보상 남은 시간 있으면 켜주자
		System.DateTime expireDate = gFunction.CalcServerTime(GameDataManager.Instance.GameConfig.PENSION_EVENT_EXPIRE_DATE);
		// TimeSpan.Days truncates, so the button is switched on only with a whole day left: 1 day
		// 20 hours gives 1 and shows it, 20 hours gives 0 and leaves it as the scene set it.
		if( (expireDate - System.DateTime.Now).Days > 0 )
		{
			bt_Special.gameObject.SetActive(true);
			bt_Special.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop7") + (expireDate - System.DateTime.Now).Days + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Shop9");
		}

		// SoundPlayerControl
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_23);

		// 최초결제 ..
		m_gFirstBilling.SetActive( GameDataManager.Instance.m_bFirstBilling );
	}

	// 박스 버튼들 셋팅
	private void SetBoxButtons( MIButton btn, UILabel label, gStruct.ItemInfo info )
	{
		// Each call adds a handler that captures its own info, so each box button opens the info
		// form for its own item; while a list panel is tracked nothing opens, but the button is
		// still released.
		btn.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj)
		{
			if(m_ShopListView == null)
			{
				Form_BoxInfo form = (GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.BoxInfo) as Form_BoxInfo);
				form.Init(info);
			}

			arg.Button.ClickFinish();
		};

		// The custom format #,## groups thousands, so 12000 becomes 12,000, while a price of 0
		// gives an empty string because # digits are optional.
		label.text = info.itemPrice.ToString("#,##");
	}

	// 구매 리스트(캐쉬, 골드, 하트)
	private void BuyListButtonClicked( PritaDor.ButtonClickEventArgs arg, object obj )
	{
		if( m_ShopListView == null )
		{
			// Substring(3) drops the first three characters of the button name, so bt_Heart gives
			// Heart and then HEART; a name shorter than three characters would throw.
			OpenShopListView( GetListState( arg.Button.name.Substring(3) ) );
			arg.Button.ClickFinish();
		}
		else if( m_ShopListView.GetListState != GetListState( arg.Button.name.Substring(3) ) )
		{
			// A different list is showing. It is closed, and the requested one opens only from its
			// FormClosed event so the two panels never overlap. ClickFinish also waits for that
			// event, so the button stays busy until the new list is open.
			m_ShopListView.Close();
			m_ShopListView.FormClosed += delegate(string str, object ob) 
			{
				OpenShopListView( GetListState( arg.Button.name.Substring(3) ) );
				arg.Button.ClickFinish();
			};
		}
		else
		{
			// The same list is already open, so the click is only released.
			arg.Button.ClickFinish();
		}
	}

	// 상점 리스트 보여주기
	public void OpenShopListView( Form_ShopListView.ListState state )
	{
		// Init runs right after OpenForm, before Unity would call the new form's Start, which is
		// why the list view guards its own Start.
		m_ShopListView = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.ShopListView, false, false) as Form_ShopListView;
		m_ShopListView.Init(state, this);
	}

	// 메인 케릭터 움직이기
	private void MoveCharacter( EventDelegate addEvent)
	{
		// The tween returned by MoveMainCharacter gets addEvent as its finish callback, so the
		// caller's work runs only after the character has moved.
		TweenPosition tween = gFunction.MoveMainCharacter(this.m_gMainCharacter, this, "RIGHT", true);
		tween.SetOnFinished( addEvent );
	}

	// 버튼 name으로 상태 값 뽑기
	private Form_ShopListView.ListState GetListState( string state )
	{
		switch( state )
		{
			case "Cash":
				return Form_ShopListView.ListState.CASH;
			case "Gold":
				return Form_ShopListView.ListState.GOLD;
			case "Heart":
				return Form_ShopListView.ListState.HEART;
		}

		// Any other name falls back to GOLD instead of failing.
		return Form_ShopListView.ListState.GOLD;
	}

	// 최초 결제 세팅
	public void SetFirstBilling()
	{
		// Reapplies m_bFirstBilling to the banner the same way Start does, then forwards the
		// update to the tracked list panel if one is open.
		m_gFirstBilling.SetActive( GameDataManager.Instance.m_bFirstBilling );

		if( m_ShopListView != null )
		{
			m_ShopListView.SetFirstBilling();
		}
	}

	public override void Close ()
	{
		if( m_ShopListView != null )
		{
			m_ShopListView.Close();
		}

		// The rest of the close waits for the character tween: the move flag is cleared and the
		// fade-in started there, and base.Close runs last.
		MoveCharacter(new EventDelegate(()=> {
			GameDataManager.Instance.m_bMoveCharacter = false;
			GameDataManager.Instance.m_cEffectControl.SetFadeIn();

			// This is subscribed before base.Close so it fires for this close. It restores the
			// main form's buttons only when SHOP is still the selected bottom state, and the cast
			// expects a LobbySceneControl.
			this.FormClosed += delegate (string str, object obj) 
			{
				LobbySceneControl lobbyControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
				if(lobbyControl.MainFormInstance.m_NowBottomButtonState == Form_Main.BottomButtonState.SHOP)
				{
					lobbyControl.MainFormInstance.SetMainButtons(true, true);
				}
			};
			base.Close ();
		}) );
		
	}	
}
