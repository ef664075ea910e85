/*
 * Shows a ranking popup that lists leaderboard entries in a scroll view and summarizes the current
 * user's own rank, score and profile picture in a separate panel. Start runs once to build a pool
 * of 15 hidden row objects; Init supplies the data and then calls InitGrid, which activates up to
 * ten rows and starts the Check coroutine. Check polls the scroll position and calls AddGridCell
 * to move a pooled row from one end of the visible window to the other, so no more than ten rows
 * stay active. SetGridChild positions each row, names it after its list index and fills it from
 * the shared list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Form_TotalRank : Form_Base {
	public GameObject m_pfGrid_TotalRank;

	private Transform m_tScrollView;
	private GameObject m_gNotHave;

	private MIButton bt_Close;

	List <gStruct.InfinityRank> m_InfinityRankList;
	gStruct.InfinityMyRank m_MyInfinityRank;

	private bool m_bInit;

	/// <summary>
	/// Index of the next entry to show below the window; the entries on screen end just before it.
	/// </summary>
	int m_GridIndex; //Cell의 Index
	/// <summary>
	/// Number of pooled rows that are currently active.
	/// </summary>
	int m_ActiveIndex; //Active의 Index

	int m_iGridHeight = 120;
	int m_iGridWidth = 590;
	int m_ifirstCellPosX = 0;
	int m_ifirstCellPosY = 480;

	int m_iWidth = 1;
	int m_iMaxLine = 10;

	/// <summary>
	/// Init also calls this, so the m_bInit guard keeps the setup and the 15-row pool from being
	/// built twice.
	/// </summary>
	public void Start() {
		if (!m_bInit) {
			m_bInit = true;
			StartShowAnimation (false, 0.6f, 0f, UITweener.Method.BounceIn);

			GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_TotalRank1");
			GetLabel("MyRank/lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_TotalRank2");
			GetLabel("NotHave/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_TotalRank4");

			m_tScrollView = transform.FindChild ("ScrollView");
			SetSubPanelDepth(m_tScrollView.gameObject, 1);

			m_gNotHave = GetGameObject ("NotHave");

			bt_Close = GetButton ("bt_Close");
			bt_Close.ButtonClicked += CloseButtonClicked;

			for (int i = 0; i < 15; i++) {
				Transform clone = (Instantiate (m_pfGrid_TotalRank) as GameObject).transform;
				clone.parent = m_tScrollView;
				clone.localScale = Vector3.one;
				clone.localPosition = new Vector3 (0, 0, 0);
				clone.gameObject.name = m_pfGrid_TotalRank.name;
				clone.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Passing true hides every pooled row and stops Check before the window is rebuilt from entry
	/// 0.
	/// </summary>
	void InitGrid(bool refresh = false) {
		//refresh 해야하는 상황이면 뒤로 안가게 초기화시키는부분
		if (refresh) {
			for (int i = 0; i < m_tScrollView.childCount; i++){
				m_tScrollView.GetChild(i).gameObject.SetActive(false);
			}
			StopCoroutine ("Check");
		}

		m_GridIndex = 0; //Cell의 Index초기화
		m_ActiveIndex = 0; //Active의 Index초기화

		m_tScrollView.GetComponent<UIScrollView>().ResetPosition ();

		// Shows no more than ten rows; for example, a 4-entry list activates rows 0 to 3.
		int iMaxLine = m_iMaxLine >= m_InfinityRankList.Count ? m_InfinityRankList.Count : m_iMaxLine;

		if (m_InfinityRankList.Count == 0) {
			m_gNotHave.SetActive(true);
			StopCoroutine ("Check");
		} else {
			m_gNotHave.SetActive(false);
			for (int i = 0; i < iMaxLine; i++) {
				AddGridCell (true);
			}

			StartCoroutine ("Check");
		}
	}

	public void Init (List <gStruct.InfinityRank> list, gStruct.InfinityMyRank myRank) {
		if (!m_bInit) {
			Start ();
		}

		m_InfinityRankList = list;

		m_MyInfinityRank = myRank;

		GetLabel ("MyRank/lb_Name").text = GameDataManager.Instance.UserInfo.sNickName;
		// Zero or less is written as "0" because the "#,##" format turns zero into an empty
		// string.
		GetLabel ("MyRank/lb_Score").text = m_MyInfinityRank.iScore <= 0 ? "0" : m_MyInfinityRank.iScore.ToString ("#,##");
		// Ranks 1 to 3 use a trophy sprite whose name ends in the rank, ranks up to 100 show the
		// number, and any higher rank shows a localized prefix followed by a percentile.
		if (m_MyInfinityRank.myRank <= 3) {
			GetLabel ("MyRank/lb_Rank").gameObject.SetActive (false);
			GetSprite ("MyRank/sp_Rank").spriteName = "infinite_trophy" + m_MyInfinityRank.myRank;
		} else if (m_MyInfinityRank.myRank <= 100) {
			GetSprite ("MyRank/sp_Rank").gameObject.SetActive (false);
			GetLabel ("MyRank/lb_Rank").text = m_MyInfinityRank.myRank.ToString ();
		} else {
			GetSprite ("MyRank/sp_Rank").gameObject.SetActive (false);
			GetLabel ("MyRank/lb_Rank").text = GameDataManager.Instance.m_LanguageControl.XMLGetText ("Form_TotalRank3") + m_MyInfinityRank.myRankPercent + "%";
		}
		// With no platform URL, the sprite of the selected character is shown; otherwise the image
		// is loaded into the texture by a coroutine.
		if (string.IsNullOrEmpty (GameDataManager.Instance.UserInfo.sPlatformURL)) {
			GetSprite ("MyRank/sp_Profile").spriteName = GameDataManager.Instance.CharacterList.Find (obj => obj.bSelect == true).sCharacterNo;
			transform.FindChild ("MyRank/tx_Profile").gameObject.SetActive (false);
		} else {
			StartCoroutine (gFunction.GetProfileImage(GameDataManager.Instance.UserInfo.sPlatformURL, transform.FindChild ("MyRank/tx_Profile").GetComponent<UITexture> ()));
			GetSprite ("MyRank/sp_Profile").gameObject.SetActive (false);
		}
		InitGrid ();
	}

	/// <summary>
	/// Returns the first inactive pooled row, or null if every row is active.
	/// </summary>
	Transform GetUnusedGrid() {
		for (int i = 0; i < m_tScrollView.childCount; i++){
			if ( m_tScrollView.GetChild(i).gameObject.activeSelf == false ) {
				return m_tScrollView.GetChild (i);
			}
		}
		return null;
	}

	IEnumerator Check() {
		while (true) {
			//현재 위치가 end grid 앞에 있으면 추가
			if (m_tScrollView.localPosition.y > (m_iGridHeight / m_iWidth) * m_GridIndex - m_iGridHeight * m_iMaxLine) {
				if (m_GridIndex < m_InfinityRankList.Count) {
					AddGridCell ();
				}
			}

			//현재 위치가 fist grid 앞에 있으면 추가
			if (m_tScrollView.localPosition.y < (m_iGridHeight / m_iWidth) * (m_GridIndex - 1) - m_iGridHeight * m_iMaxLine) {
				if (m_GridIndex - m_iMaxLine * m_iWidth - 1 >= 0) {
					AddGridCell (false);
				}
			}
			yield return new WaitForSeconds(0.001f);
		}
	}

	void AddGridCell(bool DownMove = true) {
		// 1. 비활성화 되있는 Grid구하기.

		Transform tUf = GetUnusedGrid();

		if (DownMove == true) {
			//Grid에 Child붙여주고 GridIndex를 ++해줌. => 아래로 갈 경우
			SetGridChild (tUf, m_GridIndex);

			//증가시켜주고
			m_GridIndex++;
			m_ActiveIndex++;

			//보여지는 Grid의 개수가 초과했을때는탈피
			if (m_ActiveIndex > m_iMaxLine * m_iWidth) {
				// Rows are found by the names SetGridChild gives them; adding row 10 makes
				// m_GridIndex 11 and hides row "0".
				m_tScrollView.FindChild ((m_GridIndex - m_iMaxLine * m_iWidth - 1).ToString ()).gameObject.SetActive (false);
				m_ActiveIndex--;
			}

		} else {
			// With m_GridIndex at 11, this restores row 0; after the decrement, row "10" is the
			// one hidden.
			int iIndex = m_GridIndex - m_iMaxLine * m_iWidth - 1;
			SetGridChild (tUf, iIndex);

			m_GridIndex--;
			m_ActiveIndex++;

			//보여지는 Grid의 개수가 초과했을때는탈피
			if (m_ActiveIndex > m_iMaxLine * m_iWidth) {
				m_tScrollView.FindChild (m_GridIndex.ToString ()).gameObject.SetActive (false);
				m_ActiveIndex--;
			}
		}
	}

	void SetGridChild(Transform ts , int index) {
		ts.gameObject.SetActive (true);
		ts.gameObject.name = index.ToString ();
		// With m_iWidth 1, x stays 0 and y = 480 - index*120, so row 3 sits at y 120.
		ts.localPosition = new Vector3 (m_ifirstCellPosX + index % m_iWidth * m_iGridWidth, m_ifirstCellPosY - (index / m_iWidth) * m_iGridHeight, 0f);

		ts.GetComponent<Grid_TotalRank> ().Init (m_InfinityRankList [index]);
	}
}
