/*
 * Shows one notice, and its content type decides how it is drawn: TEXT goes into a label, URL is
 * loaded into a texture by a coroutine, and FILE is read from a local folder into a texture. Init
 * runs Start first when needed so the widgets exist. Ticking the toggle stores the current time
 * under a per-user, per-notice PlayerPrefs key and closes the form. Closing the last notice
 * triggers the main form's attendance check.
 */
using gStruct;
using PritaDor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Form_Notice : Form_Base
{
	private MIButton bt_Close;

	private UILabel lb_MessageTitle;

	private UILabel lb_Message;

	private UITexture tx_Message;

	private UIToggle m_Toggle;

	private CommonNotice m_NoticeInfo;

	private GameObject m_gScrollView;

	private bool m_bInit;

	/// <summary>
	/// Set from Init's last argument; Close uses it to decide whether to chain the attendance
	/// check.
	/// </summary>
	private bool m_bLastClose;

	public Form_Notice()
	{
	}

	public void Init(CommonNotice info, bool last, bool listOpen = false)
	{
		if (!this.m_bInit)
		{
			this.Start();
		}
		this.m_bLastClose = last;
		this.m_NoticeInfo = info;
		this.lb_MessageTitle.text = info.sTitle;
		// Only one of the label and the texture is visible: TEXT shows the label, and any other
		// type shows the texture.
		this.lb_Message.gameObject.SetActive(info.sType == "TEXT");
		this.tx_Message.gameObject.SetActive(info.sType != "TEXT");
		switch (info.sType)
		{
			case "TEXT":
			{
				// @N markers become line breaks, and the text is wrapped in an NGUI colour tag
				// closed by [-].
				string str1 = info.sContent.Replace("@N", "\r\n");
				str1 = string.Concat("[000000]", str1, "[-]");
				this.lb_Message.text = str1;
				break;
			}
			case "URL":
				base.StartCoroutine(this.SetImage(info));
				break;
			case "FILE":
			{
				// A missing file leaves this blank 30 by 30 texture in place; when the file
				// exists, LoadImage replaces its contents with the decoded image.
				Texture2D texture2D = new Texture2D(30, 30, TextureFormat.Alpha8, false);
				if (System.IO.File.Exists(string.Concat(Application.persistentDataPath, "/Music/", info.sContent)))
				{
					System.IO.FileStream fileStream = new System.IO.FileStream(string.Concat(Application.persistentDataPath, "/Music/", info.sContent), System.IO.FileMode.Open, System.IO.FileAccess.Read);
					System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
					byte[] numArray = binaryReader.ReadBytes((int)fileStream.Length);
					texture2D.LoadImage(numArray);
					binaryReader.Close();
					fileStream.Close();
				}
				this.tx_Message.mainTexture = texture2D;
				break;
			}
		}
		// For a notice that is neither the last one nor opened from a list, the backdrop sprite
		// becomes fully transparent.
		if (!last && !listOpen)
		{
			this.gModalBox.transform.GetChild(0).GetComponent<UISprite>().alpha = 0f;
		}
	}

	public override void Close()
	{
		base.Close();
		if (this.m_bLastClose)
		{
			this.FormClosed += (string str, object obj) => ((GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance).GetComponent<MainFormAnimationControl>().CheckAttendance();
		}
	}

	private void CloseButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		this.Close();
		arg.Button.ClickFinish();
	}

	private IEnumerator SetImage(CommonNotice info)
	{
		yield return this.StartCoroutine(gFunction.GetProfileImage(info.sContent, this.tx_Message));
		// Width is capped at 550 and height is scaled by the same ratio: a 1100 by 400 image
		// becomes 550 by 200, while a 500 by 300 image keeps its size.
		int num = ((this.tx_Message.mainTexture.width > 550 ? 550 : this.tx_Message.mainTexture.width));
		int num1 = (this.tx_Message.mainTexture.width <= 550 ? this.tx_Message.mainTexture.height : (int)((float)this.tx_Message.mainTexture.height * (550f / (float)this.tx_Message.mainTexture.width)));
		this.tx_Message.SetDimensions(num, num1);
	}

	public void Start()
	{
		if (!this.m_bInit)
		{
			this.m_bInit = true;
			this.StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
			this.SetSubPanelDepth(base.gameObject, 300);
			this.SetSubPanelDepth(this.gModalBox, -1);
			this.m_gScrollView = base.GetGameObject("ScrollView");
			this.SetSubPanelDepth(this.m_gScrollView, 1);
			base.GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Notice1");
			base.GetLabel("Toggle/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Notice5");
			this.lb_Message = base.GetLabel("ScrollView/lb_Message");
			this.lb_MessageTitle = base.GetLabel("Title/lb_MessageTitle");
			this.tx_Message = this.transform.FindChild("ScrollView/tx_Message").GetComponent<UITexture>();
			this.m_Toggle = base.GetCheckBox("Toggle");
			this.bt_Close = base.GetButton("bt_Close");
			this.bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CloseButtonClicked);
			this.m_Toggle.onChange.Add(new EventDelegate(() => {
				if (this.m_Toggle.value)
				{
					// The key joins the user ID, _NOTICE_ and the notice ID, so the time is kept
					// separately for each user and notice.
					PlayerPrefs.SetString(string.Concat(GameDataManager.Instance.UserInfo.sUserID, "_NOTICE_", this.m_NoticeInfo.ID), DateTime.Now.ToString());
					this.Close();
				}
			}));
		}
	}
}
