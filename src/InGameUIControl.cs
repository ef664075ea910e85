/*
 * Runs the battle HUD and the end-of-battle bookkeeping. Awake registers the component on
 * GameDataManager, and Init must be called next: it binds every child widget, wires the buttons
 * and starts the opening door animation, whose finish callback resumes play and sets m_bStart.
 * During play, other controllers push time, score, HP, combo, wave and fever changes through the
 * public setters. Pause, auto-play, item and gift popups freeze and resume play through
 * GameManager's time scale and play state. When a stage or infinity run ends, m_bResultConnect
 * lets the result code run once: it scores the run, rolls rewards, writes them to SLDatabase
 * tables, advances quests and opens the result panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PritaDor;

/// <summary>
/// Other controllers reach this HUD through GameDataManager.m_cInGameUIControl, which Awake sets
/// and OnDestroy clears, so that reference is only valid while this scene object lives.
/// </summary>
public class InGameUIControl : MonoBehaviour {

	/// <summary>
	/// Update reads this object's activeSelf when Escape is pressed, so it must be assigned before
	/// play starts. StartTutorial overwrites it with each new tutorial instance.
	/// </summary>
	public GameObject m_gTutorial;
	public Transform m_tInfomation;
	public Transform m_tItemButtons;
	public Transform m_tUnitButtons;
	
	//	pause
	private GameObject m_gPause;

	//	door effect
	private GameObject m_gDoors;

	//	fever
	private GameObject m_gStartFever;

	//	combo
	private GameObject m_gCombo;

	//	loading
	private GameObject m_gHurryUp;
	/// <summary>
	/// Shown while the infinity result is being computed and hidden again at the end of
	/// EndPlayInfinityFromSL.
	/// </summary>
	private GameObject m_gLoadingBox;

	/// <summary>
	/// Overlay copy of the wave counter. SetWave hides it, and the m_tpWave finish callback set in
	/// Init shows it again once the info-bar wave tween ends.
	/// </summary>
	private GameObject m_gWave;

	//	pause
	private MIButton bt_Resume;
	private MIButton bt_Quit;
	private MIButton bt_Restart;

	//	tutorial
	private MIButton bt_Tutorial_0;

	//	info
	private UILabel lb_Score;
	private UILabel lb_Time;
	private UILabel lb_Combo;
	private UISprite sp_Time;
	/// <summary>
	/// sp_WaveCount0 and sp_WaveCount1 sit in the info bar, and the _0_0 and _0_1 pair mirror them
	/// in the overlay. The first of each pair holds the tens digit or the single digit; the second
	/// holds the ones digit when the wave is 10 or more.
	/// </summary>
	private UISprite sp_WaveCount0;
	private UISprite sp_WaveCount1;
	private UISprite sp_WaveCount0_0;
	private UISprite sp_WaveCount0_1;

	//	result
	private GameResultControl m_GameResult;
	private InfinityResultControl m_InfinityResult;
	/// <summary>
	/// One-shot guard for result processing. The first call of EndPlayStageFromSL or
	/// InfinityFinished sets it, and later calls in the same scene are ignored, so rewards and
	/// quest progress are never granted twice.
	/// </summary>
	private bool m_bResultConnect;
	/// <summary>
	/// Filled in EndPlayStageFromSL with the unit info of the five elemental slots, read before any
	/// exp is applied. Entries are only appended, never cleared here.
	/// </summary>
	public List<gStruct.HaveUnitInfo> beforeList = new List<gStruct.HaveUnitInfo>();

	//	recovery
	private RecoveryControl m_RecoveryControl;

	//	buttons
	private MIButton bt_Pause;

	//	skill
	private MIButton bt_Skill;

	//	fever
	private UISlider sl_FeverGauge;

	//	gage
	private UISlider sl_AllyHp;
	private UISlider sl_EnemyHp;
	/// <summary>
	/// Target HP fractions that HpBarAnimation moves the sliders toward. SetHpBar stores them
	/// before restarting the coroutine.
	/// </summary>
	private float m_fAllyHp;
	private float m_fEnemyHp;

	//	itemButtons
	private List<MIButton> m_ItemBtnList;
	private bool m_bItemUseReady;

	//	units
	private List<UnitInfoView> m_UnitInfoViewList;

	//	game Start
	private bool m_bStart;
	/// <summary>
	/// Remembers that the red time warning is on, so MoveDoor can hide it while the pause doors
	/// cover the screen and show it again afterwards.
	/// </summary>
	private bool m_bTimeWarning;

	//	door effect
	private TweenPosition m_tpDoorLeft;
	private TweenPosition m_tpDoorRight;
	private TweenPosition m_tpSwordLeft;
	private TweenPosition m_tpSwordRight;
	private TweenPosition m_tpShield;

	//	wave
	private TweenPosition m_tpWave;

	//	result
	private TweenPosition m_tpCombo;
	private TweenAlpha m_taWarning;
	private TweenAlpha m_taCombo;
	private TweenScale m_tsCombo;

	//	Delay effect
	private UILabel lb_DelayCount;
	private UISprite sp_DelayBg;
	
	//	tooltip
	public Form_MessageBox m_MessageBox;

	//	Item tooltip
	public Form_StageItem m_StageItem;

	//	battle
	private GameObject m_gBoss;
	private TweenPosition m_tpBoss;
	private UILabel lb_Boss;

	//	인벤토리 아틀라스
	public UIAtlas at_Unit;
	public UIAtlas at_UnitA;
	public UIAtlas at_UnitB;

	private Transform m_PrizeParent;
	private GameObject m_gGift;
	private GameObject m_Star;
	private GameObject m_DescTop;
	private GameObject m_gGiftTips;
	private GameObject m_TipsParent;
	private GameObject m_TipsBorder;
	private MIButton bt_GiftClose;
	private MIButton bt_GiftReceive;
	//	獎品通知動畫相關
	private UISprite sp_GiftTitle;
	private UILabel lb_GiftBuyInfo;
	private UILabel lb_GiftReceive;
	private UILabel lb_GiftTips;
	private TweenPosition tp_TipsTitle;
	private TweenPosition tp_TipsPrize;
	private TweenPosition tp_TipsBorder;
	private TweenAlpha ta_TipsTitle;
	private TweenAlpha ta_TipsPrize;
	private TweenAlpha ta_TipsBorder;
	/// <summary>
	/// Blocks a second PlayerGiftEffect from starting while the first is still stepping through the
	/// prize items.
	/// </summary>
	private bool m_bResultEffectOver = true;
	/// <summary>
	/// Price written into the gift's buy text by SortGift. It is set to 10 for block gifts and to
	/// 20 for result gifts.
	/// </summary>
	private int m_iGiftSalePrice = 10;
	/// <summary>
	/// Chooses which close path TipsTweenResult takes after the received-gift animation ends.
	/// </summary>
	private string m_sSuccessGiftType = "Block";
	private EGiftType m_eGiftType = EGiftType.Sale;
	/// <summary>
	/// Prizes of the gift on screen, keyed by item code. AddPrize, SortGift and SortTipsPrize all
	/// read it.
	/// </summary>
	private Dictionary<string, GiftPrizeInfo> m_GiftPrizeDic = new Dictionary<string, GiftPrizeInfo>();

	//	引导关卡结算界面
	private GameObject m_gGuideResult;
	private MIButton bt_GuideResultConfirm;

	//金币不足提示
	private GameObject m_GoldShortageTips;
	private UILabel lb_GoldShortageTips;

	//自动开关
	private MIButton bt_Auto;
	private GameObject m_gAutoOnMark;

	//解放套餐
	public Form_PakageEliteUnit m_PakageEliteUnit;
	public Form_PakageYouMeng m_PakageYouMeng;

	//Awake
	public void Awake()
	{
		// 0.5625 is 9 / 16, which fixes the main camera to a portrait 9:16 aspect whatever the
		// device screen is.
		Camera.main.aspect = 0.5625f;
		GameDataManager.Instance.m_cInGameUIControl = this;
	}

	//	init
	public void Init()
	{
		// Clears movement and form-animation flags left over from the previous scene before any
		// widget is wired.
		GameDataManager.Instance.m_bMoveCharacter = false;
		GameDataManager.Instance.m_bFormAniState  = false;

		// Every lookup below is by a fixed child path. A renamed or moved child makes FindChild
		// return null and the chained GetComponent throw, which aborts Init.
		lb_DelayCount = transform.FindChild("ItemButtons/Delay/Label").GetComponent<UILabel>();
		sp_DelayBg = transform.FindChild("ItemButtons/Delay/Sprite").GetComponent<UISprite>();
		
		m_GameResult         = transform.FindChild("Result").GetComponent<GameResultControl>();
		m_InfinityResult     = transform.FindChild("InfinityResult").GetComponent<InfinityResultControl>();
		m_RecoveryControl    = transform.FindChild("Recovery").GetComponent<RecoveryControl>();

		sl_FeverGauge         = m_tInfomation.FindChild("sl_Fever").GetComponent<UISlider>();
		sl_AllyHp             = m_tInfomation.FindChild("Slider_Ally").GetComponent<UISlider>();
		sl_EnemyHp            = m_tInfomation.FindChild("Slider_Enemy").GetComponent<UISlider>();
		lb_Score              = m_tInfomation.FindChild("lb_Score").GetComponent<UILabel>();
		lb_Time               = m_tInfomation.FindChild("Time/lb_Time").GetComponent<UILabel>();
		lb_Combo              = transform.FindChild("Combo/sp_Effect/Label").GetComponent<UILabel>();
		sp_Time               = m_tInfomation.FindChild("Time/sp_Time").GetComponent<UISprite>();
		m_taWarning           = m_tInfomation.FindChild("sp_Warning").GetComponent<TweenAlpha>();
		sp_WaveCount0         = m_tInfomation.FindChild("Wave/sp_Count_0").GetComponent<UISprite>();
		sp_WaveCount1         = m_tInfomation.FindChild("Wave/sp_Count_1").GetComponent<UISprite>();
		sp_WaveCount0_0       = transform.FindChild("Wave/sp_Count_0").GetComponent<UISprite>();
		sp_WaveCount0_1		  = transform.FindChild("Wave/sp_Count_1").GetComponent<UISprite>();
		m_gDoors              = transform.FindChild("ReadyStart").gameObject;
		m_gStartFever         = transform.FindChild("StartFever").gameObject;
		m_gCombo              = transform.FindChild("Combo").gameObject;
		m_gHurryUp            = transform.FindChild("HurryUp").gameObject;
		m_gLoadingBox         = transform.FindChild("LoadingBox").gameObject;
		m_gWave               = transform.FindChild("Wave").gameObject;
		
		m_MessageBox = transform.FindChild("Form_MessageBox").GetComponent<Form_MessageBox>();
		m_StageItem = transform.FindChild("Form_StageItem").GetComponent<Form_StageItem>();
		m_PakageEliteUnit = transform.FindChild("Form_PakageEliteUnit").GetComponent<Form_PakageEliteUnit>();
		m_PakageYouMeng = transform.FindChild("Form_PakageYouMeng").GetComponent<Form_PakageYouMeng>();

		// Fills fixed button and caption labels from the language table, so text follows the
		// current language each time the scene loads.
		transform.FindChild("Result/bt_Close/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
		transform.FindChild("Result/ResultInfo_Bottom/GetItems/lb_GetItem").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI2");
		transform.FindChild("Tutorial_0/Message/Sprite/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI1");
		transform.FindChild("Pause/bt_Resume/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI3");
		transform.FindChild("Pause/bt_Quit/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI4");
		transform.FindChild("Pause/bt_Restart/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Restart");

		transform.FindChild("ItemButtons/bt_Item_0/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI7");
		transform.FindChild("ItemButtons/bt_Item_1/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI7");
		transform.FindChild("ItemButtons/bt_Item_2/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI7");

		// When the fever banner's alpha tween ends, the banner is hidden and all four of its
		// tweens are rewound and re-enabled. The next GoFeverUI then replays the effect from the
		// start.
		TweenAlpha ta = m_gStartFever.transform.FindChild("sp_Fever").GetComponent<TweenAlpha>();
		TweenScale ts = m_gStartFever.transform.FindChild("sp_Fever").GetComponent<TweenScale>();
		TweenScale ts1 = m_gStartFever.transform.FindChild("sp_Circle").GetComponent<TweenScale>();
		TweenScale ts2 = m_gStartFever.transform.FindChild("tx_Light").GetComponent<TweenScale>();
		ta.SetOnFinished( new EventDelegate( delegate() {
			m_gStartFever.SetActive(false);
			ta.ResetToBeginning();	ta.enabled = true;
			ts.ResetToBeginning();	ts.enabled = true;
			ts1.ResetToBeginning();	ts1.enabled = true;
			ts2.ResetToBeginning();	ts2.enabled = true;
		}));

		// The door root is switched on here, and PlayStartUI relies on it being visible when the
		// ready tween fires.
		m_gDoors.SetActive( true );
		m_tpDoorLeft                 = m_gDoors.transform.FindChild("tx_DoorLeft").GetComponent<TweenPosition>();
		m_tpDoorRight                = m_gDoors.transform.FindChild("tx_DoorRight").GetComponent<TweenPosition>();
		m_tpSwordLeft                = m_gDoors.transform.FindChild("tx_SwordLeft").GetComponent<TweenPosition>();
		m_tpSwordRight               = m_gDoors.transform.FindChild("tx_SwrodRight").GetComponent<TweenPosition>();
		m_tpShield                   = m_gDoors.transform.FindChild("tx_Shield").GetComponent<TweenPosition>();
		m_tpWave                     = m_tInfomation.FindChild("Wave").GetComponent<TweenPosition>();
		// Once the info-bar wave tween reaches its end, the overlay wave counter is revealed.
		// SetWave restarts that tween.
		m_tpWave							 .SetOnFinished( new EventDelegate( delegate() {
			m_gWave.gameObject.SetActive( true );
		}));

		m_tpCombo                    = transform.FindChild("Combo/Move").GetComponent<TweenPosition>();
		m_taCombo                    = transform.FindChild("Combo/sp_Effect").GetComponent<TweenAlpha>();
		m_tsCombo                    = transform.FindChild("Combo/sp_Effect").GetComponent<TweenScale>();

		bt_Pause          = transform.FindChild("bt_Pause").GetComponent<MIButton>();
		bt_Skill          = m_tInfomation.FindChild("bt_Skill").GetComponent<MIButton>();
		bt_Pause               .ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( PauseButtonClicked );

		m_gBoss         = m_tInfomation.FindChild("Boss").gameObject;
		m_tpBoss        = m_gBoss.GetComponent<TweenPosition>();
		lb_Boss         = m_gBoss.transform.FindChild("lb_Boss").GetComponent<UILabel>();

		// The boss banner hides itself when its slide-in tween ends. SetBossEffect rewinds and
		// replays it.
		m_tpBoss.SetOnFinished( new EventDelegate( delegate() {
			m_gBoss.SetActive(false);
		}));

		// The banner text depends on the mode: InGameUI5 in infinity mode and InGameUI6 for normal
		// stages.
		lb_Boss.text = GameDataManager.Instance.m_bInfinityStageState ? GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI5") : GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI6");

		m_gPause     = transform.FindChild("Pause").gameObject;
		bt_Resume    = m_gPause.transform.FindChild("bt_Resume").GetComponent<MIButton>();
		bt_Quit      = m_gPause.transform.FindChild("bt_Quit").GetComponent<MIButton>();
		bt_Restart   = m_gPause.transform.FindChild("bt_Restart").GetComponent<MIButton>();

		bt_Tutorial_0 = transform.FindChild("Tutorial_0").GetComponent<MIButton>();
		// Closing the first tutorial page sets Time.timeScale back to 1, undoing the freeze that
		// PlayStartUI applies in tutorial mode.
		bt_Tutorial_0.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj) {
			Time.timeScale = 1.0f;
			bt_Tutorial_0.gameObject.SetActive(false);
			arg.Button.ClickFinish();
		};

		bt_Skill               .ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( SkillButtonClicked );

		bt_Resume              .ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ResumeButtonClicked );
		bt_Quit                .ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( GoLobby ); 
		bt_Restart             .ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( RestartButtonClicked ); 

		// InitUI must run before SetStageItem because it fills m_ItemBtnList. PlayStartUI only
		// registers tween callbacks, so the fields assigned further down are already set when
		// those callbacks fire.
		InitUI();

		SetStageItem();

		PlayStartUI();

		// With last stage number 0, the restart button's collider is turned off, so it cannot be
		// pressed.
		if(GameDataManager.Instance.m_iLastStageNumber==0){
			bt_Restart.collider.enabled = false;
		}

		//自动开关
		bt_Auto = transform.FindChild("Infomations/bt_Auto").GetComponent<MIButton>();
		m_gAutoOnMark = transform.FindChild("Infomations/bt_Auto/AutoOn").gameObject;
		// The auto mark starts from the saved PlayerPrefs value, where 1 means auto is on.
		GameDataManager.Instance.m_SDKControl.SetAutoButtonState(bt_Auto);
		m_gAutoOnMark.SetActive(PlayerPrefs.GetInt("AutoCheck").Equals(1));
		bt_Auto.ButtonClicked += delegate (ButtonClickEventArgs ar, System.Object ob ){
			// Flips the saved flag between 0 and 1 and starts or stops auto play to match. The
			// mark then follows m_bAutoMode as reported by the puzzle controller, not the saved
			// flag.
			int ischeck = PlayerPrefs.GetInt("AutoCheck");
			PlayerPrefs.SetInt("AutoCheck",ischeck == 0 ? 1 : 0);

			if(ischeck == 0){
				GameDataManager.Instance.m_cPuzzleGameControl.StartAuto();
			}else{
				GameDataManager.Instance.m_cPuzzleGameControl.StopAuto();
			}
			m_gAutoOnMark.SetActive(GameDataManager.Instance.m_cPuzzleGameControl.m_bAutoMode);

			bt_Auto.ClickFinish();
		};

		//獎品通知動畫相關
		m_gGift              = transform.FindChild("Gift").gameObject;
		m_PrizeParent        = m_gGift.transform.FindChild("Prize");
		m_Star               = m_gGift.transform.FindChild("Star").gameObject;
		m_DescTop            = m_gGift.transform.FindChild("DescTop").gameObject;
		sp_GiftTitle         = m_gGift.transform.FindChild("Title").GetComponent<UISprite>();
		lb_GiftBuyInfo       = m_gGift.transform.FindChild("DescBottom").GetComponent<UILabel>();
		bt_GiftClose         = m_gGift.transform.FindChild("bt_Close").GetComponent<MIButton>();
		bt_GiftReceive       = m_gGift.transform.FindChild("bt_Receive").GetComponent<MIButton>();
		lb_GiftReceive       = bt_GiftReceive.transform.FindChild("Label").GetComponent<UILabel>();
		bt_GiftClose.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickBlockGiftClose );
		bt_GiftReceive.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickBlockGiftReceive );

		m_gGiftTips          = transform.FindChild("GiftTips").gameObject;
		m_TipsParent         = m_gGiftTips.transform.FindChild("Prize").gameObject;
		m_TipsBorder         = m_gGiftTips.transform.FindChild("Border").gameObject;
		lb_GiftTips          = m_TipsBorder.transform.FindChild("Desc").GetComponent<UILabel>();
		ta_TipsTitle         = m_gGiftTips.transform.FindChild("Title").GetComponent<TweenAlpha>();
		ta_TipsPrize         = m_gGiftTips.transform.FindChild("Prize").GetComponent<TweenAlpha>();
		ta_TipsBorder        = m_gGiftTips.transform.FindChild("Border").GetComponent<TweenAlpha>();
		tp_TipsTitle         = m_gGiftTips.transform.FindChild("Title").GetComponent<TweenPosition>();
		tp_TipsPrize         = m_gGiftTips.transform.FindChild("Prize").GetComponent<TweenPosition>();
		tp_TipsBorder        = m_gGiftTips.transform.FindChild("Border").GetComponent<TweenPosition>();


		//引导关卡结算界面
		m_gGuideResult       = transform.FindChild("GuideResult").gameObject;
		bt_GuideResultConfirm = m_gGuideResult.transform.FindChild("bt_Confirm").GetComponent<MIButton>();
		// The guide-stage result's confirm button reuses the result panel's GoLobby handler.
		bt_GuideResultConfirm.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( m_GameResult.GoLobby );

		//金币不足提示
		m_GoldShortageTips   = transform.FindChild("ItemButtons/ShortageTips").gameObject;
		lb_GoldShortageTips  = m_GoldShortageTips.GetComponent<UILabel>();
	}

	//	init UI
	private void InitUI()
	{
		// Button i is initialised with (GameManager.Elemental)i, so the child bt_Unit_0 to
		// bt_Unit_4 order must match the enum order.
		m_UnitInfoViewList = new List<UnitInfoView>();
		for( int i = 0; i < 5; i++ )
		{
			UnitInfoView view = m_tUnitButtons.FindChild("bt_Unit_"+i).GetComponent<UnitInfoView>();
			view.Init( (GameManager.Elemental)i );
			m_UnitInfoViewList.Add( view );
		}

		m_ItemBtnList = new List<MIButton>();
		// Exactly three item buttons, bt_Item_0 to bt_Item_2. SetStageItem later binds them to
		// item codes by index.
		for( int i = 0; i < 3; i ++ )
		{
			MIButton button   = m_tItemButtons.FindChild("bt_Item_"+i).GetComponent<MIButton>();
			m_ItemBtnList.Add( button );
		}

		// Infinity runs have neither item buttons nor a countdown, so both are hidden.
		if( GameDataManager.Instance.m_bInfinityStageState )
		{
			for( int i = 0; i < m_ItemBtnList.Count; i++ )
			{
				m_ItemBtnList[i].gameObject.SetActive( false );
			}
			lb_Time.transform.parent.gameObject.SetActive(false);
		}

		// An elapsed time of 0 shows the full stage time with a full time bar.
		SetTime( GameDataManager.Instance.m_cGameManager.GetGameMaxTime, 0);
	}

	//	check item delay
	private IEnumerator CheckItemDelay()
	{
		// Counts 10 seconds down in 0.05 s steps. For example, a count of 7.3 shows "7" with the
		// bar fill at 0.73. WaitForSeconds uses scaled time, so the countdown stops while the game
		// is frozen.
		float count = 10.0f;
		while(true)
		{
			lb_DelayCount.text = ((int)count).ToString();
			sp_DelayBg.fillAmount = count / 10.0f;

			count -= 0.05f;

			yield return new WaitForSeconds(0.05f);
			if( count <= 0 )
			{
				// Hides the whole shared Delay overlay on the item buttons once the countdown
				// reaches zero.
				sp_DelayBg.transform.parent.gameObject.SetActive(false);
				yield break;
			}
		}
	}

	//开自动开关
	private void ChangeAuto(bool n_bOn){
		// Auto play is only touched outside last-stage trials, tutorials and infinity runs, and
		// only when the player saved auto as on. Callers pass false when the game pauses and true
		// when it resumes.
		if(!GameDataManager.Instance.m_bTryLastStage&&!GameDataManager.Instance.m_bTutorialState&&!GameDataManager.Instance.m_bInfinityStageState&&PlayerPrefs.GetInt("AutoCheck")==1){
			if(n_bOn){
				GameDataManager.Instance.m_cPuzzleGameControl.StartAuto();
			}else{
				GameDataManager.Instance.m_cPuzzleGameControl.StopAuto();
			}
		}
	}

	private void PlayStartUI()
	{
		// Freezes play before the opening animation, so no enemy or timer moves until the door
		// callback below resumes it.
		GameDataManager.Instance.m_cGameManager.SetTimeScale(0);
		GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PAUSE );

		m_gDoors.SetActive( true );
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio( SoundControl.PlayAudioName.SFX_38, false );
		// When the ready banner's tween ends, the door, sword and shield tweens are enabled and
		// start opening, with their sounds.
		m_gDoors.transform.FindChild("sp_Ready").GetComponent<TweenPosition>().SetOnFinished( new EventDelegate( delegate() {
			m_tpDoorLeft    .enabled = true;
			m_tpDoorRight   .enabled = true;
			m_tpSwordLeft   .enabled = true;
			m_tpSwordRight  .enabled = true;
			m_tpShield      .enabled = true;
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio( SoundControl.PlayAudioName.SFX_14, false );
			GameDataManager.Instance.m_cSoundControl.StartEffectAudio( SoundControl.PlayAudioName.SFX_41, false );
		}));
	
		// The left door's finish marks the end of the opening. It resumes play, starts the item
		// cooldown (or hides it in infinity, which also shows wave 1), zeroes the door delays,
		// sets m_bStart and hides the doors.
		m_tpDoorLeft.SetOnFinished( new EventDelegate( delegate() {
			GameDataManager.Instance.m_cGameManager.SetTimeScale(1);
			GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PLAY );
			if( !GameDataManager.Instance.m_bInfinityStageState )
			{
				StartCoroutine( CheckItemDelay() );
			}
			else
			{
				sp_DelayBg.transform.parent.gameObject.SetActive(false);
			}

			if( GameDataManager.Instance.m_bInfinityStageState )
			{
				SetWave(1);
			}

			// Zeroes the door delays that the scene gives for the opening, so later MoveDoor calls
			// start from the delays MoveDoor sets itself.
			m_tpDoorLeft.delay = 0.0f;
			m_tpDoorRight.delay = 0.0f;
			m_bStart = true;
			m_gDoors.SetActive(false);

			// In tutorial mode the game is frozen again directly through Time.timeScale and the
			// first tutorial page is shown. Otherwise tutorial 3 is shown unless the user's custom
			// string already holds "Tuto_3/".
			if(GameDataManager.Instance.m_bTutorialState){
				Time.timeScale = 0.0f;
				bt_Tutorial_0.gameObject.SetActive(true);
			}else{
				if(string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.sCustomString) 
				   || !GameDataManager.Instance.UserInfo.sCustomString.Contains("Tuto_3/")){
					StartTutorial(3);
				}
			}
			ChangeAuto(true);

			//现在有无使用道具状况
			GameDataManager.Instance.m_cItemControl.CheckStartUseItem();
			
			//金币不足状況要先使用鎮靜
			if(GameDataManager.Instance.m_cGameManager.SilenceSkill){
				gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
				// Sets the enemy boss to half of its maximum HP at the moment play begins.
				GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss.SetHp(GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss.GetMaxHp/2f, null, true, false );
			}
		}));
	}

	//	Move Door
	public void MoveDoor( bool open )
	{
		// With open true, the tweens play backward so the doors and weapons return to the ready
		// pose over the screen. The doors start at once, the shield after 0.7 s and the swords
		// after 0.9 s.
		GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_14, false);
		if( open )
		{
			m_gDoors.SetActive( true );
			m_tpSwordLeft.delay = 0.9f;
			m_tpSwordRight.delay = 0.9f;
			m_tpSwordLeft.PlayReverse();
			m_tpSwordRight.PlayReverse();
			m_tpDoorLeft.delay = 0.0f;
			m_tpDoorRight.delay = 0.0f;
			m_tpDoorLeft.PlayReverse();
			m_tpDoorRight.PlayReverse();
			m_tpShield.delay = 0.7f;
			m_tpShield.PlayReverse();
			// In NGUI, SetOnFinished replaces a tween's existing finish callbacks. This line only
			// plays a sound when the shield closes.
			m_tpShield.SetOnFinished( new EventDelegate( delegate() {
				GameDataManager.Instance.m_cSoundControl.StartEffectAudio( SoundControl.PlayAudioName.SFX_41, false );
			}));
			// Replaces the start-of-game callback from PlayStartUI with an empty one, so closing
			// the doors again does not rerun the resume logic.
			m_tpDoorLeft.SetOnFinished( new EventDelegate( delegate() {
			}));

			if( m_bTimeWarning )
			{
				m_taWarning.gameObject.SetActive( false );
			}
			
			ChangeAuto(false);
		}
		else
		{
			// With open false, the order is reversed: the swords leave at once, the shield after
			// 0.3 s and the doors after 0.5 s. When the left door finishes, the door root is
			// hidden.
			m_tpSwordLeft.delay = 0.0f;
			m_tpSwordRight.delay = 0.0f;
			m_tpSwordLeft.PlayForward();
			m_tpSwordRight.PlayForward();
			m_tpShield.SetOnFinished( new EventDelegate( delegate() {
			}));
			m_tpShield.delay = 0.3f;
			m_tpShield.PlayForward();
			m_tpDoorLeft.delay = 0.5f;
			m_tpDoorRight.delay = 0.5f;
			m_tpDoorLeft.PlayForward();
			m_tpDoorRight.PlayForward();
			m_tpDoorLeft.SetOnFinished( new EventDelegate( delegate() {
				m_gDoors.SetActive( false );
			}));
	
			if( m_bTimeWarning )
			{
				m_taWarning.gameObject.SetActive( true );
			}
			ChangeAuto(true);
		}
	}

	//	Set Stage Item
	private void SetStageItem()
	{
		// Collects the item codes to bind to the three buttons. In tutorials the list stays empty,
		// so every button falls to the disabled branch below.
		List<string> itemNames = new List<string>();

		//	not tutorial
		if( !GameDataManager.Instance.m_bTutorialState )
		{
			string[] items = { "P0000001", "P0000002", "P0000003" };
			for(int i = 0; i < items.Length; i++)
			{
				if( items[i] == "P0000001" || items[i] == "P0000002" || items[i] == "P0000003" )
				{
					itemNames.Add( items[i] );
				}
			}
		}

		// Button i gets the i-th code if there is one. Otherwise it loses its collider, shows its
		// label and has its empty slot tinted gray.
		for( int i = 0; i < m_ItemBtnList.Count; i++ )
		{
			if( i <= itemNames.Count - 1 )
			{
				SetItemButtons( itemNames[i], m_ItemBtnList[i] );
			}
			else
			{
				m_ItemBtnList[i].collider.enabled = false;
				m_ItemBtnList[i].Label.gameObject.SetActive( true );
				m_ItemBtnList[i].transform.FindChild("sp_Empty").GetComponent<UISprite>().color = Color.gray;
			}
		}
	}

	//	Pause Button
	private void PauseButtonClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		SetPause( true );
		arg.Button.ClickFinish();
	}

	//	Resume Button
	private void ResumeButtonClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		SetPause( false );
		arg.Button.ClickFinish();
	}

	//	Restart Button
	private void RestartButtonClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		// The heart count is first passed through gFunction.DescriptionMD5 and then parsed as an
		// integer. With any hearts the stage-item form opens for the last stage; with none the
		// package form opens for the cash product with ID "F60".
		if(int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sHeart))>0){
			m_StageItem.gameObject.SetActive(true);
			m_StageItem.SetStageNumber(GameDataManager.Instance.m_iLastStageNumber);
		}else{
			m_PakageYouMeng.gameObject.SetActive(true);
			m_PakageYouMeng.Init(GameDataManager.Instance.CashProductInfoList.Find(item=>item.sCashID.Equals("F60")));
		}
		// Clears the button's delay flag before ClickFinish so the button can be pressed again.
		arg.Button.m_bDelayFlag = false;
		arg.Button.ClickFinish();
	}

	//	Set Pause
	private void SetPause( bool state )
	{
		// Pause requests are ignored before the opening ends and after the game has finished.
		// Otherwise the doors, the pause panel and the time scale all switch together.
		if( !GameDataManager.Instance.m_cGameManager.GameFinished && m_bStart )
		{
			MoveDoor( state );

			m_gPause.SetActive( state );
			if( state )
			{
				GameDataManager.Instance.m_cGameManager.SetTimeScale(0);
				GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PAUSE );
			}
			else
			{
				GameDataManager.Instance.m_cGameManager.SetTimeScale(1);
				GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PLAY );
			}
		}
	}

	//	go lobby
	public void GoLobby( ButtonClickEventArgs arg, System.Object obj )
	{
		gFunction.ChangeScene( Loading.LoadScene.LOBBY );
		arg.Button.ClickFinish();
	}

	//	skill button clicked
	public void SkillButtonClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		arg.Button.ClickFinish();
	}

	//	block crush button
	public void BlockCrushBtnClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		// During fever the press is declined before any stock or gold is spent.
		if(GameDataManager.Instance.m_cGameManager.GetFeverMode) {
			arg.Button.ClickFinish();
			return;
		}
		// The price is looked up in IngameItemInfoList on every press, so an entry for this code
		// must exist there.
		int Cnt = MonoSingleton<SLDatabase>.Instance.tbShop.GetShopItemCount("P0000001");
		int Price = GameDataManager.Instance.IngameItemInfoList.Find(ob => ob.sShopItemCode == "P0000001").itemPrice;

		// Owned stock is used first, one per press. Without stock, the price is paid in gold and a
		// deduction tip shows the amount. If there is not enough gold, the gold package opens and
		// pauses the game.
		if(Cnt > 0) {
			MonoSingleton<SLDatabase>.Instance.tbShop.HandleShopItem("P0000001",false,1);
			PlayerCrushEffect(arg.Button.gameObject);
		} else if(MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughMoney(Price)) {
			gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, Price);
			PlayerCrushEffect(arg.Button.gameObject);
			string goldShortageTip = string.Format(GameDataManager.Instance.m_LanguageControl.XMLGetText("REDUCE_GOLD"), Price);
			PlayerGoldShortageTips(goldShortageTip);
		} else {
			ShowGoldPakage();
		}
		
		arg.Button.ClickFinish();
	}

	//lightning btn
	public void LightningBtnClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		// Same stock-then-gold-then-package order as the block crush button, but with no fever
		// check.
		int Cnt = MonoSingleton<SLDatabase>.Instance.tbShop.GetShopItemCount("P0000002");
		int Price = GameDataManager.Instance.IngameItemInfoList.Find(ob => ob.sShopItemCode == "P0000002").itemPrice;

		if(Cnt > 0) {
			MonoSingleton<SLDatabase>.Instance.tbShop.HandleShopItem("P0000002",false,1);
			PlayerLightningEffect(arg.Button.gameObject);
		} else if(MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughMoney(Price)) {
			gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, Price);
			PlayerLightningEffect(arg.Button.gameObject);
			string goldShortageTip = string.Format(GameDataManager.Instance.m_LanguageControl.XMLGetText("REDUCE_GOLD"), Price);
			PlayerGoldShortageTips(goldShortageTip);
		} else {
			ShowGoldPakage();
		}

		arg.Button.ClickFinish();
	}


	public void TimeStopBtnClicked( ButtonClickEventArgs arg, System.Object obj )
	{
		// Same stock-then-gold-then-package order as the block crush button, for code P0000003.
		int Cnt = MonoSingleton<SLDatabase>.Instance.tbShop.GetShopItemCount("P0000003");
		int Price = GameDataManager.Instance.IngameItemInfoList.Find(ob => ob.sShopItemCode == "P0000003").itemPrice;

		if(Cnt > 0) {
			MonoSingleton<SLDatabase>.Instance.tbShop.HandleShopItem("P0000003",false,1);
			PlayerTimeStopEffect(arg.Button.gameObject);
		} else if(MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughMoney(Price)) {
			gFunction.UMEventReport(gConstant.UMEventType.NONE, "AllBuySuccessTimes", 0);
			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, Price);
			PlayerTimeStopEffect(arg.Button.gameObject);
			string goldShortageTip = string.Format(GameDataManager.Instance.m_LanguageControl.XMLGetText("REDUCE_GOLD"), Price);
			PlayerGoldShortageTips(goldShortageTip);
		} else {
			ShowGoldPakage();
		}

		arg.Button.ClickFinish();
	}

	//	Item button
	public void SetItemButtons(string code, MIButton btn)
	{
		// Each known code adds its handler to the button. A code outside the three gets no click
		// handler but still has its icon and count set below.
		switch( code )
		{
		case "P0000001": //	block crush
			btn.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( BlockCrushBtnClicked );
			break;
		case "P0000002": //	lightnning
			btn.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( LightningBtnClicked );
			break;
		case "P0000003": //	time stop
			btn.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( TimeStopBtnClicked );
			break;
		}

		gStruct.ItemInfo info = GameDataManager.Instance.IngameItemInfoList.Find( ob => ob.sShopItemCode == code);
		btn.Sprite.gameObject.SetActive(true);
		// The icon's sprite name is the item code itself. AddPrize relies on this to find the
		// button whose count must be refreshed.
		btn.Sprite.spriteName = info.sShopItemCode;
		UpdateEffectItemCount(btn.gameObject, code);
	}

	public void SetWave( int waveCount )
	{
		// From wave 10 on, two digit sprites are used. For example, 23 sets the tens sprite to
		// "infinite_2" and the ones sprite to "infinite_3". Below 10, only the first sprite shows,
		// so 7 gives "infinite_7".
		if( waveCount >= 10 )
		{
			sp_WaveCount1.gameObject.SetActive(true);
			sp_WaveCount0_1.gameObject.SetActive(true);
			sp_WaveCount0.spriteName = GetWaveCount(waveCount);
			sp_WaveCount0_0.spriteName = GetWaveCount(waveCount);
			sp_WaveCount1.spriteName = GetWaveModeString(waveCount);
			sp_WaveCount0_1.spriteName = GetWaveModeString(waveCount);
		}
		else
		{
			sp_WaveCount1.gameObject.SetActive(false);
			sp_WaveCount0_1.gameObject.SetActive(false);
			sp_WaveCount0.spriteName = GetWaveCountString(waveCount);
			sp_WaveCount0_0.spriteName = GetWaveCountString(waveCount);
		}
		
		// Rewinds and replays the info-bar wave tween and hides the overlay until that tween's
		// finish callback shows it.
		m_tpWave.gameObject.SetActive( true );
		m_tpWave.enabled = true;
		m_tpWave.ResetToBeginning();
		m_gWave.SetActive( false );
	}

	private string GetWaveCount( int waveCount )
	{
		// All three helpers share StrBuilder and clear it first. The returned string is built from
		// it, so later reuse does not change an earlier result.
		StrBuilder.Remove(0, StrBuilder.Length);
		StrBuilder.Append("infinite_");
		StrBuilder.Append(waveCount / 10);
		return StrBuilder.ToString();
	}

	private string GetWaveCountString( int waveCount )
	{
		StrBuilder.Remove(0, StrBuilder.Length);
		StrBuilder.Append("infinite_");
		StrBuilder.Append(waveCount);
		return StrBuilder.ToString();
	}

	private string GetWaveModeString( int waveCount )
	{
		StrBuilder.Remove(0, StrBuilder.Length);
		StrBuilder.Append("infinite_");
		StrBuilder.Append(waveCount % 10);
		return StrBuilder.ToString();
	}

	public void GoFeverUI()
	{
		m_gStartFever.SetActive(true);
	}

	//	Active Result
	public void ActiveResult( bool win, int score, int exp, int gold, string dropItem, int[] unitLevelUp, string best )
	{
		// Defaults to FAIL. A win switches to SUCCESS and reports the level event for the opened
		// stage's area.
		GameResultControl.ResultState state = GameResultControl.ResultState.FAIL;
		if( win )
		{
			state = GameResultControl.ResultState.SUCCESS;
			gFunction.UMEventLevel(GameDataManager.Instance.OpenStageInfo.iArea);
		}
		
		m_GameResult.InitResultPanel( state, score, exp, gold, dropItem, unitLevelUp, best);
	}

	//	End Stage
	public void EndPlayStage( bool win, int elapsedTime, string blockScore,  int enemyKill, int towerHP, int feverCount, string bestSlot, string specialGold )
	{
		EndPlayStageFromSL( win, elapsedTime, blockScore, enemyKill, towerHP, feverCount, bestSlot, specialGold );
	}

	//	End Infinity
	public void InfinityFinished()
	{
		// The loading box is shown on every call, but the result work and the GameFinished flag
		// run only on the first call.
		m_gLoadingBox.SetActive( true );
		if( !m_bResultConnect )
		{
			m_bResultConnect = true;
			GameDataManager.Instance.m_cGameManager.GameFinished = true;
			EndPlayInfinityFromSL();
		}
	}

	//	Set MessageBox
	public void SetMessageBox( string title, string message )
	{
		m_MessageBox.InitMessgebox( title, message, false, 0, "GOLD", false );
		m_MessageBox.gameObject.SetActive( true );
	}

	//	Boss
	public void SetBossEffect()
	{
		m_gBoss.SetActive( true );
		m_tpBoss.ResetToBeginning();
		m_tpBoss.enabled = true;
	}

	//	Combo
	public void SetCombo( bool state )
	{
		m_gCombo.SetActive( state );
		if( state )
		{
			m_tpCombo.ResetToBeginning();
			m_tpCombo.enabled = true;
		}
		else
		{
			m_taCombo.gameObject.SetActive( false );
		}
	}

	public void ChangeComboCount( int num, float delay )
	{
		lb_Combo.text = num.ToString();

		// A delay of 0 leaves the alpha tween where it is. The scale tween is always restarted
		// with the given delay, so each combo count pops.
		if( delay != 0.0f )
		{
			m_taCombo.delay = delay;
			m_taCombo.ResetToBeginning();
			m_taCombo.enabled = true;
		}
		m_taCombo.gameObject.SetActive( true );
		m_tsCombo.delay = delay;
		m_tsCombo.ResetToBeginning();
		m_tsCombo.enabled = true;
	}

	//	Time
	public void SetTime( float maxTime, float time )
	{
		// Shows the remaining time with the "##" format. For example, maxTime 180 and time 125.4
		// leave 54.6, shown as "55" in red at 1.5x size. A remaining time of exactly 0 formats as
		// an empty string.
		lb_Time.text = ( maxTime - time ).ToString("##");
		lb_Time.color = ( maxTime - time ) <= 60.0f ? Color.red : Color.white;
		// At 30 s or less the label doubles in size. The warning switches to a 0.5 s blink only
		// once, detected by its duration not yet being 0.5.
		if( ( maxTime - time ) <= 30.0f )
		{
			lb_Time.transform.localScale = new Vector3( 2.0f, 2.0f, 1.0f );
			if( m_taWarning.duration != 0.5f )
			{
				m_taWarning.gameObject.SetActive( true );
				m_taWarning.duration = 0.5f;
				m_bTimeWarning = true;
			}
		}
		else if( ( maxTime - time ) <= 60.0f )
		{
			lb_Time.transform.localScale = new Vector3( 1.5f, 1.5f, 1.0f );
			if( !m_taWarning.gameObject.activeSelf )
			{
				m_taWarning.gameObject.SetActive( true );
				m_taWarning.duration = 1.5f;
				m_gHurryUp.SetActive( true );
				m_bTimeWarning = true;
			}
		}
		else
		{
			// Above 60 s the label returns to normal size and the warning is turned off.
			lb_Time.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			if( m_taWarning.gameObject.activeSelf )
			{
				m_taWarning.gameObject.SetActive( false );
			}
			m_bTimeWarning = false;
		}

		// The bar empties as time passes. For example, 45 of 180 s elapsed gives a fill of 0.75.
		sp_Time.fillAmount = 1.0f - ( time / maxTime );
	}

	//	Score
	public void SetScore( int score )
	{
		// The "#,##" format groups thousands, so 12345 shows "12,345". A score of 0 shows as an
		// empty string.
		lb_Score.text = score.ToString("#,##");
	}

	//	Fever Gage
	public UISlider FeverGauge
	{
		get{ return sl_FeverGauge; }
	}

	//	Unit Info View
	public List<UnitInfoView> UnitInfoViewList
	{
		get{ return m_UnitInfoViewList; }
	}

	//	set Hp Bar
	public void SetHpBar( gConstant.Tag tag, float value )
	{
		UISlider slider = tag == gConstant.Tag.Ally ? sl_AllyHp : sl_EnemyHp;

		if( tag == gConstant.Tag.Ally )
		{
			// Only the target is stored. The coroutine reads it when it starts, which is why it is
			// restarted right after.
			m_fAllyHp = value;
		}
		else
		{	
			m_fEnemyHp = value;
		}

		// The coroutine is started by name so that this string-based StopCoroutine can cancel the
		// previous run. Ally and enemy bars share the one name.
		StopCoroutine( "HpBarAnimation" );
		StartCoroutine( "HpBarAnimation", tag );
	}

	//	Hp Bar animation
	private IEnumerator HpBarAnimation( gConstant.Tag tag )
	{
		UISlider slider = tag == gConstant.Tag.Ally ? sl_AllyHp : sl_EnemyHp;
		float HP = tag == gConstant.Tag.Ally ? m_fAllyHp : m_fEnemyHp;
		// Each step moves a tenth of the starting gap. For example, going from 0.8 to 0.5 moves
		// 0.03 per step and takes 10 steps. WaitForSeconds(0.001f) in practice waits about one
		// frame.
		float speed = ( ( slider.value - HP ) * 100.0f ) * 0.001f;
	
		while( true )
		{
			yield return new WaitForSeconds( 0.001f );
			slider.value -= speed;
			// A fall stops exactly at the target. When the target is higher, the first step
			// already puts the value below it, so the bar snaps straight to the target.
			if( slider.value < HP ){ slider.value = HP; yield break; }
		}
	}

	//	recovery
	public void StartRecovery( DefenceGameControl.RecoveryItem item )
	{
		// The recovery widget is switched on before its type is set, so its own setup runs with
		// the new item.
		m_RecoveryControl.gameObject.SetActive(true);
		m_RecoveryControl.SetRecoveryType(item);
	}

	//	recovery off
	public void DisableRecoveryStone()
	{
		m_RecoveryControl.gameObject.SetActive(false);
	}

	//	recovery overtime
	public void ContinueRecovery()
	{
		m_RecoveryControl.StartCountEffect();
	}

	//	StrBuilder for use General
	private System.Text.StringBuilder StrBuilder = new System.Text.StringBuilder();

	//	onDestroy
	public void OnDestroy()
	{
		// Clears the global reference so other controllers stop calling into a destroyed HUD.
		GameDataManager.Instance.m_cInGameUIControl = null;
	}

	//	Update
	public void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			// Escape only toggles pause after the opening ends and while neither a gift box nor a
			// tutorial is on screen.
			if( m_bStart && !m_gGift.activeSelf && !m_gTutorial.activeSelf )
			{
				// Opposite of the pause panel's current visibility, so one key both pauses and
				// resumes.
				SetPause( !m_gPause.activeInHierarchy );
			}
		}
	}

	//	SL
	private void EndPlayStageFromSL( bool win, int elapsedTime, string blockScore, int enemyKill, int towerHP, int feverCount, string bestSlot, string specialGold)
	{
		if(!m_bResultConnect){
			// Set before any work, so a second end call in this scene returns without granting
			// anything.
			m_bResultConnect = true;

			#region 这次战斗的角色level
			for (int i=0; i<5; i++){
				// For each element 0 to 4, finds the first slot of that element whose type is not
				// "MULTI", then that slot's owned unit.
				gStruct.SlotInfo griInfo = GameDataManager.Instance.SlotInfoList.Find( obj => obj.sSlotType!="MULTI" && gFunction.ReturnElemetal(obj.sSlotType)==(GameManager.Elemental)i);
				gStruct.HaveUnitInfo unitInfo = GameDataManager.Instance.HaveUnitInfoList.Find(obj => obj.ID == griInfo.iUnitID);
				beforeList.Add(unitInfo);
			}
			#endregion

			gStruct.StageInfo info = GameDataManager.Instance.OpenStageInfo;
			
			// Gathers the play summary as string pairs: play ID, outcome, time, scores, kills,
			// tower HP, fever count, best slot, special gold and max combo.
			Dictionary<string,string> passParams = new Dictionary<string, string>();
			passParams.Add("playID",GameDataManager.Instance.GameID);
			passParams.Add("win",win.ToString());
			passParams.Add("elapsedTime",elapsedTime.ToString());
			passParams.Add("blockScore",blockScore.Trim());
			passParams.Add("enemyKill",enemyKill.ToString());
			passParams.Add("towerHP",towerHP.ToString());
			passParams.Add("feverCount",feverCount.ToString());
			passParams.Add("bestSlot",bestSlot);
			passParams.Add("specialGold",specialGold.Trim());
			passParams.Add("combo",GameDataManager.Instance.m_cPuzzleGameControl.MaxCombo.ToString());
			
			if (GameDataManager.Instance.m_bEventStageState) passParams.Add("eventNum","1");
			
			// Event stages use a different end route and get an extra event number entry. The
			// event flag is cleared here so the next stage is normal.
			string DownLoadURL = GameDataManager.Instance.m_bEventStageState ? "/Play/EndEventStage" : "/Play/EndPlayStage";
			
			if(GameDataManager.Instance.m_bEventStageState) GameDataManager.Instance.m_bEventStageState = false;
			
				// Stores the outcome and clears the play ID and the stage item buy and use records
				// of this play.
				GameDataManager.Instance.m_bStageClear = win;
				GameDataManager.Instance.GameID = string.Empty;
				GameDataManager.Instance.StageItemBuyInfo = string.Empty;
				GameDataManager.Instance.StageItemUseInfo = string.Empty;
			
			int resultScore   = 0;  
			int killScore     = 0;
			int blockCrushScore = 0;
			int timeScore     = 0;
			int towerScore    = 0;
			int feverScore    = 0;  
			int rank          = 0; 
			int exp           = 0;
			int gold          = 0;
			string rewards     = string.Empty;
			
			int defaultScore 	= info.iDefaultScore;
			int defaultExp 	 	= info.iDefaultExp;
			int defaultGold 	= info.iDefaultGold;
			
			if( win )
			{
				// For a win, resultScore = timeScore + towerHP * 2 + blockScore / 100 + area * 50.
				// For example, default score 2, 120 s, tower 500, block "35000" and area 12 give
				// 200000 + 1000 + 350 + 600 = 201950.
				towerScore = towerHP * 2;
				feverScore = feverCount * 2000 * defaultScore;
				killScore  = enemyKill * 10 * defaultScore;
				blockCrushScore = int.Parse(blockScore.Trim())/100;

				// Time bands: over 150 s, 101–150 s, 59–100 s, and under 59 s. They multiply the
				// stage's default score by 150, 100, 70 or 30 hundred, plus a flat 180000.
				if( elapsedTime > 150 )
				{
					timeScore = 150 * ( defaultScore * 100 ) + 180000;
				}
				else if( elapsedTime > 100 )
				{
					timeScore = 100 * ( defaultScore * 100 ) + 180000;
				}
				else if( elapsedTime >= 59 )
				{
					timeScore = 70 * ( defaultScore * 100 ) + 180000;
				}
				else
				{
					timeScore = 30 * ( defaultScore * 100 ) + 180000;
				}
				
				resultScore = timeScore + towerScore + blockCrushScore + info.iArea * 50;
				
				// Rank 3 if the score reaches iRankScore3, rank 2 if it reaches iRankScore2,
				// otherwise rank 1. A win always has rank 1 or higher.
				if( info.iRankScore3 <= resultScore )
				{
					rank = 3;
				}
				else if( info.iRankScore2 <= resultScore )
				{
					rank = 2;
				}
				else
				{
					rank = 1;
				}
				
				// Exp is the default exp times rank plus a bonus for finishing early. For example,
				// default 40, rank 2 and 120 s give 80 + (int)(40 × 60 × 0.005) = 92. Beyond 180 s
				// the bonus turns negative.
				exp = defaultExp * rank + (int)(defaultExp * (180-elapsedTime) * 0.005f);
				// Gold is default × rank + half the default per fever + a random 0 to default−1 +
				// special gold. For example, 100 default, rank 2 and 3 fevers give 350 plus the
				// random and special parts.
				gold = defaultGold * rank + (int)(defaultGold * feverCount * 0.5f) + UnityEngine.Random.Range(0, defaultGold) + int.Parse(specialGold);
			}
			else
			{
				rank 		= 0;
				// A loss keeps rank 0 and scores the raw block score (not divided by 100) plus
				// area × 50. Exp and gold use much smaller factors, and the random gold part is
				// below 20% of the default.
				resultScore = (int.Parse(blockScore.Trim()) + info.iArea * 50);
				exp 		= (int)(defaultExp * (180-elapsedTime) * 0.001f);
				gold 		= (int)(defaultGold * 0.20f) + (int)(defaultGold * feverCount * 0.25f) + UnityEngine.Random.Range(0, (int)(defaultGold * 0.2f))+ int.Parse(specialGold);
			}

			#region 活动任务判断
			if(GameDataManager.Instance.m_cPuzzleGameControl.MaxCombo >= 300) {
				MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00011",1);
			}
			#endregion

			#region 胜利奖励计算
			// Item rewards are only rolled on a win, because only a win sets rank above 0.
			if(rank > 0) {
				int rate = 1;
				int getBlockBaseValue = 50;
				int getBdItemBaseValue = 10;
				
				Dictionary<string,int> RewardDic = new Dictionary<string, int>();
				
				// tempRate is 0–100 inclusive. The stage reward drops when it is 11 or less. The
				// common block reward uses the same roll against 51, so any roll that gives the
				// stage reward also gives the block reward.
				int tempRate = UnityEngine.Random.Range(0,101);
				if(getBdItemBaseValue + rate >= tempRate) {
					List<string> redBd = MonoSingleton<SLDatabase>.Instance.tbStage.GetStageReward(info.iArea,1);
					for(int i = 0;i < redBd.Count;i++) {
						if(RewardDic.ContainsKey(redBd[i])) {
							RewardDic[redBd[i]]++;
						} else {
							RewardDic.Add(redBd[i],1);
						}
					}
				}
				
				int rate2 = UnityEngine.Random.Range(0,101);
				if(getBlockBaseValue + rate >= tempRate) {
					// The count passed to GetCommonReward is drawn as 1 or 2, since Random.Range
					// excludes its integer maximum.
					Dictionary<string,int> commonBlockItem = MonoSingleton<SLDatabase>.Instance.tbStage.GetCommonReward(UnityEngine.Random.Range(1,3));
					foreach(KeyValuePair<string,int> kvp in commonBlockItem) {
						if(RewardDic.ContainsKey(kvp.Key)) {
							RewardDic[kvp.Key] += kvp.Value;
						} else {
							RewardDic.Add(kvp.Key,kvp.Value); 
						}
					}
				}
				
				foreach(KeyValuePair<string,int> kvp in RewardDic) {
					string item = kvp.Key;
					int value = kvp.Value;
					// Rewards are serialised as "code,count/" per entry, for example "A,2/B,1/".
					// ActiveResult passes this string on as the drop list.
					rewards = rewards + kvp.Key + "," + kvp.Value + "/";

					//记录活动相关数据
					if(item == "IGB00001"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00005",value);
					}else if(item == "IGB00015"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00006",value);
					}else if(item == "IGB00018"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00007",value);
					}else if(item == "IGB00025"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00008",value);
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00021",value);
					}else if(item == "IGB00003"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00009",value);
					}else if(item == "IGB00004"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00010",value);
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00018",value);
					}else if(item == "IGB00005"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00019",value);
					}else if(item == "IGB00016"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00020",value);
					}else if(item == "IGB00028"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00022",value);
					}else if(item == "IGB00019"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00023",value);
					}else if(item == "IGB00031"){
						MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00024",value);
					}

					// Besides the item-specific quests above, every reward entry advances two
					// quests by its count and one by 1, and is added to the inventory.
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00012",value);
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00025",value);
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00030",1);
					MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(kvp.Key,true,kvp.Value);	
				}
			}
			#endregion

			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true,gold);

			// When UpdateStageInfo returns true, a system notice with a bonus is sent. The area's
			// score and rank are saved either way.
			bool result = MonoSingleton<SLDatabase>.Instance.tbStage.UpdateStageInfo(info.iArea,resultScore,rank);
			
			#region 送系統通知
			if(result) {
				LanguageManager lm = GameDataManager.Instance.m_LanguageControl;
				// Areas divisible by 50 send one of five box items at random.
				if(info.iArea %50 == 0) {
					string[] boxNames = {"IBOX0001","IBOX0002","IBOX0003","IBOX0004","IBOX0005"};
					MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Item("System",string.Format(lm.XMLGetText("PLAY_5"),info.iArea),string.Empty,boxNames[UnityEngine.Random.Range(0,5)],1,System.DateTime.Now,false);
				} else {
					string[] pieces = {"IPIECE01","IPIECE02","IPIECE03","IPIECE04","IPIECE05"};
					// Otherwise one roll from 0 to 100 picks the bonus: 0–30 a random piece, 31–60
					// gold, 61–90 hearts, 91–100 cash. Every amount scales with area / 50 + 1, so
					// area 73 gives ×2, for example 200–1998 gold.
					int rate = UnityEngine.Random.Range(0,101);
					if(rate >= 0 && rate <= 30){
						MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Item("System",string.Format(lm.XMLGetText("PLAY_5"),info.iArea),string.Empty,pieces[UnityEngine.Random.Range(0,5)],info.iArea / 50 + 1,System.DateTime.Now,false);
					} else if (rate > 30 && rate <= 60) {
						MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Gold("System",string.Format(lm.XMLGetText("PLAY_5"),info.iArea),string.Empty,UnityEngine.Random.Range(100,1000) * (info.iArea / 50 + 1),System.DateTime.Now,false);
					} else if(rate > 60 && rate <= 90) {
						MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Heart("System",string.Format(lm.XMLGetText("PLAY_5"),info.iArea),string.Empty,1 + (info.iArea / 50),System.DateTime.Now,false);
					} else {
						MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System",string.Format(lm.XMLGetText("PLAY_5"),info.iArea),string.Empty,1 + (info.iArea / 50),System.DateTime.Now,false);
					}
				}
			}
			#endregion

			//[胜利]首次通关每10关的任务进度记录
			if (rank > 0) {
				// QST00048 only advances at areas 10, 20, 30 and 40, and only when its step equals
				// the number of earlier milestones. Clearing them out of order does not count.
				if (info.iArea == 10  && MonoSingleton<SLDatabase>.Instance.tbQuest.GetQuestStep("QST00048") == 0) {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent ("QST00048", 1);
				} 
				if (info.iArea == 20  && MonoSingleton<SLDatabase>.Instance.tbQuest.GetQuestStep("QST00048") == 1) {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent ("QST00048", 1);
				} 
				if (info.iArea == 30  && MonoSingleton<SLDatabase>.Instance.tbQuest.GetQuestStep("QST00048") == 2) {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent ("QST00048", 1);
				} 
				if (info.iArea == 40  && MonoSingleton<SLDatabase>.Instance.tbQuest.GetQuestStep("QST00048") == 3) {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent ("QST00048", 1);
				}
			}
			var slotList = GameDataManager.Instance.SlotInfoList;
			List<string> unitLevelUp = new List<string>();

			//更新slot内角色机率
			foreach(gStruct.SlotInfo slot in slotList) {
				// Empty slots (unit ID 0) get no exp and add no entry to unitLevelUp.
				if(slot.iUnitID == 0) continue;

				// The best slot gets 10% extra. For example, exp 92 becomes 92 + 9 = 101.
				int addScore = exp;
				if(slot.sSlotType == bestSlot) {
					addScore += (int)(exp * 0.1);
				}

				gStruct.HaveUnitInfo unitInfo = GameDataManager.Instance.HaveUnitInfoList.Find(i => i.ID == slot.iUnitID);
				// UnitExpUp updates unitInfo through ref and returns the number of levels gained.
				// This is recorded as "slotType,levels" for the result panel.
				int lvu = MonoSingleton<SLDatabase>.Instance.tbUnit.UnitExpUp(ref unitInfo, addScore, 0);
				unitLevelUp.Add(slot.sSlotType + "," + lvu);

				// The level quests fire only when a level was gained and the level is now exactly
				// 10 or 20.
				if(unitInfo.iUnitLevel == 10 && lvu > 0) {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00017",1);
				}
				if(unitInfo.iUnitLevel == 20 && lvu > 0) {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00045",1);
				}
			}
			
			int LvU = MonoSingleton<SLDatabase>.Instance.tbUser.AccountExpUp(exp,0);
			
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00002",1);
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00013",1);
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00028",1);
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00016",enemyKill);
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00031",enemyKill);
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00032",gold);
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00043",feverCount);

			int[] uus = new int[5];
			// Turns each "slotType,levels" entry into uus[element of slotType] = levels, giving
			// the result panel one level-up count per element index 0 to 4.
			for (int j=0; j<unitLevelUp.Count; j++){
				if(unitLevelUp[j] != null && ((System.Object)unitLevelUp).ToString() != string.Empty && ((System.Object)unitLevelUp).ToString().ToUpper() != "NULL") {
					string[] temp = TwFunc.GetKVFromText(unitLevelUp[j], ",");
					uus[(int)gFunction.ReturnElemetal(temp[0])] = int.Parse(temp[1]);
				}else{
					break;
				}
			}
			
			ActiveResult(win,resultScore,exp,gold,rewards,uus,bestSlot);
		}
	}

	private void EndPlayInfinityFromSL()
	{
		// The wave reached must be at least 1: _elapsedTime holds one time per completed wave,
		// wave − 1 entries.
		int wave = GameDataManager.Instance.m_cDefenceControl.GetInfinityWave();
		int ETime = (int)GameDataManager.Instance.m_cGameManager.GetGamePlayTime;

		int score = int.Parse( GameDataManager.Instance.m_cGameManager.GetScore );
		
		bool reusedRecovery = GameDataManager.Instance.m_bInfinityRecoveryState;
		int combo = GameDataManager.Instance.m_cPuzzleGameControl.MaxCombo;
		int fever = 0;
		
		string rewards = "";
		
		int[] _elapsedTime = new int[wave - 1];
		
		// With no recorded wave times, every wave counts as 180 s. Otherwise the first wave − 1
		// recorded times are read, so the list must hold at least that many.
		if( GameDataManager.Instance.m_cGameManager.m_ElapsedStageList.Count == 0 )
		{
			for( int i = 1; i < wave; i++ )
			{
				_elapsedTime[i - 1] = 30 * 6;
			}
		}
		else
		{
			for( int i = 1; i < wave; i++ )
			{
				_elapsedTime[i - 1] = GameDataManager.Instance.m_cGameManager.m_ElapsedStageList[i - 1];
			}
		}
		
		List<gStruct.InfinityStageInfo> infinityStageInfo = GameDataManager.Instance.InfinityStageInfo;
		int stageCount = infinityStageInfo.Count;
		
		int resultScore = 0;
		int level = 0;
		
		// Reaching only wave 1 scores the raw game score, with no drops and no per-wave bonuses.
		if( wave == 1 )
		{
			resultScore = score;
		}
		else
		{
			int addnum     = 0;

			// Lap bonus factor. For example, 25 waves over 10 stages give 3, which adds 300000 at
			// the end.
			addnum     = wave / stageCount + 1;

			int eventMul = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("EVENT_BONUS_DROP_CHANCE", 1);
			int per = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("COMMON_DROP_CHANCE", 50);
			int num = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("INFINITY_DROP_COUNT_RATE", 3);
			
			// Only rewards with a nonzero chance take part, sorted from lowest to highest chance
			// before the draw.
			var lists = MonoSingleton<SLDatabase>.Instance.tbInfinity.infinityRewads.FindAll(i => i.iChance != 0);
			// Lower chances first.
			lists.Sort((x, y) => {
				if(x.iChance < y.iChance)
					return -1;
				else return x.iChance > y.iChance ? 1 : 0;
			});
			
			// Draws num × completed waves times. With the default 3 and wave 25, that is 72 draws.
			Dictionary<string,int> tempDic = MonoSingleton<SLDatabase>.Instance.tbInfinity.GetInfinitytReward(lists, num * (wave - 1));
			foreach(KeyValuePair<string,int> kvp in tempDic) {
				if(kvp.Key == "IGB00001") {
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00005",kvp.Value);
				}else if(kvp.Key == "IGB00015"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00006",kvp.Value);
				}else if(kvp.Key == "IGB00018"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00007",kvp.Value);
				}else if(kvp.Key == "IGB00025"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00008",kvp.Value);
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00021",kvp.Value);
				}else if(kvp.Key == "IGB00003"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00009",kvp.Value);
				}else if(kvp.Key == "IGB00004"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00010",kvp.Value);
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00018",kvp.Value);
				}else if(kvp.Key == "IGB00005"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00019",kvp.Value);
				}else if(kvp.Key == "IGB00016"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00020",kvp.Value);
				}else if(kvp.Key == "IGB00028"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00022",kvp.Value);
				}else if(kvp.Key == "IGB00019"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00023",kvp.Value);
				}else if(kvp.Key == "IGB00031"){
					MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00024",kvp.Value);
				}
				MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00012",kvp.Value);
				MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00025",kvp.Value);
				rewards = rewards + kvp.Key + "," + kvp.Value + "/";

				MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(kvp.Key,true,kvp.Value);
			}
			// The first stage's score is always added once, on top of one stage score per
			// completed wave in the loop.
			resultScore += infinityStageInfo[0].iScore;
			for( int i = 1; i < wave; i++ )
			{
				// Wave i scores the stage before i in the list, wrapping around. With 10 stages, i
				// = 1 uses index 0, i = 10 wraps to modNum 0 and uses the last index 9, and i = 11
				// uses index 0 again.
				int modNum = i % infinityStageInfo.Count;
				int addScore = 0;
				
				if(modNum == 0) {
					addScore = infinityStageInfo[infinityStageInfo.Count - 1].iScore;
				}else {
					addScore = infinityStageInfo[modNum - 1].iScore;
				}
				
				resultScore += addScore;
				
				// (t − 30) / 60 measures how slowly a wave was cleared. For example, 45 s gives
				// 0.25, which adds 75% of the wave score again. 30 s or less adds the full amount,
				// and 90 s or more adds nothing.
				float time_percent = LerpPercent( 30.0f, 90.0f, _elapsedTime[i - 1] );
				if( time_percent < 1.0f )
				{
					if( time_percent < 0.0f ) time_percent = 0.0f;
						int exceptNum = (int)( addScore - ( addScore * time_percent ) );
						resultScore += exceptNum;
				}
				
				// Each full pass over the stage list adds five times the score of the stage at i %
				// Count, times the lap number. For example, i = 25 with 10 stages adds stage 5's
				// score × 10.
				int rateAp = i / infinityStageInfo.Count;
				if( rateAp >= 1 ) resultScore += infinityStageInfo[i % infinityStageInfo.Count].iScore * 5 * rateAp;
			}
			// Finally adds the raw game score and 100000 per lap factor.
			resultScore += score + addnum*100000;
		}
		
		if(GameDataManager.Instance.m_cPuzzleGameControl.MaxCombo >= 300) {
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00011",1);
		}
		// A run that used a revival is charged the REVIVAL_COST cash (10 by default), but only
		// when the player holds enough cash.
		if(reusedRecovery) {
			int cash = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("REVIVAL_COST", 10);
			if(MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughCash(cash)) {
				MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false,cash);
			}
		}
		
		MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00003",1);
		MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00014",1);
		MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00027",1);
		MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00043",fever);
		
		// The value returned by UpdateInfinityResult is handed to the result panel together with
		// the final score and the wave.
		int infiResult = MonoSingleton<SLDatabase>.Instance.tbInfinity.UpdateInfinityResult(resultScore,wave);
		
		m_gLoadingBox.SetActive( false );
		m_InfinityResult.gameObject.SetActive( true );
		m_InfinityResult.InitResultPanel( resultScore, GameDataManager.Instance.m_cDefenceControl.GetInfinityWave(), level, rewards, infiResult);
		
		//UM事件("無限戰鬥層数");
		gFunction.UMEventInfinity(wave);
	}

	private float LerpPercent( float min, float max, float resultValue )
	{
		// Not clamped: values below min give negatives and values above max give more than 1. The
		// infinity scoring clamps only the low side.
		return ( resultValue - min ) / ( max - min );
	}


	public void StartTutorial( int idx )
	{
		// Loads the prefab "Tutorial/Tutorial_" + idx from Resources, parents it under this HUD
		// with a neutral local transform, and drops the clone suffix by copying the prefab's name.
		var pNewScene = Resources.Load("Tutorial/Tutorial_"+idx, typeof(GameObject)) as GameObject;
		m_gTutorial = Instantiate( pNewScene ) as GameObject;
		m_gTutorial.transform.parent = transform;
		m_gTutorial.transform.localPosition = Vector3.zero;
		m_gTutorial.transform.localScale    = Vector3.one;
		m_gTutorial.name = pNewScene.name;
		m_gTutorial.SetActive( true );
	}

	public void StartTutorial(int num, int row, int column)
	{
		Vector3 pos = Vector3.zero;
		// Maps a board cell to HUD coordinates: x = −283 + column × 94, and y starts at 115 for
		// even columns and 59 for odd ones, minus 111 per row. For example, column 2, row 1 gives
		// (−95, 4).
		pos.x += -283.0f + (column % 10) * 94.0f;
		bool isOdd = column % 2 == 0 ? true : false;
		if( isOdd )
		{
			pos.y += 115.0f - (row % 10)  * 111.0f;
		}
		else
		{
			pos.y +=  59.0f - (row % 10)  * 111.0f;
		}
		
		StartTutorial(num);
		m_gTutorial.GetComponent<TutorialControl>().SetDommyPosition( pos );
	}

	public void ShowBlockGiftBox(TWGiftManager.CrushOverBack back)
	{
		// The gift box only opens during live play with the doors hidden. The callback is kept on
		// TWGiftManager and runs when the box closes.
		if(!GameDataManager.Instance.m_cGameManager.GameFinished && m_bStart && !m_gDoors.activeSelf)
		{
			TWGiftManager.Instance.BlockCrushOverBack = back;
			SetGiftPosInfo();
			SetGiftBox(true);
			// The close button is shown again, then hidden if the manager asks for a gift that
			// cannot be closed.
			if(!bt_GiftClose.gameObject.activeSelf){
				bt_GiftClose.gameObject.SetActive(true);
			}
			if(TWGiftManager.Instance.HideGiftPanelCloseBtn){
				if(bt_GiftClose.gameObject.activeSelf){
					bt_GiftClose.gameObject.SetActive(false);
				}
			}
		}
	}

	IEnumerator CloseBlockGiftBox()
	{
		SetGiftBox(false);
		// Closing after a block purchase crushes every block unless fever is on, then waits 0.7 s
		// before running the stored callback.
		if(!GameDataManager.Instance.m_cGameManager.GetFeverMode){
			GameDataManager.Instance.m_cPuzzleGameControl.CrushAllBlock();
		}
		yield return new WaitForSeconds(0.7f);
		if(TWGiftManager.Instance.BlockCrushOverBack != null) TWGiftManager.Instance.BlockCrushOverBack();
		if(!bt_GiftClose.gameObject.activeSelf) {
			bt_GiftClose.gameObject.SetActive(true);
		}
	}

	private void SetGiftBox(bool state)
	{
		if(!GameDataManager.Instance.m_cGameManager.GameFinished && m_bStart)
		{
			// Auto play is turned off while the box is open and back on when it closes. The box is
			// ignored before start and after the game ends.
			ChangeAuto(!state);
			m_gGift.SetActive( state );
			if( state )
			{
				GameDataManager.Instance.m_cGameManager.SetTimeScale( 0 );
				GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PAUSE );
			}
			else
			{
				GameDataManager.Instance.m_cGameManager.SetTimeScale( 1 );
				GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PLAY );
			}
		}
	}

	private void ClickBlockGiftClose(ButtonClickEventArgs arg, System.Object obj)
	{
		// Only declining a sale gift is reported as a cancel. A normal gift closes silently.
		if(m_eGiftType == EGiftType.Sale) {
			gFunction.UMEventPakage(gConstant.UMEventType.BUY_CANCEL, "BLOCK");
		}
		NormalCloseBlockGift();
		arg.Button.ClickFinish();
	}

	private void NormalCloseBlockGift()
	{
		SetGiftBox(false);
		if(TWGiftManager.Instance.BlockCrushOverBack != null) TWGiftManager.Instance.BlockCrushOverBack();
		if(!bt_GiftClose.gameObject.activeSelf) {
			bt_GiftClose.gameObject.SetActive(true);
		}

		// After the close, TWGiftManager may open its stage-two guide.
		if(TWGiftManager.Instance.IsStgTwoBlockGiftOver()) {
			TWGiftManager.Instance.OpenStgTwoBlockOverGuide();
		}
	}

	private void ClickBlockGiftReceive(ButtonClickEventArgs arg, System.Object obj)
	{
		// A normal gift is granted here at once. A sale gift only starts purchase "P3", and no
		// prize is added in this handler.
		if(m_eGiftType == EGiftType.Normal) {
			AddPrize();
			PlayReceivedGiftEffect("BlockNormal");
		} else {
			gFunction.UMEventPakage(gConstant.UMEventType.CLICK_BUY, "BLOCK");
			DeviceManager.Instance.SpecialItemPurchaseItem("P3");
		}
		arg.Button.ClickFinish();
	}


	/// <summary>
	/// Shows the block gift offered after the result.
	/// </summary>
	public void ShowResultBlockGift()
	{
		// Clears the previous prize list, then replaces it with a fixed list for the three in-game
		// item codes parsed by gFunction.GetGiftPrizeDic.
		if(m_GiftPrizeDic != null) {
			m_GiftPrizeDic.Clear();
		}
		
		m_Star.SetActive(false);
		m_DescTop.SetActive(false);
		bt_GiftClose.gameObject.SetActive(true);

		m_gGift.SetActive(true);
		sp_GiftTitle.spriteName = "title_block_gift";
		sp_GiftTitle.SetDimensions(230,60);
		
		m_iGiftSalePrice = 10;
		m_eGiftType = EGiftType.Sale;
		m_GiftPrizeDic = gFunction.GetGiftPrizeDic("P0000001,B,15/P0000002,B,15/P0000003,B,15");
		// Rebinds both buttons. Close leaves for the lobby through ClickResultGiftClose, and
		// receive uses the same buy path as the block gift.
		bt_GiftClose.ButtonEventClear();
		bt_GiftClose.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickResultGiftClose );
		bt_GiftReceive.ButtonEventClear();
		bt_GiftReceive.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickBlockGiftReceive );
		
		SortGift(true);
		IsResultBlockGift = true;
	}

	public void BuyResultBlockGiftSuccess()
	{
		AddPrize();
		// Recorded under the fixed ID 10001 with the "ResultBlock" tag, so the tips animation ends
		// by going to the lobby.
		MonoSingleton<SLDatabase>.Instance.tbStageGift.AddRecord(10001, true, "ResultBlock");
		PlayReceivedGiftEffect("ResultBlock");
		IsResultBlockGift = false;
	}
	
	public bool IsResultBlockGift = false;


	public void BuyGiftSuccess(string sGiftType = "Block")
	{
		AddPrize();
		// Recorded under the current area. The default "Block" type makes the tips animation end
		// in CloseBlockGiftBox.
		MonoSingleton<SLDatabase>.Instance.tbStageGift.AddRecord(GameDataManager.Instance.OpenStageInfo.iArea, true, sGiftType);
		PlayReceivedGiftEffect(sGiftType);
	}

	private void AddPrize()
	{
		if(m_GiftPrizeDic == null) {
			Debug.LogError("奖品为空~！");
		}
		foreach(string key in m_GiftPrizeDic.Keys) {
			
			// Type A prizes are currencies and hearts, and type B prizes are shop items. Types C
			// and D are accepted but grant nothing.
			switch(m_GiftPrizeDic[key].sType)
			{
			case "A":
				AddPrizeTypeA(m_GiftPrizeDic[key]);
				break;
			case "B":
				// Adds the shop item, then refreshes the count on the item button whose icon name
				// equals the prize code.
				MonoSingleton<SLDatabase>.Instance.tbShop.HandleShopItem (m_GiftPrizeDic[key].sCode, true, m_GiftPrizeDic[key].iNum);
				for (int i = 0; i < m_ItemBtnList.Count; i++) {
					if (m_GiftPrizeDic [key].sCode != "P0000001" && m_GiftPrizeDic [key].sCode != "P0000002" && m_GiftPrizeDic [key].sCode != "P0000003") {
						return;
					}
					if (m_ItemBtnList[i].Sprite.spriteName == m_GiftPrizeDic[key].sCode) {
						UpdateEffectItemCount(m_ItemBtnList[i].gameObject, m_GiftPrizeDic[key].sCode);
					}
				}
				break;
			case "C":
				break;
			case "D":
				break;
			}
			
		}
	}

	private void AddPrizeTypeA(GiftPrizeInfo info)
	{
		switch(info.sCode)
		{
		case "GOLD":
			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true,info.iNum);
			break;
		case "DIAMOND":
			MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(true,info.iNum);
			break;
		case "HEART":
			// Hearts are stored as text, so the value is read, added to and written back. For
			// example, "3" plus 2 becomes "5".
			int num = int.Parse(MonoSingleton<SLDatabase>.Instance.tbUser.GetValue("iHeart")) + info.iNum;
			MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart",num.ToString());
			break;
		}
	}

	private void SetGiftPosInfo(bool isBlockGift = true)
	{
		if(m_GiftPrizeDic != null) {
			m_GiftPrizeDic.Clear();
		}
		
		// The star shows only for result gifts and the top description only for block gifts. A
		// normal block gift also hides that description below.
		m_Star.SetActive(!isBlockGift);
		m_DescTop.SetActive(isBlockGift);
		bt_GiftClose.ButtonEventClear();

		if(isBlockGift) {
			sp_GiftTitle.spriteName = "title_block_gift";
			sp_GiftTitle.SetDimensions(230,60);
			
			m_iGiftSalePrice = 10;
			// Block gifts take their type and prizes from TWGiftManager at a price of 10. Result
			// gifts take the result versions at a price of 20, with their own close and receive
			// handlers.
			m_eGiftType = TWGiftManager.Instance.GetBlockGiftType;
			m_GiftPrizeDic = TWGiftManager.Instance.GetBlockGiftPrize;
			
			if(m_eGiftType == EGiftType.Normal) {
				m_DescTop.SetActive(false);
			}
			bt_GiftClose.ButtonEventClear();
			bt_GiftClose.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickBlockGiftClose );
			bt_GiftReceive.ButtonEventClear();
			bt_GiftReceive.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickBlockGiftReceive );
		} else {
			m_iGiftSalePrice = 20;
			m_eGiftType = TWGiftManager.Instance.GetResultGiftType;
			m_GiftPrizeDic = TWGiftManager.Instance.GetResultGiftPrize;
			bt_GiftClose.ButtonEventClear();
			bt_GiftClose.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickResultGiftClose );
			bt_GiftReceive.ButtonEventClear();
			bt_GiftReceive.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickResultGiftReceive );
		}
		
		SortGift(isBlockGift);
	}

	private void SortGift(bool isBlockGift = true)
	{
		// A normal gift hides the price line and shows a plain receive text. A sale gift shows the
		// price by replacing "XX" in the text, for example "XX" becomes "10".
		if(m_eGiftType == EGiftType.Normal) {
			if(lb_GiftBuyInfo.gameObject.activeSelf) {
				lb_GiftBuyInfo.gameObject.SetActive(false);
			}
			lb_GiftReceive.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Message5");
		} else {
			if(!lb_GiftBuyInfo.gameObject.activeSelf) {
				lb_GiftBuyInfo.gameObject.SetActive(true);
			}
			lb_GiftBuyInfo.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Gift_Buy_Price").Replace("XX", m_iGiftSalePrice.ToString());
			lb_GiftReceive.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Character1");
		}
		
		int count = m_PrizeParent.childCount;
		// Old prize icons are removed from the last child down with DestroyImmediate, so
		// childCount and the indexes stay correct during the loop.
		for(int i = count; i > 0; i--) {
			DestroyImmediate(m_PrizeParent.GetChild(i - 1).gameObject);
		}
		
		GameObject Item = Resources.Load("Gift/GiftItem") as GameObject;
		
		int offSet = 0;
		Vector3[] posList = GetPrizePosList(m_GiftPrizeDic.Count);
		// One GiftItem per prize, placed at the layout slot matching its order. Normal gifts show
		// each item already checked.
		foreach(string key in m_GiftPrizeDic.Keys) {
			GiftItem.GiftItemInfo info = new GiftItem.GiftItemInfo();
			info.bBlockGift = isBlockGift;
			info.eGiftType = m_eGiftType;
			info.sItemCode = key;
			info.iItemCount = m_GiftPrizeDic[key].iNum;
			
			GameObject obj =  Instantiate(Item) as GameObject;
			obj.transform.parent = m_PrizeParent;
			obj.transform.localPosition = posList[offSet];
			
			GiftItem itemScript = obj.GetComponent<GiftItem>();
			itemScript.SetInfo(info);
			
			if(m_eGiftType == EGiftType.Normal) {
				itemScript.SetCheckMark(true);
			}
			
			offSet ++;
		}
	}

	private Vector3[] GetPrizePosList(int prizeCount)
	{
		Vector3[] posList = null;
		// One prize is centred, two sit at ±100, and any other count, including zero, gets the
		// three-slot layout at −160, 0 and 160.
		switch(prizeCount - 1)
		{
		case 0:
			posList = new Vector3[] {
				new Vector3( 0, 0, 0)
			};
			break;
		case 1:
			posList = new Vector3[] {
				new Vector3(-100, 0, 0), new Vector3(100, 0, 0)
			};
			break;
		default:
			posList = new Vector3[] {
				new Vector3(-160, 0, 0), new Vector3(0, 0, 0), new Vector3(160, 0, 0)
			};
			break;
		}
		return posList;
	}

	private void PlayReceivedGiftEffect(string sGiftType = "Block")
	{
		// Remembers which close path to take, rebuilds the tips content, resets the tweens, swaps
		// the gift box for the tips and restores time scale 1 so the timed coroutine below can
		// run.
		m_sSuccessGiftType = sGiftType;
		SortTipsPrize();
		
		InitGiftTipsTweenPosition();
		ResetGiftTipsAllTween();
		
		m_gGift.SetActive(false);
		m_gGiftTips.SetActive(true);
		ta_TipsTitle.gameObject.SetActive(true);
		ta_TipsTitle.PlayForward();
		tp_TipsTitle.PlayForward();
		GameDataManager.Instance.m_cGameManager.SetTimeScale(1);
		StartCoroutine("PlayTipsTweenEffect");
	}

	private void SortTipsPrize()
	{
		LanguageManager lm = GameDataManager.Instance.m_LanguageControl;
		string giftDescText = string.Empty;
		
		foreach(string key in m_GiftPrizeDic.Keys) {
			string name = GetGiftNameForCode(key);
			if(giftDescText != string.Empty) {
				giftDescText += "\n";
			}
			// One line per prize from the GIFT_PIRZE_TIP template with the count and the display
			// name, joined by newlines.
			giftDescText += string.Format(lm.XMLGetText("GIFT_PIRZE_TIP"), m_GiftPrizeDic[key].iNum, name);
		}
		
		lb_GiftTips.text = giftDescText;
		
		int count = m_TipsParent.transform.childCount;
		for(int i = count; i > 0; i--) {
			DestroyImmediate(m_TipsParent.transform.GetChild(i - 1).gameObject);
		}
		
		GameObject Item = Resources.Load("Gift/GiftItem") as GameObject;
		
		int offSet = 0;
		Vector3[] posList = GetPrizePosList(m_GiftPrizeDic.Count);
		foreach(string key in m_GiftPrizeDic.Keys) {
			GiftItem.GiftItemInfo info = new GiftItem.GiftItemInfo();
			// The tips always build the items as non-block gifts, whatever kind of gift was
			// received.
			info.bBlockGift = false;
			info.eGiftType = m_eGiftType;
			info.sItemCode = key;
			info.iItemCount = m_GiftPrizeDic[key].iNum;
			
			GameObject obj =  Instantiate(Item) as GameObject;
			obj.transform.parent = m_TipsParent.transform;
			obj.transform.localPosition = posList[offSet];
			
			GiftItem itemScript = obj.GetComponent<GiftItem>();
			itemScript.SetInfo(info);
			
			offSet ++;
		}
	}

	private string GetGiftNameForCode(string code)
	{
		string name = string.Empty;
		switch(code)
		{
		// Currencies and hearts use language texts, and the three in-game items use their names
		// from IngameItemInfoList. Any other code gets a fixed fallback name.
		case "GOLD":
			name = GameDataManager.Instance.m_LanguageControl.XMLGetText("EVENT_2");
			break;
		case "CASH":
			name = GameDataManager.Instance.m_LanguageControl.XMLGetText("EVENT_3");
			break;
		case "HEART":
			name = GameDataManager.Instance.m_LanguageControl.XMLGetText("EVENT_4");
			break;
		case "P0000001":
		case "P0000002":
		case "P0000003":
			name = GameDataManager.Instance.IngameItemInfoList.Find(ob => ob.sShopItemCode == code).sItemName;
			break;
		default:
			name = "道具";
			break;
		}
		return name;
	}

	private IEnumerator PlayTipsTweenEffect()
	{
		// Timeline: the prize appears at 0.2 s, the border at 0.4 s, everything fades at 1.9 s,
		// and the close path runs at 2.1 s. These are scaled seconds.
		yield return new WaitForSeconds(0.2f);
		PlayTipsPrize();
		yield return new WaitForSeconds(0.2f);
		PlayTipsBorder();
		yield return new WaitForSeconds(1.5f);
		PlayTipsTitleDisappear();
		yield return new WaitForSeconds(0.2f);
		TipsTweenResult();
	}

	private void PlayTipsPrize()
	{
		m_TipsParent.SetActive(true);
		ta_TipsPrize.PlayForward();
		tp_TipsPrize.PlayForward();
	}

	private void PlayTipsBorder()
	{
		m_TipsBorder.SetActive(true);
		ta_TipsBorder.PlayForward();
		tp_TipsBorder.PlayForward();
	}

	private void PlayTipsTitleDisappear()
	{
		ta_TipsPrize.PlayReverse();
		ta_TipsBorder.PlayReverse();
		ta_TipsTitle.PlayReverse();
	}

	private void TipsTweenResult()
	{
		m_TipsParent.SetActive(false);
		m_TipsBorder.SetActive(false);
		ta_TipsTitle.gameObject.SetActive(false);
		m_gGiftTips.SetActive(false);
		// "Result", "ResultBlock" and unknown types leave for the lobby. "Block" crushes blocks
		// through CloseBlockGiftBox, and "BlockNormal" closes the box normally.
		switch(m_sSuccessGiftType) {
		case "Block" :
			StartCoroutine(CloseBlockGiftBox());
			break;
		case "Result" :
		case "ResultBlock" :
			CloseResultGift();
			break;
		case "BlockNormal":
			NormalCloseBlockGift();
			break;
		default :
			CloseResultGift();
			break;	
		}
	}

	private void InitGiftTipsTweenPosition()
	{	
		// Each tips element rises 50 units from its start: the title from 150 to 200, the prize
		// from 0 to 50 and the border from −250 to −200.
		tp_TipsTitle.from = new Vector3(0, 150, 0);
		tp_TipsTitle.to = new Vector3(0, 200, 0);
		
		tp_TipsPrize.from = new Vector3(0, 0, 0);
		tp_TipsPrize.to = new Vector3(0, 50, 0);
		
		tp_TipsBorder.from = new Vector3(0, -250, 0);
		tp_TipsBorder.to = new Vector3(0, -200, 0);
	}

	private void ResetDisappearGiftTweenPosition()
	{
		// Continues each element's rise by another 50 units from where InitGiftTipsTweenPosition
		// leaves it, and plays it at once.
		tp_TipsTitle.ResetToBeginning();
		tp_TipsPrize.ResetToBeginning();
		tp_TipsBorder.ResetToBeginning();
		
		tp_TipsTitle.from = new Vector3(0, 200, 0);
		tp_TipsTitle.to = new Vector3(0, 250, 0);
		tp_TipsTitle.PlayForward();
		
		tp_TipsPrize.from = new Vector3(0, 50, 0);
		tp_TipsPrize.to = new Vector3(0, 100, 0);
		tp_TipsPrize.PlayForward();
		
		tp_TipsBorder.from = new Vector3(0, -200, 0);
		tp_TipsBorder.to = new Vector3(0, -150, 0);
		tp_TipsBorder.PlayForward();
	}

	private void ResetGiftTipsAllTween()
	{
		// Drops finish handlers left from the previous run before rewinding, so a replay does not
		// fire old callbacks.
		ta_TipsTitle.onFinished.Clear();
		
		tp_TipsPrize.onFinished.Clear();
		tp_TipsBorder.onFinished.Clear();
		
		ta_TipsTitle.ResetToBeginning();
		ta_TipsPrize.ResetToBeginning();
		ta_TipsBorder.ResetToBeginning();
		
		tp_TipsTitle.ResetToBeginning();
		tp_TipsPrize.ResetToBeginning();
		tp_TipsBorder.ResetToBeginning();
	}

	/// <summary>
	/// Shows the result gift.
	/// 开启关卡讯息的礼物通知界面
	/// </summary>
	public void ShowResultGift()
	{
		StartCoroutine(StartResultGift());
	}

	private void CloseResultGift()
	{
		// Every result gift path ends by loading the lobby scene.
		gFunction.ChangeScene( Loading.LoadScene.LOBBY );
	}

	private void ClickResultGiftClose(ButtonClickEventArgs arg, System.Object obj)
	{
		if(m_eGiftType == EGiftType.Sale) {
			gFunction.UMEventPakage(gConstant.UMEventType.BUY_CANCEL, "RESULT");
		}
		CloseResultGift();
		arg.Button.ClickFinish();
	}

	private void ClickResultGiftReceive(ButtonClickEventArgs arg, System.Object obj)
	{
		if(m_eGiftType == EGiftType.Normal) {
			AddPrize();
			PlayReceivedGiftEffect("Result");
		} else {
			gFunction.UMEventPakage(gConstant.UMEventType.CLICK_BUY, "RESULT");
			// A sale result gift starts purchase "P4". Only a normal gift is granted directly.
			DeviceManager.Instance.SpecialItemPurchaseItem("P4");
		}
		arg.Button.ClickFinish();
	}

	//	Gift Effect
	private void ClickResultGiftShow(ButtonClickEventArgs arg, System.Object obj)
	{
		// The guard lets the reveal run once at a time, even if both buttons, which share this
		// handler, are pressed.
		if(m_bResultEffectOver) {
			StartCoroutine(PlayerGiftEffect());
		}
		arg.Button.ClickFinish();
	}

	private IEnumerator PlayerGiftEffect()
	{
		m_bResultEffectOver = false;
		// Plays each placeholder's special effect 0.25 s apart, then loads the real result gift
		// through SetGiftPosInfo(false). That rebuilds the items and rebinds both buttons to the
		// result handlers.
		for(int i = 0; i < m_PrizeParent.childCount; i++) {
			GameObject obj = m_PrizeParent.GetChild(i).gameObject;
			GiftItem itemScript = obj.GetComponent<GiftItem>();
			itemScript.PlaySpecialEffect();
			yield return new WaitForSeconds(0.25f);
		}
		yield return new WaitForSeconds(0.25f);
		SetGiftPosInfo(false);
		m_bResultEffectOver = true;
	}

	private IEnumerator StartResultGift()
	{
		m_gGift.SetActive(true);
		m_Star.SetActive(true);
		m_DescTop.SetActive(false);
		sp_GiftTitle.spriteName = "title_lottery";
		sp_GiftTitle.SetDimensions(280,60);
		// Both buttons only start the reveal at this point; neither closes nor buys.
		bt_GiftClose.ButtonEventClear();
		bt_GiftClose.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickResultGiftShow );
		bt_GiftReceive.ButtonEventClear();
		bt_GiftReceive.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>( ClickResultGiftShow );
		
		if(lb_GiftBuyInfo.gameObject.activeSelf) {
			lb_GiftBuyInfo.gameObject.SetActive(false);
		}
		lb_GiftReceive.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Message5");
		
		int count = m_PrizeParent.childCount;
		for(int i = count; i > 0; i--) {
			DestroyImmediate(m_PrizeParent.GetChild(i - 1).gameObject);
		}

		int itemCount = 0;
		GameObject Item = Resources.Load("Gift/GiftItem") as GameObject;
		// Spawns three placeholder items at −160, 0 and 160, one every 0.25 s.
		for(int i = 0; i < 3; i++) {
			GameObject obj =  Instantiate(Item) as GameObject;
			obj.transform.parent = m_PrizeParent;
			obj.transform.localPosition = new Vector3(-160 + 160 * itemCount, 0, 0);
			
			GiftItem itemScript = obj.GetComponent<GiftItem>();
			itemScript.SetForSpecialItem();
			
			yield return new WaitForSeconds(0.25f);
			
			itemCount ++;
		}
	}

	public void ShowGuideResult()
	{
		if(!m_gGuideResult.activeSelf) {
			m_gGuideResult.SetActive(true);
		}
	}

	private void PlayerCrushEffect(GameObject obj)
	{
		// During fever the crush item does nothing, and the caller declines the press before
		// taking stock or gold.
		if(!GameDataManager.Instance.m_cGameManager.GetFeverMode) {
			gFunction.UMEventReport(gConstant.UMEventType.USE_PROP, "Crush", 0);
			GameDataManager.Instance.m_cPuzzleGameControl.CrushAllBlock();
			UpdateEffectItemCount(obj, "P0000001");
			// Cooldown lengths differ by item: 30 s for block crush, 15 s for lightning and 20 s
			// for time stop.
			int _itemDelayNum = 30;
			StartCoroutine(CheckItemDelay(obj,_itemDelayNum));
		}
	}

	private void PlayerLightningEffect(GameObject obj)
	{
		gFunction.UMEventReport(gConstant.UMEventType.USE_PROP, "Lightning", 0);
		GameDataManager.Instance.m_cItemControl.UseLightning();
		UpdateEffectItemCount(obj, "P0000002");
		
		int _itemDelayNum = 15;
		StartCoroutine(CheckItemDelay(obj,_itemDelayNum));
	}

	private void PlayerTimeStopEffect(GameObject obj)
	{
		gFunction.UMEventReport(gConstant.UMEventType.USE_PROP, "Time", 0);
		GameDataManager.Instance.m_cItemControl.UseTimeStopItem();
		UpdateEffectItemCount(obj, "P0000003");
		
		int _itemDelayNum = 20;
		StartCoroutine(CheckItemDelay(obj,_itemDelayNum));
	}

	private void UpdateEffectItemCount(GameObject parentObj, string code)
	{
		UILabel lb = parentObj.transform.FindChild("lb_Count").GetComponent<UILabel>();
		
		// The label always shows the stock count stored in the shop table, so it matches after
		// spending or being granted items.
		int count = MonoSingleton<SLDatabase>.Instance.tbShop.GetShopItemCount(code);
		
		lb.text = count.ToString();
	}

	private void PlayerGoldShortageTips(string text)
	{
		lb_GoldShortageTips.text = text;
		
		m_GoldShortageTips.SetActive(true);
		TweenAlpha ta = m_GoldShortageTips.GetComponent<TweenAlpha>();
		ta.PlayForward();
		TweenPosition tp = m_GoldShortageTips.GetComponent<TweenPosition>();
		tp.PlayForward();

		// When the slide ends, the tip is hidden and both tweens are rewound, ready for the next
		// deduction message.
		tp.SetOnFinished( new EventDelegate( delegate() {
			m_GoldShortageTips.SetActive(false);
			ta.ResetToBeginning();
			tp.ResetToBeginning();
		}));
	}

	//	check item delay
	private IEnumerator CheckItemDelay(GameObject parentObj, int delayTime)
	{
		// Uses the Delay child of the pressed button. This shows that button's own countdown,
		// separate from the start-of-stage cooldown.
		GameObject delayObj = parentObj.transform.FindChild("Delay").gameObject;
		
		if(!delayObj.activeSelf)
		{
			delayObj.SetActive(true);
		}
		
		float count = delayTime;
		UILabel delayCount = delayObj.transform.FindChild("Label").GetComponent<UILabel>();
		UISprite delayBg = delayObj.transform.FindChild("Sprite").GetComponent<UISprite>();
		
		while(true) {
			delayCount.text = ((int)count).ToString();
			// The fill falls from 1 to 0 over delayTime. For example, with 15 s and 6 s left it
			// shows "6" at 0.4. The countdown stops while time is frozen.
			delayBg.fillAmount = count / delayTime;
			count -= 0.05f;
			
			yield return new WaitForSeconds(0.05f);
			if(count <= 0) {
				delayObj.SetActive(false);
				break;
			}
		}
	}

	private void ShowGoldPakage()
	{
		// The game is frozen before the package opens. FromInGame is a static flag on
		// Form_PakageYouMeng.
		SetGameState(true);
		m_PakageYouMeng.gameObject.SetActive(true);
		m_PakageYouMeng.Init();
		Form_PakageYouMeng.FromInGame = true;
	}

	//開自動開關
	public void SetGameState(bool state)
	{
		if(!GameDataManager.Instance.m_cGameManager.GameFinished && m_bStart)
		{
			// Same pause and resume pattern as SetGiftBox, but without showing a panel. It is
			// ignored before start and after the game ends.
			ChangeAuto(!state);
			if( state )
			{
				GameDataManager.Instance.m_cGameManager.SetTimeScale( 0 );
				GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PAUSE );
			}
			else
			{
				GameDataManager.Instance.m_cGameManager.SetTimeScale( 1 );
				GameDataManager.Instance.m_cGameManager.SetGamePlayState( GameManager.StageState.PLAY );
			}
		}
	}



}
