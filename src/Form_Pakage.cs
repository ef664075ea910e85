/*
 * Package purchase popup: each of three buttons sends its own fixed product id to
 * DeviceManager.PurchaseItem. Closing depends on m_bBuy, and a confirmation message box is shown
 * when nothing was bought.
 */
using UnityEngine;
using PritaDor;

public class Form_Pakage : Form_Base
{
    MIButton bt_Close;
    MIButton bt_Buy_0;
    MIButton bt_Buy_1;
    MIButton bt_Buy_2;

    /// <summary>
    /// 购买完成
    /// </summary>
    public bool m_bBuy;
    public void Start()
    {
        UIPanel tmp = gameObject.GetComponent<UIPanel>();
        // Depth 250 keeps the popup above its modal background at 249.
        tmp.depth = 250;
        tmp.sortingOrder = 250;

        tmp = gModalBox.GetComponent<UIPanel>();
        tmp.depth = 249;
        tmp.sortingOrder = 249;



        StartShowAnimation(false, 0.6f);


        bt_Close = GetButton("bt_Close");


        bt_Buy_0 = GetButton("bt_Buy_0");
        bt_Buy_1 = GetButton("bt_Buy_1");
        bt_Buy_2 = GetButton("bt_Buy_2");

        bt_Buy_0.ButtonClicked += (arg, obj) =>
        {
            DeviceManager.Instance.PurchaseItem("pangtasy_package_1");

            arg.Button.ClickFinish();
        };
        bt_Buy_1.ButtonClicked += (arg, obj) =>
        {
            DeviceManager.Instance.PurchaseItem("pangtasy_package_2");
            arg.Button.ClickFinish();
        };
        bt_Buy_2.ButtonClicked += (arg, obj) =>
        {
            DeviceManager.Instance.PurchaseItem("pangtasy_package_3");
            arg.Button.ClickFinish();
        };




        bt_Close.ButtonClicked += CloseButtonClicked;
    }

    public override void Close()
    {
        if (m_bBuy)
        {
            base.Close();
        }
        else
        {
            Form_MessageBox tmp = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Pakage1"), "Notice", true);

            // The form closes only when OK is pressed. base.Close is called directly, because
            // calling Close here would show the message box again while m_bBuy is false.
            tmp.Button_OK.ButtonClicked += (arg, obj) =>
                                               {
                                                   base.Close();
                                                   arg.Button.ClickFinish();
                                               };
        }
    }
}
