/*
 * Shows a user report dialog: five radio toggles choose a report type, a text input holds the
 * message, and Send posts both to the server. Start fills the localized texts, caches the input
 * and toggles, and attaches the button handlers, so SendButtonClicked and SetDefaultInput depend
 * on it having run. A toggle's position in the list is its type number and also its child object
 * name, which SetDefaultInput uses to pick the default text.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class Form_Report : Form_Base
{

    private MIButton bt_Close;   // 닫기버튼
    private MIButton bt_Send;    // 신고버튼
    List<UIToggle> m_ReportTypeCheckList;
    UIInput m_Input;
    public void Start()
    {
        StartShowAnimation(false, 0.6f, 0.0f, UITweener.Method.BounceIn);
        bt_Close = GetButton("bt_Close");
        bt_Send  = GetButton("bt_Send");
        GetLabel("bt_Close/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonCancel1");
        GetLabel("bt_Send/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk1");

        GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report8");
        GetLabel("RadioButtons/0/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report9");
        GetLabel("RadioButtons/1/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report10");
        GetLabel("RadioButtons/2/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report11");
        GetLabel("RadioButtons/3/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report12");
        GetLabel("RadioButtons/4/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report13");
        GetLabel("RadioButtons/sp_Title/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report14");
        GetLabel("Report/sp_Title/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report7");
        GetLabel("Report/Input/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report7");
        // Before any toggle is chosen, the input starts with the same text key that type "4" uses.
        transform.FindChild("Report/Input").GetComponent<UIInput>().value = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report7");

        m_Input = transform.FindChild("Report/Input").GetComponent<UIInput>();
        m_ReportTypeCheckList = new List<UIToggle>();
        Transform typeParent = transform.FindChild("RadioButtons");
        // Requires children named "0" to "4", so list index i holds the toggle named i.
        for (int i = 0; i < 5; i++)
            m_ReportTypeCheckList.Add(typeParent.FindChild(i.ToString()).GetComponent<UIToggle>()); 

        bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CloseButtonClicked);
        bt_Send.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.SendButtonClicked);

    }
    /// <summary>
    /// Returns the index of the first toggle that is on, or -1 when none is.
    /// </summary>
    int GetChoiceType()
    {
        for (int i = 0; i < m_ReportTypeCheckList.Count; i++)
        {
            if (m_ReportTypeCheckList[i].value)
                return i;
        }
        return -1;
    }
    static Dictionary<string, int> talkType = new Dictionary<string, int>
                                             {
                                                 {"chatting", 0},
                                                 {"caral", 1},
                                                 {"event", 2},
                                                 {"play", 3},
                                                 {"etc", 4},
                                          };

    void SendButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        int choiceType = GetChoiceType();

        // No type is chosen: show a notice and send nothing.
        if (choiceType == -1)
        {
            MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report1"), "NOTICE", false, 0, string.Empty, false);
        }
        else
        {
            Dictionary<string, string> sendData = new Dictionary<string, string>();
            sendData.Add("type", choiceType.ToString());
            // type is the index as text and title is that toggle's shown label, e.g. the second
            // toggle sends type "1".
            sendData.Add("title", m_ReportTypeCheckList[choiceType].transform.FindChild("Label").GetComponent<UILabel>().text);
            // content is the input's label text, which SetDefaultInput also writes, so an
            // unchanged input sends the default text.
            sendData.Add("content", m_Input.label.text);

            MINetworkUtil.Instance.WebConnect("/Message/SendUserReport", sendData, new MIEventHandler<ResultEventArgs>(delegate(ResultEventArgs ar, object ob)
            {
                // Only a successful result shows a notice and closes the form; a failed result
                // does nothing here.
                if (ar.Result)
                {
                    MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report2"), "NOTICE", false, 0, string.Empty, false);
                    Close();
                }
            }), true, string.Empty, null, false);
        }

        // The button is released at once on both paths, before any network reply arrives.
        arg.Button.ClickFinish();
    }

    /// <summary>
    /// 라디오버튼 값이 true일 때 선택한 신고 유형의 기본 문구를 입력창에 넣어줌.
    /// </summary>
    public void SetDefaultInput(UIToggle toggle)
    {
        // Acts only when the toggle turns on, so switching a toggle off leaves the input text as
        // it is.
        if (toggle.value)
        {
            // The object names match the list indices, so each type number gets its own default
            // text key.
            switch (toggle.gameObject.name)
            {
                case "0": // 채팅
                    m_Input.label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report3");
                    break;
                case "1": // 카라
                    m_Input.label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report4");
                    break;
                case "2": // 이벤트
                    m_Input.label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report5");
                    break;
                case "3": // 플레이
                    m_Input.label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report6");
                    break;
                case "4": // 기타
                    m_Input.label.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Report7");
                    break;
            }
        }
    }

}
