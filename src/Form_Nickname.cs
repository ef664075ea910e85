/*
 * Lets the player choose a nickname in two steps. The check button shows the typed name in a
 * confirmation label and swaps itself for create and cancel buttons. Create then writes the name
 * through the local database's user table. The random button fills the input from
 * PlayerNameManager, which Start initializes. After a successful write the form closes and, once
 * closed, opens the main form through the lobby scene control; cancel returns to the single check
 * button and unlocks the input.
 */
using gStruct;
using PritaDor;
using System;
using UnityEngine;

public class Form_Nickname : Form_Base
{
	private MIButton bt_Check;

	private MIButton bt_Cancel;

	private MIButton bt_Create;

	private MIButton bt_Random;

	private UIInput m_NicknameInput;

	private UILabel lb_Info;

	private UILabel lb_Check;

	private UILabel lb_CreateComplete;

	/// <summary>
	/// When true, the check button closes the form and opens the main form instead of checking the
	/// name; it is set through SetCheckButtonState.
	/// </summary>
	private bool m_bLastCheck;

	/// <summary>
	/// The check label's text as set in Start, kept so SetCheckLabel can restore it before the next
	/// name is substituted.
	/// </summary>
	private string m_sFirstString;

	public Form_Nickname()
	{
	}

	private void CheckButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		if (this.m_bLastCheck)
		{
			this.Close();
			this.FormClosed += (string str, object ob) => {
				TWGiftManager.TutorialShow = false;
				LobbySceneControl lobbyControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
				lobbyControl.MainFormInstance = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Main, true, false, null) as Form_Main;
			};
		}
		else if (this.m_NicknameInput.value.Length >= 2)
		{
			// Names of two or more characters go to the confirm step and shorter ones get a
			// warning; Start limits input to 14 characters.
			this.ChangeButtonState(false);
			this.SetCheckLabel(this.m_NicknameInput.value);
		}
		else
		{
			MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Nickname9"), "Warring", false, 0, string.Empty, false);
		}
		arg.Button.ClickFinish();
	}

	/// <summary>
	/// true shows only the check button; false hides it and shows create and cancel.
	/// </summary>
	private void ChangeButtonState(bool single)
	{
		this.bt_Check.gameObject.SetActive(single);
		this.bt_Create.gameObject.SetActive(!single);
		this.bt_Cancel.gameObject.SetActive(!single);
	}

	private void CreateButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		// A name is rejected when it contains any prohibited word as a substring, so a banned word
		// inside a longer name also fails; the input and confirm step are then reset.
		if (!GameDataManager.Instance.ProhibitWordList.Exists((string ob) => this.m_NicknameInput.value.Contains(ob)))
		{
			this.SetNickNameFromSL();
		}
		else
		{
			Form_MessageBox messageBox = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Nickname8"), "Notice", false, 0, string.Empty, false);
			this.m_NicknameInput.value = string.Empty;
			this.ChangeButtonState(true);
			this.SetCheckLabel(string.Empty);
		}
		arg.Button.ClickFinish();
	}

	private void RandomButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		this.m_NicknameInput.value = Singleton<PlayerNameManager>.Instance.GetRandomName();
		arg.Button.ClickFinish();
	}

	private void SetCheckButtonState(bool last)
	{
		this.m_bLastCheck = last;
		if (!last)
		{
			this.bt_Check.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Nickname1");
		}
		else
		{
			this.bt_Check.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
		}
	}

	/// <summary>
	/// An empty name restores the stored template, hides the label and re-enables the input's
	/// collider so the player can type again. A non-empty name replaces @@ in the current text with
	/// the input value and disables the collider, locking the name during confirmation. Restoring
	/// the template is what makes @@ available again for the next replacement.
	/// </summary>
	private void SetCheckLabel(string name = "")
	{
		if (string.IsNullOrEmpty(name))
		{
			this.lb_Check.text = this.m_sFirstString;
			this.lb_Check.gameObject.SetActive(false);
			this.m_NicknameInput.collider.enabled = true;
		}
		else
		{
			this.lb_Check.text = this.lb_Check.text.Replace("@@", this.m_NicknameInput.value);
			this.lb_Check.gameObject.SetActive(true);
			this.m_NicknameInput.collider.enabled = false;
		}
	}

	private void SetNickNameFromSL()
	{
		// The nickname is stored under the sNickName key; on failure a message is shown and the
		// create and cancel buttons stay visible.
		if (MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("sNickName", this.m_NicknameInput.value))
		{
			this.Close();
			this.FormClosed += (string str, object ob1) => {
				LobbySceneControl lobbyControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
				lobbyControl.MainFormInstance = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Main, true, false, null) as Form_Main;
				GameDataManager.Instance.m_bStartedGame = false;
			};
		}
		else
		{
			Form_MessageBox messageBox = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Nickname7"), "Notice", false, 0, string.Empty, false);
		}
	}

	public void Start()
	{
		this.m_NicknameInput = this.transform.FindChild("Input").GetComponent<UIInput>();
		LanguageManager instance = GameDataManager.Instance.m_LanguageControl;
		base.GetLabel("lb_Check").text = instance.XMLGetText("Form_Nickname2");
		base.GetLabel("lb_CreateComplete").text = instance.XMLGetText("Form_Nickname3");
		base.GetLabel("lb_Info").text = instance.XMLGetText("Form_Nickname4");
		base.GetLabel("lb_Title").text = instance.XMLGetText("Form_Nickname5");
		base.GetLabel("lb_Message").text = instance.XMLGetText("Form_Nickname6");
		base.GetLabel("bt_Cancel/Label").text = instance.XMLGetText("buttonCancel");
		base.GetLabel("bt_Check/Label").text = instance.XMLGetText("buttonOk");
		base.GetLabel("bt_Create/Label").text = instance.XMLGetText("Form_Nickname1");
		base.GetLabel("bt_Random/Label").text = instance.XMLGetText("Form_Nickname10");
		this.lb_Info = base.GetLabel("lb_Info");
		this.lb_Check = base.GetLabel("lb_Check");
		this.lb_CreateComplete = base.GetLabel("lb_CreateComplete");
		this.bt_Check = base.GetButton("bt_Check");
		this.bt_Create = base.GetButton("bt_Create");
		this.bt_Cancel = base.GetButton("bt_Cancel");
		this.bt_Random = base.GetButton("bt_Random");
		this.SetCheckButtonState(false);
		// Captured after the label gets its localized text, so SetCheckLabel restores that text
		// rather than an empty one.
		this.m_sFirstString = this.lb_Check.text;
		this.m_NicknameInput.characterLimit = 14;
		this.bt_Check.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CheckButtonClicked);
		this.bt_Create.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CreateButtonClicked);
		this.bt_Cancel.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CanelButtonClicked);
		this.bt_Random.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.RandomButtonClicked);
		Singleton<PlayerNameManager>.Instance.Init();
	}

	private void CanelButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		this.ChangeButtonState(true);
		this.SetCheckLabel("");
		arg.Button.ClickFinish();
	}
}
