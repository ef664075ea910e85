/*
 * Runs a reduced settings panel with only the sound toggles and the password change, inquiry,
 * logout and withdrawal buttons. Start localizes the labels, wires the handlers and loads both
 * sound toggles from PlayerPrefs. Check relabels a toggle and, once the form has opened, stores
 * and applies the sound choice. Logout and withdrawal are handed to the SDK control with this
 * form, and both end by clearing the stored UserID and Password.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class Form_SettingChina : Form_Base
{    
    private MIButton bt_Close;
    private MIButton bt_PasswordChange;
    private MIButton bt_QnA;
    private MIButton bt_Logout;
    private MIButton bt_Secede;

    private UIToggle tg_Bgm;
    private UIToggle tg_EffectSound;
    private UILabel lb_Version;

    /// <summary>
    /// True from Start until FormOpened fires. While it is set, Check only relabels toggles and
    /// does not write to PlayerPrefs.
    /// </summary>
    private bool m_bFirst;

    public void Start()
    {
        StartShowAnimation();
        lb_Version = GetLabel("Bottom/lb_Version");

        GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting1");

        GetLabel("CheckList/tg_EffectSound/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting2");
        GetLabel("CheckList/tg_Bgm/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting3");

        GetLabel("Buttons/bt_PasswordChange/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting17");
        GetLabel("Buttons/bt_QnA/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting9");

        GetLabel("Bottom/lb_VersionName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting11");

        GetLabel("Bottom/bt_Secede/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting12");
        GetLabel("Bottom/bt_Logout/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting13");

        lb_Version.text = "v" + DeviceManager.Instance.GetVersion();
        bt_Close = GetButton("bt_Close");
        bt_QnA = GetButton("Buttons/bt_QnA");
        bt_PasswordChange = GetButton("Buttons/bt_PasswordChange");
        bt_Logout = GetButton("Bottom/bt_Logout");
        bt_Secede = GetButton("Bottom/bt_Secede");

        bt_Close.ButtonClicked += CloseButtonClicked;
        bt_Logout.ButtonClicked += LogoutButtonClicked;
        bt_Secede.ButtonClicked += SecedeButtonClicked;
        bt_QnA.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Report);
            arg.Button.ClickFinish();
        };

        bt_PasswordChange.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
        {
            // Opens the password change form through the current scene control.
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.PasswordChange);
            arg.Button.ClickFinish();
        };

        tg_Bgm = transform.FindChild("CheckList/tg_Bgm").GetComponent<UIToggle>();
        tg_EffectSound = transform.FindChild("CheckList/tg_EffectSound").GetComponent<UIToggle>();

        // Set before the initial values are assigned, so that Check stores nothing for them.
        m_bFirst = true;
        // A stored 0 means on, and an unset key reads as 0, so sound starts enabled.
        tg_Bgm.value = PlayerPrefs.GetInt("BGM").Equals(0);
        tg_EffectSound.value = PlayerPrefs.GetInt("EffectSound").Equals(0);

        FormOpened += (string str, object obj) =>
        {
            m_bFirst = false;
        };
    }
    
    /// <summary>
    /// OK on the confirmation box sends the device GUID to the withdrawal endpoint. Only a
    /// successful result calls GameSecede and releases the OK button.
    /// </summary>
    private void SecedeButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting16"),"NOTICE",true);
        form.Button_OK.ButtonClicked += (ButtonClickEventArgs ar1, object ob1) =>
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("authCode", PlayerPrefs.GetString("DeviceGUID"));
            MINetworkUtil.Instance.WebConnect("/Login/Secede", args, (ResultEventArgs ar, object ob) =>
            {
                if (ar.Result)
                {
                    GameDataManager.Instance.m_SDKControl.GameSecede(this);
                    ar1.Button.ClickFinish();
                }
            }
            );
        };

        arg.Button.ClickFinish();
    }

    /// <summary>
    /// OK resets this user's saved last stage number, empties the stored credentials and quits the
    /// application.
    /// </summary>
    public void ActiveSecedeMessage()
    {
        Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting15"), "NOTICE");

        form.Button_OK.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
        {
            PlayerPrefs.SetInt(GameDataManager.Instance.UserInfo.sUserID + "_LastStageNumber", 0);
            PlayerPrefs.SetString("UserID", string.Empty);
            PlayerPrefs.SetString("Password", string.Empty);
            Application.Quit();
        };
    }

    private void LogoutButtonClicked(ButtonClickEventArgs arg, object obj)
    {

        GameDataManager.Instance.m_SDKControl.GameLogout(this);
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// Destroys the shared controllers and unloads the unit bundle before GameDataManager is
    /// cleared, and empties the stored UserID and Password so that the login scene starts without
    /// them.
    /// </summary>
    public void Logout()
    {
        Destroy(GameDataManager.Instance.m_LanguageControl.gameObject);
        Destroy(GameDataManager.Instance.m_SDKControl.gameObject);
        Destroy(GameDataManager.Instance.m_cSoundControl.gameObject);
        Destroy(GameDataManager.Instance.m_cEffectControl.gameObject);
        if (GameDataManager.Instance.UnitAssetBundle != null)
        {
            GameDataManager.Instance.UnitAssetBundle.Unload(true);
        }
       
        DeviceManager.Instance.GetSDK_IDSuccess = false;
        GameDataManager.Instance.m_bFirstConnect = false;
        GameDataManager.ClearInstance();
        Form_Attendance.m_bFirstOpen = false;

        PlayerPrefs.SetString("UserID", string.Empty);
        PlayerPrefs.SetString("Password", string.Empty);
        gFunction.ChangeScene(global::Loading.LoadScene.LOGIN);
    }

    /// <summary>
    /// Only the two sound toggles are persisted. Any other toggle name gets its label updated, and
    /// nothing is sent to the server.
    /// </summary>
    public void Check(UIToggle toggle)
    {
        if (toggle.name.Equals("tg_Kakao") && KakaoLocalUser.Instance.messageBlocked)
        {
            if (toggle.value)
            {
                toggle.value = false;
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting14"), "NOTICE");
            }
            else
            {
                toggle.transform.FindChild("Label").GetComponent<UILabel>().text = "OFF";
            }
            return;
        }
        if (toggle.value)
        {
            toggle.transform.FindChild("Label").GetComponent<UILabel>().text = "ON";
        }
        else
        {
            toggle.transform.FindChild("Label").GetComponent<UILabel>().text = "OFF";
        }
        if (!m_bFirst)
        {
            string sCommend = string.Empty;
            switch (toggle.name)
            {
                case "tg_Bgm":
                    // On stores 0 and off stores -1. A nonzero value mutes, so switching off leads
                    // to MuteBGM(true).
                    PlayerPrefs.SetInt("BGM", toggle.value.CompareTo(true));
                    GameDataManager.Instance.m_cSoundControl.MuteBGM(!PlayerPrefs.GetInt("BGM").Equals(0));
                    break;
                case "tg_EffectSound":
                    PlayerPrefs.SetInt("EffectSound", toggle.value.CompareTo(true));
                    GameDataManager.Instance.m_cSoundControl.MuteEffectSound(!PlayerPrefs.GetInt("EffectSound").Equals(0));
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Always closes the form. Once it is closed, the main form's info button state is reset from
    /// SETTING to NONE.
    /// </summary>
    public override void Close()
    {
        FormClosed += (string str, object obj) =>
        {
            LobbySceneControl lobbyscene = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            if (lobbyscene.MainFormInstance.m_NowInfoButtonState == Form_Main.InfoButtonState.SETTING)
            {
                lobbyscene.MainFormInstance.m_NowInfoButtonState = Form_Main.InfoButtonState.NONE;
            }
        };
        base.Close();
    }
}
