/*
 * Shows the end-of-run result panel for the infinity mode. Start looks up the labels once and
 * fills the fixed texts from the language table. InitResultPanel activates the panel, halts puzzle
 * events, counts score, gold, wave and best score up from zero, and lays out the dropped items.
 * InitResultPanel calls Start itself when needed, so it may run before Unity's own Start. The
 * close button changes the scene to the lobby.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDor;

public class InfinityResultControl : Form_Base {

    public GameObject m_pfGetItem;

    private MIButton bt_Close;

    private UISprite sp_Title;

    private UILabel lb_Score;
    private UILabel lb_Gold;
    private UILabel lb_Wave;		
    private UILabel lb_BestScore;

    private TweenPosition m_TweenP;

    struct GetItem {
        public UILabel lb_Name;
        public UISprite sp_Item;
    }

    List<GetItem> m_GetItemList;

    private bool m_bInit = false;

    public void Start() {
        // The m_bInit guard lets Start run only once, so being called from both InitResultPanel
        // and Unity does not subscribe GoLobby to the button twice.
        if(!m_bInit) {
            GameDataManager.Instance.m_cSoundControl.StopBGAudio();
            m_bInit = true;
            m_TweenP = gameObject.GetComponent<TweenPosition>();
            bt_Close = GetButton("bt_Close");
            bt_Close.ButtonClicked += GoLobby;

            lb_Gold = GetLabel("GoldWave/Gold/lb_GoldValue");
            lb_Wave = GetLabel("GoldWave/Wave/lb_WaveValue");
            lb_Score = GetLabel("Score/lb_ScoreValue");
            lb_BestScore = GetLabel("BestScore/lb_BestScore");

            GetLabel("Score/lb_ScoreText").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InfinityResultControl1");
            GetLabel("Background/lb_GetItem").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InGameUI2");
            GetLabel("BestScore/lb_Best").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InfinityResultControl2");
            GetLabel("GoldWave/Wave/lb_WaveName").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("InfinityResultControl3");

            GetLabel("bt_Close/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("buttonOk");

            sp_Title = GetSprite("sp_Title");
            m_GetItemList = new List<GetItem>();
        }
    }

    public void InitResultPanel(int score, int wave, int gold, string dropItem, int bsetscore) {
        if(!m_bInit) {
            Start();
        }
        gameObject.SetActive(true);
        GameDataManager.Instance.m_cPuzzleGameControl.StopAllEvent();
        SetScore(score, gold, wave, bsetscore);
        SetDropItemInfo(dropItem);
    }

    private void SetScore(int score, int gold, int wave, int bestscore) {
        // Each counter is a separate coroutine on this component, so all four count up at the same
        // time over one second.
        StartCoroutine(gFunction.StartCountZero(lb_Score, score, 1f));
        StartCoroutine(gFunction.StartCountZero(lb_Gold, gold, 1f));
        StartCoroutine(gFunction.StartCountZero(lb_Wave, wave, 1f));
        StartCoroutine(gFunction.StartCountZero(lb_BestScore, bestscore, 1f));
    }

    private void SetDropItemInfo(string dropItem) {
        // dropItem is split on '/' into entries, and each entry is split on ',' into an item code
        // and a count text; an empty string adds nothing.
        if(dropItem != string.Empty) {
            string[] m_GetItem = dropItem.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            Transform root_GetItems = transform.FindChild("GetItems");
            for(int i = 0; i < m_GetItem.Length; i++) {
                string[] iteminfo = m_GetItem[i].Split(',');
                // The first field is matched against sItemCode to get the display name, and the
                // same field is used directly as the sprite name.
                gStruct.BaseItemInfo itemstruct = GameDataManager.Instance.BaseItemInfoList.Find(obj => obj.sItemCode == iteminfo[0]);
                Transform item;
                item = ((GameObject)Instantiate(m_pfGetItem)).transform;
                item.gameObject.SetActive(true);
                item.parent = root_GetItems;
                item.localScale = Vector3.one;
                // Items fill a grid three wide, 150 apart on x and 160 apart downward on y; for i
                // = 4 the position is (0, -20).
                item.localPosition = new Vector3(-150 + (i % 3) * 150, 140 - (i/3) * 160, 0);
                item.FindChild("sp_Item").GetComponent<UISprite>().spriteName = iteminfo[0];
                item.FindChild("lb_Name").GetComponent<UILabel>().text = itemstruct.sItemName;
                item.FindChild("lb_Count").GetComponent<UILabel>().text = iteminfo[1];
            }
        }
    }

    public void GoLobby(ButtonClickEventArgs arg, object obj) {
        gFunction.ChangeScene(Loading.LoadScene.LOBBY);
        arg.Button.ClickFinish();
    }
}
