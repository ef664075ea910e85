/*
 * Shows a scrollable catalogue of unit entries, filtered either by grade or to enemies, using a
 * fixed pool of 50 grid cells created once under the scroll view. InitInfoList builds the filtered
 * list and seeds up to 20 cells. The Check coroutine then watches the scroll position and calls
 * AddGridCell to show the next index or to re-show an earlier one, keeping at most m_iMaxLine *
 * m_iWidth (32) cells active. Cells are renamed to their list index so AddGridCell can find and
 * hide the cell leaving the window. m_GridIndex and m_ActiveIndex hold that window state and are
 * reset on every rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gStruct;
using static gConstant;

public class Form_Book : Form_Base
{
	public GameObject m_pfGrid_Book; // Inspecter 연결
	
	#region 변수
	private MIButton bt_Close;
	
	private Transform m_tScrollView; // Scroll View 
	
	private List<BaseUnitInfo> m_OneStarList;
	private List<GameObject> m_TitleList;

	private int m_iGridHeight = 150;
	private int m_iGridWidth = 140; // Grid 사이의 폭 정보
	
	// 첫번째 Grid Cell 의 정보
	private int m_ifirstCellPosY = 350;
	private int m_ifirstCellPosX = -220;
	
	private int m_iWidth = 4; // 화면당 가로 줄 수
	/// <summary>
	/// Number of rows kept alive at once; with m_iWidth 4 the active window holds 32 cells.
	/// </summary>
	private int m_iMaxLine = 8;
	
	private int m_GridIndex = 0;
	private int m_ActiveIndex = 0;
	
	private bool m_bFirst = false;
	#endregion 

	#region 초기화
	public void Start()
	{
		// The form sits at depth 250 and the modal box at 249, directly beneath it.
		m_Panel.sortingOrder = 250;
		m_Panel.depth = 250;
		
		var modalBox = gModalBox.GetComponent<UIPanel>();
		modalBox.depth = 249;
		modalBox.sortingOrder = 249;
		
		StartShowAnimation(false, 0.6f, 0f, UITweener.Method.BounceIn);
		
		bt_Close = GetButton("bt_Close");
		bt_Close.ButtonClicked += CloseButtonClicked;
		
		m_tScrollView = transform.FindChild("ScrollView");
		SetSubPanelDepth(m_tScrollView.gameObject, 1);
		
		m_TitleList = new List<GameObject>();
		// Index 0 is the enemy title and 1 to 5 follow, so InitInfoList can use a grade value
		// directly as the index of its own title.
		m_TitleList.Add(transform.FindChild("Lines/Line_E").gameObject);
		for(int i=0; i<5; i++)
		{
			m_TitleList.Add(transform.FindChild("Lines/Line_" + (i+1)).gameObject);
		}
		
		InitGrid();
		
		// Until the form has opened, ResetGrid ignores toggle callbacks, so toggles firing during
		// setup do not rebuild the initial grade-1 list from InitGrid.
		FormOpened += delegate {
			m_bFirst = true;
		};
	}
	
	// 그리드를 미리 생성시킨다.
	private void InitGrid()
	{	
		m_GridIndex = 0;
		m_ActiveIndex = 0;
		
		for(int i=0; i<50; i++)
		{
			Transform _tfGrid = (GameObject.Instantiate(m_pfGrid_Book) as GameObject).transform;
			_tfGrid.parent = m_tScrollView;
			_tfGrid.localScale = Vector3.one;
			_tfGrid.localPosition = new Vector3(0,0,0);
			_tfGrid.gameObject.name = m_pfGrid_Book.name;
			_tfGrid.gameObject.SetActive(false);
		}
		
		InitInfoList(1);
	}

	private void InitInfoList(int grade, bool bEnemy = false)
	{
		// Stopping by name matches the string-based StartCoroutine at the end of this method;
		// without it a second Check loop would run against the reset indices.
		StopCoroutine("Check");
		
		m_GridIndex = 0;
		m_ActiveIndex = 0;
		
		m_tScrollView.GetComponent<UIScrollView>().ResetPosition();
		
		for(int i=0; i<m_tScrollView.childCount; i++)
		{
			m_tScrollView.GetChild(i).gameObject.SetActive(false);
		}
		
		m_OneStarList = new List<BaseUnitInfo>();

		for(int i=0; i<m_TitleList.Count; i++)
		{
			m_TitleList[i].SetActive(false);
		}
		
		if(bEnemy == false)
		{
			m_TitleList[grade].SetActive(true);
			
			for(int i=0; i<GameDataManager.Instance.BaseUnitInfoList.Length; i++)
			{
				m_OneStarList.AddRange(GameDataManager.Instance.BaseUnitInfoList[i].FindAll(obj => obj.sGrade == grade && !obj.sSlotTypeString.Contains("M_") && obj.sUnitNo != "U0000000"));
			}
		}
		else
		{
			m_TitleList[0].SetActive(true);
			
			for(int i=0; i<GameDataManager.Instance.BaseUnitInfoList.Length; i++)
			{
				m_OneStarList.AddRange(GameDataManager.Instance.BaseUnitInfoList[i].FindAll(obj => obj.sSlotTypeString.Contains("M_") && obj.sUnitNo != "U0000000" && !obj.sSlotTypeString.Contains("M_BOSS")));
			}
		}
		// Seeds at most 20 cells. An empty list seeds none, and Check then adds nothing because
		// m_GridIndex is not below Count.
		var _iCount = 20;
		
		if(m_OneStarList.Count < _iCount)
			_iCount = m_OneStarList.Count;
			
		for(int i=0; i<_iCount; i++)
		{
			AddGridCell(true);
		}
		
		StartCoroutine("Check");
	}
	#endregion

	#region 델리게이트 / 버튼 함수

	public void ResetGrid(UIToggle toggle)
	{
		if(m_bFirst == true)
		{
			// The toggle's last character picks the list: "E" selects enemies, and anything else
			// is parsed as the grade, so a name ending in 3 shows grade 3.
			var _sIndex = toggle.name.Substring(toggle.name.Length-1);
			
			if( _sIndex == "E")
			{
				InitInfoList(0, true);
			}
			else
			{
				InitInfoList(int.Parse(_sIndex));
			}
		}
	}
	#endregion

	#region 그리드 관리 함수

	private Transform GetUnusedGrid()
	{
		for(int i=0; i<m_tScrollView.childCount; i++)
		{
			if(m_tScrollView.GetChild(i).gameObject.activeSelf == false)
			{
				return m_tScrollView.GetChild(i);
			}
		}
		
		return null;
	}
	#endregion 


	#region 코루틴 함수

	private IEnumerator Check()
	{
		while(true)
		{
			for(int i=0; i<5; i++)
			{
				// This uses integer math: 150/4 is 37 and 150*8 is 1200. With m_GridIndex 20 the
				// threshold is 740-1200 = -460, and while the view's y is above it the next index
				// is shown, at most five steps per pass.
				if(m_tScrollView.localPosition.y > ((m_iGridHeight/m_iWidth) * m_GridIndex) - (m_iGridHeight * m_iMaxLine))
				{
					if(m_GridIndex < m_OneStarList.Count)
					{
						AddGridCell(true);
					}
					else
						break;
				}
							
				if(m_tScrollView.localPosition.y < ((m_iGridHeight/m_iWidth) * (m_GridIndex - 1)) - (m_iGridHeight * m_iMaxLine))
				{
					// Scrolls back up only while an index below the window exists; with
					// m_GridIndex 40 this re-shows index 7.
					if((m_GridIndex - m_iMaxLine * m_iWidth - 1) >= 0)
					{
						AddGridCell(false);
					}
					else
						break;
				}
			}
			yield return new WaitForSeconds(0.001f);
		}
	}
	private void AddGridCell(bool DownMove=true)
	{		
		var _tfGrid = GetUnusedGrid();
		
		if(DownMove == true)
		{
			SetGridChild(_tfGrid, m_GridIndex);
				
			m_GridIndex++;
			m_ActiveIndex++;
			
			// Past the 32-cell limit the oldest cell is hidden: after showing index 32,
			// m_GridIndex is 33 and cell "0" (33-32-1) is hidden.
			if(m_ActiveIndex > m_iMaxLine * m_iWidth)
			{
				m_tScrollView.FindChild((m_GridIndex - m_iMaxLine * m_iWidth - 1).ToString()).gameObject.SetActive(false);
				m_ActiveIndex--;
			}
		}
		else
		{
			// Re-shows the index just above the window and then hides the highest active one; for
			// example, m_GridIndex 40 shows 7 and then hides "39".
			var _index = m_GridIndex - m_iMaxLine * m_iWidth - 1;
			SetGridChild(_tfGrid, _index);

			m_GridIndex--;
			m_ActiveIndex++;

			if(m_ActiveIndex > m_iMaxLine * m_iWidth)
			{
				m_tScrollView.FindChild(m_GridIndex.ToString()).gameObject.SetActive(false);
				m_ActiveIndex--;
			}
		}
	}
	
	private void SetGridChild(Transform ts, int index)
	{
		ts.gameObject.SetActive(true);
		ts.gameObject.name = index.ToString();
		
		// The column is index % 4 and the row is index / 4, so index 5 lands at x -220+140 = -80
		// and y 350-150 = 200.
		ts.localPosition = new Vector3(m_ifirstCellPosX + (index%m_iWidth)*m_iGridWidth, m_ifirstCellPosY - (index/m_iWidth)*m_iGridHeight,00);
		
		ts.GetComponent<Grid_Book>().Init(m_OneStarList[index]);
	}

	#endregion  
}
