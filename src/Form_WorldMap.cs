/*
 * Runs the world-map form. Start plays the show animation, caches the labels and buttons, fills
 * the point totals and marks each shop button as open or locked. Open shops go through OpenShop to
 * the point-shop form with the matching ShopType. Locked ones show a short message in a tweened
 * box for one second. Close restarts a lobby background track and registers a FormClosed handler
 * that turns the lobby's main buttons back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PritaDor;

public class Form_WorldMap : Form_Base
{
	GameObject m_gInfo = null;
	GameObject m_gMenu = null;
	GameObject m_gMessage = null;

	MIButton bt_CPShop = null;
	MIButton bt_GPShop = null;
	MIButton bt_PPShop = null;
	MIButton bt_RandomFriend = null;
	MIButton bt_Farm = null;
	MIButton bt_Close = null;

	UILabel lb_BattlePoint = null;
	UILabel lb_GamePoint = null;
	UILabel lb_CummuPoint = null;
	UILabel lb_Message = null;

	TweenScale ts_Message = null;

	public void Start()
	{
		StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);

		m_gMenu = GetGameObject("Menu");
		m_gInfo = GetGameObject("Menu/Info");
		m_gMessage = GetGameObject("Menu/Message");

		lb_BattlePoint = GetLabel("lb_BattlePoint");
		lb_GamePoint = GetLabel("lb_GamePoint");
		lb_CummuPoint = GetLabel("lb_CummuPoint");
		lb_Message = GetLabel("lb_Message");

		bt_CPShop = GetButton("bt_CPShop");
		bt_GPShop = GetButton("bt_GPShop");
		bt_PPShop = GetButton("bt_PPShop");
		bt_RandomFriend = GetButton("bt_RandomFriend");
		bt_Farm = GetButton("bt_Farm");
		bt_Close = GetButton("Menu/bt_Close");

		ts_Message = m_gMessage.GetComponent<TweenScale>();

		SetSubPanelDepth(m_gMenu, 5);
		// Info, which sits inside Menu, gets a much higher sub-panel depth than Menu.
		SetSubPanelDepth(m_gInfo, 51);

		SetInfo();

		bt_Close.ButtonClicked += CloseButtonClicked;
		bt_CPShop.ButtonClicked += ClickCPShopButtonClicked;
		bt_GPShop.ButtonClicked += ClickGPShopButtonClicked;
		bt_PPShop.ButtonClicked += ClickPPShopButtonClicked;
		bt_RandomFriend.ButtonClicked += ClickRandomFriendClicked;
		bt_Farm.ButtonClicked += ClickFarmButtonClicked;

		// Three shops are shown open and two locked. Locking only changes the look; every click
		// handler is wired either way, and the locked ones show a message instead of a shop.
		SetShopOpenSetting(true, bt_CPShop);
		SetShopOpenSetting(true, bt_GPShop);
		SetShopOpenSetting(true, bt_PPShop);
		SetShopOpenSetting(false, bt_RandomFriend);
		SetShopOpenSetting(false, bt_Farm);

		m_gMessage.SetActive(false);
	}

	public void SetInfo()
	{
		int gamePoint = 100;
		// The format "#,##" prints nothing for zero, so zero is written out as "0"; 1234 would
		// show as 1,234.
		lb_GamePoint.text = (gamePoint == 0) ? "0" : gamePoint.ToString("#,##");

		int cummulativePoint = 100;
		lb_CummuPoint.text = (cummulativePoint == 0) ? "0" : cummulativePoint.ToString("#,##");

		int pvpPoint = 100;
		lb_BattlePoint.text = (pvpPoint == 0) ? "0" : pvpPoint.ToString("#,##");
	}

	void SetClosedShopClickMessage(string m_sMessage)
	{

		// Does nothing while a message is already visible, so only one coroutine runs at a time
		// and the text is not replaced mid-display.
		if(!m_gMessage.activeSelf)
		{
			lb_Message.text = m_sMessage;
			StartCoroutine(ClosedShopMessage());
		}
	}

	IEnumerator ClosedShopMessage()
	{
		// Rewinding and re-enabling the tween replays it from the start each time the box opens.
		ts_Message.ResetToBeginning();
		ts_Message.enabled = true;
		m_gMessage.gameObject.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		m_gMessage.gameObject.SetActive(false);
	}

	/// <summary>
	/// True gives the sprite a full white tint and hides the sp_Lock child; false dims the sprite
	/// to 40% grey and shows the lock.
	/// </summary>
	void SetShopOpenSetting(bool state, MIButton Shop)
	{
		Shop.Sprite.color = state	? new Color(1f, 1f, 1f)		: new Color(0.4f, 0.4f, 0.4f);
		GameObject sp_Lock = Shop.transform.FindChild("sp_Lock").gameObject;
		Debug.Log(sp_Lock);
		sp_Lock.SetActive(!state);
	}

	private void ClickCPShopButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		OpenShop(Form_PointShop.ShopType.CommunityShop);
		arg.Button.ClickFinish();
	}

	private void ClickGPShopButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		OpenShop(Form_PointShop.ShopType.GamePointShop);
		arg.Button.ClickFinish();
	}

	private void ClickPPShopButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		OpenShop(Form_PointShop.ShopType.PvpShop);
		arg.Button.ClickFinish();
	}

	private void ClickFarmButtonClicked(ButtonClickEventArgs arg, object obj)
	{
		SetClosedShopClickMessage("VIP6 달성시 오픈됩니다");
		arg.Button.ClickFinish();
	}

	private void ClickRandomFriendClicked(ButtonClickEventArgs arg, object obj)
	{
		SetClosedShopClickMessage("VIP7 달성시 오픈됩니다");
		arg.Button.ClickFinish();
	}

	private void OpenShop(Form_PointShop.ShopType Type)
	{
		Form_PointShop form =
			GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.PointShop, false, false) as Form_PointShop;
		form.PointShopInit(Type);
	}

	/// <summary>
	/// Calls base.Close first, then subscribes to FormClosed. The handler casts the current scene
	/// control to LobbySceneControl, so lobby is null there if another scene is open.
	/// </summary>
	public override void Close()
	{
		base.Close();

		//사실 뭐로 초기화하던 상관없다.
		GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);

		FormClosed += (str, obj) =>
		{
			LobbySceneControl lobby = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
			lobby.MainFormInstance.SetMainButtons(true, true);
		};
	}

	public void OnDestroy()
	{

	}

}
