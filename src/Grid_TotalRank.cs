/*
 * Renders one row of the infinity ranking: nickname, score, a trophy sprite or a rank number, and
 * either a character sprite or a profile picture loaded from a URL. Start caches the widgets once,
 * and Init calls it when needed. Clicking the row asks the server for that user's info and opens
 * the user info form with the JSON result.
 */
using System;
using PritaDor;
using UnityEngine;

public class Grid_TotalRank : Form_Base
{
		private MIButton bt_Close;
		private gStruct.InfinityRank m_MyRank;
		private UILabel lb_Name;
		private UILabel lb_Score;
		private UILabel lb_Rank;
		private UISprite sp_Rank;
		private UISprite sp_Profile;
		private UITexture tx_Profile;
		private bool m_bInit;
		
		public void Start ()
		{
				if (!m_bInit)
				{
						m_bInit = true;
						lb_Name = GetLabel ("lb_Name");
						lb_Rank = GetLabel ("lb_Rank");
						lb_Score = GetLabel ("lb_Score");
						GetLabel ("lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_StageItem1");
						sp_Rank = GetSprite ("sp_Rank");
						sp_Profile = GetSprite ("sp_Profile");
						tx_Profile = transform.FindChild ("tx_Profile").GetComponent<UITexture> ();
				}
		}
		
		public void Init (gStruct.InfinityRank rank)
		{
				if (!m_bInit)
						Start ();

				m_MyRank = rank;

				// Clears any texture left from an earlier Init before a new picture, if any, is
				// loaded.
				tx_Profile.mainTexture = null;

				lb_Name.text = m_MyRank.sNickName;
			
				lb_Score.text = m_MyRank.iScore <= 0 ? "0" : m_MyRank.iScore.ToString ("#,##");

				// Any rank of 3 or below takes the trophy branch, and the sprite name is the rank
				// appended, so rank 2 gives "infinite_trophy2".
				if (m_MyRank.Ranking <= 3){
						lb_Rank.gameObject.SetActive (false);
						sp_Rank.gameObject.SetActive (true);
						sp_Rank.spriteName = "infinite_trophy" + m_MyRank.Ranking;
				} else {
						lb_Rank.gameObject.SetActive (true);
						sp_Rank.gameObject.SetActive (false);
						lb_Rank.text = m_MyRank.Ranking.ToString ();
				}
				// Without a platform URL, the character number is used as the profile sprite name.
				if (m_MyRank.sPlatformURL == null || m_MyRank.sPlatformURL.Equals("")) {
						sp_Profile.spriteName = m_MyRank.sCharacterNo;
						sp_Profile.gameObject.SetActive (true);
						tx_Profile.gameObject.SetActive (false);
				} else {
						tx_Profile.gameObject.SetActive (true);
						// The coroutine loads the image into tx_Profile while the row is already
						// shown.
						StartCoroutine (gFunction.GetProfileImage (m_MyRank.sPlatformURL, tx_Profile));
						sp_Profile.gameObject.SetActive (false);
				}
				
		}
		
		public void OnClick ()
		{
				// The row's user ID is sent as the last argument. Only a successful result opens
				// the user info form, marked as another user's profile.
				MINetworkUtil.Instance.WebConnect ("/Login/GetUserInfo", null, delegate(PritaDor.ResultEventArgs ar,object ob) {
			
						if (ar.Result) {
							JSONObject jsonResult = (JSONObject) ob;
							Form_UserInfo form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm (BaseSceneControl.FormName.UserInfo) as Form_UserInfo;
							form.Init (jsonResult, ProfileButton.ProfileState.OTHER);
						}

				}, true, m_MyRank.sUserID);
		}
}
