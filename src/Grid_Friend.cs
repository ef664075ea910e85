/*
 * Draws one friend row in two modes. The talk-friend Init shows an invite button, and the
 * leaderboard Init shows a send-heart button with a cooldown. Start looks up the widgets once and
 * wires both buttons, so the handlers act on whichever friend the latest Init stored. Sending a
 * heart asks for confirmation, posts to "/Message/SendHeart", then redraws the row through Init.
 * Inviting asks for confirmation, sends an invite image message and reports it to "/Login/Invite".
 * Each outcome except code "-32" ends in SetUsedList, which hides the invite button for good.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Grid_Friend : Form_Base
{
	public enum State
	{
		NONE,
		SEND,
		INVITE
	}
	MIButton bt_Send;
	MIButton bt_Invite;
	UITexture tx_Profile;
	UILabel lb_Name;
	UISprite sp_Black;
	State m_State;

	KakaoGameFriends.KakaotalkFriend m_TalkFriend;
	KakaoGameFriends.LeaderboardFriend m_GameFriend;
	Form_Friend m_FriendForm;
	Form_Invite m_InviteForm;
	Form_Friend.FriendListDelay m_SendTime;
	bool m_bInit = false;
	public Texture2D m_defaultTexture;
	public void Start()
	{
		if (!m_bInit)
		{
			m_bInit = true;
			GetLabel("bt_Invite/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend1");
			bt_Invite = GetButton("bt_Invite");
			bt_Send = GetButton("bt_Send");
			tx_Profile = transform.FindChild("tx_Profile").GetComponent<UITexture>();

			lb_Name = GetLabel("lb_Name");
			sp_Black = GetSprite("sp_Black");

			// ClickFinish runs as soon as Invite returns, before any popup is answered.
			bt_Invite.ButtonClicked += (arg, obj) =>
			{
				Invite();
				arg.Button.ClickFinish();
			};

			bt_Send.ButtonClicked += (arg, obj) =>
			{
				Form_MessageBox form = MIPopup.Show_MessageBox(m_GameFriend.nickname + GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend14"), "NOTICE",true);
				form.Button_OK.ButtonClicked += (ar1 ,ob1) =>
					{
						Dictionary<string, string> data = new Dictionary<string, string>();
						data.Add("friendID", m_GameFriend.userid);
						// The request sends the friend's userid as "friendID"; the result handler
						// only acts when ar.Result is true.
						MINetworkUtil.Instance.WebConnect("/Message/SendHeart", data, (ar, ob) =>
						{
							if (ar.Result)
							{
								JSONObject obj2 = (JSONObject)ob;
								// The friend list is refreshed from the server's reply before Init
								// re-runs, so GetSendHeartTime sees the new last-send time and the
								// button shows its cooldown.
								m_FriendForm.SetFriendList(obj2);
								Init(m_GameFriend, m_State, m_FriendForm);
								if(m_SendTime.bAllowKakaoMessage)
								ForKakao.Instance.SendMessage(m_GameFriend.userid, GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend13"), () => MIPopup.Show_MessageBox(m_GameFriend.nickname + GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend12"), "Notice"), (s1, s2) => MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend11"), "Notice"));
								else
									MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend11"), "Notice");

							}
						});
						// The button is released right after the request is issued, without
						// waiting for the reply.
						arg.Button.ClickFinish();
					};
				form.Button_Cancel.ButtonClicked += (ar1, ob1) => 
				{
					arg.Button.ClickFinish();
				};
				
				
			};
		}
	}

	/// <summary>
	/// Adding the friend to the invite form's UsedList is what keeps the invite button hidden when
	/// the talk-friend Init later redraws the same friend; only a confirmed invite (success true)
	/// also updates the friend form's invite count.
	/// </summary>
	void SetUsedList(bool success = false)
	{

		if (success)
			m_FriendForm.SetInviteCount();
		bt_Invite.gameObject.SetActive(false);
		m_InviteForm.UsedList.Add(m_TalkFriend);
	}
	public void Init(KakaoGameFriends.KakaotalkFriend friend, State state, Form_Friend friendForm, Form_Invite inviteForm)
	{
		if (!m_bInit)
			Start();

		m_TalkFriend = friend;
		m_FriendForm = friendForm;
		m_InviteForm = inviteForm;

		// The default texture is shown until the GetProfileImage coroutine fills tx_Profile from
		// the profile URL.
		tx_Profile.mainTexture = m_defaultTexture;


		m_State = state;
		bt_Send.gameObject.SetActive(false);
		// Friends already in UsedList, matched by userid, get no invite button.
		bt_Invite.gameObject.SetActive(!inviteForm.UsedList.Exists(obj => obj.userid == friend.userid));
		lb_Name.text = friend.nickname;
		StartCoroutine(gFunction.GetProfileImage(friend.profileImageUrl, tx_Profile));
	}

	public void Init(KakaoGameFriends.LeaderboardFriend friend, State state, Form_Friend form)
	{
		if (!m_bInit)
			Start();

		m_GameFriend = friend;
		m_FriendForm = form;
		tx_Profile.mainTexture = m_defaultTexture;
		m_State = state;

		// An empty or null dtLastSend means no send time is recorded for this friend, so the
		// button is enabled at once.
		m_SendTime = m_FriendForm.GetSendHeartTime(friend.userid);

		if (string.IsNullOrEmpty(m_SendTime.dtLastSend))
		{
			sp_Black.gameObject.SetActive(false);
			bt_Send.Label.gameObject.SetActive(false);
			bt_Send.collider.enabled = true;

		}
		else
		{
			// Elapsed time is local now, shifted by m_iTimeDefference seconds toward server time,
			// minus the server time of the last send.
			TimeSpan span = DateTime.Now.AddSeconds(GameDataManager.Instance.m_iTimeDefference) - gFunction.CalcServerTime(m_SendTime.dtLastSend);

			
			// Seconds left = SEND_HEART_TIME minus elapsed seconds; for example 3600 - 600 = 3000.
			// At zero or below, the row is enabled again.
			int left = int.Parse(GameDataManager.Instance.GameConfig.SEND_HEART_TIME) - (int)span.TotalSeconds;
			if (left <= 0)
			{
				sp_Black.gameObject.SetActive(false);
				bt_Send.Label.gameObject.SetActive(false);
				bt_Send.collider.enabled = true;
			}
			else
			{
				sp_Black.gameObject.SetActive(true);
				bt_Send.Label.gameObject.SetActive(true);
				bt_Send.collider.enabled = false;
				// The label shows hours and minutes, with seconds dropped: 3000 s gives 3000/3600
				// = 0 and (3000/60)%60 = 50, so "00:50"; 5000 s gives "01:23".
				bt_Send.Label.text = (left / 3600).ToString().ToString().PadLeft(2, '0') + ":" + ((left / 60) % 60).ToString().ToString().PadLeft(2, '0');
			}

		}
		bt_Send.gameObject.SetActive(true);
		bt_Invite.gameObject.SetActive(false);
		lb_Name.text = friend.nickname;
		StartCoroutine(gFunction.GetProfileImage(friend.profileImageUrl, tx_Profile));
	}

	void Invite()
	{
		// A friend on an unsupported device only gets a notice; no message is sent.
		if (!m_TalkFriend.supportedDevice)
			MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend10"), "Notice");
		else
		{
			Form_MessageBox form = MIPopup.Show_MessageBox("[ffaa00]" + m_TalkFriend.nickname + GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend9"), "Notice", true);
			form.Button_OK.ButtonClicked += (e, o) =>
				ForKakao.Instance.SendInviteImageMessage(m_TalkFriend,
				() =>
				{
					MINetworkUtil.Instance.WebConnect("/Login/Invite", null, (ev1, ob1) =>
						{
							if (ev1.Result)
							{
								(GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).CheckMessage(null);
								Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend7"), GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend8"));
								form2.Button_OK.ButtonClicked += (ev, ob) =>
									{
										SetUsedList(true);
									};
							}
							else
							{
								Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend2"), "Notice");
								form2.Button_OK.ButtonClicked += (ev, ob) =>
								{
									SetUsedList(false);
								};
							}


						}
					);

				},
				(code, eeee) =>
				{
					// Codes "-31", "-17" and "-500", and any unlisted code, mark the friend as
					// used once OK is pressed; "-32" only shows its notice, so the invite button
					// stays available.
					if (code == "-31")
					{
						Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend6"), "Notice");
						form2.Button_OK.ButtonClicked += (ev, ob) =>
						{
							SetUsedList(false);
						};
					}
					else if (code == "-17")
					{
						Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend5"), "Notice");
						form2.Button_OK.ButtonClicked += (ev, ob) =>
						{
							SetUsedList(false);
						};
					}
					else if (code == "-32")
					{
						Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend4"), "Notice");
					}
					else if (code == "-500")
					{
						Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend3"), "Notice");
						form2.Button_OK.ButtonClicked += (ev, ob) =>
						{
							SetUsedList(false);
						};
					}
					else
					{
						// Unlisted codes are shown to the player together with the code and the
						// second error value.
						Form_MessageBox form2 = MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Friend2") + " : " + code + " / " + eeee, "Notice");
						form2.Button_OK.ButtonClicked += (ev, ob) =>
						{
							SetUsedList(false);
						};
					}

				}
				);
		}
	}

}
