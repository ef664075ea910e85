/*
 * Redeems a coupon code typed by the player. The check button posts the code with a device ID to a
 * web endpoint and reads a reply of the form "STATUS;payload". On success, the payload's rewards
 * are turned into messages in the local notice table and a notice popup closes the form. On
 * failure, a localized reason appears in lb_Result.
 */
using UnityEngine;
using System;
using System.Collections;
using PritaDor;
using System.Collections.Generic;
using gStruct;

public class Form_Coupon : Form_Base {

	MIButton bt_Close;
	MIButton bt_Check;

	UIInput m_Input;

	UILabel lb_Result;
	
	public Form_Coupon()
	{
	}

	new public void Start()
	{
		StartShowAnimation(false, 0.6f, 0.0f, UITweener.Method.BounceIn);
		m_Input = transform.FindChild("Input").GetComponent<UIInput>();
		lb_Result = GetLabel("lb_Result");
		bt_Close = GetButton("bt_Close");
		bt_Check = GetButton("bt_Check");

		bt_Check.Label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");
		GetLabel("lb_Desc").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon1");
		GetLabel("Title/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon6");

		bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(CloseButtonClicked);
		bt_Check.ButtonClicked += delegate(ButtonClickEventArgs arg, object obj)
		{ 
			// Any previous result is hidden first. An empty input sends nothing.
			lb_Result.gameObject.SetActive(false);
			if(string.IsNullOrEmpty(m_Input.value) == false)
			{
				StartCoroutine(ConnectForCode());
			}
			arg.Button.ClickFinish();
		};

	}

	IEnumerator ConnectForCode()
	{
		string url = "http://app.coupon.example/code/activeCode.php";

		string userId = string.Empty;

		// In the editor the Uid field is sent empty. On devices it comes from DeviceManager.
		// Platform and Channel are fixed values.
		if(Application.isEditor)
		{
			userId = string.Empty;
		}
		else
		{
			userId = DeviceManager.Instance.GetIEMI();
		}

		WWWForm webArg = new WWWForm();
		webArg.AddField("Uid", userId);
		webArg.AddField("Platform", gConstant.DeviceOsType.ANDROID.ToString());
		webArg.AddField("Channel", gConstant.SDKPlatform.ANDROID_THREEPAY.ToString());
		webArg.AddField("Code", m_Input.value);
		
		WWW www = new WWW(url, webArg);
		yield return www;
		Debug.Log("Result: " + www.text + " ;Error: " + www.error);
		// A transport error shows a generic failure text. Otherwise the body is parsed.
		if(www.error != null)
		{
			lb_Result.gameObject.SetActive(true);
			lb_Result.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon8");
		}
		else
		{
			ParseResult(www.text);
		}
	}
	
	void ParseResult(string text)
	{
		m_Input.value = string.Empty;
		// The first field is the status and the second is the reward payload or error code. For
		// example, "SUCCESS;GOLD,100" grants 100 gold, and "FAIL;ALREADY_USED" shows the used-code
		// text. The input is cleared in either case.
		string[] str = text.Split(new string[]{";"}, System.StringSplitOptions.None);
		string success = str[0];
		string returnCode = string.Empty;

		if(str.Length > 1)
		{
			returnCode = str[1];
		}
		else
		{
			Debug.LogError("Info Not Exist!");
		}

		// The status compares case-insensitively. Failure codes other than the three listed leave
		// lb_Result hidden.
		if(success.ToUpper().Equals("SUCCESS"))
		{
			SendResultPrize(returnCode);
			Form_MessageBox Fm = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon5"), "Notice", false, 0, string.Empty, false);
			Fm.Button_OK.ButtonClicked += delegate(ButtonClickEventArgs ar1, object ob1) { Close(); ar1.Button.ClickFinish();};

		}
		else
		{
			switch(returnCode)
			{
			case "NOT_EXIST":
				lb_Result.gameObject.SetActive(true);
				lb_Result.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon2");
				break;
			case "ALREADY_USED":
				lb_Result.gameObject.SetActive(true);
				lb_Result.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon4");
				break;
			case "USER_EXCHANGED":
				lb_Result.gameObject.SetActive(true);
				lb_Result.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Coupon7");
				break;
			}
		}
	}

	void SendResultPrize(string prizeInfo)
	{
		// GOLD, CASH and HEART map to their own message types. Other keys starting with "I" become
		// item messages and keys starting with "U" become unit messages. Any other key is skipped.
		// The notice check and main info refresh run once after all messages are sent.
		Dictionary<string, int> rewardDic = ParsePrize(prizeInfo);
		LanguageManager language = GameDataManager.Instance.m_LanguageControl;

		foreach(string keyName in rewardDic.Keys)
		{
			switch(keyName)
			{
			case "GOLD":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Gold("System", language.XMLGetText("EVENT_1"),  language.XMLGetText("EVENT_2"), rewardDic[keyName], DateTime.Now, false);
				break;
			case "CASH":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", language.XMLGetText("EVENT_1"),  language.XMLGetText("EVENT_3"), rewardDic[keyName], DateTime.Now, false);
				break;
			case "HEART":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Heart("System", language.XMLGetText("EVENT_1"),  language.XMLGetText("EVENT_4"), rewardDic[keyName], DateTime.Now, false);
				break;
			default:
				if(keyName.StartsWith("I"))
				{
					MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Item("System", language.XMLGetText("EVENT_1"),  language.XMLGetText("EVENT_5"), keyName, rewardDic[keyName], DateTime.Now, false);
				}
				else if(keyName.StartsWith("U"))
				{
					MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Unit("System", language.XMLGetText("EVENT_1"),  language.XMLGetText("EVENT_6"),keyName, rewardDic[keyName], DateTime.Now, false);
				}
				break;
			}
		}


		MonoSingleton<SLDatabase>.Instance.tbNotice.CheckMessage();
		MonoSingleton<SLDatabase>.Instance.SetMainInfo();
	}
	
	
	/// <summary>
	/// Entries are separated by ":" and each is "key,amount". For example, "GOLD,100:HEART,3"
	/// yields GOLD=100 and HEART=3. Empty entries are skipped silently, and entries without a comma
	/// or with an empty half are logged and skipped. A repeated key makes Add throw, and a
	/// non-numeric amount makes int.Parse throw.
	/// </summary>
	Dictionary<string, int> ParsePrize(string prizeInfo)
	{
		Dictionary<string, int> rewardDic = new Dictionary<string, int>();
		string[] infos = prizeInfo.Split(new string[]{":"}, System.StringSplitOptions.None);
		foreach(string info in infos)
		{
			if(info != null && info != string.Empty)
			{
				string[] infoDetail = info.Split(new string[]{","}, System.StringSplitOptions.None);
				if(infoDetail.Length > 1)
				{
					if(infoDetail[0] != null && infoDetail[0] != string.Empty && infoDetail[1] != null && infoDetail[1] != string.Empty)
					{
						rewardDic.Add(infoDetail[0], int.Parse(infoDetail[1]));
					}
					else
					{
						Debug.LogError("Prize Info Error!");
					}
				}
				else
				{
					Debug.LogError("Prize Info Length Error!");
				}

			}
		}
		
		return rewardDic;
	}
}
