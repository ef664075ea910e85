/*
 * Shows a gift detail popup. Start binds the close, send and wish buttons and looks up the box
 * sprite and two point labels. Send loads user info and opens the simple friend form set up for
 * the USER state.
 */
using UnityEngine;
using PritaDor;


public class Form_GiftInfo : Form_Base
{
    private MIButton bt_Close;
    private MIButton bt_Send;
    private MIButton bt_Wish;

    private UISprite sp_Image;

    private UILabel lb_CommunityPoint;
    private UILabel lb_RelationshipPoint;

	public Form_GiftInfo() {}

    /// <summary>
    /// Start is the only place the button handlers are attached, so the buttons do nothing until it
    /// has run.
    /// </summary>
    public void Start()
    {
        bt_Close = GetButton("CloseButton");
        bt_Close.ButtonClicked += OnClose;
        bt_Send = GetButton("Send");
        bt_Send.ButtonClicked += OnSend;
        bt_Wish = GetButton("Wish");
        bt_Wish.ButtonClicked += OnWish;

        sp_Image = GetSprite("sp_Box");
        lb_CommunityPoint = GetLabel("Infomation/CommunityPoint/Label");
        lb_RelationshipPoint = GetLabel("Infomation/RelationshipPoint/Label");

    }

    public void Init(JSONObject json, ProfileButton.ProfileState state)
    {
    }

    void OnSend(ButtonClickEventArgs arg, object obj)
    {
        // The form opens only on a successful response, but the button is released right away.
        MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null, delegate(ResultEventArgs ar, object ob) {
            if (ar.Result) {
                JSONObject json = (JSONObject)ob;
                Form_SimpleFriend form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.SimpleFriend, false, true) as Form_SimpleFriend;
                form.Init(json, ProfileButton.ProfileState.USER);
            }
        }, true);
        arg.Button.ClickFinish();
    }

    void OnWish(ButtonClickEventArgs arg, object obj)
    {
        // Wish only releases the button.
        arg.Button.ClickFinish();
    }

    void OnClose(ButtonClickEventArgs arg, object obj)
    {
        Close();
        arg.Button.ClickFinish();
    }
}
