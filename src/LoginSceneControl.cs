/*
 * Drives the login scene: it plays the splash and title intro, wires the login buttons and
 * localized labels, fills GameDataManager with game tables, and then hands off to the lobby. Start
 * is a coroutine that waits out the intro and calls StartConnect unless the title skip button
 * already did so, and the m_TitleFinished flag keeps that to a single call. StartConnect runs
 * LoginFromSL, which loads each SLDatabase table in turn and then calls LoginStart, which loads
 * sounds and calls Login, whose LoginConfirmFromSL coroutine runs the daily checks and ends in
 * GoLobby. A second, server-based path begins at GetServerURL and chains web requests: each
 * callback parses one JSON response into GameDataManager lists and then starts the next request,
 * with GetGameConfig handing control to the SDK's VersionCheck and GetInviteInfo starting the
 * second half, until GetStageInfo also reaches LoginStart. lb_Download is rewritten with localized
 * text at each step to show progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using gStruct;
using PritaDor;
using SlotType = BaseUnit.SlotType;

/// <summary>
/// Several SDK calls in this class receive this instance as an argument: the title change, the
/// intro image control, the version check, the login and the API check.
/// </summary>
public class LoginSceneControl : BaseSceneControl
{
	//Splash면
	public GameObject LoginForm;
	public GameObject CHI_Title;
	public GameObject KOR_Title;

	/// <summary>
	/// Submits the ID typed into m_Input; its handler is registered in InitButtons.
	/// </summary>
	public MIButton bt_Login;
	public MIButton bt_KakaoLogin;
	/// <summary>
	/// Hidden after one press; Update shows it again once the SDK reports an ID and m_bLoadFinished
	/// is set.
	/// </summary>
	public MIButton bt_GameLogin;
	/// <summary>
	/// Free-text user ID field; its child named Label1 gets the localized prompt in InitLabel.
	/// </summary>
	public UIInput m_Input;

	public AtlasManager m_AtlasManager;

	public TweenAlpha m_taSplashImage;

	public TweenAlpha m_ChinaSplashImage;
	public TweenAlpha m_KYSplashImage;
	public TweenAlpha m_kakaoSplashImage;
    public TweenAlpha m_ChinaPurchaseSplashImage;
    public TweenAlpha m_ChinaTelecomSplashImage;

	/// <summary>
	/// Only cleared in OnDestroy; the skip handler looks up the title Animator through the button's
	/// parent instead of using this field.
	/// </summary>
	public Animator m_TitleAnimator;
	/// <summary>
	/// Title skip button. InitButtons hides it and Start shows it only after the intro delay, so it
	/// cannot call StartConnect before the intro sound starts.
	/// </summary>
	public MIButton bt_TitleAni;
	//애니메이션이 다 끝났는지.
	private bool m_TitleFinished = false;

	//다운로드 바
	public UISlider sl_DownloadBar;
	/// <summary>
	/// Status text for every loading step; each step overwrites it with a string from XMLGetText.
	/// </summary>
	public UILabel lb_Download;

	//인트로 재생 딜레이 시간
	public float n_fDelayTime = 3.0f;

	//카카오톡 로그인 버튼 활성화 여부
	public bool m_bKakaoBtnActive = false;

	//로딩이 끝난 여부.
	public bool m_bLoadFinished = false;

	//추가상품
	public bool m_bMoreItem = false;

	/// <summary>
	/// Login sends this value to the server as its name through type.ToString(); Login defaults to
	/// LOGIN, and LoginStart passes KAKAO.
	/// </summary>
	public enum LoginType
	{
		NEW,
		LOGIN,
		AUTO,
		KAKAO,
	}
	
	/// <summary>
	/// Unity runs this as a coroutine because it returns IEnumerator. The two waits split it into
	/// three phases: setup, intro playback after n_fDelayTime seconds (3 by default), and a further
	/// 3-second grace period. With the default delay, StartConnect fires about 6 seconds after the
	/// scene opens unless the skip button was pressed first.
	/// </summary>
	public System.Collections.IEnumerator Start()
	{
		//무려 60프레임
		Application.targetFrameRate=60;

		GameDataManager.Instance.m_SDKControl.SDKTitleChange(this);
		GameDataManager.Instance.m_SDKControl.GCMInit();

		GameDataManager.Instance.m_cSoundControl.GetSoundState();

		// Device identifiers are read once here and cached on GameDataManager.
		GameDataManager.Instance.m_sDeviceIMEI = DeviceManager.Instance.GetIEMI();
		GameDataManager.Instance.m_MacAddress = DeviceManager.Instance.GetMacAddress();

		//화면이 꺼지지 않게끔.
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		// Forces a 9:16 portrait ratio on the main camera (9 / 16 = 0.5625), whatever the screen's
		// own ratio is.
		Camera.main.aspect = 0.5625f;

		// A stored 0, or a missing key (GetInt then returns 0), leaves BGM audible; any other
		// stored value mutes it. The effect-sound line below follows the same rule.
		GameDataManager.Instance.m_cSoundControl.MuteBGM(!PlayerPrefs.GetInt("BGM").Equals(0));
		GameDataManager.Instance.m_cSoundControl.MuteEffectSound(!PlayerPrefs.GetInt("EffectSound").Equals(0));

		// Buttons are wired before the waits below, so the skip handler already exists when the
		// button becomes visible.
		InitButtons();

		InitLabel();

		GameDataManager.Instance.m_SDKControl.LoginSceneControlIntroImageControl(this);

		//3초 딜레이
		yield return new WaitForSeconds(n_fDelayTime);
		//인트로 재생
		GameDataManager.Instance.m_cSoundControl.PlayTitileIntro();

		// The skip button appears only now, after the delay and after the intro sound has started.
		bt_TitleAni.gameObject.SetActive(true);

		// SLDatabase is initialized here, before StartConnect can run LoginFromSL, which loads its
		// tables.
		MonoSingleton<SLDatabase>.Instance.Init();

		// Grace period. If m_TitleFinished is still false afterwards, meaning the skip button was
		// not pressed, StartConnect runs from here.
		yield return new WaitForSeconds(3.0f);
		//안 눌렀으면 황급히 보여준다.
		if(!m_TitleFinished)
		{
			//진행.
			StartConnect();

		}
	}

	/// <summary>
	/// Each button keeps its text in a child named Label, and the input uses Label1. FindChild
	/// returns null when that child is missing, and the GetComponent call would then throw, so the
	/// prefab must have those children.
	/// </summary>
	private void InitLabel()
	{
		bt_GameLogin.transform.FindChild("Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading_bt_GameLogin");
		bt_KakaoLogin.transform.FindChild("Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading_bt_KakaoLogin");
		bt_TitleAni.transform.FindChild("Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading_bt_TitleSkip");
		bt_Login.transform.FindChild("Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading_bt_Login");
		m_Input.transform.FindChild("Label1").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading_LoginInput");
	}

	/// <summary>
	/// Registers one anonymous handler per button with +=, so it must run only once or the handlers
	/// stack. Every handler calls ClickFinish on its button on each path.
	/// </summary>
	private void InitButtons()
	{
		// Stays hidden until Start shows it after the intro delay.
		bt_TitleAni.gameObject.SetActive(false);
		bt_TitleAni.ButtonClicked+=delegate(ButtonClickEventArgs arg, object obj) {
			// Guard shared with Start: once StartConnect has set m_TitleFinished, later presses
			// only finish the click.
			if(!m_TitleFinished)
			{
				// Finds the sibling named Title under the button's parent and switches it to
				// animation state 1 by setting AniStateNum before firing ChangeTrigger.
				Animator tempAnim=arg.Button.transform.parent.FindChild("Title").GetComponent<Animator>();
				tempAnim.SetInteger("AniStateNum",1);
				tempAnim.SetTrigger("ChangeTrigger");

				StartConnect();
			}
			arg.Button.ClickFinish();
		};

		bt_Login.ButtonClicked+=delegate(ButtonClickEventArgs arg, object obj) {
			// Empty input is ignored. Otherwise the ID is stored under the PlayerPrefs key UserID,
			// and Login is called with the stored value and the default LOGIN type.
			if(m_Input.value!=string.Empty)
			{
				PlayerPrefs.SetString("UserID",m_Input.value);
                Login(PlayerPrefs.GetString("UserID"));
            }
			arg.Button.ClickFinish();
		};

		// Starts the SDK login through ForKakao with both arguments null.
		bt_KakaoLogin.ButtonClicked+=delegate(ButtonClickEventArgs arg, object obj) {
			//카카오 버튼 로그인 관련
			ForKakao.Instance.KakaoLogin(null,null);
			arg.Button.ClickFinish();
		};

		bt_GameLogin.ButtonClicked+=delegate(ButtonClickEventArgs arg, object obj) {
			//게임 시작
			GameDataManager.Instance.m_SDKControl.Login(this);

			((MonoBehaviour)arg.Button).gameObject.SetActive(false);

			arg.Button.ClickFinish();
		};
	}

	/// <summary>
	/// Single entry into loading. Setting m_TitleFinished first makes both Start and the skip
	/// handler skip their own call afterwards. StartCoroutine runs LoginFromSL only up to its first
	/// wait before SDKInit is called, so SDKInit does not wait for the tables to load.
	/// </summary>
	private void StartConnect()
	{
		//타이틀 끝
		m_TitleFinished=true;

		// The label and bar are shown only once loading begins.
		lb_Download.gameObject.SetActive(true);
		sl_DownloadBar.gameObject.SetActive(true);

		StartCoroutine(LoginFromSL());

		GameDataManager.Instance.m_SDKControl.SDKInit();
	}

	/// <summary>
	/// Fetches a comma-separated text file whose first entry is a status word. On a transport error
	/// it hides the loading box and shows a network popup whose OK button quits the app. On a
	/// non-OK status it shows that status text the same way. GetEnscypt is called at the end in
	/// every branch.
	/// </summary>
	public IEnumerator GetServerURL()
	{
		// Set before the request so the label is visible while the download is pending.
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading1");
		WWW www=new WWW("http://203.0.113.10:8011/fangtasy_chinaMobile_android.txt");
		// Yielding the WWW object suspends the coroutine until the request completes or fails.
		yield return www;

		if(www.error != null)
		{
			// The error text is logged, and the user sees only the localized NetworkBad message.
			Debug.LogError("Get Login Server URL Fail : " + www.error);
			//로딩 실패 팝업.

			ActiveLoadingBox(false);
			
			Form_MessageBox fm=MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("NetworkBad"),"Notice",false,0,string.Empty,false);

			fm.Button_OK.ButtonClicked+=delegate(ButtonClickEventArgs arg2, object obj2) {
				// Quitting is the only action on this popup, so the user cannot continue from
				// here.
				Application.Quit();
			};
		}
		else
		{
			if(Application.isEditor){Debug.Log(www.text);}
			string[] list=www.text.Split(',');
			// The status must equal OK exactly after trimming whitespace; a different case or
			// extra text takes the failure branch.
			if(list[0].Trim().Equals("OK"))
			{
				// Random.Range with int arguments excludes the maximum, so this picks one of
				// entries 1 to Length-1. For example, the text OK,hostA,hostB gives three parts,
				// and random is 1 or 2, never 0, which is the status.
				int random=UnityEngine.Random.Range(1,list.Length);
				//네트워크 오그 경로다.
				gConstant.LocalUrl="http://"+list[random];
			}
			else
			{
				ActiveLoadingBox(false);

				// The server's first entry is shown as the message itself.
				Form_MessageBox fm=MIPopup.Show_MessageBox(list[0],"Notice",false,0,string.Empty,false);

				fm.Button_OK.ButtonClicked+=delegate(ButtonClickEventArgs arg2, object obj2) {
					Application.Quit();
				};
			}
		}

		// The next step in the chain.
		GetEnscypt();
	}

	/// <summary>
	/// Asks the server which directions are encrypted: EncryptSend goes to m_bEncrypt and
	/// EncryptReceive to m_bDescript. The chain then moves on to GetGameConfig. The callback does
	/// nothing when Result is false, so the chain stops there.
	/// </summary>
	private void GetEnscypt()
	{
		MINetworkUtil.Instance.WebConnect("/Login/GetEncryptState",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				GameDataManager.Instance.m_bEncrypt=json.GetField("EncryptSend").b;
				GameDataManager.Instance.m_bDescript=json.GetField("EncryptReceive").b;
				GetGameConfig();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	/// <summary>
	/// Parses four parts of one response: the Config key/value rows, the resource list, the
	/// prohibited word list, and an optional EventState array. Only EventState is checked for
	/// absence. The method then hands this scene to the SDK's VersionCheck instead of calling the
	/// next loader directly.
	/// </summary>
	private void GetGameConfig()
	{
	    lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading2");
		MINetworkUtil.Instance.WebConnect("/Login/GetConfig",null,
		delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				// Config is stored before anything else, and SetStageViewInfo later reads
				// EVENT_MAGPIE_STAGE from it.
				SetConfigInfo(json.GetField("Config"));
				
				SetResourcesList(json.GetField("Resources"));
				
				JSONObject prohibit=json.GetField("ProhibitWord");

				// Each row's sFilterWord is appended; nothing here clears ProhibitWordList first.
				for (int i=0; i<prohibit.list.Count; i++) {
					GameDataManager.Instance.ProhibitWordList.Add(((JSONObject)prohibit.list[i]).GetField("sFilterWord").str);
				}

				if(json.GetField("EventState")!=null)
				{
					// The prohibit variable is reused as the cursor for the event array.
					prohibit=json.GetField("EventState");
					for (int i = 0; i < prohibit.list.Count; i++) {
						JSONObject data=(JSONObject)prohibit.list[i];
						gStruct.EventState eEvent=new EventState();
						eEvent.ID=(int)data.GetField("ID").n;
						eEvent.sEventName=data.GetField("sEventName").str;
						eEvent.sDescription=data.GetField("sDescription").str;
						eEvent.bUse=data.GetField("bUse").b;

						GameDataManager.Instance.EventStateList.Add(eEvent);
					}

				}

				// Control leaves this class here. Nothing in this class calls GetInviteInfo
				// itself.
				GameDataManager.Instance.m_SDKControl.VersionCheck(this);
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	/// <summary>
	/// Public start of the second half of the chain. It loads the invite reward rows and continues
	/// with GetTotalUnitInfo only when Result is true.
	/// </summary>
	public void GetInviteInfo()
	{
	    lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading3");

		MINetworkUtil.Instance.WebConnect("/Login/GetInviteRewardTable",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				
				JSONObject code=json.GetField("InviteRewardTable");
				for (int i = 0; i < code.list.Count; i++) {
					JSONObject info=(JSONObject)code.list[i];
					InviteRewardTable irt=new InviteRewardTable();
					irt.ID=(int)info.GetField("ID").n;
					irt.iInviteCount=(int)info.GetField("iInviteCount").n;
					irt.sRewardType=info.GetField("sRewardType").str;
					irt.sRewardString=info.GetField("sRewardString").str;
					GameDataManager.Instance.InviteRewardTableList.Add(irt);
				}

				GetTotalUnitInfo();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	//모든 유닛 정보 (기본정보)
	private void GetTotalUnitInfo()
	{
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading4");
		// One response carries three tables, UnitList, UnitLevelTable and UnitLevelFomula, and
		// each goes to its own Set method before the tower table is requested.
		MINetworkUtil.Instance.WebConnect("/Unit/GetUnitList",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				SetBaseUnitInfo(json.GetField("UnitList"));
				SetUnitLevelTableList(json.GetField("UnitLevelTable"));
				SetUnitLevelFomulaList(json.GetField("UnitLevelFomula"));
				GetTowerLevelTable();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetTowerLevelTable()
	{
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading5");
		// Next link: the tower levels, then the slot levels.
		MINetworkUtil.Instance.WebConnect("/Tower/GetTowerLevelTable",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				SetTowerLevelTable(json.GetField("TowerLevelTable"));
				GetSlotLevelTable();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetSlotLevelTable()
	{
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading6");
		// Next link: the slot enchant table, rebuilt into six per-type lists by SetSlotLevelTable.
		MINetworkUtil.Instance.WebConnect("/Unit/GetSlotLevelTable",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				SetSlotLevelTable(json.GetField("SlotLevelTable"));
				GetAccountLevelTable();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetAccountLevelTable()
	{
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading6");
		// Uses the same Loading6 label as the slot step, then continues to the item info.
		MINetworkUtil.Instance.WebConnect("/Login/GetAccountLevelTable",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				SetAccountLevelTable(json.GetField("AccountLevelTable"));
				GetAllItemInfo();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetAllItemInfo()
	{
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading7");
		// Next link: the base item catalogue, then the character shop.
		MINetworkUtil.Instance.WebConnect("/Inventory/GetAllItemInfo",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				SetBaseItemInfo(json.GetField("ItemInfo"));
				GetCharacterShopList();//접속시에도 같이 불러와보자
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetCharacterShopList()
	{
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading8");
		// One response holds both the shop entries and the character level table.
		MINetworkUtil.Instance.WebConnect("/Character/GetCharacterShopList",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				SetCharacterShopList(json.GetField("Shop"));
				SetCharacterLevelTable(json.GetField("LevelTable"));
				GetShopItemInfo();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	//상점 가격 정보 (모든 상점 가격정보)
	private void GetShopItemInfo()
	{
		// An empty parameter dictionary is passed here, where the other requests pass null.
		Dictionary<string,string> parameter=new Dictionary<string, string>();
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading9");
		MINetworkUtil.Instance.WebConnect("/Shop/GetShopList",parameter,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				JSONObject code=json.GetField("SellProduct");
				// Each SellProduct row is routed to a list by its product type in SetShopItemInfo.
				for (int i = 0; i < code.list.Count; i++) {
					SetShopItemInfo((JSONObject)code.list[i]);
				}
				// Regular and special cash products come from separate fields of the same response
				// and go to separate lists.
				SetCashProductInfo(json.GetField("CashProduct"));
				SetSpecialCashProductInfo(json.GetField("SpecialProduct"));
				GetOptionTable();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetOptionTable()
	{
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading9");
		// Each BaseOption row keeps only its code and description.
		MINetworkUtil.Instance.WebConnect("/Unit/GetOptionTable",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				JSONObject code=json.GetField("BaseOption");
				for (int i = 0; i < code.list.Count; i++) {
					JSONObject info=(JSONObject)code.list[i];
					gStruct.BaseOption bo=new gStruct.BaseOption();
					bo.sOptionCode=info.GetField("sOptionCode").str;
					bo.sOptionDesc=info.GetField("sOptionDesc").str;
					GameDataManager.Instance.BaseOptionList.Add(bo);
				}

				GetGradeTable();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void GetGradeTable()
	{
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading9");
		// Copies seven integer columns per row. JSON numbers are doubles here, and the casts to
		// int drop any fraction; 2.9 becomes 2.
		MINetworkUtil.Instance.WebConnect("/Unit/GetGradeTable",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;
				JSONObject code=json.GetField("GradeTable");
				for (int i = 0; i < code.list.Count; i++) {
					JSONObject info=(JSONObject)code.list[i];
					GradeTable gt=new GradeTable();
					gt.iGrade=(int)info.GetField("iGrade").n;
					gt.iLevel=(int)info.GetField("iLevel").n;
					gt.iGoldForNextCombine=(int)info.GetField("iGoldForNextCombine").n;
					gt.iCombineChance=(int)info.GetField("iCombineChance").n;
					gt.iNeedForEvolution=(int)info.GetField("iNeedForEvolution").n;
					gt.iGoldForNextEvolution=(int)info.GetField("iGoldForNextEvolution").n;
					gt.iFailureBonus=(int)info.GetField("iFailureBonus").n;

					GameDataManager.Instance.GradeTableList.Add(gt);
				}

				GetStageInfo();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	/// <summary>
	/// 스테이지 아이템 정보
	/// </summary>
	private void GetStageInfo()
	{
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading10");

		// Last server step. It stores the stage info and then reaches LoginStart, the same step
		// the local path ends in.
		MINetworkUtil.Instance.WebConnect("/Login/GetStageInfo",null,delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				JSONObject json=(JSONObject)obj;

				SetStageViewInfo(json);
				
				LoginStart();
			}
		},false,string.Empty,sl_DownloadBar,false);
	}

	private void DownLoadResource()
	{
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading11");
		
		MINetworkUtil.Instance.ResourceFileDownload(GameDataManager.Instance.ResourceInfoList,delegate(WWWMultiFileDownloadProgressEventArgs arg, object obj) {
			//하나 다운되면 여기로 돌아온다
			if(arg==null)
			{
				//전체 다운이 끝나면 다운로드 사이즈가 0인.
				if((obj as string)=="DownComplete")
				{
					LoginStart();
				}
				else
				{
					Debug.LogError("What Error");
				}
			}
			else
			{
				if(arg.IsDone)
				{
					lb_Download.gameObject.SetActive(true);
					lb_Download.text=GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading12") + " " + (int)(((float)arg.FinishedCount/(float)arg.TotalCount)*100)+"%";
					if(arg.TotalCount==arg.FinishedCount)
					{
						LoginStart();
					}
				}
				else
				{
					Debug.LogError("Resouce DownLoad Error");
				}
			}
		});
	}

	/// <summary>
	/// Reached from both loading paths. It waits for the sound list to load, then calls Login with
	/// a fixed ID, an empty password and LoginType.KAKAO. If the sound callback reports failure,
	/// nothing further happens here.
	/// </summary>
	private void LoginStart()
	{
		GameDataManager.Instance.m_cSoundControl.InitSoundList(delegate(ResultEventArgs arg, object obj) {
			if(arg.Result)
			{
				lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading13");
				// Requests the SFX_10 audio source once the sound list is ready.
				GameDataManager.Instance.m_cSoundControl.GetAudioSource(SoundControl.PlayAudioName.SFX_10);
				//각종 로딩 후 자동로그인 관련 진행
				Login("12345",string.Empty,LoginType.KAKAO);
			}
		});
	}

	/// <summary>
	/// Copies each sKey/sValue row into the matching GameConfig field, keeping every value as a
	/// string. Each pass reads GameConfig into gc, sets at most one field, and assigns gc back. A
	/// key missing from the switch leaves the config as it was, and a repeated key keeps its last
	/// value.
	/// </summary>
	private void SetConfigInfo(JSONObject json)
	{
		for (int i = 0; i < json.list.Count; i++) {
			gStruct.GameConfig gc=GameDataManager.Instance.GameConfig;
			JSONObject info=(JSONObject)json.list[i];
			string key=info.GetField("sKey").str;
			string value=info.GetField("sValue").str;
			
			switch(key)
			{
			case "TOTAL_PIECE_UNIT_NORMAL":
				gc.TOTAL_PIECE_UNIT_NORMAL=value;
				break;
			case "TOTAL_PIECE_UNIT_ADVANCED":
				gc.TOTAL_PIECE_UNIT_ADVANCED=value;
				break;
			case "MANAGEPAGE_RESOURCE_URL":
				gc.MANAGEPAGE_RESOURCE_URL=value;
				break;
			case "FIRST_CLEAR_EXP_RATE":
				gc.FIRST_CLEAR_EXP_RATE=value;
				break;
			case "ENCHANT_COMBINE_COUNT":
				gc.ENCHANT_COMBINE_COUNT=value;
				break;
			case "LOW_GOLD_POCKET_DROP_RANGE":
				gc.LOW_GOLD_POCKET_DROP_RANGE=value;
				break;
			case "HIGH_GOLD_POCKET_DROP_RANGE":
				gc.HIGH_GOLD_POCKET_DROP_RANGE=value;
				break;
			case "EXTRA_GOLD_POCKET_DROP_RANGE":
				gc.EXTRA_GOLD_POCKET_DROP_RANGE=value;
				break;
			case "TOTAL_PIECE_ITEM_ANCIENT":
				gc.TOTAL_PIECE_ITEM_ANCIENT=value;
				break;
			case "CLIENT_RESOURCE_DOWNLOAD_URL":
				gc.CLIENT_RESOURCE_DOWNLOAD_URL=value;
				break;
			case "MANAGEPAGE_RESOURCE_UPLOAD_FTP_URL":
				gc.MANAGEPAGE_RESOURCE_UPLOAD_FTP_URL=value;
				break;
			case "SERVER_GAME_1":
				gc.SERVER_GAME_1=value;
				break;
			case "SERVER_GAME_2x":
				gc.SERVER_GAME_2x=value;
				break;
			case "SERVER_GAME_3x":
				gc.SERVER_GAME_3x=value;
				break;
			case "MANAGEPAGE_RESOURCE_UPLOAD_FTP_ID":
				gc.MANAGEPAGE_RESOURCE_UPLOAD_FTP_ID=value;
				break;
			case "MANAGEPAGE_RESOURCE_UPLOAD_FTP_PW":
				gc.MANAGEPAGE_RESOURCE_UPLOAD_FTP_PW=value;
				break;
			case "DEFAULT_INVENTORYSLOT_COUNT":
				gc.DEFAULT_INVENTORYSLOT_COUNT=value;
				break;
			case "INCREASE_CASH_INVENTORYSLOT":
				gc.INCREASE_CASH_INVENTORYSLOT=value;
				break;
			case "HEART_REFRESH_TIME":
				gc.HEART_REFRESH_TIME=value;
				break;
			case "DEFAULT_HEART_COUNT":
				gc.DEFAULT_HEART_COUNT=value;
				break;
			case "MAX_INVENTORYSLOT_COUNT":
				gc.MAX_INVENTORYSLOT_COUNT=value;
				break;
			case "MULTISLOT_PRICE":
				gc.MULTISLOT_PRICE=value;
				break;
			case "KAKAO_CLIENT_ID":
				gc.KAKAO_CLIENT_ID=value;
				break;
			case "KAKAO_SERVER_SECRET":
				gc.KAKAO_SERVER_SECRET=value;
				break;
			case "RESET_ATTENDANCETABLE_PRICE":
				gc.RESET_ATTENDANCETABLE_PRICE=value;
				break;
			case "DEFAULT_HEART2_COUNT":
				gc.DEFAULT_HEART2_COUNT=value;
				break;
			case "HEART2_REFRESH_TIME":
				gc.HEART2_REFRESH_TIME=value;
				break;
			case "INFINITY_PRICE_CASH":
				gc.INFINITY_PRICE_CASH=value;
				break;
			case "SEND_HEART_TIME":
				gc.SEND_HEART_TIME=value;
				break;
			case "INFINITY_UNIT_DISTATNCETIME":
				gc.INFINITY_UNIT_DISTATNCETIME=value;
				break;
			case "INFINITY_UNIT_COUNT":
				gc.INFINITY_UNIT_COUNT=value;
				break;
			case "REVIVAL_COST":
				gc.REVIVAL_COST=value;
				break;
			case "INFINITY_BOSS_WAITTIME":
				gc.INFINITY_BOSS_WAITTIME=value;
				break;
			case "MAX_UNIT_COUNT":
				gc.MAX_UNIT_COUNT=value;
				break;
			case "MIN_VERSION":
				gc.MIN_VERSION=value;
				break;
			case "CURRENT_VERSION":
				gc.CURRENT_VERSION=value;
				break;
			case "PENSION_EVENT_EXPIRE_DATE":
				gc.PENSION_EVENT_EXPIRE_DATE=value;
				break;
			case "MAX_UNIT_HAVE_COUNT":
				gc.MAX_UNIT_HAVE_COUNT=value;
				break;
			case "INFINITY_GROUP_DISTATNCETIME":
				gc.INFINITY_GROUP_DISTATNCETIME=value;
				break;
			case "INFINITY_BOSS_DAMAGE_PERCENT1":
				gc.INFINITY_BOSS_DAMAGE_PERCENT1=value;
				break;
			case "INFINITY_BOSS_DAMAGE_PERCENT2":
				gc.INFINITY_BOSS_DAMAGE_PERCENT2=value;
				break;
			case "STAGE_BOSS_DAMAGE_PERCENT1":
				gc.STAGE_BOSS_DAMAGE_PERCENT1=value;
				break;
			case "STAGE_BOSS_DAMAGE_PERCENT2":
				gc.STAGE_BOSS_DAMAGE_PERCENT2=value;
				break;

			case "INFINITY_UNIT_DISTANCETIME_BOSS":
				gc.INFINITY_UNIT_DISTANCETIME_BOSS=value;
				break;
			case "INFINITY_WAVE_WAIT_TIME":
		        gc.INFINITY_WAVE_WAIT_TIME=value;
				break;
			case "BOSS_ATTACKLIMIT_PERCENT":
				gc.BOSS_ATTACKLIMIT_PERCENT=value;
				break;
			case "EVENT_MAGPIE_STAGE":
				gc.EVENT_MAGPIE_STAGE=value;
				break;
			case "COMBINE_TRY_BONUS_CHANCE":
				gc.COMBINE_TRY_BONUS_CHANCE=value;
				break;
			case "EVENT_BONUS_COMBINE_CHANCE":
				gc.EVENT_BONUS_COMBINE_CHANCE=value;
				break;
			case "EVENT_LUCKYPACKAGE_ENABLE":
				gc.EVENT_LUCKYPACKAGE_ENABLE=value;
				break;
			case "APP_URL_ANDROID":
				gc.APP_URL_ANDROID=value;
				break;
			case "APP_URL_IOS":
				gc.APP_URL_IOS=value;
				break;
			case "COUPON_VERSION":
				gc.COUPON_VERSION=value;
				break;
			case "COUPON_OPEN":
				gc.COUPON_OPEN=value;
				break;
			}

			// Written back on every iteration so each row's change is kept before the next pass
			// reads the config again.
			GameDataManager.Instance.GameConfig=gc;
		}
	}
	//리소스 정보.
	private void SetResourcesList(JSONObject json)
	{
		// Appends to the existing ResourceInfoList through a local reference; nothing here clears
		// it. dtModifyTime is kept as its raw string in sModifyTime.
		List<gStruct.ResourceInfo> list=GameDataManager.Instance.ResourceInfoList;
		for (int i = 0; i < json.list.Count; i++) {
			gStruct.ResourceInfo ri=new ResourceInfo();
			JSONObject data=(JSONObject)json.list[i];
			// Logs every resource row.
			Debug.Log(data.ToString());
			ri.iID=(int)data.GetField("ID").n;
			ri.sFileName=data.GetField("sFileName").str;
			ri.sDescription=data.GetField("sDescription").str;
			ri.iVersion=(int)data.GetField("iVersion").n;
			ri.sModifyTime=data.GetField("dtModifyTime").str;
			ri.bUse=data.GetField("bUse").b;
			ri.sType=data.GetField("sType").str;
			ri.iFileSize=(int)data.GetField("iFileSize").n;
			list.Add(ri);
		}
	} 

	private void SetCharacterLevelTable(JSONObject leveltable)
	{
		// Appends one CharacterLevelTable per row, with five fields per entry.
		for (int i = 0; i < leveltable.list.Count; i++) {
			JSONObject data=(JSONObject)leveltable.list[i];
			CharacterLevelTable clt=new CharacterLevelTable();
			clt.sCharacterNo=data.GetField("sCharacterNo").str;
			clt.iCharacterLevel=(int)data.GetField("iCharacterLevel").n;
			clt.iGoldForNextLevel=(int)data.GetField("iGoldForNextLevel").n;
			clt.iValue1=(int)data.GetField("iValue1").n;
			clt.iValue2=(int)data.GetField("iValue2").n;
			GameDataManager.Instance.CharacterLevelTable.Add(clt);
		}
	}

	private void SetCharacterShopList(JSONObject json)
	{
		// Appends one shop entry per row to CharacterShopInfoList.
		for (int i = 0; i < json.list.Count; i++) {
			CharacterShopInfo csi=new CharacterShopInfo();
			JSONObject leveltable=(JSONObject)json.list[i];
			csi.iPrice=(int)leveltable.GetField("iPrice").n;
			csi.sCharacterName=leveltable.GetField("sCharacterName").str;
			csi.sCharacterNo=leveltable.GetField("sCharacterNo").str;
			csi.sDescription=leveltable.GetField("sDescription").str;
			csi.sValueDesc1=leveltable.GetField("sValueDesc1").str;
			csi.sValueDesc2=leveltable.GetField("sValueDesc2").str;
			GameDataManager.Instance.CharacterShopInfoList.Add(csi);
		}
	}



	private void SetBaseItemInfo(JSONObject json)
	{
		for (int i = 0; i < json.list.Count; i++) {
			BaseItemInfo bii=new BaseItemInfo();
			JSONObject code=(JSONObject)json.list[i];
			bii.itemPrice=(int)code.GetField ("itemPrice").n;
			// The server marks line breaks as @N, and they become CR LF for display.
			bii.sDescription=code.GetField("sDescription").str.Replace("@N","\r\n");
			bii.sEtc=code.GetField("sEtc").str;
			bii.sEtc2=code.GetField("sEtc2").str;
			bii.sItemCode=code.GetField("sItemCode").str;
			bii.sItemName=code.GetField("sItemName").str;
			bii.sItemType=code.GetField("sItemType").str;
			bii.sMoneyType=code.GetField("sMoneyType").str;
			bii.sVersion=code.GetField("sVersion").str;
			GameDataManager.Instance.BaseItemInfoList.Add(bii);
		}
	}

	/// <summary>
	/// Rebuilds SlotLevelTableList as six new lists, so rows from an earlier call are dropped.
	/// MULTI rows go to index 5. Every other row goes to the index that gFunction.ReturnElemetal
	/// returns for its sSlotType.
	/// </summary>
	private void SetSlotLevelTable(JSONObject slotleveltable)
	{
		// Indices 0 to 5; the MULTI branch below relies on index 5 existing.
		for (int i = 0; i < 6; i++) {
			GameDataManager.Instance.SlotLevelTableList[i]=new List<gStruct.SlotLevelTable>();
		}

		for (int i = 0; i < slotleveltable.list.Count; i++) {
			JSONObject table=(JSONObject)slotleveltable.list[i];
			SlotLevelTable slt=new SlotLevelTable();
			slt.iAttackPower=(int)table.GetField("iAttackPower").n;
			slt.iAttackRange=(int)table.GetField("iAttackRange").n;
			slt.iAttackSpeed=(int)table.GetField("iAttackSpeed").n;
			slt.iDefencePower=(int)table.GetField("iDefencePower").n;
			slt.iHealthPoint=(int)table.GetField("iHealthPoint").n;
			slt.iMoveSpeed=(int)table.GetField("iMoveSpeed").n;
			slt.iNeedCountA=(int)table.GetField("iNeedCountA").n;
			slt.iNeedCountB=(int)table.GetField("iNeedCountB").n;
			slt.iNeedCountC=(int)table.GetField("iNeedCountC").n;
			slt.iNeedGold=(int)table.GetField("iNeedGold").n;
			slt.iSlotEnchantLevel=(int)table.GetField("iSlotEnchantLevel").n;
			slt.iSuccessChance=(int)table.GetField("iSuccessChance").n;
			slt.sSlotType=table.GetField("sSlotType").str;
			slt.sStuffA=table.GetField("sStuffA").str;
			slt.sStuffB=table.GetField("sStuffB").str;
			slt.sStuffC=table.GetField("sStuffC").str;
			slt.iSlotPower=(int)table.GetField("iSlotPower").n;
			// The comparison is exact and case-sensitive, so only the string MULTI takes this
			// branch.
			if(slt.sSlotType=="MULTI")
			{
				GameDataManager.Instance.SlotLevelTableList[5].Add(slt);
			}
			else
			{
				GameDataManager.Instance.SlotLevelTableList[(int)gFunction.ReturnElemetal(slt.sSlotType)].Add(slt);
			}
		}
	}

	private void SetAccountLevelTable(JSONObject accountLevelTable)
	{
		// One entry per account level, giving the experience needed for the next level.
		for (int i = 0; i < accountLevelTable.list.Count; i++) {
			JSONObject table=(JSONObject)accountLevelTable.list[i];
			AccountLevelTable alt=new AccountLevelTable();
			alt.iAccountLevel=(int)table.GetField("iAccountLevel").n;
			alt.iExpForNextLevel=(int)table.GetField("iExpForNextLevel").n;
			GameDataManager.Instance.AccountLevelTableList.Add(alt);
		}
	}

	private void SetTowerLevelTable(JSONObject json)
	{
		// Six fields per tower level; bPriceCash is copied as a boolean.
		for (int i = 0; i < json.list.Count; i++) {
			TowerLevelTable tlt=new TowerLevelTable();
			JSONObject table=(JSONObject)json.list[i];
			tlt.iTowerLevel=(int)table.GetField("iTowerLevel").n;
			tlt.iPriceNextLevelUp=(int)table.GetField("iPriceNextLevelUp").n;
			tlt.iHealthPoint=(int)table.GetField("iHealthPoint").n;
			tlt.iDefencePoint=(int)table.GetField("iDefencePoint").n;
			tlt.iMaxSlotPoint=(int)table.GetField("iMaxSlotPoint").n;
			tlt.bPriceCash=table.GetField("bPriceCash").b;
			GameDataManager.Instance.TowerLevelTableList.Add(tlt);
		}
	}

	/// <summary>
	/// Routes one product into a list by sProductType. The six listed types each have their own
	/// list, and a row of any other type is built and then not stored.
	/// </summary>
	private void SetShopItemInfo(JSONObject json)
	{
		ItemInfo ii=new ItemInfo();

		ii.itemPrice=(int)json.GetField("itemPrice").n;
		ii.sItemName=json.GetField("sItemName").str;
		ii.sShopItemCode=json.GetField("sShopItemCode").str;
		ii.sDescription=json.GetField("sDescription").str;
		ii.sProductType=json.GetField("sProductType").str;
		ii.sMoneyType=json.GetField("sMoneyType").str;
		ii.sETC=json.GetField("sETC").str;
		ii.sVersion=json.GetField("sVersion").str;

		switch (ii.sProductType) {
		case "INGAME":
			GameDataManager.Instance.IngameItemInfoList.Add(ii);
			break;
		case "BUFF":
			GameDataManager.Instance.BuffItemInfoList.Add(ii);
			break;
		case "GOLD":
			GameDataManager.Instance.GoldItemInfoList.Add(ii);
			break;
		case "HEART":
			GameDataManager.Instance.HeartItemInfoList.Add(ii);
			break;
		case "BOX":
			GameDataManager.Instance.BoxItemInfoList.Add(ii);
			break;
		case "BOXLIST":
			GameDataManager.Instance.BoxListInfoList.Add(ii);
			break;
		}
	}

	private void SetCashProductInfo(JSONObject json)
	{
		CashProductInfo cpi=new CashProductInfo();
		// Each CashProduct row is mapped field by field and added to CashProductInfoList; the JSON
		// key sInAppID_ChinaUnicom fills sInAppID_Unicom.
		for (int i = 0; i < json.list.Count; i++) {
			JSONObject pro=(JSONObject)json.list[i];
			cpi.ID=(int)pro.GetField("ID").n;
			cpi.iCashPrice=(float)pro.GetField("iCashPrice").n;
			cpi.iCashAmount=(int)pro.GetField("iCashAmount").n;
			cpi.sCashID=pro.GetField("sCashID").str;
			cpi.sDisplayName=pro.GetField("sDisplayName").str;
			cpi.sInAppID_GooglePlay=pro.GetField("sInAppID_GooglePlay").str;
			cpi.sInAppID_ChinaMobile=pro.GetField("sInAppID_ChinaMobile").str;
			cpi.sInAppID_IOS=pro.GetField("sInAppID_IOS").str;
			cpi.sInAppID_Unicom=pro.GetField("sInAppID_ChinaUnicom").str;
			cpi.sInAppID_ChinaTelecom=pro.GetField("sInAppID_ChinaTelecom").str;
			GameDataManager.Instance.CashProductInfoList.Add(cpi);
		}
	}

	/// <summary>
	/// Same mapping as SetCashProductInfo, but the rows go to SpecialCashProductInfoList.
	/// </summary>
	private void SetSpecialCashProductInfo(JSONObject json)
	{
		CashProductInfo cpi=new CashProductInfo();
		for (int i = 0; i < json.list.Count; i++) {
			JSONObject pro=(JSONObject)json.list[i];
			cpi.ID=(int)pro.GetField("ID").n;
			cpi.iCashPrice=(float)pro.GetField("iCashPrice").n;
			cpi.iCashAmount=(int)pro.GetField("iCashAmount").n;
			cpi.sCashID=pro.GetField("sCashID").str;
			cpi.sDisplayName=pro.GetField("sDisplayName").str;
			cpi.sInAppID_GooglePlay=pro.GetField("sInAppID_GooglePlay").str;
			cpi.sInAppID_ChinaMobile=pro.GetField("sInAppID_ChinaMobile").str;
			cpi.sInAppID_IOS=pro.GetField("sInAppID_IOS").str;
			cpi.sInAppID_Unicom=pro.GetField("sInAppID_ChinaUnicom").str;
			cpi.sInAppID_ChinaTelecom=pro.GetField("sInAppID_ChinaTelecom").str;
			GameDataManager.Instance.SpecialCashProductInfoList.Add(cpi);
		}
	}

	private void SetUnitLevelFomulaList(JSONObject unitLevelFomula)
	{
		// Per-grade stat rows, keyed by slot type and grade, appended in server order.
		for (int i = 0; i < unitLevelFomula.list.Count; i++) {
			JSONObject tempUnit=(JSONObject)unitLevelFomula.list[i];
			UnitLevelFomula ulf=new UnitLevelFomula();
			ulf.iAttackPower=(int)tempUnit.GetField("iAttackPower").n;
			ulf.iAttackRange=(int)tempUnit.GetField("iAttackRange").n;
			ulf.iAttackSpeed=(int)tempUnit.GetField("iAttackSpeed").n;
			ulf.iDefencePower=(int)tempUnit.GetField("iDefencePower").n;
			ulf.iHealthPoint=(int)tempUnit.GetField("iHealthPoint").n;
			ulf.iMoveSpeed=(int)tempUnit.GetField("iMoveSpeed").n;
			ulf.sSlotType=tempUnit.GetField("sSlotType").str;
			ulf.iGrade=(int)tempUnit.GetField("iGrade").n;
			GameDataManager.Instance.UnitLevelFomulaList.Add(ulf);
		}
	}

	private void SetUnitLevelTableList(JSONObject unitLevelTable)
	{
		// One row per unit level and grade, with the experience needed for the next level.
		for (int i = 0; i < unitLevelTable.list.Count; i++) {
			JSONObject tempUnit=(JSONObject)unitLevelTable.list[i];
			UnitLevelTable ult=new UnitLevelTable();
			ult.iNeedExpForNextLevel=(int)tempUnit.GetField("iNeedExpForNextLevel").n;
			ult.iUnitLevel=(int)tempUnit.GetField("iUnitLevel").n;
			ult.iGrade=(int)tempUnit.GetField("iGrade").n;
			GameDataManager.Instance.UnitLevelTableList.Add(ult);
		}
	}

	/// <summary>
	/// Replaces every slot of BaseUnitInfoList with a new empty list, then files each unit by
	/// sSlotTypeString. SWORD, HAMMER, SPEAR, BOW and MAGIC each go to the list at their SlotType
	/// value; any other string, including MULTI, goes to the MULTI list.
	/// </summary>
	private void SetBaseUnitInfo(JSONObject unitList)
	{
		for (int i=0; i<GameDataManager.Instance.BaseUnitInfoList.Length; i++) {
			GameDataManager.Instance.BaseUnitInfoList[i]=new List<gStruct.BaseUnitInfo>();
		}
		for (int i = 0; i < unitList.list.Count; i++) {
			BaseUnitInfo bui=new BaseUnitInfo();
			JSONObject tempUnit=(JSONObject)unitList.list[i];
			bui.bBoss=tempUnit.GetField("bBoss").b;
			bui.bUse=tempUnit.GetField("bUse").b;
			bui.iAttackPower=(int)tempUnit.GetField("iAttackPower").n;
			bui.iAttackRange=(int)tempUnit.GetField("iAttackRange").n;
			bui.iAttackSpeed=(int)tempUnit.GetField("iAttackSpeed").n;
			bui.iCreatePoint=(int)tempUnit.GetField("iCreatePoint").n;
			bui.iDefencePower=(int)tempUnit.GetField("iDefencePower").n;
			bui.iHealthPoint=(int)tempUnit.GetField("iHealthPoint").n;
			bui.iMaxLevel=(int)tempUnit.GetField("iMaxLevel").n;
			bui.iMaxMaterial=(int)tempUnit.GetField("iMaxMaterial").n;
			bui.iMoveSpeed=(int)tempUnit.GetField("iMoveSpeed").n;
			bui.iSlotPoint=(int)tempUnit.GetField("iSlotPoint").n;
            bui.sGrade=(int)tempUnit.GetField("sGrade").n;
			bui.sDescription=tempUnit.GetField("sDescription").str;
			bui.sImageURL=tempUnit.GetField("sImageURL").str;
			bui.sSlotTypeString=tempUnit.GetField("sSlotTypeString").str;
			bui.sUnitName=tempUnit.GetField("sUnitName").str;
			bui.sUnitNo=tempUnit.GetField("sUnitNo").str;
			bui.sVersion=tempUnit.GetField("sVersion").str;
			bui.sGroup=tempUnit.GetField("sGroup").str;
            bui.sDescription2 = tempUnit.GetField("sDescription2").str;
            bui.sUnitOption=tempUnit.GetField("sUnitOption").str;

			switch (bui.sSlotTypeString) {
			case "SWORD":
				GameDataManager.Instance.BaseUnitInfoList[(int)SlotType.SWORD].Add(bui);
				break;
			case "HAMMER":
				GameDataManager.Instance.BaseUnitInfoList[(int)SlotType.HAMMER].Add(bui);
				break;
			case "SPEAR":
				GameDataManager.Instance.BaseUnitInfoList[(int)SlotType.SPEAR].Add(bui);
				break;
			case "BOW":
				GameDataManager.Instance.BaseUnitInfoList[(int)SlotType.BOW].Add(bui);
				break;
			case "MAGIC":
				GameDataManager.Instance.BaseUnitInfoList[(int)SlotType.MAGIC].Add(bui);
				break;
			default:
				GameDataManager.Instance.BaseUnitInfoList[(int)SlotType.MULTI].Add(bui);
				break;
			}
		}
	}

	private void SetAttendanceInfo(JSONObject json)
	{
		GameDataManager.Instance.AttendanceInfo.RemainDay=(int)json.GetField("RemainDay").n;
		GameDataManager.Instance.AttendanceInfo.NewAttendance=json.GetField("NewAttendance").b;
		GameDataManager.Instance.AttendanceInfo.ResetAttandance=json.GetField("ResetAttandance").b;
		GameDataManager.Instance.AttendanceInfo.AttendanceCount=(int)json.GetField("AttendanceCount").n;
		GameDataManager.Instance.m_bFirstBilling=json.GetField("FirstBilling").b;
		GameDataManager.Instance.m_bInfinityOepn=(int)json.GetField("LastClearStage").n >= 50;


		GameDataManager.Instance.AttendanceInfo.UserAttendanceTable=new List<UserAttendanceTable>();
		JSONObject UserAttendanceTable=json.GetField("UserAttendanceTable");
		for (int i = 0; i < UserAttendanceTable.list.Count; i++) {
			JSONObject table=(JSONObject)UserAttendanceTable.list[i];
			gStruct.UserAttendanceTable uat=new UserAttendanceTable();
			uat.iDay=(int)table.GetField("iDay").n;
			uat.iCount=(int)table.GetField("iCount").n;
			uat.iGrade=(int)table.GetField("iGrade").n;
			uat.sType=table.GetField("sType").str;
			uat.sContent=table.GetField("sContent").str;
			uat.bChecked=table.GetField("bChecked").b;
			GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Add(uat);
		}

		GameDataManager.Instance.FinishPension=json.GetField("FinishPension").b;
		GameDataManager.Instance.PensionRemained=(int)json.GetField("PensionRemained").n;

		GameDataManager.Instance.EVENT_MAGPIE_COUNT=(int)json.GetField("EVENT_MAGPIE_COUNT").n;
	}

    /// <summary>
    /// 스테이지 정보.
    /// </summary>
	public void SetStageViewInfo(JSONObject json)
	{
        // Each Stages entry becomes one StageViewInfo appended to the list; nothing here clears it
        // first.
        JSONObject stage=json.GetField("Stages");
		for (int i = 0; i < stage.list.Count; i++) {
            JSONObject data=(JSONObject)stage.list[i];
            gStruct.StageViewInfo svi=new gStruct.StageViewInfo();
            svi.iArea=(int)data.GetField("iArea").n;
            svi.iLevel_Boss=(int)data.GetField("iLevel_Boss").n;
            svi.sUnitNo_Boss=data.GetField("sUnitNo_Boss").str;
            svi.sItemCodeList=new List<string>();

            JSONObject item=data.GetField("DropItems");
            // Drop codes are read only when the list is non-empty and the text of its first
            // element is neither empty nor NULL in any case. For example, a first element whose
            // text is null leaves sItemCodeList empty.
            if(item.list.Count!=0 && !string.IsNullOrEmpty(item.list[0].ToString()) && !item.list[0].ToString().ToUpper().Equals("NULL"))
            {
                for (int j = 0; j < item.list.Count; j++) {
                    JSONObject itemCode=(JSONObject)item.list[j];
                    svi.sItemCodeList.Add(itemCode.GetField("sItemCode").str);
                }
            }

            GameDataManager.Instance.StageViewInfo.Add(svi);
		}

        // Event stages are read only when the config string is exactly TRUE, so true is ignored,
        // and EventStages exists and is non-empty. Only the first entry is used. The DropItems
        // here are plain strings, unlike the objects under Stages.
        if(GameDataManager.Instance.GameConfig.EVENT_MAGPIE_STAGE.Equals("TRUE"))
        {
            if(json.GetField("EventStages")!=null)
            {
                JSONObject stageEvent=json.GetField("EventStages");
                if(stageEvent.list.Count!=0)
                {
                    JSONObject eTable=(JSONObject)stageEvent.list[0];
                    GameDataManager.Instance.EventStageInfo.bAutoLevel=eTable.GetField("bAutoLevel").b;
                    GameDataManager.Instance.EventStageInfo.iBossLevel=(int)eTable.GetField("iBossLevel").n;
                    GameDataManager.Instance.EventStageInfo.iUnitLevel=(int)eTable.GetField("iUnitLevel").n;
                    GameDataManager.Instance.EventStageInfo.sScript=eTable.GetField("sScript").str;
                    GameDataManager.Instance.EventStageInfo.sUnitNo_Boss=eTable.GetField("sUnitNo_Boss").str;
                    GameDataManager.Instance.EventStageInfo.DropItems=new List<string>();
                    for (int i = 0; i < eTable.GetField("DropItems").list.Count; i++) {
                        JSONObject drop=(JSONObject)eTable.GetField("DropItems").list[i];
                        GameDataManager.Instance.EventStageInfo.DropItems.Add(drop.str);
                    }

                }
            }
        }
	}

	/// <summary>
	/// Shows the login label, builds the login parameters, and continues in the LoginConfirmFromSL
	/// coroutine. Password defaults to an empty string and type to LOGIN.
	/// </summary>
	public void Login(string UserID,string Password="",LoginType type=LoginType.LOGIN)
	{
        Debug.Log ("UserID : " + UserID);
        lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Login1");

		Dictionary<string,string> LoginParamas=new Dictionary<string, string>();
        LoginParamas.Add("userID",UserID);
		LoginParamas.Add("platformName",GameDataManager.Instance.m_SDKControl.GetPlatformName());
		LoginParamas.Add("GCMID",GameDataManager.Instance.m_SDKControl.GetGCMID());
		LoginParamas.Add("platformURL",GameDataManager.Instance.m_SDKControl.GetPlatformURL());
		LoginParamas.Add("password",Password);
		LoginParamas.Add("loginType",type.ToString());
		StartCoroutine (LoginConfirmFromSL ());
	}

	/// <summary>
	/// Outside the editor, the SDK API check runs until m_bBillingInit is set. In the editor, or
	/// once billing is initialized, the lobby scene loads directly.
	/// </summary>
	public void GoLobby()
	{
		if (!Application.isEditor && (m_bBillingInit == false)) {
			GameDataManager.Instance.m_SDKControl.CheckAPI(this);
		} else {
			gFunction.ChangeScene(Loading.LoadScene.LOBBY);
		}
	}

	/// <summary>
	/// Polled every frame. When the SDK platform check and the device ID request both succeed and
	/// loading has finished, it clears m_bLoadFinished and shows bt_GameLogin. The button is not
	/// shown again until something sets the flag once more.
	/// </summary>
	public void Update()
	{
		if (GameDataManager.Instance.m_SDKControl.PCandUseSDKPlatformKAKAO ()) {
			if (DeviceManager.Instance.GetSDK_IDSuccess == true) {
				if (m_bLoadFinished == true) {
					m_bLoadFinished = false;
					bt_GameLogin.gameObject.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// Static, so it belongs to the class rather than to the scene instance and keeps its value
	/// when the login scene is loaded again in the same run; it starts false.
	/// </summary>
	public static bool m_bBillingInit = false;

	public void OnDestroy()
	{
		// Drops the animator reference when the scene object is destroyed.
		m_TitleAnimator=null;
	}

	/// <summary>
	/// Local counterpart of the server chain. It fills the bar, then loads each SLDatabase table in
	/// a fixed order, waiting 0.1 s before each Load so the new label can be drawn first. Twelve
	/// tables at 0.1 s each add about 1.2 s of waiting before LoginStart.
	/// </summary>
	private IEnumerator LoginFromSL()
	{
		// The bar is set to full at once; on this path progress is shown only through the label.
		sl_DownloadBar.value=1f;
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading2");

		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbConfig.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading3");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbUser.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading4");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbUnit.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading5");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbTower.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading6");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbSlot.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading7");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbInventory.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading8");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbCharacter.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading9");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbShop.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading10");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbStage.Load();

		// The quest, infinity and stage gift tables use labels Loading50 to Loading52 rather than
		// continuing from Loading10.
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading50");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbQuest.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading51");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbInfinity.Load();

		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Loading52");
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbStageGift.Load();

		LoginStart();
	}

	/// <summary>
	/// Post-login daily work on the local database. It loads the notice and attendance tables,
	/// fires the morning quest event, opens attendance, checks multi-slot expiry, the pension and
	/// the hearts, and then calls GoLobby. All of these checks run after both Loads.
	/// </summary>
	private IEnumerator LoginConfirmFromSL()
	{
		yield return new WaitForSeconds(.1f);
		lb_Download.text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Login2");

		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbNotice.Load();
		yield return new WaitForSeconds(.1f);
		MonoSingleton<SLDatabase>.Instance.tbAttendance.Load();

		//두들기기 이벤트 -> 시간이 아침 6~9시 사이이면 발동.
		int nHour = DateTime.Now.TimeOfDay.Hours;
		// Uses local device time. Hours 6, 7 and 8 qualify, so 08:59 fires the event and 09:00
		// does not. Each login in that window reports progress 1 for quest QST00001.
		if (nHour >= 6 && nHour < 9) {
			MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00001", 1);//몬스터 두들기기
		}

		MonoSingleton<SLDatabase>.Instance.tbAttendance.OpenAttendance();
		MonoSingleton<SLDatabase>.Instance.tbUser.CheckMultiSlotExpire();
		//보너스
		MonoSingleton<SLDatabase>.Instance.tbShop.CheckPension();
		MonoSingleton<SLDatabase>.Instance.tbUser.CheckHeart();
		// Last step of the login. Depending on the billing flag, this either loads the lobby or
		// hands over to the SDK API check.
		GoLobby();
	}
}
