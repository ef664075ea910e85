/*
 * Shows the friend popup. Start localises labels, copies leaderboard friends except the current
 * user into m_FriendList, pre-creates 15 inactive row objects under the scroll view, and fills
 * four invite-reward slots. SetFriendList parses the server's heart-send records into
 * m_FriendListDelay and, on its first call, builds rows through InitGrid. Rows are recycled:
 * InitGrid activates at most m_iMaxLine rows and starts the Check coroutine. Check watches the
 * scroll position and calls AddGridCell to reuse a hidden row at the bottom or top while hiding
 * the row that leaves the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PritaDor;

public class Form_Friend : Form_Base {
    /// <summary>
    /// Holds one heart-send record per friend as parsed from the server. dtLastSend is kept as the
    /// raw string.
    /// </summary>
    public struct FriendListDelay
    {
        public string sFriend;
        public string dtLastSend;
        public bool bAllowKakaoMessage;
    }

    public GameObject m_pf_Grid_Friend;

    private GameObject m_gNotHave;
    private Transform m_tScrollView;

    private MIButton bt_Close;
    private MIButton bt_Invite;

    private List<KakaoGameFriends.LeaderboardFriend> m_FriendList;
    private List<UISprite> m_RewardGetList;
    private UILabel lb_Count;
    private List<FriendListDelay> m_FriendListDelay;

    /// <summary>
    /// The grid is a single column (m_iWidth 1) of rows 120 high, starting at y 240, with at most
    /// m_iMaxLine (10) rows active at once.
    /// </summary>
    private int m_iGridHeight = 120;
    private int m_iGridWidth = 590;
    private int m_iGridIndex;
    /// <summary>
    /// Counts the rows currently shown. AddGridCell hides one row whenever this goes over
    /// m_iMaxLine * m_iWidth.
    /// </summary>
    private int m_iActiveIndex;
    private int m_ifirstCellPosX;
    private int m_ifirstCellPosY = 240;
    private int m_iWidth = 1;
    private int m_iMaxLine = 10;

    public Form_Friend() {}

    public void Start() {
        this.StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);

        m_tScrollView = transform.FindChild("ScrollView");
        SetSubPanelDepth(m_tScrollView.gameObject, 1);

        m_gNotHave = GetGameObject("NotHave");

        GetLabel("bt_Invite/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend1");
        GetLabel("Ribbon/lb_Left").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend2");
        GetLabel("Ribbon/lb_Right").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend3");
        GetLabel("NotHave/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend4");
        GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend5");
        GetLabel("InviteCount/lb_Left").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend6");
        GetLabel("InviteCount/lb_Right").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend7");

        bt_Close = GetButton("bt_Close");
        bt_Invite = GetButton("bt_Invite");

        m_FriendList = new List<KakaoGameFriends.LeaderboardFriend>();
        foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kvp in KakaoGameFriends.Instance.leaderboardFriends)
        {
            m_FriendList.Add(kvp.Value);
        }
        // The current user's own entry, matched by user id, is taken out of the list.
        m_FriendList.Remove(m_FriendList.Find(obj => obj.userid == GameDataManager.Instance.UserInfo.sUserID));

        bt_Close.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(CloseButtonClicked);
        bt_Invite.ButtonClicked += delegate (ButtonClickEventArgs arg, object obj) {
            // The invite form is handed this form through SetFriendForm.
            Form_Invite form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Invite, false, true) as Form_Invite;
            form.SetFriendForm(this);
            arg.Button.ClickFinish();
        };


        // 한번 인스턴스된 오브젝트를 모아두는 행위 // 
        // 추가시 카운트를 늘려줄것!!!!!!!!!!!!!! // 
        for (int i = 0; i < 15; ++i) {
            // Pooled rows keep the prefab name until SetGridChild renames them to their data
            // index, which AddGridCell later looks up with FindChild to hide a row. Fifteen covers
            // the 10-row window plus the one extra row briefly active inside each AddGridCell.
            Transform grid = ((GameObject)Instantiate(m_pf_Grid_Friend)).transform;
            grid.parent = m_tScrollView;
            grid.localScale = Vector3.one;
            grid.localPosition = new Vector3(0f, 0f, 0f);
            grid.gameObject.name = m_pf_Grid_Friend.name;
            grid.gameObject.SetActive(false);
        }

        m_RewardGetList = new List<UISprite>();

        // 선물 갯수 만큼 
        for (int i = 0; i < 4; ++i) {
            // Four reward rows are read by index, so InviteRewardTableList needs at least four
            // entries.
            gStruct.InviteRewardTable item = GameDataManager.Instance.InviteRewardTableList[i];
            GetLabel("GiftList/Gift_" + i + "/lb_Count").text = item.iInviteCount + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend7");

            UILabel lb_Name = GetLabel("GiftList/Gift_" + i + "/lb_Name");
            UISprite sp_rewardItem = GetSprite("GiftList/Gift_" + i + "/sp_Item");
            UISprite sp_rewardUnit = GetSprite("GiftList/Gift_" + i + "/sp_Unit");
            UISprite sp_getChecker = GetSprite("GiftList/Gift_" + i + "/sp_Get");
            
            // UNIT rewards hide the item icon and show the unit sprite; every other type hides the
            // unit icon. sRewardString is split on commas into code and amount for UNIT and ITEM,
            // and used whole for GOLD, CASH and HEART.
            if (item.sRewardType.Equals("UNIT")) {
                sp_rewardItem.gameObject.SetActive(false);
                string[] infoStr = item.sRewardString.Split(',');
                gStruct.BaseUnitInfo info = gFunction.SearchUnitInfo(infoStr[0]);
                lb_Name.text = info.sUnitName + infoStr[1] + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend7");
                sp_rewardUnit.spriteName = info.sUnitNo;
            }
            else
            {
                sp_rewardUnit.gameObject.SetActive(false);
                switch (item.sRewardType)
                {
                    case "ITEM":
						string[] infoStr = item.sRewardString.Split(',');
                        gStruct.BaseItemInfo itemInfo = GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == infoStr[0]);

                        lb_Name.text = itemInfo.sItemName + infoStr[1] + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend8");
                        sp_rewardItem.spriteName = itemInfo.sItemCode;
						break;
                    case "GOLD":
                        lb_Name.text = item.sRewardString + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend9");
                        sp_rewardItem.spriteName = "shop_gold_64";
                        break;
                    case "CASH":
                        lb_Name.text = item.sRewardString + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend10");
                        sp_rewardItem.spriteName = "shop_diamond_64";
                        break;
                    case "HEART":
                        lb_Name.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Friend11") + " +" + item.sRewardString;
                        sp_rewardItem.spriteName = "shop_meat_64";
                        break;
                }
            }

            // A slot's got-marker stays visible once the total invite count divided by 10 (integer
            // division) reaches its position. With 25 invites, 25 / 10 = 2, so slots 0 and 1 keep
            // the marker and slots 2 and 3 hide it.
            if (GameDataManager.Instance.UserInfo.iTotalInviteCount / 10 < (i + 1)) {
                sp_getChecker.gameObject.SetActive(false);
            }
            m_RewardGetList.Add(sp_getChecker);
        }

        lb_Count = GetLabel("InviteCount/lb_Count");
        SetInviteCount();
    }

    public void SetFriendList(JSONObject json, bool first = false) 
    {
        // Each call starts a fresh list, so earlier records are replaced, not merged.
        m_FriendListDelay = new List<FriendListDelay>();
        JSONObject jsonFriendList = json.GetField("FriendList");
        // An empty list, or a first element that prints as empty or as the text null, leaves the
        // records empty. Otherwise every element is copied.
        if (jsonFriendList.list.Count == 0 || string.IsNullOrEmpty(jsonFriendList.list[0].ToString()) || jsonFriendList.list[0].ToString().ToUpper() == "NULL") {
            
        }
        else {
            for (int i = 0; i < jsonFriendList.list.Count; ++i) 
            {
				FriendListDelay info;
				info = new FriendListDelay();
                JSONObject obj = (JSONObject)jsonFriendList.list[i];
                info.sFriend = obj.GetField("sFriend").str;
                info.dtLastSend = obj.GetField("dtLastSend").str;
				info.bAllowKakaoMessage = obj.GetField("bAllowKakaoMessage").b;
                m_FriendListDelay.Add(info);
            }
        }
        // Only the first call builds rows; later calls just replace the records read by
        // GetSendHeartTime. Start must have run first, since InitGrid uses m_FriendList and
        // m_tScrollView.
        if (first)
            InitGrid();
    }

    public void SetInviteCount()
    {
        lb_Count.text = GameDataManager.Instance.UserInfo.iTotalInviteCount.ToString();
    }

    private void InitGrid(bool refresh = false) 
    {
        // A refresh hides every pooled row and stops Check before the indices restart at 0.
        if (refresh) {
            for (int i = 0; i < m_tScrollView.childCount; ++i) {
                m_tScrollView.GetChild(i).gameObject.SetActive(false);
            }
            this.StopCoroutine("Check");
        }

        m_iGridIndex = 0;
        m_iActiveIndex = 0;

        m_tScrollView.GetComponent<UIScrollView>().ResetPosition();

        // Shows the smaller of m_iMaxLine and the friend count at first: 4 friends give 4 rows,
        // and 15 friends give 10.
        int showCount = m_iMaxLine >= m_FriendList.Count ? m_FriendList.Count : m_iMaxLine;

        if (m_FriendList.Count == 0) {
            m_gNotHave.SetActive(true);
            // With no friends, Check is stopped and the empty-state object is shown instead of
            // rows.
            this.StopCoroutine("Check");
        } else {
            m_gNotHave.SetActive(false);
            for (int i = 0; i < showCount; ++i) {
                AddGridCell(true);
            }
            this.StartCoroutine("Check");
        }
    }

    public FriendListDelay GetSendHeartTime(string friendID)
    {
        // Because FriendListDelay is a struct, Find returns a default value with null strings when
        // no record matches friendID.
        return m_FriendListDelay.Find(obj => obj.sFriend == friendID);
    }

    private Transform GetUnusedGrid() 
    {
        for (int i = 0; i < m_tScrollView.childCount; ++i) {
            if (!m_tScrollView.GetChild(i).gameObject.activeSelf) {
                return m_tScrollView.GetChild(i);
            }
        }
        // Returns null only when every pooled row is active.
        return null;
    }

    /// <summary>
    /// Runs until stopped, resuming about once per frame. With m_iWidth 1 the thresholds are 120 *
    /// m_iGridIndex - 1200 and 120 * (m_iGridIndex - 1) - 1200. After the first fill of 10 rows
    /// m_iGridIndex is 10, so a scroll y above 0 shows data row 10. With m_iGridIndex at 11, a y
    /// below 0 brings back row 0.
    /// </summary>
    private IEnumerator Check() {
        while (true) {
            if (m_tScrollView.localPosition.y > 
                m_iGridHeight / m_iWidth * m_iGridIndex - (m_iGridHeight) * m_iMaxLine) {

                // Stops at the end of m_FriendList, so no row past the data is requested.
                if (m_iGridIndex < m_FriendList.Count)
                    AddGridCell();
            }
            if (m_tScrollView.localPosition.y < 
                m_iGridHeight / m_iWidth * (m_iGridIndex - 1) - (m_iGridHeight) * m_iMaxLine) {
                
                // Steps back only while the row above the window, index m_iGridIndex - 11 here, is
                // at least 0.
                if (m_iGridIndex - (m_iMaxLine * m_iWidth) - 1 >= 0) {
                    AddGridCell(false);
                }
            }
            yield return new WaitForSeconds(0.001f);
        }
    }

    // 스크롤 될때 행동관련 새로 불러옴
    private void AddGridCell(bool DownMove = true) 
    {
        Transform ts = GetUnusedGrid();

        if (DownMove) { // DownMove - m_GridIndex는 현재 찍혀있는 오브젝트의 'tail'을 가리킨다
            SetGridChild(ts, m_iGridIndex);
            m_iGridIndex++;
            m_iActiveIndex++;
            // Over the window size, the row named m_iGridIndex - 11 leaves the top. After placing
            // row 10, m_iGridIndex 11 hides row 0 and the active count drops back to 10.
            if (m_iActiveIndex > m_iMaxLine * m_iWidth) {
                m_tScrollView.FindChild(
                    (m_iGridIndex - (m_iMaxLine * m_iWidth) - 1).ToString()).gameObject.SetActive(false);
                m_iActiveIndex--;
            }
        } else { // UpMove - m_GridIndex는 y좌표 기준 'head'를 가리킨다
            // Stepping up from m_iGridIndex 11 places data row 0. m_iGridIndex then becomes 10,
            // which names the bottom row to hide.
            int dataIndex = m_iGridIndex - (m_iMaxLine * m_iWidth) - 1;
            SetGridChild(ts, dataIndex);
            m_iGridIndex--;
            m_iActiveIndex++;
            if (m_iActiveIndex > m_iMaxLine * m_iWidth) {
                m_tScrollView.FindChild(m_iGridIndex.ToString()).gameObject.SetActive(false);
                m_iActiveIndex--;
            }
        }
    }

    private void SetGridChild(Transform ts, int index) {
        ts.gameObject.SetActive(true);
        ts.gameObject.name = index.ToString();
        // With one column, x is always m_ifirstCellPosX (0). y falls 120 per row from 240, so
        // index 3 sits at 240 - 360 = -120.
        ts.localPosition = new Vector3(
            m_ifirstCellPosX + (index % m_iWidth * m_iGridWidth),       // x
            m_ifirstCellPosY - (index / m_iWidth * m_iGridHeight),      // y
            0f);

        // Rows are set up in SEND state with this form, whose GetSendHeartTime supplies a friend's
        // send record.
        ts.GetComponent<Grid_Friend>().Init(m_FriendList[index], Grid_Friend.State.SEND, this);
    }

    public override void Close()
    {
        // The handler is attached at close time, and the scene control is cast to
        // LobbySceneControl, so this form is expected to close in the lobby. The main form's state
        // is cleared only if it still reads FRIEND.
        FormClosed += delegate (string str, object obj) {
            LobbySceneControl ls = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            if (ls.MainFormInstance.m_NowInfoButtonState == Form_Main.InfoButtonState.FRIEND) {
                ls.MainFormInstance.m_NowInfoButtonState = Form_Main.InfoButtonState.NONE;
            }
        };
        base.Close();
    }
}
