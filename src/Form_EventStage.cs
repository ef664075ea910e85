/*
 * Shows an event-stage entry popup. On Start it layers its panel over a modal backdrop, spawns a
 * unit model, fills up to three drop-item slots with tap-to-toggle descriptions, and wires the
 * start button. Pressing start first checks for inventory room. It then either spends a daily
 * ticket or, once tickets are gone, asks to pay one unit of cash. StartEventStage sends the
 * request, copies the returned play id, ticket count and stage settings into GameDataManager, sets
 * the event flag and switches to the game scene.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class Form_EventStage : Form_Base {

    private MIButton bt_Close;
    private MIButton bt_Start;
    private GameObject m_gGetItemInfo;
    private UILabel lb_GetItemname;
    private UILabel lb_GetItemInfo;

    public Form_EventStage() { }

    public void Start() {
        this.StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);

        // The form panel gets 900 and the modal backdrop 890 for both depth and sorting order,
        // which keeps the backdrop one band beneath this popup.
        var pl = this.gameObject.GetComponent<UIPanel>();
        pl.depth = 900;
        pl.sortingOrder = 900;

        pl = gModalBox.GetComponent<UIPanel>();
        pl.depth = 890;
        pl.sortingOrder = 890;

        SetSubPanelDepth(GetGameObject("SubPanel"), 2);

        m_gGetItemInfo = GetGameObject("GetItemInfo");
        SetSubPanelDepth(m_gGetItemInfo, 50);

        bt_Close = GetButton("bt_Close");
        bt_Start = GetButton("SubPanel/bt_Start");
        lb_GetItemInfo = GetLabel("GetItemInfo/lb_Info");
        lb_GetItemname = GetLabel("GetItemInfo/lb_Name");

        // The caption is built from the remaining daily entry count, read once when the form
        // starts.
        bt_Start.Label.text = "일일 입장 남은 횟수 : " + GameDataManager.Instance.EVENT_MAGPIE_COUNT;

        bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(CloseButtonClicked);
        // Inventory room is checked before either the ticket path or the cash path. ClickFinish
        // runs on every path, including a failed check, so the button is released even when
        // nothing starts.
        bt_Start.ButtonClicked += delegate (ButtonClickEventArgs arg, object obj) {
            if (gFunction.CheckInvenOverflow()) {
                if (GameDataManager.Instance.EVENT_MAGPIE_COUNT > 0)
                {
                    StartEventStage();
                }
                else
                {
                    // With zero tickets left, entry goes through a confirmation box. Only its OK
                    // handler checks for 1 CASH and then starts with useCash true, so dismissing
                    // the box starts nothing.
                    Form_MessageBox Msg = MIPopup.Show_MessageBox("일일 입장 횟수를 초과하였습니다.\r\n수정을 소비하여 입장하시겠습니까?", "Notice", true, 1, "CASH", false);
                    Msg.Button_OK.ButtonClicked += delegate (ButtonClickEventArgs ar, object ob) {
                        if (gFunction.CheckMoneyPakage("CASH", 1, true))
                        {
                            StartEventStage(true);
                        }
                    };
                }
            }
            arg.Button.ClickFinish();
        };


        // The model is parented under the form at scale 18 and its BaseUnit is disabled, so that
        // script's Update does not run. m_bLobby is set before disabling.
        Transform tf = ((GameObject)Instantiate(gFunction.LoadUnitAnimation("US000001"))).transform;
        this.SetAnimationDepth(tf.gameObject, 1);
        tf.parent = this.gameObject.transform;
        tf.localScale = new Vector3(18f, 18f, 18f);
        tf.localPosition = new Vector3(20f, -400.0f, 0f);
        tf.localEulerAngles = new Vector3(0f, 0f, 0f);
        BaseUnit bu = tf.GetComponent<BaseUnit>();
        bu.m_bLobby = true;
        bu.enabled = false;

        // There are three fixed slots. A slot whose index is past the end of DropItems is hidden
        // and skipped, so two drop items leave GetItem_2 inactive.
        for (int i = 0; i < 3; ++i) {
            UISprite sp = GetSprite("SubPanel/GetItems/GetItem_" + i + "/sp_Item");
            if (GameDataManager.Instance.EventStageInfo.DropItems.Count > i) {
                sp.spriteName = GameDataManager.Instance.EventStageInfo.DropItems[i];
            }
            else {
                sp.transform.parent.gameObject.SetActive(false);
                continue;
            }

            // item is declared inside the loop, so each slot's press handler keeps its own item.
            // The handler toggles the one shared info popup and fills and moves it to the pressed
            // slot only when it becomes visible.
            gStruct.BaseItemInfo item = GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == GameDataManager.Instance.EventStageInfo.DropItems[i]);
            sp.transform.parent.GetComponent<MIButton>().ButtonPressed += delegate (ButtonClickEventArgs arg, object obj) {
                    m_gGetItemInfo.SetActive(!m_gGetItemInfo.activeSelf);
                    if (m_gGetItemInfo.activeSelf) {
                        lb_GetItemname.text = item.sItemName;
                        lb_GetItemInfo.text = item.sDescription;
                        m_gGetItemInfo.transform.position = arg.Button.transform.position;
                    }
                };
        }
    }

    /// <summary>
    /// useCash is sent through bool.ToString() as "True" or "False", and eventNum is fixed at 1. A
    /// failed result does nothing in the callback.
    /// </summary>
    private void StartEventStage(bool useCash = false) {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("eventNum", "1");
        args.Add("useCash", useCash.ToString());

        MINetworkUtil.Instance.WebConnect("/Play/StartEventStage", args, delegate(ResultEventArgs arg, object obj) {
            if (arg.Result) {
                JSONObject json = (JSONObject)obj;
                GameDataManager.Instance.GameID = json.GetField("PlayID").str;
                // The local ticket count is overwritten with the server's TicketCount rather than
                // decremented here.
                GameDataManager.Instance.EVENT_MAGPIE_COUNT = (int)json.GetField("TicketCount").n;

                JSONObject jsonStage = json.GetField("StageInfo");
                GameDataManager.Instance.EventStageInfo.sScript = jsonStage.GetField("sScript").str;
                GameDataManager.Instance.EventStageInfo.bAutoLevel = jsonStage.GetField("bAutoLevel").b;

                // The event flag is set before the scene change, so it is already in place when
                // the game scene loads.
                GameDataManager.Instance.m_bEventStageState = true;
                gFunction.ChangeScene(Loading.LoadScene.GAME);
            }
        }, true);
    }

    public void Update() {
    }
}
