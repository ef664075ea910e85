/// <summary>
/// Wires up a gift shop form: the close button closes it, and each item's child button requests
/// user info from the server and, only when the request succeeds, opens a gift info form filled
/// from the returned JSON.
/// </summary>
public class Form_GiftShop : Form_Base {
    private MIButton bt_Close;
    public System.Collections.Generic.List<UnityEngine.GameObject> m_items = new System.Collections.Generic.List<UnityEngine.GameObject> ();

    // Constructor
    public Form_GiftShop ()
    {
    }

    // Methods
    public void Start ()
    {
        bt_Close = GetButton ("CloseButton");
        bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>(OnClose);
        // Handlers are attached once, here, so m_items must be filled before Start runs; items
        // added later get no click handler.
        m_items.ForEach (delegate(UnityEngine.GameObject rhs)
        {
            rhs.GetComponentInChildren<MIButton>().ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj)
            {
                MINetworkUtil.Instance.WebConnect ("/Login/GetUserInfo", null, delegate(PritaDor.ResultEventArgs ar, object ob)
                {
                    if (ar.Result)
                    {
                        Form_GiftInfo form_GiftInfo = (Form_GiftInfo) GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.GiftInfo, false, true);
                        form_GiftInfo.Init ((JSONObject) ob, ProfileButton.ProfileState.USER);
                    }
                }, true, string.Empty, null, false);
                // This runs right after the request is sent, not in its callback, so the button is
                // released before the reply arrives.
                arg.Button.ClickFinish ();
            };
        });
    }

    public void Init (JSONObject json, ProfileButton.ProfileState state)
    {

    }

    private void OnClose (PritaDor.ButtonClickEventArgs arg, object obj)
    {
        Close ();
        arg.Button.ClickFinish ();
    }
}
