/*
 * Drives the infinity-mode lobby form: the player's best score, wave and rank, up to three
 * top-ranked characters with rotating speech bubbles, and the iHeart2 key count with a
 * regeneration countdown. Start looks up the UI children and hooks the buttons once, guarded by
 * m_bInit. SetRankInfo fills in the data and calls Start itself if Unity has not run it yet.
 * Starting a game uses one iHeart2, or cash when none are left, through the local SLDatabase user
 * table, then switches to the game scene. Close slides the main character away first and restores
 * the lobby's main buttons once the form has closed.
 */
using System;
using System.Collections.Generic;

public class Form_Infinity : Form_Base
{
    // Fields
    private UnityEngine.GameObject m_gMainCharacter;
    private UnityEngine.GameObject m_gTotalRank;
    private UnityEngine.GameObject m_gHeartGen;
    private UnityEngine.GameObject m_gComment;
    private List<UnityEngine.GameObject> m_gRankCh;
    private List<UnityEngine.GameObject> m_KeyList;
    private MIButton bt_Close;
    private MIButton bt_Start;
    private MIButton bt_Rank1;
    private MIButton bt_Rank2;
    private MIButton bt_Rank3;
    private UILabel lb_WaveCount;
    private UILabel lb_Percent;
    private UILabel lb_BestScore;
    private UILabel lb_HeartGen;
    private UILabel lb_AddHeartGen;
    private UILabel lb_Comment;
    private gStruct.InfinityMyRank m_MyRank;
    private List<gStruct.InfinityRank> m_RankList;
    private bool m_bInit;

    // Methods
    public Form_Infinity ()
    {
    }
    
    public void Start ()
    {
        // SetRankInfo can call Start before Unity does, so the guard keeps the lookups from
        // running twice and the button handlers from being added twice.
        if (!m_bInit)
        {
            m_bInit = true;
            StartShowAnimation (false, 0.6f, 0f, UITweener.Method.BounceIn);
            m_gMainCharacter = GetGameObject ("MainCharacter");
            m_gComment = GetGameObject ("Comment");
            m_gHeartGen = GetGameObject ("KeyInfo/Count");
            m_gHeartGen.SetActive (false);
            SetSubPanelDepth (m_gComment, 10);
            m_gRankCh = new List<UnityEngine.GameObject> ();

            // Slot i is the object "(i+1)Character", so index 0 holds rank 1; the same objects are
            // also fetched below as the three ranker buttons.
            for (int i = 0; i < 3; i++)
            {
                m_gRankCh.Add (GetGameObject ((i + 1) + "Character"));
            }

            m_KeyList = new List<UnityEngine.GameObject> ();

            for (int i = 0; i < 3; i++)
            {
                // Key icons are named from Key_0, unlike the rank slots, which are named from 1.
                m_KeyList.Add (GetGameObject ("KeyInfo/Keys/Key_" + i + "/sp_Key"));
            }

            GetLabel ("bt_Rank/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity1");
            GetLabel ("bt_Start/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity2");
            GetLabel ("Information/lb_Best").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity3");
            GetLabel ("KeyInfo/Count/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity5");
            GetLabel ("KeyInfo/lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity6");
            bt_Close = GetButton ("bt_Close");
            bt_Start = GetButton ("bt_Start");
            bt_Rank1 = GetButton ("1Character");
            bt_Rank2 = GetButton ("2Character");
            bt_Rank3 = GetButton ("3Character");
            lb_WaveCount = GetLabel ("Information/lb_WaveCount");
            lb_Percent = GetLabel ("Information/lb_Percent");
            lb_BestScore = GetLabel ("Information/lb_BestScore");
            lb_HeartGen = GetLabel ("KeyInfo/Count/lb_Count");
            lb_AddHeartGen = GetLabel ("KeyInfo/Keys/Add_Count");
            lb_Comment = GetLabel ("Comment/lb_Comment");
            SetRankerButton (bt_Rank1, 0);
            SetRankerButton (bt_Rank2, 1);
            SetRankerButton (bt_Rank3, 2);
            bt_Close.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs> (CloseButtonClicked);
            bt_Start.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>( delegate(PritaDor.ButtonClickEventArgs arg, object obj)
            {
                // Nothing starts unless CheckInvenOverflow returns true, but the click is still
                // released at the end of the handler.
                if (gFunction.CheckInvenOverflow ())
                {
                    if (GameDataManager.Instance.UserInfo.iHeart2 > 0)
                    {
                        StartInfinityGame (arg.Button);
                    }
                    else
                    {
                        // The price is stored as a string in the config and parsed on every click,
                        // so a non-numeric value throws here.
                        int money = int.Parse (GameDataManager.Instance.GameConfig.INFINITY_PRICE_CASH);
                        Form_MessageBox form_MessageBox = MIPopup.Show_MessageBox (GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity7"), "Notice", true, money, "CASH", false);
                        form_MessageBox.Button_OK.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>((PritaDor.ButtonClickEventArgs ar, object ob) =>
                        {
                            if (gFunction.CheckMoneyPakage ("CASH", money, true))
                            {
                                // This passes the Start button from the outer click, not the OK
                                // button, so StartInfinityStageFromSL releases the Start button.
                                StartInfinityGame (arg.Button);
                            }

                            ar.Button.ClickFinish ();
                        });
                        form_MessageBox.Button_Cancel.ButtonClicked += new PritaDor.MIEventHandler<PritaDor.ButtonClickEventArgs>((PritaDor.ButtonClickEventArgs ar, object ob) =>
                        {
                            ar.Button.ClickFinish ();
                        });
                    }
                }

                // This runs on every path, including while the purchase box is still open.
                arg.Button.ClickFinish ();
            });

            InitMainCharacter ();
        }
    }

    public void SetRankInfo (gStruct.InfinityMyRank my, List<gStruct.InfinityRank> rankList)
    {
        if (!m_bInit)
        {
            Start ();
        }

        m_MyRank = my;
        m_RankList = rankList;
        // "#,##" turns 1234567 into "1,234,567", but it would turn 0 into an empty string, so zero
        // and negative scores are written as "0" directly.
        lb_BestScore.text = ((m_MyRank.iScore <= 0) ? "0" : m_MyRank.iScore.ToString ("#,##"));
        lb_WaveCount.text = m_MyRank.iLastLevel.ToString ();
        // A rank below 100 is shown as the number plus a localized suffix, for example "42 ...".
        // At 100 or beyond, a localized prefix and myRankPercent are shown instead, for example "
        // ...12%".
        lb_Percent.text = ((m_MyRank.myRank >= 100) ? (" " + GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity9") + m_MyRank.myRankPercent + "%") : (m_MyRank.myRank + " " + GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_Infinity8")));

        // Slots beyond the length of the rank list are hidden; with two ranks, the third slot is
        // turned off.
        for (int i = 0; i < m_gRankCh.Count; i++)
        {
            if (m_RankList.Count > i)
            {
                SetTopRankCharacter (m_gRankCh [i], m_RankList [i]);
            }
            else
            {
                m_gRankCh [i].SetActive (false);
            }
        }

        for (int i = 0; i < 3; i++)
        {
            // Key i is shown only while iHeart2 > i. With 2 keys, Key_0 and Key_1 show and Key_2
            // is hidden; counts above 3 still show three icons, and the extra is labelled in
            // HeartGenTimeCheck.
            if (GameDataManager.Instance.UserInfo.iHeart2 - 1 < i)
            {
                m_KeyList [i].SetActive (false);
            }
            else
            {
                m_KeyList [i].SetActive (true);
            }
        }
        
        HeartGenTimeCheck ();
        StartCoroutine (SetComment ());
    }

    private System.Collections.IEnumerator SetComment ()
    {
        int count = 0;
        // After a 5 s delay, each turn shows a bubble over one ranker for 8 s, then hides it for
        // 20 s. When count passes the end of the list, or the list is empty, count resets to 0 and
        // the loop waits 8 s before trying again.
        yield return new UnityEngine.WaitForSeconds (5f);

        while (true)
        {
            if (count < m_RankList.Count)
            {
                m_gComment.SetActive (true);
                // The offset places the bubble 150 units above and 20 to the left of the ranker's
                // slot.
                m_gComment.transform.localPosition = m_gRankCh [count].transform.localPosition + new UnityEngine.Vector3 (-20f, 150f, 0f);
                // An empty comment falls back to a fixed greeting built around the ranker's
                // nickname.
                lb_Comment.text = ((!string.IsNullOrEmpty (m_RankList [count].sComment)) ? m_RankList [count].sComment : ("안녕하세요.\r\n" + m_RankList [count].sNickName + "입니다."));
                // Count wraps after 2, matching the three slots. With two rankers, count 2 fails
                // the check above and takes the reset branch.
                count = ((count < 2) ? (count + 1) : 0);
                yield return new UnityEngine.WaitForSeconds (8f);
                m_gComment.SetActive (false);
                yield return new UnityEngine.WaitForSeconds (20f);
            }
            else
            {
                count = 0;
                yield return new UnityEngine.WaitForSeconds (8f);
            }
        }
    }

    public void InitMainCharacter ()
    {
        gFunction.InitMainCharacter (m_gMainCharacter, this, "LEFT", 10);
    }

    private void MoveCharacter (EventDelegate addEvent)
    {
        TweenPosition tweenPosition = gFunction.MoveMainCharacter (m_gMainCharacter, this, "LEFT", true);
        tweenPosition.SetOnFinished (addEvent);
    }

    private void SetTopRankCharacter (UnityEngine.GameObject ch, gStruct.InfinityRank rank)
    {
        // The ranker's model is loaded from "Unit/" plus the character number, parented under the
        // slot and reset to a local scale of 25 with zero position and rotation.
        UnityEngine.Transform transform = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Unit/" + rank.sCharacterNo))).transform;
        UnityEngine.Transform transform2 = ch.transform;
        transform.parent = transform2;
        transform.localScale = new UnityEngine.Vector3 (25f, 25f, 25f);
        transform.localPosition = new UnityEngine.Vector3 (0f, 0f, 0f);
        transform.localEulerAngles = new UnityEngine.Vector3 (0f, 0f, 0f);
        transform2.FindChild ("InfoBox/lb_Nickname").GetComponent<UILabel> ().text = rank.sNickName;
        transform2.FindChild ("InfoBox/lb_Score").GetComponent<UILabel> ().text = ((rank.iScore <= 0) ? "0" : rank.iScore.ToString ("#,##"));

        // With no platform URL, the profile sprite is named after the character number. Otherwise
        // the sprite is hidden and the remote image is loaded into the texture by a coroutine.
        if (rank.sPlatformURL == string.Empty)
        {
            transform2.FindChild ("InfoBox/sp_Profile").GetComponent<UISprite> ().spriteName = rank.sCharacterNo;
        }
        else
        {
            transform2.FindChild ("InfoBox/sp_Profile").gameObject.SetActive (false);
            StartCoroutine (gFunction.GetProfileImage (rank.sPlatformURL, transform2.FindChild ("InfoBox/tx_Profile").GetComponent<UITexture> ()));
        }

        MainCharacterBase component = transform.GetComponent<MainCharacterBase> ();

        if (component != null)
        {
            component.m_Animator.SetAnimationTrigger (HeroAnimationControll.HeroAction.ACTION);
        }

        SetAnimationDepth (transform.gameObject, 1);
    }

    private void StartInfinityGame (MIButton btn)
    {
        StartInfinityStageFromSL (btn);
    }

    private void HeartGenTimeCheck ()
    {
        // A countdown runs only while the count is below the configured default. The coroutine is
        // started by name so that StopCoroutine by the same name can end any earlier countdown,
        // leaving only one running.
        if (CheckHeartCount ())
        {
            if (!string.IsNullOrEmpty (GameDataManager.Instance.UserInfo.dtLastHeart2Gen))
            {
                m_gHeartGen.SetActive (true);
                StopCoroutine ("CheckGenTime");
                StartCoroutine ("CheckGenTime", gFunction.CalcServerTime (GameDataManager.Instance.UserInfo.dtLastHeart2Gen));
            }
            else
            {
                // With no known last-generation time, the server is asked first, and UserInfo is
                // checked again in the reply before any countdown starts.
                MINetworkUtil.Instance.WebConnect ("/Login/CheckHeart2", null, delegate(PritaDor.ResultEventArgs arg, object obj)
                {
                    UnityEngine.Debug.Log (arg.ToString () + "///////" + obj);

                    if (CheckHeartCount ())
                    {
                        m_gHeartGen.SetActive (true);

                        if (!string.IsNullOrEmpty (GameDataManager.Instance.UserInfo.dtLastHeart2Gen))
                        {
                            StopCoroutine ("CheckGenTime");
                            StartCoroutine ("CheckGenTime", gFunction.CalcServerTime (GameDataManager.Instance.UserInfo.dtLastHeart2Gen));
                        }
                    }
                }, false, string.Empty, null, false);
            }
        }
        else if (GameDataManager.Instance.UserInfo.iHeart2 > 3)
        {
            for (int i = 0; i < m_KeyList.Count; i++)
            {
                m_KeyList [i].transform.parent.gameObject.SetActive (true);
            }

            lb_AddHeartGen.transform.gameObject.SetActive (true);
            lb_AddHeartGen.text = "+ " + (GameDataManager.Instance.UserInfo.iHeart2 - 3).ToString ();
        }
    }

    private bool CheckHeartCount ()
    {
        return GameDataManager.Instance.UserInfo.iHeart2 < int.Parse (GameDataManager.Instance.GameConfig.DEFAULT_HEART2_COUNT);
    }

    private System.Collections.IEnumerator CheckGenTime (System.DateTime datetime)
    {
        // m_iTimeDefference shifts the local clock toward server time. The seconds elapsed since
        // the last generation are then taken from the refresh period: with a refresh of 600 and
        // 130 seconds elapsed, result is 470, shown as "07:50".
        TimeSpan time = (DateTime.Now.AddSeconds(GameDataManager.Instance.m_iTimeDefference)) - datetime;
        int result = int.Parse (GameDataManager.Instance.GameConfig.HEART2_REFRESH_TIME) - (int)time.TotalSeconds;

        while (true)
        {
            // Math.Max keeps an overdue timer at "00:00" rather than showing negative values.
            lb_HeartGen.text = string.Format ("{0:00}:{1:00}", Math.Max (result, 0) / 60, Math.Max (result, 0) % 60);

            // At zero, the loop ends and the server is asked again; on success, HeartGenTimeCheck
            // runs again and may start a fresh countdown.
            if (result <= 0)
            {
                MINetworkUtil.Instance.WebConnect ("/Login/CheckHeart2", null, delegate(PritaDor.ResultEventArgs arg, object obj)
                {
                    if (arg.Result)
                    {
                        HeartGenTimeCheck ();
                    }
                }, false, string.Empty, null, false);

                break;
            }

            result--;
            yield return new UnityEngine.WaitForSeconds (1f);
        }
    }

    public override void Close()
    {
        // The form closes only after the character's slide tween finishes. The FormClosed handler
        // is added first so that the lobby buttons come back when base.Close completes.
        MoveCharacter (new EventDelegate(delegate()
        {
            GameDataManager.Instance.m_cEffectControl.SetFadeIn();

            FormClosed += delegate(string str, object obj)
            {
                // The cast assumes the current scene control is a LobbySceneControl; any other
                // type throws InvalidCastException.
                LobbySceneControl obj2 = (LobbySceneControl)GameDataManager.Instance.m_cNowOpenSceneControl;
                obj2.MainFormInstance.SetMainButtons(true, true);
            };

            base.Close();           
        }));
    }

    public override void SetCharacterShadow(bool state)
    {
        base.SetCharacterShadow(state);
    }

    private void SetRankerButton(MIButton btn, int num)
    {
        btn.ButtonClicked += delegate(PritaDor.ButtonClickEventArgs arg, object obj)
        {
            arg.Button.ClickFinish();
        };
    }

    private void StartInfinityStageFromSL(MIButton btn)
    {
        bool bCanStart = false;
        // With no keys, the cash price is charged only when HasEnoughCash passes. Otherwise a key
        // is removed, and when the count was 3 or more, the current local time is stored as
        // dtLastHeart2Gen, which CheckGenTime counts from.
        if (GameDataManager.Instance.UserInfo.iHeart2 <= 0) {
            int cash = int.Parse(GameDataManager.Instance.GameConfig.INFINITY_PRICE_CASH);
            if (MonoSingleton<SLDatabase>.Instance.tbUser.HasEnoughCash(cash)) {
                MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false, cash);
                bCanStart = true;
            }
        } else {
            if (GameDataManager.Instance.UserInfo.iHeart2 >= 3) {
                MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtLastHeart2Gen", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart2", (GameDataManager.Instance.UserInfo.iHeart2 - 1).ToString());
            bCanStart = true;
        }

        // Without a key or enough cash, no state changes and the button is only released below.
        if (bCanStart) {
            GameDataManager.Instance.IncreaseLevel = 95;
            GameDataManager.Instance.m_bInfinityStageState = true;
            gFunction.ChangeScene(Loading.LoadScene.GAME);
        }
        btn.ClickFinish();
    }
}
