using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MainFormAnimationControl : MonoBehaviour
{
    public Animator m_Ani_Bird_1;
    public Animator m_Ani_Bird_2;
 

    public List<TweenPosition> m_MainBtn;

    private bool m_bSoundPlay;

    AnimatorEvent m_AnmatorEvent;
    public void Init()
    {
        // Sound and notice checks only run when the game has not started before, as on first entry
        // to the menu.
        m_bSoundPlay = !GameDataManager.Instance.m_bStartedGame;

        m_AnmatorEvent = (AnimatorEvent)GetComponent("AnimatorEvent");

         // Runs when the first main button tween ends; input flags are cleared here, or after the
         // one-second wait in CheckNotice.
         m_MainBtn[0].SetOnFinished(new EventDelegate(() =>
        {
            if (m_bSoundPlay)
            {
                StartCoroutine(CheckNotice());
            }
            else
            {
                GameDataManager.Instance.m_bFormAniState = false;
                GameDataManager.Instance.m_bMoveCharacter = false;
            }
        }));

        StartCoroutine(StartBirdsAnimation());
        StartCoroutine(StratButtonAnimation());
    }

   

    void ChangeBirdState(Animator ani, int num)
    {
        ani.SetInteger("AniStateNum", num);
        ani.SetTrigger("TrIgger1");
    }
  
    IEnumerator StartBirdsAnimation()
    {
        StartCoroutine(BirdAnimationControl_1(m_Ani_Bird_1));
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(BirdAnimationControl_1(m_Ani_Bird_2));
    }
    IEnumerator StratButtonAnimation()
    {
        // Two waits total 2.5 seconds, 0.3 seconds after the birds' first state change at 2.2
        // seconds.
        yield return new WaitForSeconds(2.2f);
        yield return new WaitForSeconds(0.3f);

        m_AnmatorEvent.PlayAnimatorStart();

        yield return new WaitForSeconds(2f);

        m_AnmatorEvent.PlayAnimationChange();
    }


    /// <summary>
    /// One-time intro of states 2, 3, 0 over 6 seconds, then an endless 20-second cycle of states
    /// 1, 3, 0.
    /// </summary>
    IEnumerator BirdAnimationControl_1(Animator ani)
    {
        yield return new WaitForSeconds(2.2f);
        if (m_bSoundPlay)
        {
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_22, false);
        }
        ChangeBirdState(ani, 2);

        yield return new WaitForSeconds(1f);

        ChangeBirdState(ani, 3);

        yield return new WaitForSeconds(3f);

        ChangeBirdState(ani, 0);
        yield return new WaitForSeconds(2f);

        while (true)
        {
            ChangeBirdState(ani, 1);

            yield return new WaitForSeconds(6f);

            ChangeBirdState(ani, 3);

            yield return new WaitForSeconds(6f);

            ChangeBirdState(ani, 0);

            yield return new WaitForSeconds(8f);
        }
    }

    IEnumerator CheckNotice()
    {
        yield return new WaitForSeconds(1f);
        GameDataManager.Instance.m_bFormAniState = false;
        GameDataManager.Instance.m_bMoveCharacter = false;


        // A notice is shown if it has no stored timestamp for this user or the stored one is over
        // 7 days old; an unparseable value throws here.
        List<gStruct.CommonNotice> cnlist = GameDataManager.Instance.CommonNoticeList.FindAll(obj => System.String.IsNullOrEmpty(PlayerPrefs.GetString(GameDataManager.Instance.UserInfo.sUserID + "_NOTICE_" + obj.ID)) || (System.DateTime.Now - System.DateTime.Parse(PlayerPrefs.GetString(GameDataManager.Instance.UserInfo.sUserID + "_NOTICE_" + obj.ID))).TotalDays > 7);
        
        if (!GameDataManager.Instance.m_bFirstConnect)
        {
            if (cnlist.Count != 0)
            {
                for (int i = 0; i < cnlist.Count; i++)
                {
                    Form_Notice form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Notice, false, true) as Form_Notice;
                    // Every pending notice opens its own form; only the first gets true as the
                    // second argument.
                    form.Init(cnlist[i], (i == 0 ? true : false), false);
                }
                // Once notices are shown, the attendance check is skipped for this session because
                // m_bFirstConnect is now set.
                GameDataManager.Instance.m_bFirstConnect = true;
            }
            else
            {
                CheckAttendance();
            }
        }
    }
    
    public void CheckAttendance()
    {
        // DateTime.Date is a full date and time value, so the stored key contains the whole date
        // and compares equal only on the same day.
        if (PlayerPrefs.GetString(GameDataManager.Instance.UserInfo.sUserID + "_Today_Attendance") != (System.DateTime.Now.Year + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Date))
        {
            PlayerPrefs.SetString(GameDataManager.Instance.UserInfo.sUserID + "_Today_Attendance", (System.DateTime.Now.Year + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Date));
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Attendance, false, true);
           
        }
        else
        {
            Form_Attendance.m_bFirstOpen = true;

            // The offer form opens at most once per session, and only past tutorial 0 with the
            // best stage area at least 5.
            if (!gFunction.CheckTutorial(0, -1, -1) && MonoSingleton<SLDatabase>.Instance.tbStage.bestStageRecord.iArea >= 5 && ((GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).MainFormInstance.CheckPakageChina())&& GameDataManager.Instance.m_bFirstCheckSpecial)
            {
                GameDataManager.Instance.m_bFirstCheckSpecial = false;
                GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.PakageChina, false, true);
            }
        }        
    }
}
