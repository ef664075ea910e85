/*
 * Shows the common notice list as a scrolling list that reuses a fixed pool of 15 row objects
 * instead of creating one object per notice. Start builds the pool, and InitGrid fills the first
 * rows from GameDataManager's CommonNoticeList and starts the Check coroutine. Check watches the
 * scroll view's local y and calls AddGridCell, which fills a row at one end of the window and
 * deactivates one at the other. SetGridChild renames each row to its notice index, and both the
 * click handler and the recycling lookups depend on that name. m_GridIndex and m_ActiveIndex are
 * shared by these methods, and InitGrid resets them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PritaDor;
using gStruct;

public class Form_NoticeList : Form_Base
{

    #region Public Var

    /// <summary>
    /// Row prefab cloned 15 times in Start. It needs an MIButton plus lb_Title, lb_Date and New
    /// children, which the click handler and SetGridChild look up.
    /// </summary>
    public GameObject m_pf_Grid_NoticeList;
    #endregion

    #region Private Var

    //按鈕
    MIButton bt_Close;

    //滑動內容框架
    Transform m_tScrollView;
    //沒有任何內容的字串
    GameObject m_gNotHave;


    //收集外部多筆變數區

    //公告資訊區
    List<CommonNotice> m_NoticeList;


    //當前起始的欄位號碼
    int m_GridIndex = 0;

    //目前已經啟動的欄位數量
    int m_ActiveIndex = 0;

    //欄位高度
    int m_iGridHeight = 155;

    //欄位寬度
    int m_iGridWidth = 590;

    //起始欄位X
    int m_ifirstCellPosX = 0;

    //起始欄位Y
    int m_ifirstCellPosY = 480;

    //寬 (目前有幾個)
    int m_iWidth = 1;

    //刷新高 (實質幾行)
    int m_iMaxLine = 10;

    #endregion

    public Form_NoticeList()
    {

    }

    public void Start()
    {
      

        StartShowAnimation(false, 0.6f);
        m_tScrollView = transform.FindChild("ScrollView");
        SetSubPanelDepth(m_tScrollView.gameObject, 1);
        m_gNotHave = GetGameObject("NotHave");


        //按鈕與文字初始化區
        bt_Close = GetButton("bt_Close");

        GetLabel("Grid_NoticeList/lb_Type").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Notice4");
        GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Notice1");
        GetLabel("NotHave/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Notice3");

        bt_Close.ButtonClicked += CloseButtonClicked;

        //收集資料
        m_NoticeList = GameDataManager.Instance.CommonNoticeList;


        //建立初始欄位

        //建立欄位容器
        for (int i = 0; i < 15; i++)
        {
            // The pool of 15 must be larger than m_iMaxLine * m_iWidth (10). AddGridCell takes a
            // free row before it deactivates the row that scrolled off, so 11 rows are active for
            // a moment.
            Transform tCellObj = (Instantiate(m_pf_Grid_NoticeList) as GameObject).transform;
            tCellObj.parent = m_tScrollView;

            //初始化數據
            tCellObj.localScale = Vector3.one;
            // All rows start at the origin, and SetGridChild moves each one when it is given a
            // notice.
            tCellObj.localPosition = new Vector3(
                0,
                0 - 0, 0);

            //設置id 

            tCellObj.gameObject.name = m_pf_Grid_NoticeList.name;

            // The row's name is parsed back into an index into m_NoticeList. This relies on
            // SetGridChild having renamed the row to a number, and only rows it activated carry
            // such names.
            tCellObj.GetComponent<MIButton>().ButtonClicked += (arg, obj) =>
                                                                   {
                                                                       Form_Notice fNotice =
                                                                           GameDataManager.Instance.
                                                                               m_cNowOpenSceneControl.OpenForm(
                                                                                   BaseSceneControl.FormName.Notice,
                                                                                   false) as Form_Notice;
                                                                       fNotice.Init(
                                                                           m_NoticeList[
                                                                               int.Parse(arg.Button.gameObject.name)],
                                                                           false, true);
                                                                       arg.Button.ClickFinish();
                                                                   };


        }

        InitGrid();

    }

    /// <summary>
    /// 設定格子容器
    /// </summary>
    /// <param name="refresh"></param>
    void InitGrid(bool refresh = false)
    {
        //刷新先移除啟動中的東西
        if (refresh)
        {
            // A refresh deactivates every pooled row and stops the running Check loop, so the
            // rebuild below starts from an empty window.
            for (int i = 0; i < m_tScrollView.childCount; i++)
            {

                m_tScrollView.GetChild(i).gameObject.SetActive(false);
            }
            StopCoroutine("Check");

        }


        m_GridIndex = 0;
        m_ActiveIndex = 0;
        m_tScrollView.GetComponent<UIScrollView>().ResetPosition();
        // At most m_iMaxLine rows are filled here. For example, 4 notices give 4 rows, while 25
        // notices give 10 rows and the rest are added by Check while scrolling.
        int i2 = m_iMaxLine >= m_NoticeList.Count ? m_NoticeList.Count : m_iMaxLine;
        // With no notices the NotHave text is shown and no Check loop runs.
        if (m_NoticeList.Count == 0)
        {
            m_gNotHave.SetActive(true);
            StopCoroutine("Check");
            return;
        }
        else
        {
            m_gNotHave.SetActive(false);
            //建立數量上限的刷新的容器
            for (int i = 0; i < i2; i++)
            {
                AddGridCell();
                //啟動有效的欄位
            }
        }

        // Started by name so that the StopCoroutine("Check") calls in this method can stop it.
        StartCoroutine("Check");
    }

    /// <summary>
    /// 取得要插入的的空白位置
    /// </summary>
    Transform GetUnusedGrid()
    {


        // Returns the first inactive child of the scroll view in child order, or null when every
        // child is active.
        for (int i = 0; i < m_tScrollView.childCount; i++)
        {
            if (!m_tScrollView.GetChild(i).gameObject.activeSelf)
            {
                return m_tScrollView.GetChild(i);

            }
        }
        return null;

    }

    #region 核心

    //移動適時轉換格子


    IEnumerator Check()
    {
        // Runs until it is stopped by name. A wait of 0.001 seconds means the tests repeat about
        // once per frame.
        while (true)
        {
            //判斷是否需要插入下方格子

            if (
                m_tScrollView.localPosition.y >
                ((float)m_iGridHeight) / ((float)m_iWidth) * (float)m_GridIndex - ((float)(m_iGridHeight * m_iMaxLine))
                && (m_GridIndex) < m_NoticeList.Count
                )
            {
                // Scrolling forward: with height 155, width 1 and 10 lines, m_GridIndex is 10
                // after InitGrid, so the threshold is 155 * 10 - 1550 = 0. Once the local y passes
                // 0, notice 10 is filled and the threshold moves to 155.
                AddGridCell();
            }

            // Scrolling back uses the threshold one row lower. With m_GridIndex 11 it is 155 * 10
            // - 1550 = 0 again, and the guard 11 - 10 - 1 >= 0 stops at the top, so no index below
            // 0 is filled.
            if (
                m_tScrollView.localPosition.y <
                ((float)m_iGridHeight) / ((float)m_iWidth) * ((float)(m_GridIndex - 1)) - ((float)(m_iGridHeight * m_iMaxLine))
                && m_GridIndex - m_iMaxLine * m_iWidth - 1 >= 0)
            {
                AddGridCell(false);
            }


            yield return new WaitForSeconds(0.001f);
        }

    }

    /// <summary>
    /// m_GridIndex is one past the last filled notice and m_ActiveIndex counts the active rows.
    /// Once the list is longer than 10, the active window is m_GridIndex - 10 through m_GridIndex -
    /// 1.
    /// </summary>
    void AddGridCell(bool DownMove = true)
    {
        //是否為向下移動
        Transform tempParant = GetUnusedGrid();

        if (DownMove)
        {
            //向下層加
            SetGridChild(tempParant, m_GridIndex);
            m_GridIndex++;

            //移動器產生移動
            m_ActiveIndex++;

            if (
                (float)m_ActiveIndex > ((float)m_iMaxLine) * ((float)m_iWidth)
                )
            {
                // Example: filling index 10 makes m_GridIndex 11 and m_ActiveIndex 11. Row "0" (11
                // - 10 - 1) is then found by name and hidden, leaving rows 1 to 10.
                m_tScrollView.FindChild((m_GridIndex - m_iMaxLine * m_iWidth - 1).ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }



        }
        else
        {
            // Going back: with m_GridIndex 11, the row above the window is 11 - 10 - 1 = 0. After
            // the decrement, row "10" is hidden, which restores rows 0 to 9.
            int iTempInsertIndex = m_GridIndex - m_iMaxLine * m_iWidth - 1;
            //向上層加
            SetGridChild(tempParant, iTempInsertIndex);

            m_GridIndex--;

            //移動器刪除格子
            m_ActiveIndex++;

            if (
                m_ActiveIndex > m_iMaxLine * m_iWidth)
            {
                m_tScrollView.FindChild(m_GridIndex.ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }



        }
    }

    #endregion

    /// <summary>
    /// 設置格子的資訊
    /// </summary>
    /// <param name="ts"></param>
    /// <param name="index"></param>
    void SetGridChild(Transform ts, int index)
    {
        ts.gameObject.SetActive(true);
        ts.gameObject.name = index.ToString();
        // Example with one column: index 3 goes to x = 0 + 0 * 590 = 0 and y = 480 - 3 * 155 = 15,
        // and each later notice sits 155 lower.
        ts.localPosition = new Vector3(
            m_ifirstCellPosX + (index % m_iWidth) * m_iGridWidth,
            m_ifirstCellPosY - index / m_iWidth * m_iGridHeight
            );

        UILabel lb_Title = ts.FindChild("lb_Title").GetComponent<UILabel>();
        UILabel lb_Date = ts.FindChild("lb_Date").GetComponent<UILabel>();
        GameObject No = ts.FindChild("New").gameObject;

        lb_Title.text = m_NoticeList[index].sTitle;
        if (m_NoticeList[index].dtShowStart != string.Empty)
        {
            // Keeps only the text before the first space of the start field, which is the date
            // part.
            lb_Date.text = m_NoticeList[index].dtShowStart.Split(new[] { ' ' })[0];
        }
        // The New marker shows when that text equals today's date built as year-month-day. Month
        // and day come out without zero padding, so the stored text must use the same unpadded
        // form to match.
        No.SetActive(lb_Date.text ==
                     DateTime.Now.Year + "-" + DateTime.Now.Month + "-" +
                     DateTime.Now.Day);


    }



}
