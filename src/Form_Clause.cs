/*
 * Shows a terms-agreement popup with two toggles and closes it once both are checked. Start gives
 * both toggles the same text key, caches them, and sets the popup panel to depth 500 above its
 * modal backdrop at 499, so the popup draws over the backdrop.
 */
using UnityEngine;


public class Form_Clause : Form_Base {

	private GameObject m_gScrollView_Top;
	private GameObject m_gScrollView_Bottom;

	private UIToggle tg_Top;
	private UIToggle tg_Bottom;

	public Form_Clause()
	{
	}


	new public void Start()
	{
		StartShowAnimation(false, 0.6f, 0.0f, UITweener.Method.BounceIn);
		GetLabel("Toggle_Bottom/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Clause1");
		GetLabel("Toggle_Top/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Clause1");
		this.m_Panel.depth = 500;
		this.m_Panel.sortingOrder = 500;

		UIPanel panel = this.gModalBox.GetComponent<UIPanel>();
		panel.depth = 499;
		panel.sortingOrder = 499;

		m_gScrollView_Top = GetGameObject("ScrollView_Top");
		m_gScrollView_Bottom = GetGameObject("ScrollView_Bottom");
		SetSubPanelDepth(m_gScrollView_Top, 1);
		SetSubPanelDepth(m_gScrollView_Bottom, 1);

		tg_Top = GetCheckBox("Toggle_Top");
		tg_Bottom = GetCheckBox("Toggle_Bottom");
	}

	public void SetAgree()
	{
		// If either toggle is off, nothing happens and the popup stays open. Otherwise the current
		// scene control is cast to LoginSceneControl and its login button is shown before closing.
		if(tg_Top.value && tg_Bottom.value)
		{
			(GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl).bt_KakaoLogin.gameObject.SetActive(true);
			Close();
		}
	}
}
