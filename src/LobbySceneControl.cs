/*
 * Runs the lobby scene. Start resets popup, timing and camera state, checks stored messages, then
 * CheckNickname chooses the first screen from the tutorial stage and whether a nickname exists: an
 * opening cartoon, the stage or nickname form (through CheckStageCartoon), or the main form.
 * Cartoon close handlers advance GameDataManager.Instance.m_iShowTutorial, the shared state that
 * steers these branches. Update turns the Escape key into one of three actions: dismiss a message
 * box, close the top form, or exit. Server notices and messages are parsed into GameDataManager
 * lists.
 */
using gStruct;
using PritaDor;
using System;
using System.Linq;
using UnityEngine;

public class LobbySceneControl : BaseSceneControl
{
	/// <summary>
	/// Set whenever the Main form opens. Update compares it with the top popup to decide between
	/// closing a form and exiting the game.
	/// </summary>
	private Form_Main m_MainFormInstance;

	public UIAtlas at_Base;

	public UIAtlas at_AType;

	public UIAtlas at_BType;

	public UIAtlas at_EType;

	/// <summary>
	/// Created on first use by ActivePakageEliteUnitForm and reused afterwards.
	/// </summary>
	[HideInInspector]
	public GameObject m_FormPakageEliteUnit;

	/// <summary>
	/// Visible in the inspector, so a scene-assigned object is reused as is and no prefab is
	/// loaded.
	/// </summary>
	public GameObject m_FormPakageYouMeng;

	public void Start()
	{
		// The form list is cleared before CheckNickname opens any form, so stale entries from the
		// previous scene are not kept.
		MIPopup.ClearFormList();
		Time.timeScale = 1f;
		base.ActiveLoadingBox(false);
		// 0.5625 is 9/16, a portrait aspect ratio.
		Camera.main.aspect = 0.5625f;
		GameDataManager.Instance.m_SDKControl.ChinaMobileReport();
		GameDataManager.Instance.m_cEffectControl.InitFadeIn();
		GameDataManager.Instance.StageItemBuyInfo = string.Empty;
		GameDataManager.Instance.StageItemUseInfo = string.Empty;
		this.CheckMessage(null);
		this.CheckNickname();
		GameDataManager.Instance.m_SDKControl.UpdataFriendList();
		// The local notice check runs again only when this is not the first connection.
		if (!GameDataManager.Instance.m_bFirstConnect)
		{
			this.UpdateCommonNoticeFromSL();
		}
	}

	/// <summary>
	/// Replaces CommonNoticeList only on a successful response. On failure the previous list is
	/// kept.
	/// </summary>
	private void UpdateCommonNotice()
	{
		MINetworkUtil.Instance.WebConnect("/Message/GetCommonNotice", null, delegate(ResultEventArgs arg, object obj)
		{
			if (arg.Result)
			{
				JSONObject jSONObject = (JSONObject)obj;
				JSONObject field = jSONObject.GetField("CommonNotice");
				GameDataManager.Instance.CommonNoticeList.Clear();
				// A missing list, or a first entry that is null or prints as "NULL" in any case,
				// leaves the list empty.
				if (field.list != null && field.list[0] != null && field.list[0].ToString().ToUpper() != "NULL")
				{
					for (int i = 0; i < field.list.Count; i++)
					{
						JSONObject jSONObject2 = (JSONObject)field.list[i];
						gStruct.CommonNotice commonNotice = new gStruct.CommonNotice();
						commonNotice.ID = (int)jSONObject2.GetField("ID").n;
						commonNotice.sTitle = jSONObject2.GetField("sTitle").str;
						commonNotice.sContent = jSONObject2.GetField("sContent").str;
						commonNotice.sType = jSONObject2.GetField("sType").str;
						commonNotice.dtShowStart = jSONObject2.GetField("dtShowStart").str;
						commonNotice.dtShowEnd = jSONObject2.GetField("dtShowEnd").str;
						commonNotice.bUse = jSONObject2.GetField("bUse").b;
						GameDataManager.Instance.CommonNoticeList.Add(commonNotice);
					}
				}
			}
		}, true, string.Empty, null, false);
	}

	/// <summary>
	/// Tutorial 0 with no nickname plays cartoon 0. Closing it stores tutorial state 1 and switches
	/// to the GAME scene. Tutorial 1 with no nickname goes on to CheckStageCartoon. Other states
	/// open the Main form.
	/// </summary>
	private void CheckNickname()
	{
		if (GameDataManager.Instance.m_iShowTutorial == 0 && (GameDataManager.Instance.UserInfo.sNickName == null || GameDataManager.Instance.UserInfo.sNickName == string.Empty))
		{
			CartoonControl cartoonControl = base.OpenCartoon(0, "0", null);
			cartoonControl.FormClosed += delegate(string str, object obj)
			{
				GameDataManager.Instance.m_iShowTutorial = 1;
				MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iTutorialState", "1");
				GameDataManager.Instance.m_bTutorialState = true;
				gFunction.ChangeScene(Loading.LoadScene.GAME);
			};
		}
		else if (GameDataManager.Instance.m_iShowTutorial == 1)
		{
			if (GameDataManager.Instance.UserInfo.sNickName == null || GameDataManager.Instance.UserInfo.sNickName == string.Empty)
			{
				if (GameDataManager.Instance.m_bShowStageCartoon)
				{
					this.CheckStageCartoon();
				}
				else
				{
					// On the first pass, the stage-cartoon flag is set and the tutorial flag is
					// cleared before the check.
					GameDataManager.Instance.m_bShowStageCartoon = true;
					GameDataManager.Instance.m_bTutorialState = false;
					this.CheckStageCartoon();
				}
			}
		}
		else if (GameDataManager.Instance.m_bTryLastStage && GameDataManager.Instance.m_bStageClear)
		{
			// Clearing a retried last stage numbered 10 sets the infinity flag before Main opens.
			if (GameDataManager.Instance.m_iLastStageNumber == 10)
			{
				GameDataManager.Instance.m_bInfinityOepn = true;
			}
			this.MainFormInstance = (base.OpenForm(BaseSceneControl.FormName.Main, true, false, null) as Form_Main);
		}
		else
		{
			this.MainFormInstance = (base.OpenForm(BaseSceneControl.FormName.Main, true, false, null) as Form_Main);
		}
	}

	/// <summary>
	/// After the cartoon closes, the tutorial moves to state 2, Main opens and BGM_4 starts, the
	/// same steps as OpenMainForm.
	/// </summary>
	private void CreateCartoon(int stage, string cartoon)
	{
		CartoonControl cartoonControl = base.OpenCartoon(stage, cartoon, null);
		cartoonControl.FormClosed += delegate(string str, object obj)
		{
			GameDataManager.Instance.m_iShowTutorial = 2;
			this.MainFormInstance = (base.OpenForm(BaseSceneControl.FormName.Main, true, false, null) as Form_Main);
			GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);
		};
	}

	/// <summary>
	/// The callback is optional and is passed straight to the local check.
	/// </summary>
	public void CheckMessage(MIEventHandler<ResultEventArgs> eventArg = null)
	{
		this.CheckMessageFromSL(eventArg);
	}

	/// <summary>
	/// The list is cleared first, so a null or "NULL" payload leaves MessageList empty rather than
	/// stale.
	/// </summary>
	public void SetMessage(JSONObject notices)
	{
		GameDataManager.Instance.MessageList.Clear();
		if (notices != null && notices.list[0] != null && notices.list[0].ToString().ToUpper() != "NULL")
		{
			for (int i = 0; i < notices.list.Count; i++)
			{
				JSONObject jSONObject = (JSONObject)notices.list[i];
				gStruct.Message message = new gStruct.Message();
				message.ID = (int)jSONObject.GetField("ID").n;
				message.sContent = jSONObject.GetField("sContent").str;
				message.sMessage = jSONObject.GetField("sMessage").str;
				message.sMessageType = jSONObject.GetField("sMessageType").str;
				message.sSenderUserID = jSONObject.GetField("sSenderUserID").str;
				message.sTargetUserID = jSONObject.GetField("sTargetUserID").str;
				message.sTitle = jSONObject.GetField("sTitle").str;
				message.dtEndDate = jSONObject.GetField("dtEndDate").str;
				message.dtPostDate = jSONObject.GetField("dtPostDate").str;
				message.bReceived = jSONObject.GetField("bReceived").b;
				GameDataManager.Instance.MessageList.Add(message);
			}
		}
	}

	public void Update()
	{
		// Escape is ignored while a character moves, the loading box shows, or the tutorial
		// overlay is up.
		if (!Input.GetKeyDown(KeyCode.Escape) || GameDataManager.Instance.m_bMoveCharacter || this.m_LoadingBox.activeSelf || TWGiftManager.TutorialShow)
		{
			return;
		}
		if (this.m_MessageBox.gameObject.activeSelf)
		{
			// A message box without a visible Cancel button swallows Escape and stays open.
			if (this.m_MessageBox.Button_Cancel.gameObject.activeInHierarchy)
			{
				this.m_MessageBox.AllButtonEventClear();
				this.m_MessageBox.gameObject.SetActive(false);
			}
			return;
		}
		if (GameDataManager.Instance.m_bFormAniState)
		{
			return;
		}
		// If another form is on top of Main, it is closed. If Main is on top, or was never opened,
		// Escape exits the game.
		if (this.m_MainFormInstance != null && MIPopup.Instance.GetLastOpenForm() != this.m_MainFormInstance.gameObject)
		{
			if (MIPopup.Instance.GetLastOpenForm() != null)
			{
				MIPopup.Instance.GetLastOpenForm().GetComponent<Form_Base>().Close();
			}
		}
		else
		{
			GameDataManager.Instance.m_SDKControl.ExitGame();
		}
	}

	public Form_Main MainFormInstance
	{
		get
		{
			return this.m_MainFormInstance;
		}
		set
		{
			this.m_MainFormInstance = value;
		}
	}

	/// <summary>
	/// Closes forms from the last index down to 1, leaving index 0 open. For example, with four
	/// forms it closes 3, 2, then 1. Index 1 closes last, so lastClosed fires after the others. The
	/// list needs at least two entries.
	/// </summary>
	public void CloseAllForm(MIFormEvent lastClosed = null)
	{
		this.m_CreateFormList[1].FormClosed += lastClosed;
		for (int i = this.m_CreateFormList.Count - 1; i > 0; i--)
		{
			this.m_CreateFormList[i].Close();
		}
	}

	/// <summary>
	/// Shows queued cleared quests one at a time, with the quest name tagged green and followed by
	/// localized text.
	/// </summary>
	public void StartQuestClearView()
	{
		if (GameDataManager.Instance.QuestStateList.Count != 0)
		{
			Form_MessageBox form_MessageBox = MIPopup.Show_MessageBox(string.Concat(new string[]
			{
				"[00ff00]",
				GameDataManager.Instance.QuestStateList[0].sQuestName,
				GameDataManager.Instance.m_LanguageControl.XMLGetText("LobbySceneControl3")
			}), "NOTICE", false, 0, string.Empty, true);
			form_MessageBox.Button_OK.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
			{
				// OK removes the shown quest and recurses while any remain.
				GameDataManager.Instance.QuestStateList.RemoveAt(0);
				if (GameDataManager.Instance.QuestStateList.Count != 0)
				{
					this.StartQuestClearView();
				}
				arg.Button.ClickFinish();
			};
		}
	}

	public void OnDestroy()
	{
		// Clears the scene reference so later callers do not reach this destroyed lobby.
		GameDataManager.Instance.m_cNowOpenSceneControl = null;
	}

	private void CheckMessageFromSL(MIEventHandler<ResultEventArgs> eventArg = null)
	{
		// The main form's info is refreshed only when the local check returns true and Main
		// exists.
		bool flag = MonoSingleton<SLDatabase>.Instance.tbNotice.CheckMessage();
		if (flag && this.m_MainFormInstance != null)
		{
			this.m_MainFormInstance.SetMainInfo(false, false);
		}
		if (eventArg != null)
		{
			// The callback always receives a success result and 0, whatever the check returned.
			eventArg(new ResultEventArgs(true), 0);
		}
	}

	private void UpdateCommonNoticeFromSL()
	{
		// Runs the same local check but ignores its result and does not refresh any UI.
		MonoSingleton<SLDatabase>.Instance.tbNotice.CheckMessage();
	}

	private void CheckStageCartoon()
	{
		// A best record in an area below 3 reopens the stage list. Otherwise tutorial state 2 is
		// stored and the nickname form opens.
		if (MonoSingleton<SLDatabase>.Instance.tbStage.bestStageRecord.iArea < 3)
		{
			Form_Stage form_Stage = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Stage, false, false, null) as Form_Stage;
			form_Stage.SetStageInfoFromSL();
		}
		else
		{
			MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iTutorialState", "2");
			base.OpenForm(BaseSceneControl.FormName.Nickname, false, true, null);
			// Update reads this flag and ignores Escape while it is set.
			TWGiftManager.TutorialShow = true;
		}
	}

	private void OpenMainForm()
	{
		GameDataManager.Instance.m_iShowTutorial = 2;
		this.MainFormInstance = (base.OpenForm(BaseSceneControl.FormName.Main, true, false, null) as Form_Main);
		GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);
	}

	/// <summary>
	/// The first call instantiates the prefab under this object with unit scale and zero offset. It
	/// is renamed to the prefab name, dropping Unity's "(Clone)" suffix. Later calls only toggle
	/// it.
	/// </summary>
	public void ActivePakageEliteUnitForm(bool state)
	{
		if (this.m_FormPakageEliteUnit != null)
		{
			this.m_FormPakageEliteUnit.SetActive(state);
			return;
		}
		GameObject gameObject = Resources.Load("Form/Form_PakageEliteUnit") as GameObject;
		this.m_FormPakageEliteUnit = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
		this.m_FormPakageEliteUnit.transform.parent = base.transform;
		this.m_FormPakageEliteUnit.transform.localScale = Vector3.one;
		this.m_FormPakageEliteUnit.transform.localPosition = Vector3.zero;
		this.m_FormPakageEliteUnit.name = gameObject.name;
		this.m_FormPakageEliteUnit.SetActive(state);
	}

	/// <summary>
	/// Uses the same lazy creation as ActivePakageEliteUnitForm, for the YouMeng package form.
	/// </summary>
	public void ActivePakageYouMengForm(bool state)
	{
		if (this.m_FormPakageYouMeng != null)
		{
			this.m_FormPakageYouMeng.SetActive(state);
			return;
		}
		GameObject gameObject = Resources.Load("Form/Form_PakageYouMeng") as GameObject;
		this.m_FormPakageYouMeng = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
		this.m_FormPakageYouMeng.transform.parent = base.transform;
		this.m_FormPakageYouMeng.transform.localScale = Vector3.one;
		this.m_FormPakageYouMeng.transform.localPosition = Vector3.zero;
		this.m_FormPakageYouMeng.name = gameObject.name;
		this.m_FormPakageYouMeng.SetActive(state);
	}
}
