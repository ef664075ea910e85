/*
 * Runs one defence-puzzle stage. Start registers this object in GameDataManager, resets its own
 * state and initialises the item, defence, puzzle and UI controls; in normal play it also starts
 * the timer, fever-drain and per-elemental unit-creation coroutines. Puzzle play feeds
 * AddElementalValue, AddScore, AddGold and AddFeverGage. Each elemental gauge is spent by its own
 * coroutine to spawn ally units, and a full fever gauge opens timed fever mode. Gold and score are
 * kept as strings made by gFunction.EnscriptionMD5 and read back through gFunction.DescriptionMD5.
 * ClearGame and InfiClearGame end a stage or wave and hand off to defence animations and the
 * result UI.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    #region Value

    private StageState StageType;

    private float m_fNowTime;
    private float m_fStartTime;
    /// <summary>
    /// Stage length in seconds; reaching it in TimeCheckCorutine ends a non-infinity stage as a
    /// loss.
    /// </summary>
    private float m_fMaxTime = 180.0f;
    /// <summary>
    /// Seconds fever mode lasts, waited in scaled time.
    /// </summary>
    private float m_fFeverModeTime = 10.0f;
    /// <summary>
    /// Gauge points drained per FeverModeGageMinus tick while fever mode is off.
    /// </summary>
    private int m_iFeverMinusValue = 2;

    private string m_sScore;
    private string m_sGold;
    private bool m_bFeverMode;
    /// <summary>
    /// Fever gauge, kept in 0..10000 and reset to 0 when it fills.
    /// </summary>
    private int m_sFeverGage;
    private int m_iFeverCount;

    /// <summary>
    /// One gauge per Elemental, indexed by the enum value; null until Init runs.
    /// </summary>
    private int[] Elementals;

    private ClearType StageClearType = ClearType.TOWER;

    /// <summary>
    /// Seconds each cleared infinity wave took, in order; their sum is subtracted from play time to
    /// time the next wave.
    /// </summary>
    public List<int> m_ElapsedStageList = new List<int>();
    private List<Elemental> m_NotCreateBlockList;

    private bool m_bTimeStop;
    private bool m_bUnitStrengthen;
    private bool m_bSilenceSkill;

    private int m_iEnemyDeathCount;

    private bool m_bGamePauseflag;
    private bool m_bGameFinished;

    public int StagConsectNumber;
    public bool UnitTest;

    public DefenceGameControl OriDefenceGameControl;
    public PuzzleGameControl OriPuzzleGameControl;
    public InGameUIControl OriIngameUiControl;


    // 스킬에 대한 힌트.
    public bool HeroSkillStop;
    #endregion

    #region Property

    public ClearType GetGameClearType { get { return StageClearType; } }
    public StageState GetStageState { get { return StageType; } }
    public float GetGamePlayTime { get { return m_fNowTime; } }
    public float GetGameMaxTime { get { return m_fMaxTime; } }
    public string GetGold { get { return gFunction.DescriptionMD5(m_sGold); } }
    public string GetScore { get { return gFunction.DescriptionMD5(m_sScore); } }

    public bool GetFeverMode { get { return m_bFeverMode; } }
    public int GetFeverGage { get { return m_sFeverGage; } }
    public int GetFeverCount { get { return m_iFeverCount; } }
    /// <summary>
    /// Throws before Init, since Elementals is still null then.
    /// </summary>
    public int GetElementalMaxNum { get { return Elementals.Length; } }
    public List<Elemental> NotCreateBlockList { get{ return m_NotCreateBlockList; } }

    public bool TimeStopPlug { set { m_bTimeStop = value; } get { return m_bTimeStop; } }
    public bool UnitStrengthenPlug { set { m_bUnitStrengthen = value; } get { return m_bUnitStrengthen;  } }
    public bool SilenceSkill { set { m_bSilenceSkill = value; } get { return m_bSilenceSkill; } }

    public int GetEnemyDeathCount { get { return m_iEnemyDeathCount; } }

    public bool GamePauseFlag { set { m_bGamePauseflag = value; } get { return m_bGamePauseflag; } }

    #endregion

    // Use this for initialization
    public void Start()
    {
        // Registers first so that controls initialised below can find this instance. UnitTest
        // skips all setup and only marks the stage as playing.
        GameDataManager.Instance.m_cGameManager = this;

        if (!UnitTest)
        {
            if(GameDataManager.Instance.m_cEffectControl != null) {
                GameDataManager.Instance.m_cEffectControl.InitEffect();
            }

            // The m_bMultiFlug and tutorial paths only initialise the controls; of the three
            // branches, only the last one starts the timer, fever and unit-creation coroutines
            // here.
            if (GameDataManager.Instance.m_bMultiFlug)
            {
                Init();
                GameDataManager.Instance.m_cDefenceControl.Init();
                GameDataManager.Instance.m_cPuzzleGameControl.Init();
                GameDataManager.Instance.m_cInGameUIControl.Init();
            }
            else if(GameDataManager.Instance.m_bTutorialState) 
            {
                Init();

                GameDataManager.Instance.m_cDefenceControl.TutorialInit();
                GameDataManager.Instance.m_cPuzzleGameControl.Init();
                GameDataManager.Instance.m_cInGameUIControl.Init();
            }
            else
            {
                Init();

                GameDataManager.Instance.m_cItemControl.Init();
                GameDataManager.Instance.m_cItemControl.CheckBuff(); // 버프에 대한 처리.

                GameDataManager.Instance.m_cDefenceControl.Init();
                GameDataManager.Instance.m_cPuzzleGameControl.Init();
                GameDataManager.Instance.m_cInGameUIControl.Init();

                GameStartCorutine();
            }

            GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_3);
        }
        else
        {
            StageType = StageState.PLAY;
        }
    }

    private void Init()
    {
        m_sGold         = gFunction.EnscriptionMD5("0"); 
        m_sScore        = gFunction.EnscriptionMD5("0"); 
        m_sFeverGage    = 0;
        m_iEnemyDeathCount = 0;
        m_iFeverCount = 0;

        // Sized from the enum, so five entries from SWORD to MAGIC, all starting at 0.
        Elementals = new int[System.Enum.GetValues(typeof(Elemental)).Length];

        for(int i = 0; i < Elementals.Length; i++)
        {
            Elementals[i] = 0; 
        }

        // Time.timeScale persists across scene loads, so it is reset to 1 for each stage.
        SetTimeScale(1);

        // Play time is measured from this moment in scaled Time.time.
        m_fStartTime = Time.time;

        m_NotCreateBlockList = new List<Elemental>();

        InitControl(OriIngameUiControl.gameObject);
        InitControl(OriPuzzleGameControl.gameObject);
    }

    private void InitControl(GameObject Control)
    {
        GameObject obj = Instantiate(Control) as GameObject;
        obj.transform.parent = transform.root;
        obj.transform.localPosition = Vector3.one;
        obj.transform.localScale = Vector3.one;
    }

    public void GameStartCorutine() {
        // Started by name because ClearGame stops them with StopCoroutine(string), which only
        // stops coroutines started that way. The unit-creation coroutines instead end once
        // m_bGameFinished is true.
        this.StartCoroutine("TimeCheckCorutine");
        this.StartCoroutine("FeverModeGageMinus");

        StartAutoCreateUnit();

        SetGamePlayState(StageState.PLAY);
    }

    public void ClearGame(bool m_bClearState) {
        // Infinity mode skips the finish guard and is handled wave by wave through InfiClearGame.
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            // 무한모드 승패 여부.
            InfiClearGame(m_bClearState);
        }
        else
        {
            // The finished flag is set before any end work, so further calls after the stage ends
            // do nothing.
            if(!GameDataManager.Instance.m_cGameManager.m_bGameFinished)
            {
                // 게임 연출 끝났음을 알리는 코드.
                GameDataManager.Instance.m_cGameManager.GameFinished = true;

                GameDataManager.Instance.m_cDefenceControl.EndDefenceControl();

                this.StopCoroutine("TimeCheckCorutine");
                this.StopCoroutine("FeverModeGageMinus");
                GameDataManager.Instance.m_cDefenceControl.StopAllCoroutines();

                SetGamePlayState(StageState.END);

                // A win plays the clear animation, except in the tutorial, which opens the result
                // form directly; a loss plays the fail animation.
                if(m_bClearState)
                {
                    if (!GameDataManager.Instance.m_bTutorialState)
                    {
                        GameDataManager.Instance.m_cDefenceControl.ClearAnimation();
                    }
                    else
                    {
                        GameDataManager.Instance.m_cGameManager.OnNomalResultForm(true);
                    }
                }
                else
                {
                    GameDataManager.Instance.m_cDefenceControl.FailAnimation();
                }
            }
        }
    }

    public void OnNomalResultForm(bool m_bClearState)
    {       
        // Remaining seconds: 180 - 62.5 = 117.5, which is truncated to 117 when passed to the UI.
        float timeValue     = m_fMaxTime - m_fNowTime;
        InGameUIControl ui  = GameDataManager.Instance.m_cInGameUIControl;
        DefenceGameControl defence = GameDataManager.Instance.m_cDefenceControl;
        int m_iScore  = int.Parse(GetScore); 
        int m_iGold   = int.Parse(GetGold);


        // 가장 많이 사용된 블럭(방향).
        Elemental Elem = Elemental.SWORD; // 초기엔 검.
        int m_iMaxBlockCount = 0;
        // Finds the most-used elemental. The <= comparison gives ties to the later index, so
        // counts [3, 5, 5, 1, 0] pick SPEAR. A null or empty list leaves SWORD.
        if(GameDataManager.Instance.m_cPuzzleGameControl.UsedBlockCountList != null)
        {
            for (int i = 0; i < GameDataManager.Instance.m_cPuzzleGameControl.UsedBlockCountList.Length; i++)
            {
                if (i == 0)
                {
                    Elem = (Elemental)i;
                    m_iMaxBlockCount = GameDataManager.Instance.m_cPuzzleGameControl.UsedBlockCountList[i];
                }
                else
                {
                    if (m_iMaxBlockCount <= GameDataManager.Instance.m_cPuzzleGameControl.UsedBlockCountList[i])
                    {
                        Elem = (Elemental)i;
                        m_iMaxBlockCount = GameDataManager.Instance.m_cPuzzleGameControl.UsedBlockCountList[i];
                    }
                }
            }
        }

        if (GameDataManager.Instance.m_bTutorialState)
        {
            ui.ShowGuideResult();
        }
        else
        {
            ui.EndPlayStage(m_bClearState, (int)timeValue, m_iScore.ToString(), GetEnemyDeathCount,
                  Convert.ToInt32(defence.GetAllyTowerHp), m_iFeverCount, gFunction.GetTypeString(Elem.ToString()),m_iGold.ToString());
        }
    }

    public void InfiClearGame(bool ClearState) {
        if(ClearState) {
            GameDataManager.Instance.m_cInGameUIControl.MoveDoor(true);
            // The wave label shows one past the defence control's current wave.
            GameDataManager.Instance.m_cInGameUIControl.SetWave(GameDataManager.Instance.m_cDefenceControl.GetInfinityWave()+1);
            int Elapsedtime = 0;
            for(int i = 0; i < m_ElapsedStageList.Count; i++) {
                Elapsedtime += m_ElapsedStageList[i];
            }
            // This wave's time is play time minus all earlier waves: with [40, 35] recorded and
            // m_fNowTime 100, 25 is added.
            int value = (int)(m_fNowTime - Elapsedtime);
            m_ElapsedStageList.Add(value);

            // Defence stays paused for three seconds before DelayWaveStay reloads the enemies.
            GameDataManager.Instance.m_cDefenceControl.PauseDefence(true);
            StartCoroutine(DelayWaveStay());
        } else {
            GameDataManager.Instance.m_cDefenceControl.PauseDefence(true);
            GameDataManager.Instance.m_cDefenceControl.FailAnimation();
        }
    }

    IEnumerator DelayWaveStay() {
        yield return new WaitForSeconds(3f);
        GameDataManager.Instance.m_cDefenceControl.ReLoadEnemy();
    }

    public void InfinityFailGame() {
        // The recovery offer appears only in infinity mode while m_bInfinityRecoveryState is
        // false; otherwise the run is finished.
        if(GameDataManager.Instance.m_bInfinityStageState && !GameDataManager.Instance.m_bInfinityRecoveryState) { // 회복 시스템.
            int values = Enum.GetValues(typeof(DefenceGameControl.RecoveryItem)).Length;
            // Integer Random.Range excludes its upper bound, so any RecoveryItem value can be
            // picked and nothing past the last one.
            DefenceGameControl.RecoveryItem item = (DefenceGameControl.RecoveryItem) UnityEngine.Random.Range(0, values);

            GameDataManager.Instance.m_cInGameUIControl.StartRecovery(item);
        }
        else {
            GameDataManager.Instance.m_cInGameUIControl.InfinityFinished();
        }
    }

    public void SetGamePlayState(StageState state) {
        StageType = state;
    }

    public bool GameFinished {
        get {
            return m_bGameFinished;
        }
        set {
            m_bGameFinished = value;
        }
    }

    IEnumerator TimeCheckCorutine() {
        // The first check comes one second after start, and then once per scaled second.
        yield return new WaitForSeconds(1f);

        while (true) {
            // In infinity mode only this elapsed time is updated; the timeout and boss checks are
            // skipped.
            m_fNowTime = Time.time - m_fStartTime;
            if (!GameDataManager.Instance.m_bInfinityStageState) { 
                GameDataManager.Instance.m_cInGameUIControl.SetTime(m_fMaxTime,m_fNowTime);

                // GameClear Logic 처리.
                if (m_fNowTime >= m_fMaxTime && !GameDataManager.Instance.m_bInfinityStageState)
                {
                    // Clamped so the UI shows exactly the limit; running out of time counts as a
                    // loss and ends the loop.
                    m_fNowTime = m_fMaxTime;
                    GameDataManager.Instance.m_cInGameUIControl.SetTime(m_fMaxTime, m_fNowTime);

                    ClearGame(false);
                    break;
                }

                if (GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss != null)
                {
                    GameDataManager.Instance.m_cDefenceControl.GetEnemyBoss.CheckBossMove();
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public void SetTimeScale(int m_iValue) {
        // Only whole-number scales can be set through this int parameter.
        Time.timeScale = m_iValue;
    }

    public void AddGold(int m_iValue) {
        // Reads, adds and stores again; Convert.ToInt32 throws if the read-back string is not an
        // integer.
        int addValue = System.Convert.ToInt32(this.GetGold) + m_iValue;
        m_sGold = gFunction.EnscriptionMD5(addValue.ToString());
    }

    public void AddScore(int m_iValue) {
        int addValue = System.Convert.ToInt32(this.GetScore) + m_iValue;
        // The UI receives the new total before it is stored.
        GameDataManager.Instance.m_cInGameUIControl.SetScore(addValue);
        m_sScore = gFunction.EnscriptionMD5(addValue.ToString());
    }

    public void AddElementalValue(Elemental ElementalType , int m_iValue) {
        // Inactive elementals are ignored entirely, so their usage count does not rise either.
        if (GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(ElementalType) == null)
        {
            // 비활성화된 속성.
            return;
        }

        // 각 속성 사용량 증가.
        GameDataManager.Instance.m_cPuzzleGameControl.UsedBlockCountList[(int)ElementalType] += 1;

        // Usage rises by one per call whatever m_iValue is, while the gauge rises by m_iValue.
        SetElementalValue(ElementalType, m_iValue);
    }

    public int GetElementalValue(Elemental ElementalType) {
        return Elementals[System.Convert.ToInt32(ElementalType)];
    }

    public void ResetNotCreateBlockList() {
        m_NotCreateBlockList.Clear();
    }

    private void StartAutoCreateUnit() {
        for(int i = 0; i < GetElementalMaxNum; i++)
        {
            this.StartCoroutine(AutoCreateDefenceUnit((Elemental)i));
        }
    }

    public IEnumerator AutoCreateDefenceUnit(Elemental ElementalType) {
        // One coroutine runs per elemental; the unit's cost is read once here and used for every
        // spawn.
        BaseUnit CreateUnitOrigin = GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(ElementalType); // 실제로 생산하는 유닛

        if(CreateUnitOrigin == null)
        {
            // 비활성화된 속성.
            yield break;
        }
        int m_iUnitCreateCost = CreateUnitOrigin.GetCreateCost;

        // Polls every 0.1 s until the gauge covers the cost and fewer than CreateMaxUnitCount
        // units of this type exist. It then spends the cost, spawns one ally and waits 2 s. The
        // loop ends once m_bGameFinished is set.
        while (!m_bGameFinished) {
            int m_iElementalValue = GetElementalValue(ElementalType);

            if(GameDataManager.Instance.m_bInfinityRecoveryItemCreate && GameDataManager.Instance.m_bInfinityStageState)
            {
                // Only the affordability check uses the halved value; the full cost is still
                // deducted. A gauge of 120 with cost 50 gives 60 >= 50, and the gauge drops to 70.
                m_iElementalValue = m_iElementalValue / 2;
            }

            int m_NowCreateUnit = GameDataManager.Instance.m_cDefenceControl.GetCreateUnitCount((int)ElementalType);

            if (m_iElementalValue >= m_iUnitCreateCost && m_NowCreateUnit < DefenceGameControl.CreateMaxUnitCount) {

                int m_iUnitCreateCoast = CreateUnitOrigin.GetCreateCost * -1;
                SetElementalValue(ElementalType, CreateUnitOrigin.GetCreateCost * -1);

                if (GameDataManager.Instance.m_cDefenceControl.GetElementalUnitInfo(ElementalType) != null)
                {
                    GameDataManager.Instance.m_cDefenceControl.CreateUnit(ElementalType, DefenceGameControl.BaseCamp.Ally, "Ally");
                       
                }


                yield return new WaitForSeconds(2.0f);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Adds m_iValue, which is negative when spending, and pushes the new total to the matching
    /// UnitInfoViewList gauge.
    /// </summary>
    private void SetElementalValue(Elemental ElementalType, int m_iValue) {
        int tempValue = Elementals[System.Convert.ToInt32(ElementalType)];

        Elementals[System.Convert.ToInt32(ElementalType)] = tempValue + m_iValue;

        GameDataManager.Instance.m_cInGameUIControl.UnitInfoViewList[(int)ElementalType].SetGauge(tempValue+m_iValue);
    }

    public bool AddFeverGage(int m_iValue) {
        // Ignored during fever mode and in the tutorial; it then just returns the current fever
        // flag.
        if (!m_bFeverMode && !GameDataManager.Instance.m_bTutorialState) {
            int m_FeverGage = GetFeverGage;
            m_FeverGage += m_iValue;

            // Clamped to 0..10000: 9990 + 50 becomes 10000, which starts fever mode and resets the
            // stored gauge to 0.
            if (m_FeverGage < 0) {
                m_FeverGage = 0;
            }

            if (m_FeverGage > 10000){
                m_FeverGage = 10000;
            }

            // The UI shows the clamped fraction, so a full gauge reads 1 until FeverModeStart
            // clears it.
            GameDataManager.Instance.m_cInGameUIControl.FeverGauge.value = ((float)m_FeverGage) / 10000f;
            if (m_FeverGage >= 10000) {
                m_FeverGage = 0;
                m_sFeverGage = m_FeverGage;
                m_bFeverMode = true;
                m_iFeverCount++;
                this.StartCoroutine(FeverModeStart());
            }else {
                m_sFeverGage = m_FeverGage;
                m_bFeverMode = false;
            }
        }

        return m_bFeverMode;
    }

    IEnumerator FeverModeStart() {
        GameDataManager.Instance.m_cPuzzleGameControl.FeverMode = true;

        // Fever lasts m_fFeverModeTime scaled seconds; clearing m_bFeverMode afterwards lets
        // filling and draining resume.
        yield return new WaitForSeconds(m_fFeverModeTime);

        GameDataManager.Instance.m_cInGameUIControl.FeverGauge.value = 0;
        m_bFeverMode = false;
    }

    IEnumerator FeverModeGageMinus() {
        while(true) {
            // Drains through AddFeverGage, so the clamp at 0 and the tutorial skip both apply.
            yield return gConstant.FrameMinmumDelayTimeWait;
            if (!m_bFeverMode) {
                AddFeverGage(-m_iFeverMinusValue);
            }
        }
    }

    public void EnemyUnitDeath() {
        m_iEnemyDeathCount++;
    }

    public void OnDestroy()
    {
        // Unregisters so GameDataManager does not keep a destroyed manager, and stops SFX_19.
        GameDataManager.Instance.m_cGameManager = null;
        GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_19);
    }

    public enum ClearType {
        SCORE, ENEMYCOUNT, TOWER, TIME,
    }

    /// <summary>
    /// Order matters: these values index Elementals, UsedBlockCountList, UnitInfoViewList and
    /// GetCreateUnitCount, and the result UI uses the names.
    /// </summary>
    public enum Elemental {
        SWORD, FIST, SPEAR, ARROW, MAGIC,
    }

    public enum StageState {
        INIT, PLAY, PAUSE, END,
    }
}
