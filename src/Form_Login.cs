/*
 * Runs the login form. Start looks up its buttons, inputs and auto sign-up result panel, wires
 * each button to the current scene control, and fills the ID and password fields from PlayerPrefs.
 * Manual and automatic login both go through LoginSceneControl.Login, each with a different
 * LoginType. ActiveAutoResult reveals a panel with the given ID and password and a button that
 * continues to the lobby.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
public class Form_Login : Form_Base
{
    public Form_Login() { }

    private MIButton bt_Login;
    private MIButton bt_Sign;
    private MIButton bt_AutoSign;
    private MIButton bt_AutoSignResult;
    private UIInput Input_ID;
    private UIInput Input_PW;
    private GameObject m_gAutoSignResult;
    private UILabel lb_ResultID;
    private UILabel lb_ResultPW;

    public void Start()
    {
        StartShowAnimation(false);
        this.gameObject.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.Automatic;
        bt_Login = this.GetButton("bt_Login");
        bt_Sign = this.GetButton("bt_Sign");
        bt_AutoSign = this.GetButton("bt_AutoSign");
        bt_AutoSignResult = this.GetButton("AutoSignResult/bt_Login");
        Input_ID = transform.FindChild("Input_ID").GetComponent<UIInput>();
        Input_PW = transform.FindChild("Input_PW").GetComponent<UIInput>();
        lb_ResultID = this.GetLabel("AutoSignResult/lb_ID");
        lb_ResultPW = this.GetLabel("AutoSignResult/lb_PW");
        m_gAutoSignResult = this.GetGameObject("AutoSignResult");
       
        // The ID is checked before the password, so one click shows at most one message, and Login
        // runs only when both fields are non-empty. ClickFinish runs on every path.
        bt_Login.ButtonClicked += (arg, obj) =>
        {
            if (string.IsNullOrEmpty(Input_ID.value))
            {
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login1"), "Notice", false);
            }
            else if (string.IsNullOrEmpty(Input_PW.value))
            {
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login2"), "Notice", false);
            }
            else
            {
                (GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl).Login(Input_ID.value, Input_PW.value, LoginSceneControl.LoginType.LOGIN);
            }

            arg.Button.ClickFinish();
        };

        bt_Sign.ButtonClicked += (arg, obj) =>
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.SignUp);
            arg.Button.ClickFinish();
        };

        bt_AutoSign.ButtonClicked += (arg, obj) =>
        {
            (GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl).Login(string.Empty, string.Empty, LoginSceneControl.LoginType.AUTO);
            arg.Button.ClickFinish();
        };

        bt_AutoSignResult.ButtonClicked += (arg, obj) =>
        {
            var Login = GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl;
            // The result panel's button is the path to the lobby once ActiveAutoResult has shown
            // the panel.
            Login.GoLobby();
            arg.Button.ClickFinish();
        };

        // PlayerPrefs.GetString returns an empty string for a missing key, so the fields keep
        // their current values when nothing has been saved.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("UserID")))
        {
            Input_ID.value = PlayerPrefs.GetString("UserID");
        }
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("Password")))
        {
            Input_PW.value = PlayerPrefs.GetString("Password");
        }
    }

    public void ActiveAutoResult(string id, string pw)
    {
        m_gAutoSignResult.SetActive(true);
        // Each label puts a fixed caption in front of the value passed in.
        lb_ResultID.text = "账号 : " + id;
        lb_ResultPW.text = "密码 : " + pw;
    }
}
