/*
 * Runs a revive prompt with a ten-second countdown. The player can pay the configured cash cost to
 * use the chosen recovery item, or exit; reaching zero hides the form and calls InfinityFinished,
 * just as Exit does. Start does one-time setup guarded by m_bInit: it fetches UI parts, sets
 * localized texts, wires the buttons and starts the countdown and spinner coroutines.
 * SetRecoveryType chooses the offered item and runs Start first if needed.
 */
using System.Collections;
using UnityEngine;

public class RecoveryControl : Form_Base
{
    /// <summary>
    /// Set when the cash check fails on a revive attempt, which also pauses the countdown;
    /// StartCountEffect clears it.
    /// </summary>
    public static bool FromRecovery = false;

    private int m_iCount = 10;

    private UISprite sp_Count;
    private UISprite sp_Stone;
    private MIButton bt_Exit;
    private MIButton bt_Recovery;
    private UILabel lb_Count;
    private UILabel lb_Info;

    private DefenceGameControl.RecoveryItem m_ChoiceItem;

    private bool m_bInit;

    public void Start()
    {
        if (!m_bInit)
        {
            m_iCount = 10;
            m_bInit = true;
            FromRecovery = false;
            sp_Count = GetSprite("Count/sp_Count");
            sp_Stone = GetSprite("sp_Stone");
            lb_Count = GetLabel("Count/lb_Count");
            lb_Info = GetLabel("InfoBox/lb_Info");
            bt_Recovery = GetButton("InfoBox/bt_Recovery");
            bt_Exit = GetButton("InfoBox/bt_Exit");
            // Coroutines are started by name so that StopCoroutine with the same names can stop
            // them from the handlers and from the countdown itself.
            StartCoroutine("SetCount");
            StartCoroutine("SetCountEffect");
            GetLabel("InfoBox/Title/lb_Title").text =
                    GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl5");
            GetLabel("InfoBox/bt_Recovery/lb_Recovery").text =
                GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl6");
            GetLabel("InfoBox/bt_Exit/Label").text =
                GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl7");
            bt_Recovery.ButtonClicked += (arg, obj) =>
                {
                    if (gFunction.CheckMoneyPakage("CASH",
                                int.Parse(GameDataManager.Instance.GameConfig.REVIVAL_COST), true))
                    {
                        StopCoroutine("SetCount");
                        StopCoroutine("SetCountEffect");
                        MoveStone();
                        GameDataManager.Instance.m_cDefenceControl.UsedRecervery(m_ChoiceItem);
                    }
                    else
                    {
                        // Payment failed, so the countdown pauses and FromRecovery is raised while
                        // the form stays open.
                        FromRecovery = true;
                        StopCoroutine("SetCount");
                        StopCoroutine("SetCountEffect");
                    }
                    arg.Button.ClickFinish();
                };
            bt_Exit.ButtonClicked += (e, v) =>
                {
                    StopCoroutine("SetCount");
                    StopCoroutine("SetCountEffect");
                    gameObject.SetActive(false);
                    GameDataManager.Instance.m_cInGameUIControl.InfinityFinished();
                    e.Button.ClickFinish();
                };
        }
    }

    public void SetRecoveryType(DefenceGameControl.RecoveryItem item)
    {
        if (!m_bInit)
        {
            Start();
        }
        m_ChoiceItem = item;
        // Sprite names are one-based on the enum value, for example value 0 shows
        // infinite_revival1.
        sp_Stone.spriteName = "infinite_revival" + ((int)item + 1);
        switch (item)
        {
            case DefenceGameControl.RecoveryItem.BLOCK:
                lb_Info.text =
                    GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl1");
                break;

            case DefenceGameControl.RecoveryItem.CREATE:
                lb_Info.text =
                    GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl2");
                break;

            case DefenceGameControl.RecoveryItem.ENEMYSTATE:
                lb_Info.text =
                    GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl3");
                break;

            case DefenceGameControl.RecoveryItem.STATE:
                lb_Info.text =
                    GameDataManager.Instance.m_LanguageControl.XMLGetText("RecoveryControl4");
                break;
        }
        bt_Recovery.Label.text = GameDataManager.Instance.GameConfig.REVIVAL_COST;
    }

    private void MoveStone()
    {
        sp_Stone.GetComponent<TweenPosition>().enabled = true;
        sp_Stone.GetComponent<TweenScale>().enabled = true;
        transform.FindChild("InfoBox").gameObject.SetActive(false);
        transform.FindChild("Count").gameObject.SetActive(false);
    }

    private IEnumerator SetCount()
    {
        while (true)
        {
            lb_Count.text = m_iCount.ToString();
            // The label shows 10 down to 0 one second apart, so the form closes about ten seconds
            // after the countdown starts.
            if (m_iCount == 0)
            {
                StopCoroutine("SetCount");
                StopCoroutine("SetCountEffect");
                gameObject.SetActive(false);
                GameDataManager.Instance.m_cInGameUIControl.InfinityFinished();
                yield break;
            }
            m_iCount -= 1;
            yield return new WaitForSeconds(1);
        }
    }

    private IEnumerator SetCountEffect()
    {
        while (true)
        {
            // Turns the count sprite 30 degrees every 0.1 s, one full turn each 1.2 s.
            sp_Count.transform.localEulerAngles += new Vector3(0, 0, 30f);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Resumes from the current count, not from 10, because m_iCount is reset only in Start's
    /// one-time setup.
    /// </summary>
    public void StartCountEffect()
    {
        FromRecovery = false;
        StartCoroutine("SetCount");
        StartCoroutine("SetCountEffect");
    }
}
