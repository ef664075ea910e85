/*
 * Runs a cartoon form. Its start sets background track BGM_2. Each click reads the first clip on
 * the first child's Animator: if that clip is named "skip" the form closes; otherwise the animator
 * gets StateNum 1 and the AniState trigger. Closing picks new music from the object's name, runs
 * the base close, then opens a follow-up cartoon or the lobby main form, also chosen by name.
 */
using UnityEngine;

public class CartoonControl : Form_Base
{
    private Animator m_Animator;

    public CartoonControl()
    {
    }

    public void Start()
    {
        GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_2);
    }

    public void OnClick()
    {
        // The Animator is looked up again on every click, so it always belongs to the object
        // currently at child index 0.
        m_Animator = transform.GetChild(0).GetComponent<Animator>();

        // Takes the name of the first clip playing on animator layer 0 to tell which cartoon stage
        // is showing.
        string state = m_Animator.GetCurrentAnimationClipState(0)[0].clip.name;

        if (state.Equals("skip"))
        {
            Close();
        }
        else
        {
            m_Animator.SetInteger("StateNum", 1);
            m_Animator.SetTrigger("AniState");
        }        
    }

    public override void Close()
    {
        // Music is switched before the base close starts, so the new track begins as the close
        // animation plays.
        CheckChangeSoundList();

        base.Close();

        // An object name containing "1_1" chains straight into cartoon 2 with argument "0" once
        // this one starts closing.
        if (gameObject.name.Contains("1_1"))
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenCartoon(2, "0", null);
        }

        //인트로 카툰을 보고 다른 캐릭터 카툰을 보았을 때는 해당되지 않는다.
        if (gameObject.name.Contains("2_0") || gameObject.name.Contains("2_1"))
        {
            // The cast expects the current scene control to be the lobby control; the newly opened
            // main form is stored on it.
            LobbySceneControl LobbyControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            LobbyControl.MainFormInstance = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Main, true) as Form_Main;
        }
    }

    private void CheckChangeSoundList()
    {
        string[] name = { "2_0", "2_1"};

        // A name containing "1_0" stops the music; a name containing "2_0" or "2_1" starts BGM_4
        // instead.
        if (gameObject.name.Contains("1_0"))
        {
            GameDataManager.Instance.m_cSoundControl.StopBGAudio();
        }

        for (int i = 0; i < name.Length; i++)
        {
            if (gameObject.name.Contains(name[i]))
            {
                GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);
            }
        }

    }
}
