/*
 * Builds the stage-selection screen. It shows a vertical scroll of 18 map panels holding 500 stage
 * placeholders, plus a side list of shortcut cells that jump to stages 10, 20, 30 and so on. Stage
 * records must be loaded first through SetStageInfo (server JSON) or SetStageInfoFromSL (local
 * table), because Start reads m_StageClearInfo to find the last open and last played stage, scroll
 * there and place clouds over the map at the reachable limit. After that, the ScrollCheck
 * coroutine polls the scroll position and calls ActiveMap, which loads a map's texture and spawns
 * its buttons one per frame, while RemoveMap tears down a map on the far side when a neighbour is
 * activated. A second coroutine, Check, recycles a pool of 20 grid cells and counts the shown
 * shortcut cells in m_ActiveIndex to hold them to ten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reaches its children by fixed hierarchy paths, through Form_Base helpers and
/// Transform.FindChild, so the prefab must keep every path used below.
/// </summary>
public class Form_Stage : Form_Base
{
    #region Variation Declaration
    /// <summary>
    /// Prefab instantiated under each stage placeholder by CreateStageButton and
    /// CreateStageButtonDelay; its root must carry a StageButton component.
    /// </summary>
    public GameObject m_pfStageButton;
    /// <summary>
    /// Prefab for the shortcut cells; InitGrid makes 20 copies, and each needs a child
    /// lb_StageNumber with a UILabel.
    /// </summary>
    public GameObject m_pfGrid_StageButton;
    /// <summary>
    /// Marker template cloned onto the button of the last played stage by SetMyPosition.
    /// </summary>
    public GameObject m_gMyPosition;
    /// <summary>
    /// Hidden in Start and handed out through FriendPosition.
    /// </summary>
    public GameObject m_gFriendPosition;

    private MIButton bt_Close;
    private MIButton bt_StageMoveButtons;

    /// <summary>
    /// Stages per naming series: placeholders are named Stage_1_1..Stage_1_250 and
    /// Stage_2_1..Stage_2_250, so FindStageButtonPositions walks twice this count, 500 in all,
    /// which matches the limit of 500 in the batch coroutine.
    /// </summary>
    private int m_iTotalStageCount = 250;
    /// <summary>
    /// Every placeholder in stage order; index i belongs to stage i + 1, and its parent's name
    /// gives the map index.
    /// </summary>
    private List<GameObject> StageButtonPositionsList;

    /// <summary>
    /// The 18 map roots StageMap_0..StageMap_17; the list index equals the map number.
    /// </summary>
    private List<GameObject> m_StageMapList = new List<GameObject>();
    private List<UITexture> m_StageMapTextureList = new List<UITexture>();
    /// <summary>
    /// Number of map panels; its last index, 17, is written out as the upper clamp in
    /// MoveStageToLastPlay.
    /// </summary>
    private int m_iMaxStageMapCount = 18;

    /// <summary>
    /// Rebuilt by every CreateBlindCloud call, so it holds only the two clouds of the latest call.
    /// </summary>
    private List<GameObject> BlindCloudList;

    private GameObject m_gMenu;
    private GameObject m_gInfo;
    private GameObject m_gStageScroll;
    private GameObject m_gStarCount;
    private GameObject m_gButtonScroll;

    private GameObject m_gStageButtons;

    private Transform m_tScrollView;

    private UILabel lb_Cash;
    private UILabel lb_Gold;
    private UILabel lb_Heart;
    private UILabel lb_Star;

    /// <summary>
    /// Slides the stage-move panel in and out when bt_StageMoveButtons toggles m_bStageMoveActive.
    /// </summary>
    private TweenPosition tp_Scroll;

    private bool m_bInit = false;
    private bool m_bClear = true;
    private bool m_bStageMoveActive;

    /// <summary>
    /// Holds a map index, not a stage index: the highest map ScrollCheck checks against before
    /// activating, capped at 17.
    /// </summary>
    private int m_iMaxOpenStage;
    /// <summary>
    /// Zero-based index of the first stage without a star, set by FindLastOpenStage;
    /// GetLastOpenStage returns it plus one.
    /// </summary>
    private int m_iLastOpenStage;
    /// <summary>
    /// Zero-based index of the stage that gets the m_gMyPosition marker when buttons are built.
    /// </summary>
    private int m_iLastPlay;

    public Form_StageItem m_NowOpenStageForm = null;

    /// <summary>
    /// Tells ActiveMap which neighbour to tear down: UP removes the map below the current one, DOWN
    /// the one above, and NONE neither.
    /// </summary>
    public enum MoveState
    {
        NONE,
        UP,
        DOWN
    }

    /// <summary>
    /// Placeholders grouped by map, filled by FindStageButtonPositions; the names of a map's first
    /// and last placeholders give its stage range.
    /// </summary>
    private List<GameObject>[] m_StageMapButtonsList;
    /// <summary>
    /// Map index under the view, recomputed by ScrollCheck on every poll and read by ActiveMap to
    /// choose the map to remove.
    /// </summary>
    private int m_iOpenStageMapNumber;

    /// <summary>
    /// Sum of ranks, and three per record, accumulated by SetStageInfo or SetStageInfoFromSL; this
    /// class only adds to them and never resets them.
    /// </summary>
    private int m_iNowStarCount = 0;
    private int m_iMaxStarCount = 0;

    //나의 저장된 스테이지 데이터 
    private List<gStruct.MyStageRecord> m_StageClearInfo;

    // 친구 스테이지 데이터
    private List<gStruct.FriendBestStage> m_FriendBestInfo;
    
    /// <summary>
    /// Data index one past the newest shown shortcut cell; once ten cells are out, the shown window
    /// is m_GridIndex - 10 through m_GridIndex - 1.
    /// </summary>
    private int m_GridIndex;
    /// <summary>
    /// Count of shown shortcut cells; AddGridCell hides one cell whenever the count goes over
    /// m_iMaxLine * m_iWidth (10).
    /// </summary>
    private int m_ActiveIndex;

    /// <summary>
    /// Cell k sits at x = 0 + (k % 1) * 130 and y = -260 - k * (-80), so the cells climb 80 units
    /// per index.
    /// </summary>
    private int m_iGridHeight = -80;
    private int m_iGridWidth = 130;
    private int m_ifirstCellPosX = 0;
    private int m_ifirstCellPosY = -260;

    /// <summary>
    /// Records whose iArea ends in 9 (9, 19, 29 ...); each becomes a shortcut cell labelled iArea +
    /// 1.
    /// </summary>
    private List<gStruct.MyStageRecord> m_StageButtonClearInfo;

    /// <summary>
    /// One column and ten rows, so ten cells form the shown window.
    /// </summary>
    private int m_iWidth = 1;
    private int m_iMaxLine = 10;

    //first
    private bool m_bFirstActive = true;
    #endregion
    /// <summary>
    /// Setup order matters. The stage records must already be set. FindStageButtonPositions must
    /// fill the placeholder lists before SetStageForm uses them. m_tScrollView must be assigned
    /// before InitGrid parents cells to it.
    /// </summary>
    public void Start()
    {
        StartShowAnimation(false, 0.6f, 0.0f, UITweener.Method.BounceIn);

        GetLabel("Menu/StarCount/lb_Info").text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Form_Stage1"); // 스테이지를 깨면 별을 획득할 수 있습니다.

        // Invisible Force Information
        m_gFriendPosition.SetActive(false);

        m_gMenu = GetGameObject("Menu");
        m_gInfo = GetGameObject("Menu/Info");        
        m_gStageScroll = GetGameObject("StageScroll");
        m_gStarCount = GetGameObject("Menu/StarCount");
        m_gButtonScroll = GetGameObject("StageMoveButton/Scroll/ScrollView");
        m_gStageButtons = GetGameObject("StageMoveButton");
        tp_Scroll = transform.FindChild("StageMoveButton/Scroll").GetComponent<TweenPosition>();

        m_tScrollView = m_gButtonScroll.transform;

        // Panel depths stack the map scroll lowest (1), then the menu (5), the move-button panel
        // (6) and its scroll view (7), with the info panel on top (51).
        SetSubPanelDepth(m_gStageScroll, 1);
        SetSubPanelDepth(m_gMenu, 5);
        SetSubPanelDepth(m_gInfo, 51);
        SetSubPanelDepth(m_gButtonScroll, 7);
        SetSubPanelDepth(m_gStageButtons, 6);

        lb_Cash = GetLabel("lb_Cash");
        lb_Gold = GetLabel("lb_Gold");
        lb_Heart = GetLabel("lb_Heart");
        lb_Star = GetLabel("Menu/StarCount/lb_Count");

        bt_Close = GetButton("Menu/bt_Close");
        bt_StageMoveButtons = GetButton("Menu/Info/bt_StageButton");

        bt_Close.ButtonClicked +=CloseButtonClicked;

        // Each click flips the panel state and plays the slide tween forward to show the panel or
        // in reverse to hide it.
        bt_StageMoveButtons.ButtonClicked +=
            (arg, obj) =>
            {
                m_bStageMoveActive = !m_bStageMoveActive;
                if (m_bStageMoveActive)
                {
                    tp_Scroll.PlayForward();
                }
                else
                {
                    tp_Scroll.PlayReverse();
                }

                bt_StageMoveButtons.m_bDelayFlag = false;
                arg.Button.ClickFinish();
            };

        FindStageButtonPositions();
        SetStageForm();
        SetInfo();
        // Shows collected stars over possible stars; 7 stars over three records reads 7/9.
        lb_Star.text = m_iNowStarCount + "/" + m_iMaxStarCount;
        // Started by name, so StopCoroutine("ScrollCheck") can end it.
        StartCoroutine("ScrollCheck");
        InitGrid();

        GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_5);

        CheckStageTutorial();
    }

    /// <summary>
    /// Builds m_StageClearInfo from a JSON array of records, and the friend list from a second
    /// array. A null or empty array, or one whose first element prints as "NULL" in any case,
    /// leaves that list empty. Each record is inserted at iArea - 1, which List.Insert allows only
    /// up to the current count. Records must therefore arrive in ascending area order from 1 with
    /// no gaps: areas 1, 2, 3 go to 0, 1, 2, while a first record with area 2 throws.
    /// </summary>
    public void SetStageInfo(JSONObject jo_myInfo, JSONObject jo_friendInfo)
    {
        m_StageClearInfo = new List<gStruct.MyStageRecord>();

        if (jo_myInfo != null && jo_myInfo.list.Count != 0 && jo_myInfo.list[0] != null && jo_myInfo.list[0].ToString().ToUpper() != "NULL")
        {
            for (int i = 0; i < jo_myInfo.list.Count; i++)
            {
                JSONObject tempJObj = (JSONObject)jo_myInfo.list[i];

                gStruct.MyStageRecord myStage = new gStruct.MyStageRecord();
                myStage.iArea = (int)tempJObj.GetField("iArea").n;
                myStage.iRank = (int)tempJObj.GetField("iRank").n;
                myStage.iScore = (int)tempJObj.GetField("iScore").n;

                // Each record adds its rank and 3 to the star totals; ranks 3, 2, 0 give 5/9.
                m_iNowStarCount += myStage.iRank;
                m_iMaxStarCount += 3;

                m_StageClearInfo.Insert(myStage.iArea - 1, myStage);
            }
        }

        // Friend entries are appended in the order received, without sorting.
        m_FriendBestInfo = new List<gStruct.FriendBestStage>();
        if (jo_friendInfo != null && jo_friendInfo.list.Count != 0 && jo_friendInfo.list[0] != null && jo_friendInfo.list[0].ToString().ToUpper() != "NULL")
        {
            for (int i = 0; i < jo_friendInfo.list.Count; i++)
            {
                JSONObject tempJObj = (JSONObject)jo_friendInfo.list[i];

                gStruct.FriendBestStage forceInfo = new gStruct.FriendBestStage();
                forceInfo.sUserID = tempJObj.GetField("sUserID").str;
                forceInfo.sPlatformURL = tempJObj.GetField("sPlatformURL").str;
                forceInfo.iArea = (int)tempJObj.GetField("iArea").n;
                forceInfo.iRank = (int)tempJObj.GetField("iRank").n;
                forceInfo.iScore = (int)tempJObj.GetField("iScore").n;

                m_FriendBestInfo.Add(forceInfo);
            }
        }
    }

    /// <summary>
    /// Collects the 18 maps, then walks stages 0..499. For each it looks for the placeholder in the
    /// current map and moves on to the next map when it is not there. Placeholders must therefore
    /// lie in the maps in stage order, and the next map must hold the stage when the current one
    /// does not; otherwise FindChild returns null and .gameObject throws.
    /// </summary>
    private void FindStageButtonPositions()
    {
        StageButtonPositionsList = new List<GameObject>();
        int mapCount = 0;

        for (int i = 0; i < m_iMaxStageMapCount; i++)
        {
            Transform mapTrans = transform.FindChild("StageScroll/StageMap_" + i);
            m_StageMapList.Add(mapTrans.gameObject);
            m_StageMapTextureList.Add(mapTrans.FindChild("tx_Stage").GetComponent<UITexture>());
        }

        m_StageMapButtonsList = new List<GameObject>[m_StageMapList.Count];

        for (int i = 0; i < m_StageMapButtonsList.Length; i++)
        {
            m_StageMapButtonsList[i] = new List<GameObject>();
        }

        for (int i = 0; i < m_iTotalStageCount * 2; i++)
        {
            GameObject btnObject;
			// i = 0 looks for Stage_1_1, i = 249 for Stage_1_250 and i = 250 for Stage_2_1.
			if (transform.FindChild("StageScroll/StageMap_" + mapCount + "/Stage_" + (i / m_iTotalStageCount + 1) + "_" + (i % m_iTotalStageCount + 1)) != null)
            {
                btnObject = transform.FindChild("StageScroll/StageMap_" + mapCount + "/Stage_" + (i / m_iTotalStageCount + 1) + "_" + (i % m_iTotalStageCount + 1)).gameObject;
            }
            else
            {
                mapCount++;
                btnObject = transform.FindChild("StageScroll/StageMap_" + mapCount + "/Stage_" + (i / m_iTotalStageCount + 1) + "_" + (i % m_iTotalStageCount + 1)).gameObject;
            }
            // Renaming to the global stage number 1..500 lets SetStageButtons and ActiveMap read a
            // map's range from its first and last names.
            btnObject.name = (i + 1).ToString();
            m_StageMapButtonsList[mapCount].Add(btnObject);
            StageButtonPositionsList.Add(btnObject);
        }
    }

    /// <summary>
    /// Creates a pool of 20 hidden cells, picks the shortcut records and shows up to ten, then
    /// starts Check to recycle cells as the list scrolls. m_StageClearInfo must be set, since
    /// FindAll is called on it.
    /// </summary>
    private void InitGrid()
    {
        m_GridIndex = 0;
        m_ActiveIndex = 0;

        for (int i = 0; i < 20; i++)
        {
            Transform ts = (Instantiate(m_pfGrid_StageButton) as GameObject).transform;
            ts.parent = m_tScrollView;
            ts.localScale = Vector3.one;
            ts.localPosition = new Vector3(0, 0, 0);
            // All pool cells start with the prefab's name; SetGridChild renames each to its data
            // index when shown, and AddGridCell finds cells to hide by that name.
            ts.gameObject.name = m_pfGrid_StageButton.name;
            ts.gameObject.SetActive(false);
        }

        m_StageButtonClearInfo = m_StageClearInfo.FindAll(obj => obj.iArea % 10 == 9);
        
        // With 4 shortcut records, four cells are shown; with 25, only ten are shown and Check
        // adds the rest.
        int count = (m_StageButtonClearInfo.Count < 10) ? m_StageButtonClearInfo.Count : 10;
        for (int i = 0; i < count; i++)
            AddGridCell();

        StartCoroutine("Check");
    }

    /// <summary>
    /// Places two cloud objects for map index start, at heights 1280 * (2 * start + 1) and 1280 *
    /// (2 * start + 2). The scene's BlindCloud is reused only for cloud 0; the others are clones of
    /// it. For start = 2, the clouds are BlindCloud_4 at 6400 and BlindCloud_5 at 7680.
    /// </summary>
    private void CreateBlindCloud(int start)
    {
        BlindCloudList = new List<GameObject>();

        Transform stageScroll = transform.FindChild("StageScroll");
        Transform firstBlindCloudTrans = stageScroll.FindChild("BlindCloud");

        for (int i = start * 2; i < (start + 1) * 2; i++)
        {
            GameObject blindCloudObj;
            if (i == 0)
            {
                blindCloudObj = firstBlindCloudTrans.gameObject;
            }
            else
            {
                blindCloudObj = Instantiate(GetGameObject("StageScroll/BlindCloud")) as GameObject;
                blindCloudObj.transform.parent = stageScroll;
                blindCloudObj.transform.localScale = Vector3.one;
                blindCloudObj.name = "BlindCloud_" + i;
            }
            blindCloudObj.transform.localPosition = new Vector3(0, 1280 * (i + 1), 0);
            // With 500 placeholders the depth is 110 + 50 - i = 160 - i, so cloud 4 gets 156 and
            // cloud 5 gets 155.
            blindCloudObj.transform.FindChild("Texture").GetComponent<UITexture>().depth = 110 + (int)(StageButtonPositionsList.Count * 0.1f) - i;
            blindCloudObj.SetActive(true);
            BlindCloudList.Add(blindCloudObj);
        }
    }

    /// <summary>
    /// Walks the records from the first stage and stops at the first one with rank 0, storing its
    /// index. If every record has a rank, it stores the index equal to the record count, the first
    /// stage without a record. Ranks 3, 2, 0, 1 give 2; ranks 3, 3 give 2; an empty list gives 0;
    /// 500 ranked records give 499 through the last-index case.
    /// </summary>
    private void FindLastOpenStage()
    {
        for (int i = 0; i < StageButtonPositionsList.Count; i++)
        {
            // stlist 에 있는 최대 count보다 작은 index의 경우
            if (i < m_StageClearInfo.Count)
            {
                // iRank가 0일때 , index가 마지막 index일 때
                if (m_StageClearInfo[i].iRank == 0 || i == StageButtonPositionsList.Count - 1)
                {
                    m_iLastOpenStage = i;
                }
            }
            else if (i == m_StageClearInfo.Count)
            {
                m_iLastOpenStage = i;
            }                        
            // Leaves the loop once past the records; with an empty list this happens at i = 0,
            // right after 0 is stored.
            if (!(m_StageClearInfo.Count != 0 && m_StageClearInfo.Count > i))
            {
                break;                
            }
            if (m_StageClearInfo[i].iRank != 0)
            {
                continue;
            }
            break;
        }
    }

    /// <summary>
    /// Reads the per-user last stage index from PlayerPrefs, where a missing key reads as 0. A 0,
    /// or a pending retry (m_bStageClear and m_bTryLastStage both set), is replaced with
    /// m_iLastOpenStage; only the retry case writes that value back. Because 0 also means missing,
    /// a stored first stage falls back to the last open one too.
    /// </summary>
    private int FindLastPlayStage()
    {
        int lastPlay = PlayerPrefs.GetInt(GameDataManager.Instance.UserInfo.sUserID + "_LastStageNumber");

        if (lastPlay == 0 || (GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bTryLastStage))
        {
            lastPlay = m_iLastOpenStage;
        }
        if (GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bTryLastStage)
        {
            PlayerPrefs.SetInt(GameDataManager.Instance.UserInfo.sUserID + "_LastStageNumber", lastPlay);
        }

        return lastPlay;
    }

    /// <summary>
    /// Builds the buttons synchronously for the whole map that holds lastPlay; a map whose
    /// placeholders are named 1..28 gives start 0 and end 28, covering indices 0..27.
    /// </summary>
    private void SetStageButtons(int lastPlay)
    {
        // 나의 최근 맵 Number 0~ 
        int mapNum = GetMyMapNumber(lastPlay);
        List<GameObject> stageMapList = m_StageMapButtonsList[mapNum];

        int start = int.Parse(stageMapList[0].name) - 1;
        int end = int.Parse(stageMapList[stageMapList.Count - 1].name);

        CreateStageButton(start, end);
    }

    /// <summary>
    /// Handler for a shortcut cell: the label holds the one-based stage number that
    /// MoveStageToNumber expects.
    /// </summary>
    public void MoveStage(UILabel label)
    {
        MoveStageToNumber(Int32.Parse(label.text));
    }

    /// <summary>
    /// Sets the reachable map limit from the last open stage, puts clouds over the map at that
    /// limit, then scrolls toward the last played stage. Unlike MoveStageToNumber, the move is not
    /// corrected by the current scroll position.
    /// </summary>
    private void MoveStageToLastPlay(int lastPlay)
    {
        // 나의 최근 맵 위치 Y값
        Transform stagePosition = StageButtonPositionsList[m_iLastOpenStage].transform;

        // 서버에 저장된 데이터 기반으로 최대 오픈된 맵 필드 set
        int mapNum = int.Parse(stagePosition.parent.name.Substring(9));
        // Parent names are StageMap_N, and Substring(9) drops the nine-character prefix to leave
        // N. The limit is two maps past the last open stage's map: map 4 gives 6, and map 16 or 17
        // gives 17.
        m_iMaxOpenStage = (mapNum + 2) > 17 ? 17 : (mapNum + 2);

        // 다음맵 열기
        if (mapNum + 2 <= 17)
            CreateBlindCloud(m_iMaxOpenStage);

        Transform movePosition = StageButtonPositionsList[lastPlay].transform;


        // 불러올 맵 번호
        int mapNum1 = int.Parse(movePosition.parent.name.Substring(9));
        // Map N starts 2560 units up the scroll, so a stage at local y 400 on map 3 needs 3 * 2560
        // + 400 = 8080.
        int scrollY = (mapNum1 * 2560) + (int)movePosition.localPosition.y;

        if (scrollY < 0)
            scrollY = 0;
        // The top limit is half a map past the limit map's start; with limit 6 it is 2560 * 6 +
        // 1280 = 16640.
        if (scrollY > 2560 * m_iMaxOpenStage + 1280)
            scrollY = 2560 * m_iMaxOpenStage + 1280;

        // Negative because the content moves down to bring higher stages into view.
        m_gStageScroll.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -scrollY, 0));
    }

    /// <summary>
    /// Jumps to a one-based stage number. Every active map is torn down first, so ScrollCheck
    /// rebuilds the maps around the new position on its next polls.
    /// </summary>
    private void MoveStageToNumber(int lastPlay)
    {
        // UI_MapScrollView에 메테리얼을 삭제 해줍니다
        for (int i = 0; i < m_StageMapList.Count; i++)
        {
            if (m_StageMapList[i].activeSelf)
            {
                StartCoroutine(RemoveMap(i));
            }
        }
        
        // lastPlay is one-based here, unlike in MoveStageToLastPlay.
        Transform stagePosition = StageButtonPositionsList[lastPlay - 1].transform;

        int mapNumber = int.Parse(stagePosition.parent.name.Substring(9));
        int scrollY = (mapNumber * 2560) + (int)stagePosition.localPosition.y;

        if (scrollY < 0)
            scrollY = 0;
        if (scrollY > 2560 * m_iMaxOpenStage + 1280)
            scrollY = 2560 * m_iMaxOpenStage + 1280;

        // Subtracting the current y makes the move absolute: going from y = -3000 to target 8080
        // gives a delta of 3000 - 8080 = -5080, ending at -8080.
        m_gStageScroll.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -m_gStageScroll.transform.localPosition.y - scrollY, 0));
    }

    /// <summary>
    /// Map index of a zero-based stage, read from its placeholder's parent name.
    /// </summary>
    private int GetMyMapNumber(int stageNum)
    {
        Transform stagePosition = StageButtonPositionsList[stageNum].transform;
        int mapNum = int.Parse(stagePosition.parent.name.Substring(9));
        return mapNum;
    }

    /// <summary>
    /// FindLastPlayStage needs m_iLastOpenStage, and it must read the global retry flags before
    /// they are reset below. After the reset, a later FindLastPlayStage call no longer sees the
    /// retry case unless the flags are set again.
    /// </summary>
    private void SetStageForm()
    {
        FindLastOpenStage();
        m_iLastPlay = FindLastPlayStage();

        MoveStageToLastPlay(m_iLastPlay);

        GameDataManager.Instance.m_bStageClear = false;
        GameDataManager.Instance.m_bTryLastStage = false;
        GameDataManager.Instance.m_iLastStageNumber = 0;
    }

    /// <summary>
    /// Builds buttons in batches of five every half second, upward to 500 or downward to 0. Upward
    /// from 490 it builds 490-495 and then 495-500 and stops; downward from 7 it builds 2-7 and
    /// then 0-2.
    /// </summary>
    private IEnumerator CreateStageButtonDelay(bool up, int startcount)
    {
        int start = startcount;

        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            if (up)
            {
                int end = (start + 5 > 500) ? 500 : start + 5;
                CreateStageButton(start, end);
                if (end == 500) break;
                start = end;
            }
            else
            {                
                int end = (start - 5 < 0) ? 0 : start - 5;
                CreateStageButton(end, start);
                if (end == 0) break;
                start = end;             
            }
        }
    }

    /// <summary>
    /// Per-frame variant used by ActiveMap: it builds one button per frame over [start, end), with
    /// the same Init decisions as CreateStageButton. The local m_bClear hides the field of the same
    /// name, so the field is left unchanged.
    /// </summary>
    private IEnumerator CreateStageButtonDelay(int start, int end)
    {
        bool m_bClear = true;
        
        for (int i = start; i < end; i++)
        {
            yield return new WaitForEndOfFrame();

            if (m_StageClearInfo.Count >= i && i != 0)
            {
                if (m_StageClearInfo[i - 1].iRank == 0)
                {
                    m_bClear = false;
                }
            }

            Transform ts = (Instantiate(m_pfStageButton) as GameObject).transform;
            ts.parent = StageButtonPositionsList[i].transform;
            ts.localScale = Vector3.one;
            ts.localPosition = new Vector3(0, 35f, 0);
            ts.gameObject.name = (i + 1).ToString();

            StageButton btn = ts.GetComponent<StageButton>();

            // Only the stage at m_iLastPlay gets the marker and the larger scale.
            if (m_iLastPlay == i)
            {
                SetMyPosition(btn);
            }

            if (m_bClear)
            {
                if (i < m_StageClearInfo.Count)
                {
                    if (m_StageClearInfo[i].iRank == 0 || i == StageButtonPositionsList.Count - 1)
                    {
                        btn.Init(i + 1, true, this, m_StageClearInfo[i].iRank, GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bTryLastStage);
                    }
                    else
                    {
                        btn.Init(i + 1, true, this, m_StageClearInfo[i].iRank, false);
                    }
                }
                else
                {
                    if (i == m_StageClearInfo.Count)
                    {
                        btn.Init(i + 1, true, this, 0, GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bTryLastStage);
                    }
                    else
                    {
                        btn.Init(i + 1, false, this, 0, false);
                    }
                }

                if (!(m_StageClearInfo.Count == 0 || m_StageClearInfo.Count <= i || m_StageClearInfo[i].iRank == 0))
                    continue;
                m_bClear = false;
                continue;
            }

            btn.Init(i + 1, false, this, 0, false);
        }
    }

    /// <summary>
    /// Instantiates a button for each stage in [start, end) and calls Init with the stage number, a
    /// true/false second argument, the form, the rank and a flag. The second argument is true for
    /// recorded stages up to and including the first one with rank 0, and for the stage right after
    /// the last record. Every later stage gets false with rank 0.
    /// </summary>
    private void CreateStageButton(int start, int end)
    {
        bool bClear = true;

        for (int i = start; i < end; i++)
        {
            // Starting mid-range, bClear depends only on the previous record. With ranks 3, 0 and
            // start 2, record 1 has rank 0, so index 2 gets false.
            if (m_StageClearInfo.Count >= i && i != 0)
            {
                if (m_StageClearInfo[i - 1].iRank == 0)
                {
                    bClear = false;
                }
            }

            Transform ts = (Instantiate(m_pfStageButton) as GameObject).transform;
            ts.parent = StageButtonPositionsList[i].transform;
            ts.localScale = Vector3.one;
            ts.localPosition = new Vector3(0, 35f, 0);
            ts.gameObject.name = (i + 1).ToString();

            StageButton btn = ts.GetComponent<StageButton>();

            // 최근 플레이한 곳에 배치 
            if (m_iLastPlay == i)
            {
                SetMyPosition(btn);
            }
            if (bClear)
            {
                if (i < m_StageClearInfo.Count)
                {
                    // The zero-rank stage, or stage 500 when it has a record, gets the retry flag
                    // (m_bStageClear && m_bTryLastStage); other recorded stages get false.
                    if (m_StageClearInfo[i].iRank == 0 || i == StageButtonPositionsList.Count - 1)
                    {
                        btn.Init(i + 1, true, this, m_StageClearInfo[i].iRank, (GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bTryLastStage));
                    }
                    else
                    {
                        btn.Init(i + 1, true, this, m_StageClearInfo[i].iRank, false);
                    }
                }
                else
                {
                    // When every record is ranked, the first stage without a record is the one
                    // passed true; with 10 ranked records that is index 10, stage 11.
                    if (i == m_StageClearInfo.Count)
                    {
                        btn.Init(i + 1, true, this, 0, (GameDataManager.Instance.m_bStageClear && GameDataManager.Instance.m_bTryLastStage));
                    }
                    else
                    {
                        btn.Init(i + 1, false, this, 0, false);
                    }
                }

                // Once a stage has no record or has rank 0, all later stages in this range get
                // false.
                if (m_StageClearInfo.Count == 0 || m_StageClearInfo.Count <= i || m_StageClearInfo[i].iRank == 0)
                {
                    bClear = false;
                    continue;
                }
            }
            else
            {
                btn.Init(i + 1, false, this, 0, false);
            }
        }
    }

    /// <summary>
    /// Attaches a copy of the marker to the button by matching its world position and then raising
    /// it 75 local units; the button is scaled 1.2 times and lifted from 35 to 50.
    /// </summary>
    private void SetMyPosition(StageButton btn)
    {
        Transform ts = (Instantiate(m_gMyPosition) as GameObject).transform;
        ts.parent = btn.transform;
        ts.localScale = Vector3.one;
        ts.position = btn.transform.position;
        ts.localPosition = ts.localPosition + new Vector3(0, 75f, 0);
        ts.gameObject.SetActive(true);
        btn.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        btn.transform.localPosition = new Vector3(0, 50f, 0);
    }

    /// <summary>
    /// Loads the map's background if it is absent, starts the per-frame button build for the map's
    /// stage range and shows the map. For UP or DOWN it also tears down the map on the far side of
    /// m_iOpenStageMapNumber.
    /// </summary>
    private void ActiveMap(int num, MoveState moveState)
    {
        List<GameObject> stageMapList = m_StageMapButtonsList[num];

        int startCount = int.Parse(stageMapList[0].name) - 1;
        int endCount = int.Parse(stageMapList[stageMapList.Count - 1].name);

        UITexture tt = m_StageMapTextureList[num];

        if (tt.mainTexture == null)
        {
            // Textures are grouped in nines: map 0 loads bg_stage1_1, map 8 bg_stage1_9, map 10
            // bg_stage2_2 and map 17 bg_stage2_9, all under Stage/ in Resources.
            int m_iMapNumber = int.Parse(m_StageMapList[num].name.Substring(9));

            int mapDevideCount = ((m_iMapNumber / 9) + 1);
            int mapDevideCount2 = ((m_iMapNumber % 9) + 1);

            tt.mainTexture = Resources.Load("Stage/bg_stage" + mapDevideCount + "_" + mapDevideCount2) as Texture;
            tt.SetDimensions(720, 2561);
        }

        // Buttons are rebuilt on every activation; RemoveMap destroys them when the map is hidden.
        StartCoroutine(CreateStageButtonDelay(startCount, endCount));

        m_StageMapList[num].SetActive(true);

        switch (moveState)
        {
            // UP is passed when the map above the current one is activated, so the map below the
            // current one is released.
            case MoveState.UP: if (m_iOpenStageMapNumber - 1 >= 0 && m_StageMapList[m_iOpenStageMapNumber - 1].activeSelf)
                {
                    StartCoroutine(RemoveMap(m_iOpenStageMapNumber - 1));
                }
                break;
            case MoveState.DOWN: if (m_iOpenStageMapNumber + 1 <= m_iMaxStageMapCount - 1 && m_StageMapList[m_iOpenStageMapNumber + 1].activeSelf)
                {
                    StartCoroutine(RemoveMap(m_iOpenStageMapNumber + 1));
                }
                break;
        }
    }

    /// <summary>
    /// Hides the map and drops its texture reference. Over the following frames it destroys child 0
    /// of each placeholder, where the build routines parent the buttons. It then asks Unity to
    /// unload unused assets, so the dropped texture can be freed, and forces a garbage collection.
    /// </summary>
    private IEnumerator RemoveMap(int num)
    {
        m_StageMapList[num].SetActive(false);
        m_StageMapTextureList[num].mainTexture = null;

        for (int i = 0; i < m_StageMapButtonsList[num].Count; i++)
        {
            yield return new WaitForEndOfFrame();
            Destroy(m_StageMapButtonsList[num][i].transform.GetChild(0).gameObject);
        }
        yield return new WaitForEndOfFrame();
        Resources.UnloadUnusedAssets();
        yield return new WaitForEndOfFrame();
        GC.Collect();
    }

    /// <summary>
    /// Polls the scroll offset every 0.01 s. The current map is (int)(-(y - 1280) / 2560), so y = 0
    /// gives 0, y = -1280 gives 1 and y = -3000 gives 1.
    /// </summary>
    private IEnumerator ScrollCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.01f);

            m_iOpenStageMapNumber = (int)(-(m_gStageScroll.transform.localPosition.y - 1280) / 2560);

            if (m_StageMapList.Count > m_iOpenStageMapNumber && m_iMaxOpenStage >= m_iOpenStageMapNumber)
            {
                if (!m_StageMapList[m_iOpenStageMapNumber].activeSelf)
                {
                    ActiveMap(m_iOpenStageMapNumber, MoveState.NONE);
                }
            }

            // Pre-loads the next map once the view is 1000 units into the current one; for map 1
            // that means y below -3560.
            if (m_gStageScroll.transform.localPosition.y < -1000 - (2560 * m_iOpenStageMapNumber)
                && m_iOpenStageMapNumber < m_iMaxStageMapCount - 1
                && m_iMaxOpenStage >= (m_iOpenStageMapNumber + 1))
            {
                if (!m_StageMapList[m_iOpenStageMapNumber + 1].activeSelf)

                {
                    ActiveMap(m_iOpenStageMapNumber + 1, MoveState.UP);
                }
            }

            // Re-loads the previous map near the bottom of the current one; for map 1 that means y
            // above -2810.
            if (m_gStageScroll.transform.localPosition.y > -250 - (2560 * m_iOpenStageMapNumber) && m_iOpenStageMapNumber - 1 >= 0)
            {
                if (!m_StageMapList[m_iOpenStageMapNumber - 1].activeSelf)
                {
                    ActiveMap(m_iOpenStageMapNumber - 1, MoveState.DOWN);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first hidden pool cell, or null when every cell is in use.
    /// </summary>
    private Transform GetUnusedGrid()
    {
        for (int i = 0; i < m_tScrollView.childCount; i++)
        {
            if (!m_tScrollView.GetChild(i).gameObject.activeSelf)
                return m_tScrollView.GetChild(i);
        }

        return null;
    }

    /// <summary>
    /// Each pass moves at most five cells and then waits. The threshold is -80 * m_GridIndex + 800:
    /// with m_GridIndex 12 it is -160, so a scroll y below -160 appends cell 12 and one above -160
    /// re-adds cell 1.
    /// </summary>
    private IEnumerator Check()
    {
        while (true)
        {
            int repeatCount = 0;
            while(repeatCount < 5)
            {
                // upMove
                if (m_tScrollView.localPosition.y < (m_iGridHeight / m_iWidth * m_GridIndex) - (m_iGridHeight * m_iMaxLine))
                {
                    // Appending stops at the last shortcut record; break ends this pass.
                    if (m_GridIndex < m_StageButtonClearInfo.Count)
                    {
                        AddGridCell();
                    }
                    else
                        break;
                }
                // downMove
                if (m_tScrollView.localPosition.y > (m_iGridHeight / m_iWidth * m_GridIndex) - (m_iGridHeight * m_iMaxLine))
                {
                    // Needs a cell below the window; with m_GridIndex 10 this is -1, so nothing is
                    // re-added.
                    if (m_GridIndex - (m_iMaxLine * m_iWidth) - 1 >= 0)
                    {
                        AddGridCell(false);
                    }
                    else
                        break;
                }
                repeatCount++;
            }
            yield return new WaitForSeconds(0.001f);
        }
    }

    /// <summary>
    /// Takes a hidden pool cell and shows the next data index above the window (the default) or the
    /// one below it, then hides the cell at the opposite end once more than ten are shown. Forward
    /// with m_GridIndex 10, it shows cell 10 and hides cell 0; backward with m_GridIndex 12, it
    /// shows cell 1 and hides cell 11.
    /// </summary>
    private void AddGridCell(bool DownMove = true)
    {
        Transform ts = GetUnusedGrid();
        if (DownMove)
        {
            SetGridChild(ts, m_GridIndex);

            m_GridIndex++;
            m_ActiveIndex++;

            if (m_ActiveIndex > m_iMaxLine * m_iWidth)
            {
                // Cells are found by name, which SetGridChild sets to the data index.
                m_tScrollView.FindChild((m_GridIndex - (m_iMaxLine * m_iWidth) - 1).ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }
        }
        else
        {
            int index = m_GridIndex - (m_iMaxLine * m_iWidth) - 1;

            SetGridChild(ts, index);

            m_GridIndex--;
            m_ActiveIndex++;

            if(m_ActiveIndex > m_iMaxLine * m_iWidth)
            {
                m_tScrollView.FindChild((m_GridIndex).ToString()).gameObject.SetActive(false);
                m_ActiveIndex--;
            }                        
        }
    }
    
    /// <summary>
    /// Shows a pool cell for a data index, names it after that index and places it; index 3 sits at
    /// y = -260 + 240 = -20. It labels the cell iArea + 1, so record 19 reads 20.
    /// </summary>
    private void SetGridChild(Transform ts, int index)
    {
        ts.gameObject.SetActive(true);
        ts.gameObject.name = index.ToString();
        ts.localPosition = new Vector3(m_ifirstCellPosX + (index % m_iWidth * m_iGridWidth), m_ifirstCellPosY - index / m_iWidth * m_iGridHeight, 0);
        ts.FindChild("lb_StageNumber").GetComponent<UILabel>().text = (m_StageButtonClearInfo[index].iArea + 1).ToString();
    }

    /// <summary>
    /// Decodes the stored cash, gold and heart strings through gFunction.DescriptionMD5 and shows
    /// them with group separators. Zero is handled on its own because the custom format #,## prints
    /// an empty string for 0.
    /// </summary>
    public void SetInfo()
    {
        int iCash = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney));
        lb_Cash.text = (iCash == 0) ? "0" : iCash.ToString("#,##");

        int iGold = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney));
        lb_Gold.text = (iGold == 0) ? "0" : iGold.ToString("#,##");

        int iHeart = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sHeart));
        lb_Heart.text = (iHeart == 0) ? "0" : iHeart.ToString("#,##");
    }

    /// <summary>
    /// Adjusts the shown gold or cash by price without re-reading user data: the commas are
    /// stripped, price is added and the result is reformatted, so 1,200 with price -200 becomes
    /// 1,000. The type is matched case-insensitively; any other type changes nothing.
    /// </summary>
    public void SetCheckItemInfo(string type, int price)
    {
        switch (type.ToUpper())
        {
            case "GOLD":
                lb_Gold.text = ((int.Parse(lb_Gold.text.Replace(",", string.Empty)) + price) == 0) ? "0" : (int.Parse(lb_Gold.text.Replace(",", string.Empty)) + price).ToString("#,##");
                break;
            case "CASH":
                lb_Cash.text = ((int.Parse(lb_Cash.text.Replace(",", string.Empty)) + price) == 0) ? "0" : (int.Parse(lb_Cash.text.Replace(",", string.Empty)) + price).ToString("#,##");
                break;
        }
    }

    /// <summary>
    /// Converts the stored zero-based index to a stage number.
    /// </summary>
    public int GetLastOpenStage()
    {
        return m_iLastOpenStage + 1;
    }    

    /// <summary>
    /// Looks up a record by its one-based area number.
    /// </summary>
    public gStruct.MyStageRecord GetStageClearInfo(int stagenum)
    {
        return m_StageClearInfo.Find(obj => obj.iArea == stagenum);
    }

    #region Public Method
    public int NowStarCount
    {
        get
        {
            return m_iNowStarCount;
        }
    }    

    /// <summary>
    /// Returns the list itself, not a copy, so changes made by callers change this form's data.
    /// </summary>
    public List<gStruct.FriendBestStage> FriendList
    {
        get
        {
            return m_FriendBestInfo;
        }
    }

    public GameObject FriendPosition
    {
        get
        {
            return m_gFriendPosition;
        }
    }

    /// <summary>
    /// Shows or hides the toggle button and its panel together; m_bStageMoveActive and the tween
    /// are left as they are.
    /// </summary>
    public void SetStageMoveButton(bool active)
    {
        bt_StageMoveButtons.gameObject.SetActive(active);
        m_gStageButtons.SetActive(active);
    }
    #endregion

    /// <summary>
    /// The handler is attached after base.Close returns, so it runs only if FormClosed is raised
    /// after that point; it re-enables the lobby's main buttons.
    /// </summary>
    public override void Close()
    {
        base.Close();

        GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);

        FormClosed += (str, obj) =>
        {
            LobbySceneControl lc = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            lc.MainFormInstance.SetMainButtons(true, true);
        };
    }

    #region 메모리 관련하여 수정
    /// <summary>
    /// Drops the references to prefabs and lists so they no longer hold those objects; nothing is
    /// destroyed here.
    /// </summary>
    public void OnDestroy()
    {
        // 외부 Object Destroy
        m_pfStageButton = null;
        m_pfGrid_StageButton = null;

        // 내부 Object List 제거
        StageButtonPositionsList = null;
        BlindCloudList = null;
        m_StageMapList = null;
        m_StageMapTextureList = null;
        m_StageMapButtonsList = null;
    }
    #endregion

    #region SL
    /// <summary>
    /// Builds the records from the local stage table instead of JSON; keys are area numbers, and
    /// values have the form rank,score. Records go into an array at iArea - 1, so keys may come in
    /// any order but must be exactly 1..Count; key 0 or a key above the count throws. The friend
    /// list is left empty.
    /// </summary>
    public void SetStageInfoFromSL()
    {
        Hashtable StageInfo = MonoSingleton<SLDatabase>.Instance.tbStage.GetDatabase();

        m_StageClearInfo = new List<gStruct.MyStageRecord>();

        gStruct.MyStageRecord[] sortArray = new gStruct.MyStageRecord[StageInfo.Count];

        foreach (string key in StageInfo.Keys)
        {
            gStruct.MyStageRecord myStage = new gStruct.MyStageRecord();

            myStage.iArea = int.Parse(key);
            string[] kv = TwFunc.GetKVFromText(StageInfo[key].ToString(), ",");
            myStage.iRank = int.Parse(kv[0]);
            myStage.iScore = int.Parse(kv[1]);

            m_iNowStarCount += myStage.iRank;
            m_iMaxStarCount += 3;

            sortArray[myStage.iArea - 1] = myStage;
        }

        for (int i = 0; i < sortArray.Length; i++)
        {
            // The list starts empty and grows by one each step, so Insert at i appends.
            m_StageClearInfo.Insert(i, sortArray[i]);
        }

        m_FriendBestInfo = new List<gStruct.FriendBestStage>();
    }

    /// <summary>
    /// The best recorded area selects which tutorial records to drop: area 0 drops four IDs, area 1
    /// three and area 2 two, each list being the tail of the one before; other areas drop none.
    /// Then, if m_iShowTutorial is 1, tutorial 101 is checked only when the checks for 1 and 100
    /// both return false.
    /// </summary>
    private void CheckStageTutorial()
    {
        switch (MonoSingleton<SLDatabase>.Instance.tbStage.bestStageRecord.iArea)
        {
            case 0:
                MonoSingleton<SLDatabase>.Instance.tbUser.RemoveTutoRecord(new int[] { 1, 100, 101, 102 });
                break;
            case 1:
                MonoSingleton<SLDatabase>.Instance.tbUser.RemoveTutoRecord(new int[] { 100, 101, 102 });
                break;
            case 2:
                MonoSingleton<SLDatabase>.Instance.tbUser.RemoveTutoRecord(new int[] { 101, 102 });
                break;
        }

        if (GameDataManager.Instance.m_iShowTutorial == 1)
        {
            if (!gFunction.CheckTutorial(1, -1, -1) && !gFunction.CheckTutorial(100, -1, -1))
            {
                gFunction.CheckTutorial(101, -1, -1);
            }
        }
    }

    #endregion
}
