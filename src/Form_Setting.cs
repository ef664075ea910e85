/*
 * Runs the settings panel. Start localizes the labels, finds the buttons and toggles by child
 * path, wires the click handlers and loads toggle states from PlayerPrefs and the user's account
 * info. Check receives toggle changes: it relabels the toggle and, once the form has opened,
 * stores the sound choices locally and sends account options to the server. Logout and withdrawal
 * are handed to the SDK control with this form. The public Logout and ActiveSecedeMessage end
 * those flows by loading the login scene or quitting.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class Form_Setting : Form_Base
{
    
    private MIButton bt_Close;
    private MIButton bt_Dev;
    private MIButton bt_Coupon;
    private MIButton bt_Cafe;
    private MIButton bt_QnA;
    private MIButton bt_Logout;
    private MIButton bt_Secede;
    private MIButton bt_Devclose;

    private UIToggle tg_Bgm;
    private UIToggle tg_EffectSound;
    private UIToggle tg_Push;
    private UIToggle tg_Kakao;
    private UIToggle tg_Profile;

    private UILabel lb_KakaoInfo;
    private UILabel lb_Version;

    private GameObject m_gDev;
    private TweenPosition m_tpMove;

    /// <summary>
    /// True from Start until FormOpened fires. While it is set, Check only updates the ON/OFF
    /// labels, so the values loaded in Start are not written back to PlayerPrefs or sent to the
    /// server.
    /// </summary>
    private bool m_bFirst;

    public void Start()
    {
        StartShowAnimation();

        m_gDev = transform.FindChild("Dev").gameObject;
        SetSubPanelDepth(m_gDev, 200);
        lb_KakaoInfo = GetLabel("Bottom/lb_KakaoInfo");
        lb_Version = GetLabel("Bottom/lb_Version");

        GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting1");

        GetLabel("CheckList/tg_EffectSound/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting2");
        GetLabel("CheckList/tg_Bgm/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting3");
        GetLabel("CheckList/tg_Push/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting4");
        GetLabel("CheckList/tg_Kakao/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting5");
        GetLabel("CheckList/tg_Profile/lb_Name").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting6");

        GetLabel("Buttons/bt_Dev/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting7");
        GetLabel("Buttons/bt_Cafe/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting8");
        GetLabel("Buttons/bt_QnA/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting9");

        GetLabel("Bottom/lb_KakaoInfoName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting10");
        GetLabel("Bottom/lb_VersionName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting11");

        GetLabel("Bottom/bt_Secede/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting12");
        GetLabel("Bottom/bt_Logout/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting13");

        lb_KakaoInfo.text = KakaoLocalUser.Instance.userId;
        lb_Version.text = "v" + DeviceManager.Instance.GetVersion();
        bt_Close = GetButton("bt_Close");
        bt_QnA = GetButton("Buttons/bt_QnA");
        bt_Cafe = GetButton("Buttons/bt_Cafe");
        bt_Logout = GetButton("Bottom/bt_Logout");
        bt_Secede = GetButton("Bottom/bt_Secede");
        bt_Dev = GetButton("Buttons/bt_Dev");
        // The Dev panel object is itself registered as a button, so clicking it while it is shown
        // runs DevButtonClicked, which hides it.
        bt_Devclose = GetButton("Dev");
        m_tpMove = m_gDev.transform.FindChild("Move").GetComponent<TweenPosition>();

        bt_Close.ButtonClicked += CloseButtonClicked;
        bt_Logout.ButtonClicked += LogoutButtonClicked;
        bt_Secede.ButtonClicked += SecedeButtonClicked;
        bt_Dev.ButtonClicked += DevButtonClicked;
        bt_Devclose.ButtonClicked += DevButtonClicked;
        bt_QnA.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Report);
            arg.Button.ClickFinish();
        };
        bt_Cafe.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
        {
            // Opens an external community page in the system browser, then releases the button.
            string url = "http://cafe.naver.com/examplecafe";
            Application.OpenURL(url);
            arg.Button.ClickFinish();
        };

        tg_Bgm = transform.FindChild("CheckList/tg_Bgm").GetComponent<UIToggle>();
        tg_Push = transform.FindChild("CheckList/tg_Push").GetComponent<UIToggle>();
        tg_Kakao = transform.FindChild("CheckList/tg_Kakao").GetComponent<UIToggle>();
        tg_Profile = transform.FindChild("CheckList/tg_Profile").GetComponent<UIToggle>();
        tg_EffectSound = transform.FindChild("CheckList/tg_EffectSound").GetComponent<UIToggle>();

        // Set before the toggle values below, so that if Check runs for these assignments it does
        // not save or send them.
        m_bFirst = true;
        // A stored 0 means on, and an unset key reads as 0, so sound starts enabled. Check writes
        // 0 for on and -1 for off.
        tg_Bgm.value = PlayerPrefs.GetInt("BGM").Equals(0);
        tg_EffectSound.value = PlayerPrefs.GetInt("EffectSound").Equals(0);

        // Kakao messages show as on only if the account allows them and the Kakao user has not
        // blocked messages.
        tg_Kakao.value = GameDataManager.Instance.UserInfo.bAllowKakaoMessage && KakaoLocalUser.Instance.messageBlocked == false;
        tg_Push.value = GameDataManager.Instance.UserInfo.bAllowPush;
        tg_Profile.value = GameDataManager.Instance.UserInfo.bExposeURL;

        // After this fires, toggle changes handled by Check are persisted.
        FormOpened += (string str, object obj) =>
        {
            m_bFirst = false;
        };
    }

    /// <summary>
    /// Toggles the developer panel. On opening, the Move tween is rewound and re-enabled so that
    /// its slide plays from the start every time.
    /// </summary>
    private void DevButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        if (!m_gDev.activeSelf)
        {
            m_gDev.SetActive(true);
            m_tpMove.ResetToBeginning();
            m_tpMove.enabled = true;
        }
        else
        {
            m_gDev.SetActive(false);
        }
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// Only the OK button of the confirmation box starts withdrawal. The request carries the stored
    /// device GUID as authCode, and only a successful result passes control to the SDK's
    /// GameSecede. The settings button is released at once, while the OK button is released only on
    /// success.
    /// </summary>
    private void SecedeButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting16"), "NOTICE", true);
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
    /// Shows the final withdrawal notice. Its OK resets this user's saved last stage number to 0
    /// and quits the application.
    /// </summary>
    public void ActiveSecedeMessage()
    {
        Form_MessageBox form = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting15"), "NOTICE");

        form.Button_OK.ButtonClicked += (ButtonClickEventArgs arg, object obj) =>
        {
            PlayerPrefs.SetInt(GameDataManager.Instance.UserInfo.sUserID + "_LastStageNumber", 0);
            Application.Quit();
            arg.Button.ClickFinish();
        };
    }

    private void LogoutButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        GameDataManager.Instance.m_SDKControl.GameLogout(this);
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// Tears the session down. It destroys the language, SDK, sound and effect controller objects,
    /// unloads the unit asset bundle together with its loaded assets, resets the connection and
    /// attendance flags, clears GameDataManager and loads the login scene. The controllers are
    /// reached through GameDataManager.Instance, so they are destroyed before ClearInstance runs.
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
        gFunction.ChangeScene(global::Loading.LoadScene.LOGIN);
    }

    /// <summary>
    /// When the Kakao user has blocked messages, turning the Kakao toggle on is reverted to off and
    /// a notice is shown. The method then returns without saving or sending anything.
    /// </summary>
    public void Check(UIToggle toggle)
    {
        if (toggle.name.Equals("tg_Kakao") && KakaoLocalUser.Instance.messageBlocked)
        {
            if (toggle.value)
            {
                toggle.value = false;
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Setting14"),"NOTICE");
            }
            else
            {
                toggle.transform.FindChild("Label").GetComponent<UILabel>().text = "OFF";
            }
            return;
        }
        // Labels are updated even during initialization, so the toggles show the loaded state.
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
                    // CompareTo(true) gives 0 for true and -1 for false. Reading the value back,
                    // anything nonzero mutes: switching the toggle off stores -1, so MuteBGM(true)
                    // is called.
                    PlayerPrefs.SetInt("BGM", toggle.value.CompareTo(true));
                    GameDataManager.Instance.m_cSoundControl.MuteBGM(!PlayerPrefs.GetInt("BGM").Equals(0));
                    break;
                case "tg_EffectSound":
                    PlayerPrefs.SetInt("EffectSound", toggle.value.CompareTo(true));
                    GameDataManager.Instance.m_cSoundControl.MuteEffectSound(!PlayerPrefs.GetInt("EffectSound").Equals(0));
                    break;
                // Account options are not stored locally; these cases only choose the field name
                // for the server request below.
                case "tg_Push":
                    sCommend = "bAllowPush";
                    break;
                case "tg_Kakao":
                    sCommend = "bAllowKakaoMessage";
                    break;
                case "tg_Profile":
                    sCommend = "bExposeURL";
                    break;
                default:
                    break;
            }

            // Sends the field name and the value as "True" or "False". With a null callback, the
            // server's result is not handled here.
            if (sCommend != string.Empty)
            {
                Dictionary<string, string> args = new Dictionary<string, string>();
                args.Add("article", sCommend);
                args.Add("value", toggle.value.ToString());
                MINetworkUtil.Instance.WebConnect("/Login/SetUserInfo", args, null);
            }
        }
    }

    /// <summary>
    /// While the developer panel is open, closing only hides the panel and the form stays.
    /// Otherwise a FormClosed handler is added before base.Close, so that after closing the main
    /// form's info button state goes from SETTING back to NONE; any other state is left as it is.
    /// </summary>
    public override void Close()
    {
        if (m_gDev.activeSelf)
        {
            m_gDev.SetActive(false);
        }
        else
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
}
