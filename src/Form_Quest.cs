/*
 * Shows quests of one type (daily by default) in a scroll view that recycles a fixed pool of 15
 * row objects created once in Start. Quests come from Init, which parses them from JSON, or from
 * InitFromSL, which takes an existing list. InitGrid then filters by type, activates up to ten
 * rows and starts the Check coroutine. Check adds rows below or above as the scroll view moves and
 * hides the row that falls out of the ten-row window. Each active row is named by its index in
 * m_NowQuestList, which is how rows are found later to hide them, and the tab toggles switch the
 * type by rebuilding the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Form_Quest : Form_Base
{
    public GameObject m_pfGrid_Quest;

    private MIButton bt_Close;
    private GameObject m_gNotHave;
    private Transform m_tScrollView;
    private List<gStruct.QuestState> m_QuestList;
    private List<gStruct.QuestState> m_NowQuestList;

    private bool m_bInit = false;

    /// <summary>
    /// True from Start until FormOpened fires, so CheckButton ignores toggle changes made while the
    /// form is still opening.
    /// </summary>
    private bool m_bFirst = false;
    private int m_GridIndex = 0;
    private int m_ActiveIndex = 0;

    /// <summary>
    /// Layout values: rows are 180 units tall with one per line, the first row sits at y 600, and
    /// at most ten rows are active at once.
    /// </summary>
    private int m_iGridHeight = 180;
    private int m_iGridWidth = 580;
    private int m_ifirstCellPosX = 0;
    private int m_ifirstCellPosY = 600;
    private int m_iWidth = 1;
    private int m_iMaxLine = 10;
    private int m_iDefaultMaxLine = 10;
    // Use this for initialization
    public void Start()
    {
        if (!m_bInit)
        {
            m_bInit = true;
            m_bFirst = true;

            GetLabel("lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Quest1");
            GetLabel("lb_Title").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Quest2");
            GetLabel("NotHave/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Quest3");

            GetLabel("Toggle_CONTINUE/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest5");
            GetLabel("Toggle_DAILY/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest6");
            GetLabel("Toggle_WEEKLY/Label").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest4");
            

            StartShowAnimation(false, 0.6f, 0, UITweener.Method.BounceIn);

            m_tScrollView = this.transform.FindChild("ScrollView");
            m_gNotHave = GetGameObject("NotHave");

            SetSubPanelDepth(m_tScrollView.gameObject, 1);

            bt_Close = GetButton("bt_Close");
            bt_Close.ButtonClicked += CloseButtonClicked;

            // Fifteen pooled rows cover the ten-row window plus the extra row that is briefly
            // active during a swap. All start inactive so that GetUnusedGrid can hand them out.
            for (int i = 0; i < 15; i++)
            {
                GameObject obj = Instantiate(m_pfGrid_Quest) as GameObject;
                Transform objTransform = obj.transform;
                objTransform.parent = m_tScrollView;
                objTransform.localScale = Vector3.one;
                objTransform.localPosition = new Vector3(0, 0, 0);
                objTransform.gameObject.name = m_pfGrid_Quest.name;
                objTransform.gameObject.SetActive(false);
            }

            FormOpened += delegate(string str, object obj)
            {
                m_bFirst = false;
            }; 
        }
    }

    public void Init(JSONObject json)
    {
        if (!m_bInit)
        {
            Start();
        }

        JSONObject ary = json.GetField("QuestState");
        m_QuestList = new List<gStruct.QuestState>();

        // An empty array, or one whose first entry prints as empty or as "NULL" in any letter
        // case, leaves m_QuestList empty, which InitGrid shows as the no-quest notice.
        if (ary.list.Count != 0 && !string.IsNullOrEmpty(ary.list[0].ToString()) && ary.list[0].ToString().ToUpper() != "NULL")
        {
            for (int i = 0; i < ary.list.Count; i++)
            {
                JSONObject tempJson = (JSONObject)ary.list[i];
                gStruct.QuestState tempQuestState = new gStruct.QuestState();

                tempQuestState.sQuestID = tempJson.GetField("sQuestID").str;
                tempQuestState.sQuestDescription = tempJson.GetField("sQuestDescription").str;
                tempQuestState.sQuestName = tempJson.GetField("sQuestName").str;
                tempQuestState.sQuestType = tempJson.GetField("sQuestType").str;
                tempQuestState.sRewardCount = tempJson.GetField("sRewardCount").str;
                tempQuestState.sRewardType = tempJson.GetField("sRewardType").str;

                tempQuestState.iMaxValue = (int)tempJson.GetField("iMaxValue").n;
                tempQuestState.iQuestStep = (int)tempJson.GetField("iQuestStep").n;
                tempQuestState.ProgressValue = (int)tempJson.GetField("ProgressValue").n;

                tempQuestState.Progress = tempJson.GetField("Progress").b;
                tempQuestState.RewardOn = tempJson.GetField("RewardOn").b;

                m_QuestList.Add(tempQuestState);
            }
        }

        InitGrid();
    }

    private void InitGrid(bool refresh = false, string type = "DAILY")
    {
        // A refresh hides every pooled row and stops Check before rebuilding, so row indexes start
        // again at 0.
        if (refresh)
        {
            for (int i = 0; i < m_tScrollView.childCount; i++)
            {
                m_tScrollView.GetChild(i).gameObject.SetActive(false);
            }

            StopCoroutine("Check");
        }

        type = type.Trim();
        m_NowQuestList = m_QuestList.FindAll(obj => obj.sQuestType == type);

        m_GridIndex = 0;
        m_ActiveIndex = 0;

        m_iMaxLine = m_iDefaultMaxLine;
        // The window is capped at ten rows or at the number of matching quests, whichever is
        // smaller, e.g. 4 daily quests give an m_iMaxLine of 4.
        if(m_NowQuestList.Count < m_iMaxLine)
        {
            m_iMaxLine = m_NowQuestList.Count;
        }
        
        int tempMax = m_iMaxLine;


        if (m_NowQuestList.Count == 0)
        {
            m_gNotHave.SetActive(true);
            StopCoroutine("Check");
        }
        else
        {
            m_gNotHave.SetActive(false);
            for (int count = 0; count < tempMax; count++)
            {
                AddGridCell();
            }
            StartCoroutine("Check");
        }
        m_tScrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    public void CheckButton(UIToggle toggle)
    {
        if(!m_bFirst && toggle.value)
            InitGrid(true, toggle.name.Substring(7));
    }

    private Transform GetUnusedGrid()
    {
        for (int i = 0; i < m_tScrollView.childCount; i++)
        {
            if (!m_tScrollView.GetChild(i).gameObject.activeSelf)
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
            // With a height of 180, a width of 1 and ten lines, a row is added below once scroll y
            // exceeds 180 × m_GridIndex − 1800, as long as quests remain, e.g. y > 0 when
            // m_GridIndex is 10.
            if ((m_tScrollView.localPosition.y > m_iGridHeight / m_iWidth * m_GridIndex - m_iGridHeight * m_iMaxLine) && (m_GridIndex < m_NowQuestList.Count))
            {
                AddGridCell();
            }

            // A row is restored above when y drops below the threshold for the previous index and
            // a row exists before the window, e.g. m_GridIndex 11 brings back index 0.
            if ((m_tScrollView.localPosition.y < m_iGridHeight / m_iWidth * (m_GridIndex - 1) - m_iGridHeight * m_iMaxLine) && (m_GridIndex - m_iMaxLine * m_iWidth - 1) >= 0)
            {
                AddGridCell(false);
            }

            yield return new WaitForSeconds(0.001f);
        }
    }

    private void AddGridCell(bool DownMove = true)
    {
        Transform tempTs = GetUnusedGrid();

        if (DownMove)
        {
            SetGridChild(tempTs, m_GridIndex);

            m_GridIndex++;
            m_ActiveIndex++;

            if (m_ActiveIndex > m_iMaxLine * m_iWidth)
            {
                // After index 10 is added with ten lines, m_GridIndex is 11 and the row named "0"
                // (11 − 10 − 1) is hidden, which keeps ten rows active.
                m_tScrollView.FindChild((m_GridIndex - m_iMaxLine * m_iWidth - 1).ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }
        }
        else
        {
            // Scrolling up reshows the index just before the window, e.g. index 0 when m_GridIndex
            // is 11; the window end then moves to 10, and the row named "10" is hidden.
            int tempIndex = (m_GridIndex - m_iMaxLine * m_iWidth - 1);

            SetGridChild(tempTs, tempIndex);

            m_GridIndex--;
            m_ActiveIndex++;

            if (m_ActiveIndex > m_iMaxLine * m_iWidth)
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
        // Rows stack downward from y 600 in steps of 180, e.g. index 3 sits at y 60; x stays 0
        // with one column.
        ts.localPosition = new Vector3(m_ifirstCellPosX + ((index % m_iWidth) * m_iGridWidth), m_ifirstCellPosY - ((index / m_iWidth) * m_iGridHeight), 0);
        ts.GetComponent<Grid_Quest>().Init(m_NowQuestList[index]);

        ts.transform.FindChild("ClearMark/Label").GetComponent<UILabel>().text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Grid_Quest7");
    }

    public override void Close()
    {
        // The handler is added before base.Close so that it runs when FormClosed is raised,
        // clearing the main form's QUEST info state; it expects the open scene control to be a
        // LobbySceneControl.
        FormClosed += delegate(string str, object obj)
        {
            LobbySceneControl control = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            if (control.MainFormInstance.m_NowInfoButtonState == Form_Main.InfoButtonState.QUEST)
            {
                control.MainFormInstance.m_NowInfoButtonState = Form_Main.InfoButtonState.NONE;
            }
        };

        base.Close();
    }

    public void InitFromSL(ref List<gStruct.QuestState> questList)
    {
        if (!m_bInit)
        {
            Start();
        }
        m_QuestList = new List<gStruct.QuestState>();

        // The caller's list is kept by reference rather than copied, so later changes to it show
        // up the next time InitGrid filters it.
        m_QuestList = questList;

        InitGrid();
    }
}
