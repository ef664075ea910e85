/*
 * Holds the gift setup for the opened stage in static fields and answers gameplay queries about
 * whether the in-stage block gift and the end-of-stage result gift should appear. SetStageGiftInfo
 * copies a StageGiftInfo in. It filters each gift's appear flag against database records for Sale
 * gifts, and against tutorial state on stages 1 and 2. The Is/Get members then read that stored
 * copy. Time checks compare GameDataManager's play time with thresholds, and most queries return
 * false in infinity mode. Tutorial helpers use the block numbers from SetSpecialBlockNum and the
 * one-shot flags set by the appear checks, so those checks must run before the guides open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TWGiftManager : MonoBehaviour {

        /// <summary>
        /// Backing field for Instance; every other field is static, so all state is shared
        /// whichever instance is used.
        /// </summary>
        private static TWGiftManager _instance;
    
    public static TWGiftManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TWGiftManager();
            }
            
            return _instance;
        }
    }
    
    //선물클레스는 싱글톤으로만 이용한다
    public delegate void CrushOverBack();
    /// <summary>
    /// Static, so a callback assigned through BlockCrushOverBack on any instance is seen by all of
    /// them.
    /// </summary>
    static CrushOverBack m_CrushOverBack = null;
    
    //스테이지 선물 정보 저장
    static StageGiftInfo m_OpenStageGiftInfo = new StageGiftInfo();
    
    /// <summary>
    /// Clearing first re-arms the ten-second block gift for the new stage. iArea must be assigned
    /// before the two filter calls because both read it as the stage number.
    /// </summary>
    public void SetStageGiftInfo(StageGiftInfo info)
    {
        StageGiftInfoClear();
        m_OpenStageGiftInfo.iArea = info.iArea;
        SetBlockGiftInfo(info.blockGift);
        SetResultGiftInfo(info.resultGift);
    }
    void StageGiftInfoClear()
    {
        bBlockGiftFirst = true;
        bBlockGiftShow = false;
    }
    
    //현재 블럭 다투고 난 후 호출
    public CrushOverBack BlockCrushOverBack { get { return m_CrushOverBack; } set { m_CrushOverBack = value; } }
    
    //블럭선물 : 중복, 10초
    static bool bBlockGiftFirst = true;
    /// <summary>
    /// Set when the block gift fires; the stage two and three guide methods open their tutorial
    /// only once this is true.
    /// </summary>
    static bool bBlockGiftShow = false;
    /// <summary>
    /// Acts as a latch: it returns true at most once between SetStageGiftInfo calls, the first time
    /// it is read with the gift enabled and play time at or past ten seconds. For example, reads at
    /// 9.5s and 10.2s give false then true, and every later read gives false.
    /// </summary>
    public bool BlockGiftIsAppear
    {
        get
        {
            if (GameDataManager.Instance.m_bInfinityStageState)
            {
                //무한모드면 블럭선물 나오지 않아요
                return false;
            }
            
            if (!m_OpenStageGiftInfo.blockGift.bAppear || !bBlockGiftFirst)
                return false;
            
            float playTime = GameDataManager.Instance.m_cGameManager.GetGamePlayTime;
            if (playTime >= 10.0f)
            {
                bBlockGiftShow = true;           // 튜토리얼
                bBlockGiftFirst = false;
                return true;
            }
            return false;
            
        }
    }
    //블럭앱셜조건 획득
    public bool IsStageBlockAppear
    {
        get
        {
            if (GameDataManager.Instance.m_bInfinityStageState)
            {
                //무한모드면 블럭선물 나오지 않아요
                return false;
            }
            return m_OpenStageGiftInfo.blockGift.bAppear;
        }
    }
    /// <summary>
    /// A Sale gift is hidden when the stage-gift table already holds a record for this stage with
    /// true as the second argument; the result gift uses false. On stage 2, a non-Sale gift is
    /// hidden while CheckTutorialState(201) is false. Type and prizes are copied unfiltered, and
    /// the prize dictionary reference is shared, not copied.
    /// </summary>
    void SetBlockGiftInfo(GiftInfo info)
    {
        int stage = m_OpenStageGiftInfo.iArea;
        bool appear = info.bAppear;              // 선물 나타나는 조건
        if (appear)
        {
            if (info.eType == EGiftType.Sale)
            {                                     // 할인선물 >>> DB에 등록
                bool dbAppear = MonoSingleton<SLDatabase>.Instance.tbStageGift.GetRecord(stage, true);
                appear = info.bAppear && !dbAppear;
            }
            else if (stage == 2 && gFunction.CheckTutorialState(201) == false)
            {                                     // 포장 >>> 튜토리얼(획득 시 튜토리얼 종료)
                appear = false;
            }
        }
        m_OpenStageGiftInfo.blockGift.bAppear = appear;
        m_OpenStageGiftInfo.blockGift.eType = info.eType;
        m_OpenStageGiftInfo.blockGift.prizeDic = info.prizeDic;
    }
    public EGiftType GetBlockGiftType { get { return m_OpenStageGiftInfo.blockGift.eType; } }
    public Dictionary<string, GiftPrizeInfo> GetBlockGiftPrize { get { return m_OpenStageGiftInfo.blockGift.prizeDic; } }
    
    static int m_iBlockGiftParentNum = 0;
    static int m_iBlockGiftSelfNum = 0;
    /// <summary>
    /// Stores the block numbers that the stage two and three guides and OpenTutorial pass to
    /// StartTutorial; they keep their last values until set again.
    /// </summary>
    public void SetSpecialBlockNum(int iParentNum, int iSelfNum)
    {
        m_iBlockGiftParentNum = iParentNum;
        m_iBlockGiftSelfNum = iSelfNum;
    }
    /// <summary>
    /// Opens tutorial 201 only on area 2, when its tutorial check passes and after
    /// BlockGiftIsAppear has fired.
    /// </summary>
    public void StgTwoBlockGiftGuide()
    {
        if (m_OpenStageGiftInfo.iArea != 2 || gFunction.CheckTutorialState(201) == false)
            return;
        
        if (bBlockGiftShow)
            GameDataManager.Instance.m_cInGameUIControl.StartTutorial(201, m_iBlockGiftSelfNum, m_iBlockGiftParentNum);
    }
    
    //하트 튜토리얼 닫기 버튼 제어
    public bool HideGiftPanelCloseBtn
    {
        get
        {
            if (GameDataManager.Instance.m_bInfinityStageState)
            {
                return false;
            }
            
            if (m_OpenStageGiftInfo.iArea != 2 || gFunction.CheckTutorialState(202) == false)
                return false;
            
            return true;
        }
    }
    /// <summary>
    /// Same test as HideGiftPanelCloseBtn: true only outside infinity mode, on area 2, with the
    /// tutorial 202 check passing.
    /// </summary>
    public bool IsStgTwoBlockGiftOver()
    {
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            return false;
        }
        
        if (m_OpenStageGiftInfo.iArea != 2 || gFunction.CheckTutorialState(202) == false)
            return false;
        
        return true;
    }
    public void OpenStgTwoBlockOverGuide()
    {
        GameDataManager.Instance.m_cInGameUIControl.StartTutorial(202);
    }
    
    //2011.10.10 박스 튜토리얼
    public void StgThreeBlockGiftGuide()
    {
        if (m_OpenStageGiftInfo.iArea != 3 || gFunction.CheckTutorialState(203) == false)
            return;
        
        if (bBlockGiftShow)
            GameDataManager.Instance.m_cInGameUIControl.StartTutorial(203, m_iBlockGiftSelfNum, m_iBlockGiftParentNum);
    }
    
    /// <summary>
    /// Mirrors SetBlockGiftInfo for the result gift, but queries the table with false and applies
    /// the tutorial rule to stage 1 with tutorial 200.
    /// </summary>
    void SetResultGiftInfo(GiftInfo info)
    {
        int stage = m_OpenStageGiftInfo.iArea;
        bool appear = info.bAppear;              // 선물 나타나는 조건
        if (appear)
        {
            if (info.eType == EGiftType.Sale)
            {                                     // 할인선물 >>> DB에 등록
                bool dbAppear = MonoSingleton<SLDatabase>.Instance.tbStageGift.GetRecord(stage, false);
                appear = info.bAppear && !dbAppear;
            }
            else if (stage == 1 && gFunction.CheckTutorialState(200) == false)
            {                                     // 포장 >>> 튜토리얼(획득 시 튜토리얼 종료)
                appear = false;
            }
        }
        m_OpenStageGiftInfo.resultGift.bAppear = appear;
        m_OpenStageGiftInfo.resultGift.eType = info.eType;
        m_OpenStageGiftInfo.resultGift.prizeDic = info.prizeDic;
    }
    //결과선물 나타나는 조건 획득
    public bool IsResultGiftAppear
    {
        get
        {
            if (GameDataManager.Instance.m_bInfinityStageState)
            {
                //무한모드면 결과선물 나오지 않아요
                return false;
            }
            
            return m_OpenStageGiftInfo.resultGift.bAppear;
        }
    }
    public EGiftType GetResultGiftType { get { return m_OpenStageGiftInfo.resultGift.eType; } }
    public Dictionary<string, GiftPrizeInfo> GetResultGiftPrize { get { return m_OpenStageGiftInfo.resultGift.prizeDic; } }
    
    
    //2011.12.16 스테이지1의 가이드 특수블럭 << 일회
    public bool IsStgOneGuideSpecialMine()
    {
        // Returns true once per stage, through m_bOneGuideMine, when the last stage number is 1,
        // the tutorial 200 check passes and play time has reached ten seconds.
        // ResetStageSpecialBlock re-arms it, and OpenTutorial also reads the flag.
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            return false;
        }
        
        if (gFunction.CheckTutorialState(200) == false)
            return false;
        
        if (GameDataManager.Instance.m_iLastStageNumber == 1 && SpecialBlockIsAppear(10.0f) && m_bOneGuideMine == false)
        {
            m_bOneGuideMine = true;
            return true;
        }
        return false;
    }
    //스페셜 블록 효과를 최초 나타낼 때 >>> 첫번째 블록스왑이 실해오딘 뒤에 효과를 줄 수 있도록 딜레이 시간 줌
    public void StgGuideSpecialBlockBack()
    {
        // SpecialEffect runs on the SLDatabase singleton's coroutines. It acts on whichever block
        // SetStgGuideBlock last stored when the wait ends.
        MonoSingleton<SLDatabase>.Instance.StartCoroutine(SpecialEffect());
    }
    IEnumerator SpecialEffect()
    {
        // WaitForSeconds resumes on a later frame, so even this tiny wait defers the effect past
        // the current frame.
        yield return new WaitForSeconds(0.001f);
        m_cGuideBlock.EffectSpecialBlock();
    }
    static bool m_bOneGuideMine = false;
    //그 블록을 백의 특별 블록이 되도록 -> 튜토리얼이 끝나도록(약간 딜레이 필요함)
    static Block_Base m_cGuideBlock = new Block_Base();
    public void SetStgGuideBlock(Block_Base block)
    {
        m_cGuideBlock = block;
    }
    //2011.10.18 스테이지 1~3에서 특수블럭이 쉽게 나오도록 11/ 21/ 31 제어
    //특수블럭 나타나는 조건은 AppearOneBlock()함수에서 판단
    public static bool TutorialShow = false;
    static int m_iLimitTimeCount = 0;   // 12초 -> 18s -> 24s
    public bool IsStgEasySpecialBlock()
    {
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            return false;
        }
        // With count 0 the threshold is 6 × 2 = 12s, and with count 1 it is 18s. Each true result
        // raises it by another six seconds until ResetStageSpecialBlock sets the count back to 0.
        float limitTime = 6.0f * (m_iLimitTimeCount + 2);
        // Only stage numbers of 3 or lower qualify, and the counter advances only on a true
        // result.
        if (GameDataManager.Instance.m_iLastStageNumber <= 3 && SpecialBlockIsAppear(limitTime))
        {
            m_iLimitTimeCount++;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Re-arms the per-stage special-block state: the threshold counter, the stage one one-shot
    /// flag and the stored guide block.
    /// </summary>
    public void ResetStageSpecialBlock()
    {
        m_iLimitTimeCount = 0;
        m_bOneGuideMine = false;
        m_cGuideBlock = null;
    }
    /// <summary>
    /// Opens the given tutorial only after IsStgOneGuideSpecialMine has fired this stage, using the
    /// block numbers from SetSpecialBlockNum.
    /// </summary>
    public void OpenTutorial(int num)
    {
        if (gFunction.CheckTutorialState(num) == false)
            return;
        
        if (m_bOneGuideMine)
            GameDataManager.Instance.m_cInGameUIControl.StartTutorial(num, m_iBlockGiftSelfNum, m_iBlockGiftParentNum);
    }
    /// <summary>
    /// Inclusive threshold test on play time with no state change; infinity mode gives false
    /// whatever the time.
    /// </summary>
    public bool SpecialBlockIsAppear(float fLimitTime)
    {
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            return false;
        }
        
        float playTime = GameDataManager.Instance.m_cGameManager.GetGamePlayTime;
        if (playTime >= fLimitTime)
        {
            return true;
        }
        return false;
    }
}
