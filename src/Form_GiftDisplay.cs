/*
 * Lays out a gift grid. Init binds the close and gift-shop buttons, then instantiates a fixed 15
 * item cells under the scroll view. Because that count is above zero, the gift-shop button and
 * message are hidden. The gift-shop button loads user info and opens the gift shop form with it.
 */
using UnityEngine;
using PritaDor;

public class Form_GiftDisplay : Form_Base
{
    public GameObject m_Grid_Item;
    public GameObject m_Grid_Divider;

    private Transform tf_ScrollView;

    private MIButton bt_Close;
    private MIButton bt_GiftShop;

    private UILabel lb_message;

    public Form_GiftDisplay() {}

    public void Init(JSONObject json, ProfileButton.ProfileState state) {
        bt_Close = GetButton("CloseButton");
        bt_Close.ButtonClicked += OnClose;
        bt_GiftShop = GetButton("Background/GiftShopButton");
        bt_GiftShop.ButtonClicked += OnGiftShop;

        lb_message = GetLabel("Background/Message");

        tf_ScrollView = GetGameObject("Background/ScrollView").transform;
        SetSubPanelDepth(tf_ScrollView.gameObject, 1);

        // The count is fixed at 15, so the else branch below does not run.
        int __Count_Gift = 15;


        if (0 < __Count_Gift)
        {
            bt_GiftShop.gameObject.SetActive(false);
            lb_message.gameObject.SetActive(false);
        } else {
            bt_GiftShop.gameObject.SetActive(true);
            lb_message.gameObject.SetActive(true);
        }

        for (int i = 0; i < __Count_Gift; ++i)
        {
            Transform grid = ((GameObject)Instantiate(m_Grid_Item)).transform;
            grid.parent = tf_ScrollView;
            grid.localScale = Vector3.one;
            // Cells sit in three columns 130 apart and rows 200 apart, with x at -130, 0 or 130
            // and y starting at 230. For i = 4, x is 0 and y is 30.
            grid.localPosition = new Vector3(130 * (i % 3) -130, 230 - Mathf.FloorToInt(i / 3) * 200, 0);
        }
    }

    void OnClose(ButtonClickEventArgs arg, object obj)
    {
        Close();
        arg.Button.ClickFinish();
    }


    void OnGiftShop(ButtonClickEventArgs arg, object obj)
    {
        MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null, delegate(ResultEventArgs ar, object ob) {
            if (ar.Result) {
                JSONObject json = (JSONObject)ob;
                Form_GiftShop form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.GiftShop, false, true) as Form_GiftShop;
                form.Init(json, ProfileButton.ProfileState.USER);
            }
        }, true);
        // ClickFinish runs right after the request is sent, before the response arrives.
        arg.Button.ClickFinish();
    }
}
