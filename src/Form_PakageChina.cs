/*
 * Offer screen for two special packages. Start localizes the texts, wires each buy button to
 * DeviceManager.SpecialItemPurchaseItem plus a click report, and then calls CheckPakageState.
 * CheckPakageState hides each package already bought, judged by a non-empty purchase date in
 * UserInfo. When both are bought, it updates the main form's package button and closes this form.
 */
using PritaDor;
using UnityEngine;

public class Form_PakageChina : Form_Base
{
    MIButton bt_Close;

    MIButton bt_Pakage0;
    MIButton bt_Pakage1;

    GameObject m_gPakage0;
    GameObject m_gPakage1;

    public void Start()
    {
        StartShowAnimation(false, 0.6f);
        GetLabel("Title/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_PakageChina1");
        GetLabel("lb_Desc").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_PakageChina2");
        GetLabel("Pakage1/Items/Item0/lb_Item").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_PakageChina3");
        // The number is appended to the localized text, so the two ribbons read that text followed
        // by 1 and by 2.
        GetLabel("Pakage0/Ribbon/lb_Ribbon").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Main6") + 1;
        GetLabel("Pakage1/Ribbon/lb_Ribbon").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Main6") + 2;
        m_gPakage0 = GetGameObject("Pakage0");
        m_gPakage1 = GetGameObject("Pakage1");
        bt_Close = GetButton("bt_Close");

        bt_Pakage0 = GetButton("Pakage0/bt_Buy");
        bt_Pakage1 = GetButton("Pakage1/bt_Buy");

        bt_Close.ButtonClicked += CloseButtonClicked;

        bt_Pakage0.ButtonClicked += (arg, obj) =>
                                        {
                                            DeviceManager.Instance.SpecialItemPurchaseItem("P1");
                                            // Reports the click under MenuPakage with package
                                            // number 1; the second button reports 2.
                                            gFunction.UMEventReport(gConstant.UMEventType.CLICK_BUY, "MenuPakage", 1);
                                            arg.Button.ClickFinish();
                                        };

        bt_Pakage1.ButtonClicked += (arg, obj) =>
                                        {
                                            DeviceManager.Instance.SpecialItemPurchaseItem("P2");
                                            gFunction.UMEventReport(gConstant.UMEventType.CLICK_BUY, "MenuPakage", 2);
                                            arg.Button.ClickFinish();
                                        };

        CheckPakageState();
    }

    public void CheckPakageState()
    {
        // A null or empty dtBuyPackage1 means package 1 is still offered, and any other value
        // hides it. dtBuyPackage2 works the same way for package 2.
        if(string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage1) == false)
        {
            m_gPakage0.SetActive(false);
        }
        if (string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage2) == false)
        {
            m_gPakage1.SetActive(false);
        }

        // With both bought the form has nothing left to offer, so the lobby main form rechecks its
        // package button and this form closes, even when this runs from Start.
        if (string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage1) == false &&
            string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.dtBuyPackage2) == false)
        {
            (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance.CheckPakageButton();
            Close();
        }
    }
}
