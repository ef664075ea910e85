/*
 * Lets the player set a new password. The sign button checks that both fields are filled and
 * match, then sends the saved old password and the new one to the server. On success it saves the
 * returned password locally and closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Form_PasswordChange : Form_Base {
    
    private MIButton bt_Close;
    private MIButton bt_Sign;
    private UIInput Input_PW;
    private UIInput Input_RPW;

    public void Start()
    {
        StartShowAnimation(false, 0.6f, 0, UITweener.Method.BounceIn);

        this.gameObject.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.Automatic;

        Input_PW = transform.FindChild("Input_PW").GetComponent<UIInput>();
        Input_RPW = transform.FindChild("Input_RPW").GetComponent<UIInput>();

        bt_Close = GetButton("bt_Close");
        bt_Sign = GetButton("bt_Sign");

        bt_Close.ButtonClicked += CloseButtonClicked;
        bt_Sign.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj)
        {

            // The checks run in order, so only the first problem found is reported: empty
            // password, then empty repeat, then mismatch.
            if (string.IsNullOrEmpty(Input_PW.value))
            {
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login2"), "Notice");
            }
            else if (string.IsNullOrEmpty(Input_RPW.value))
            {
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login3"), "Notice");
            }
            else if (Input_RPW.value != Input_PW.value)
            {
                MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Login4"), "Notice");
            }
            else
            {
                Dictionary<string, string> arg2 = new Dictionary<string, string>();
                // The old password is whatever was last saved under the "Password" key, which the
                // success callback below overwrites.
                arg2.Add("oldPassword", PlayerPrefs.GetString("Password"));
                arg2.Add("newPassword", Input_PW.value);

                MINetworkUtil.Instance.WebConnect("/Login/ChangePassword", arg2, delegate(PritaDor.ResultEventArgs ar, object ob)
                {
                    if (ar.Result)
                    {
                        JSONObject json = (JSONObject)ob;

                        PlayerPrefs.SetString("Password", json.GetField("NewPassword").str);

                        Close();
                    }
                });
            }

            // The click is finished in every branch right after the message is shown or the
            // request is sent, without waiting for the server reply.
            arg.Button.ClickFinish();
        };

    }
}
