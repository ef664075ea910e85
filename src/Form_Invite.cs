/*
 * Shows the invite list of game friends in a scroll view that reuses a fixed pool of row objects.
 * Start copies the friend dictionary into m_FriendList, creates 15 hidden rows and calls InitGrid,
 * which fills the first rows and starts the Check coroutine. Check compares the scroll offset
 * against the current window and calls AddGridCell, which places a hidden row at the next index
 * below or the previous index above and hides the row at the far end. Each row is named after its
 * list index, and that name is how the far row is later found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Form_Invite : Form_Base
{
    public Form_Invite() { }
    public GameObject m_pf_Grid_Friend;

    private GameObject m_gNotHave;
    private Transform m_tScrollView;
    private MIButton bt_Close;

    /// <summary>
    /// Row pitch and the y of the first row: index 0 sits at y 480 and each following line sits 120
    /// lower.
    /// </summary>
    private int m_iGridHeight = 120;
    private int m_iGridWidth = 590;
    private int m_ifirstCellPosY = 480;

    /// <summary>
    /// Columns per line; positions use index % m_iWidth and index / m_iWidth, so with 1 every index
    /// gets its own line.
    /// </summary>
    private int m_iWidth = 1;
    private int m_iMaxLine = 10; // 자식 개수.

    /// <summary>
    /// Filled from KakaoGameFriends in Start; a row's name is its index into this list.
    /// </summary>
    private List<KakaoGameFriends.KakaotalkFriend> m_FriendList;
    /// <summary>
    /// Created empty in Start and only handed out through UsedList.
    /// </summary>
    private List<KakaoGameFriends.KakaotalkFriend> m_UsedList;
    private Form_Friend m_FriendForm;
    /// <summary>
    /// One past the highest list index shown; the next row added at the bottom takes this index.
    /// </summary>
    private int m_GridIndex;
    /// <summary>
    /// Number of active rows, brought back to at most m_iMaxLine * m_iWidth at the end of each
    /// AddGridCell.
    /// </summary>
    private int m_ActiveIndex;
    /// <summary>
    /// Not assigned anywhere in this class, so it stays 0 and rows sit at x 0 plus their column
    /// offset.
    /// </summary>
    private int m_ifirstCellPosX;

    public void Start()
    {
        StartShowAnimation(false);
        this.GetLabel("Info/lb_Left").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Invite1");
        this.GetLabel("Info/lb_Right").text =  GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Invite2");
        this.GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Invite3");
        this.GetLabel("NotHave/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Invite4");
        m_tScrollView = transform.FindChild("ScrollView");
        SetSubPanelDepth(m_tScrollView.gameObject, 1);
        m_gNotHave = this.GetGameObject("NotHave");
        bt_Close = this.GetButton("bt_Close");

        m_FriendList = new List<KakaoGameFriends.KakaotalkFriend>();
        m_UsedList = new List<KakaoGameFriends.KakaotalkFriend>();

        foreach (KeyValuePair<string, KakaoGameFriends.KakaotalkFriend> element in KakaoGameFriends.Instance.kakaotalkFriends)
        {
            m_FriendList.Add(element.Value);
        }

        bt_Close.ButtonClicked += CloseButtonClicked;

        // Pool of 15 hidden rows; at most m_iMaxLine * m_iWidth rows stay active, plus one briefly
        // inside AddGridCell, so GetUnusedGrid has spares.
        for (int i = 0; i < 15; i++)
        {
            Transform Grid = (Instantiate(m_pf_Grid_Friend) as GameObject).transform;
            Grid.parent = m_tScrollView;
            Grid.localScale = Vector3.one;
            Grid.localPosition = new Vector3(0, 0, 0);
            Grid.gameObject.name = m_pf_Grid_Friend.name;
            Grid.gameObject.SetActive(false);
        }

        InitGrid();    // 그리드 초기화
    }

    private void InitGrid(bool refresh = false)
    {
        if (refresh)
        {
            // 모든 스크롤 뷰 자식 Not Active
            for (int i = 0; i < m_tScrollView.childCount; i++)
                m_tScrollView.GetChild(i).gameObject.SetActive(false);
            // Check is started by name, so it can be stopped by name before InitGrid restarts it
            // below.
            StopCoroutine("Check");
        }

        m_GridIndex = 0;
        m_ActiveIndex = 0;
        m_tScrollView.GetComponent<UIScrollView>().ResetPosition();
        // The number of starting rows is the smaller of m_iMaxLine and the list size; for example,
        // 4 friends give 4 rows and 30 give 10.
        int num = m_iMaxLine >= m_FriendList.Count ? m_FriendList.Count : m_iMaxLine;

        if (m_FriendList.Count == 0)
        {
            m_gNotHave.SetActive(true);
            StopCoroutine("Check");
        }
        else
        {
            m_gNotHave.SetActive(false);

            for (int i = 0; i < num; i++)
            {
                AddGridCell();
            }
            StartCoroutine("Check");
        }
    }
    public void SetFriendForm(Form_Friend form)
    {
        m_FriendForm = form;
    }
    public List<KakaoGameFriends.KakaotalkFriend> UsedList
    {
        get { return m_UsedList; }
    }

    // 비활성화된 그리드 찾기(리턴은 무조건 있음. 보정되어 있음)
    private Transform GetUnusedGrid()
    {
        for (int i = 0; i < m_tScrollView.childCount; i++)
        {
            if (m_tScrollView.GetChild(i).gameObject.activeSelf == false)
            {
                return m_tScrollView.GetChild(i);
            }
        }

        return null;
    }

    private IEnumerator Check()
    {
        while (true)
        {
            // With m_iWidth 1 the threshold is 120 * m_GridIndex - 1200. After the first 10 rows
            // it is 0, so once the view moves above 0, row 10 is added at the bottom and the
            // threshold rises to 120.
            if (m_tScrollView.localPosition.y > ((m_iGridHeight / m_iWidth) * m_GridIndex) - (m_iGridHeight * m_iMaxLine))
            {
                if (m_GridIndex < m_FriendList.Count)
                    AddGridCell();
            }
            // Reverse check, one row behind. With m_GridIndex 11 the threshold is 0, and if the
            // view drops below it while 11 - 10 - 1 = 0 is not negative, row 0 is brought back at
            // the top.
            if (m_tScrollView.localPosition.y < ((m_iGridHeight / m_iWidth) * (m_GridIndex - 1)) - (m_iGridHeight * m_iMaxLine))
            {
                if ((m_GridIndex - (m_iMaxLine * m_iWidth) - 1) >= 0)
                    AddGridCell(false);
            }
            yield return new WaitForSeconds(0.001f);
        }
    }

    private void AddGridCell(bool DownMove = true)
    {
        Transform NewChild = GetUnusedGrid();

        if (DownMove)
        {
            SetGridChild(NewChild, m_GridIndex);

            m_GridIndex++;
            m_ActiveIndex++;
            // Example: after adding index 10, m_GridIndex is 11 and m_ActiveIndex is 11, so the
            // row named 0 is hidden.
            if (m_ActiveIndex > (m_iMaxLine * m_iWidth))
            {
                m_tScrollView.FindChild((m_GridIndex - (m_iMaxLine * m_iWidth) - 1).ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }
        }
        else
        {
            // The row just above the shown window; for example, m_GridIndex 11 gives index 0, and
            // the row named after the decremented m_GridIndex (10) is then hidden.
            int index = m_GridIndex - (m_iMaxLine * m_iWidth) - 1;
            SetGridChild(NewChild, index);

            m_GridIndex--;
            m_ActiveIndex++;
            if (m_ActiveIndex > (m_iMaxLine * m_iWidth))
            {
                m_tScrollView.FindChild(m_GridIndex.ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }
        }
    }

    private void SetGridChild(Transform ts, int index)
    {
        ts.gameObject.SetActive(true);
        // AddGridCell later passes this index name to FindChild to hide the row.
        ts.gameObject.name = index.ToString();
        // For example, index 3 with m_iWidth 1 gives x = m_ifirstCellPosX and y = 480 - 3 * 120 =
        // 120.
        ts.localPosition = new Vector3(m_ifirstCellPosX + ((index % m_iWidth) * m_iGridWidth), m_ifirstCellPosY - ((index / m_iWidth) * m_iGridHeight), 0);
        // Each row gets m_FriendForm as it stands now, so SetFriendForm has to run before rows are
        // set up for them to receive it.
        ts.GetComponent<Grid_Friend>().Init(m_FriendList[index], Grid_Friend.State.INVITE, m_FriendForm, this);
    }
}
