/*
 * Shows a purchase offer for the elite unit package with a bounce-in animation. Buying hands off
 * to the SDK control. Closing logs a cancel event, then either resumes tutorial step 8 or returns
 * to the lobby, depending on two static flags that callers set before showing the form. Closing
 * and Disappear both clear those flags and the first-enter-unit marker, so the next showing starts
 * clean.
 */
using UnityEngine;

public class Form_PakageEliteUnit : Form_Base 
{

	private MIButton bt_Check;
	private MIButton bt_Close;

	private bool m_bInit = false;
    public static bool GameResultAppear = false;
    public static bool TutorialAppear = false;

	// Use this for initialization
	public void Start () {
		if(!m_bInit)
		{
			StartShowAnimation (false, 0.6f, 0, UITweener.Method.BounceIn);
			m_bInit = true;

			bt_Check = GetButton("bt_Check");
			bt_Close = GetButton("bt_Close");

			bt_Check.ButtonClicked += FormCheckEvent;
			bt_Close.ButtonClicked += FormCloseEvent;
		}
	}

	private void FormCloseEvent(PritaDor.ButtonClickEventArgs arg, object obj)
	{
		gFunction.UMEventPakage(gConstant.UMEventType.BUY_CANCEL, "UNIT");

        // TutorialAppear takes priority when both flags are set, so the lobby scene change happens
        // only when the tutorial flag is off.
        if(TutorialAppear)
        {
            gFunction.CheckTutorial(8);
        }
        else if(GameResultAppear)
        {
            gFunction.ChangeScene(Loading.LoadScene.LOBBY);
        }
        TutorialAppear = false;
        GameResultAppear = false;
        GameDataManager.Instance.m_bFirstEnterUnit = false;


		this.gameObject.SetActive(false);
		arg.Button.ClickFinish();
	}

	private void FormCheckEvent(PritaDor.ButtonClickEventArgs arg, object obj)
	{
		gFunction.UMEventPakage(gConstant.UMEventType.CLICK_BUY, "UNIT");

		GameDataManager.Instance.m_SDKControl.PakageEliteUnitItemPurchaseItem();
		arg.Button.ClickFinish();
	}

    public void Disappear()
    {
        TutorialAppear = false;
        GameResultAppear = false;
        GameDataManager.Instance.m_bFirstEnterUnit = false;

        this.gameObject.SetActive(false);
    }
}
