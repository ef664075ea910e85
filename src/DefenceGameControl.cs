/*
 * Runs the battle lane of a defence match. It builds template units for allies, enemies, friends
 * and towers from GameDataManager data, and keeps pools of inactive clones under fixed root
 * transforms that are reused where possible. Init picks one of four setups (infinity, event, raid
 * or normal stage), then starts UpdateCtr, which ticks every alive unit and tower, and a spawner
 * coroutine that follows either a timed script or the infinity wave tables. CreateUnit puts units
 * in a free row, applies royal buffs and per-type caps, and merges three matching allies into one
 * pooled special unit. State is shared between this component's lists and GameDataManager flags,
 * so Awake must run before Init, and Init or TutorialInit must run before units are created; the
 * end, fail, clear and recovery paths stop or restart the coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DefenceGameControl : MonoBehaviour 
{
    #region Monster Create ...

    /// <summary>
    /// Names the single extra unit slot; CreateUnit(ExtendUnit, ...) ignores the value and always
    /// reads OriExtendUnitSlot[0].
    /// </summary>
    public enum ExtendUnit
    {
        Slot0,
    }

    #endregion

    #region ...Instance
    /// <summary>
    /// Per-type creation cap, shared by every instance because it is static; Awake overwrites the
    /// default 10 with GameConfig.MAX_UNIT_COUNT, and PreCreatePlusUnit sizes the merged-unit pools
    /// from it (10 gives 10 / 3 + 1 = 4 clones per dragon or asura code).
    /// </summary>
    public static int CreateMaxUnitCount = 10;

    /// <summary>
    /// Spawn x positions in Root_Unit local space: allies enter at the left edge and enemies at the
    /// right, and GetTowerPosition puts the towers on the same x values.
    /// </summary>
    public const float m_fCreateAllyXPosition = -320.0f;
    public const float m_fCreateEnemyXPosition = 320.0f;

    /// <summary>
    /// Vertical band for unit rows: InitPosition draws a row between these limits, and SetSortLayer
    /// turns the distance below the upper limit into a sprite sort order.
    /// </summary>
    public const float m_fHightLandLimit = 400.0f;
    public const float m_fLowLandLimit = 300.0f;

    /// <summary>
    /// Pool size per template in normal stages; infinity stages use GameConfig.INFINITY_UNIT_COUNT
    /// instead (see PreCreateUnit).
    /// </summary>
    protected int CreateMaxUnit = 10;

    /// <summary>
    /// Child transforms looked up by name in InitFindRoot: live units and towers hang under
    /// Root_Unit, and the templates made by LoadUnitResource hang under Root_OriUnit.
    /// </summary>
    protected Transform Root_Unit;
    protected Transform Root_Projectlle;
    protected Transform Root_OriUnit;
    protected GameObject BackGround;

    /// <summary>
    /// Every pooled unit instance, alive or not; SearchDeathUnit reuses entries from here and
    /// ReLoadEnemy prunes old infinity waves from it.
    /// </summary>
    protected List<BaseUnit> UsedAllUnit = new List<BaseUnit>();
    /// <summary>
    /// Units currently alive per camp, kept free of duplicates by AliveUnitSetting; UpdateCtr ticks
    /// them and InitPosition avoids their rows.
    /// </summary>
    protected List<BaseUnit> UsedAllyAliveUnit = new List<BaseUnit>();
    protected List<BaseUnit> UsedEnemyAliveUnit = new List<BaseUnit>();
    
    /// <summary>
    /// Template units at the same index as their GameDataManager.UseReadyUnitList entry, read back
    /// by (int)GameManager.Elemental; a null entry is an empty slot.
    /// </summary>
    private BaseUnit[] OriElementalUnit;
	/// <summary>
	/// Holds one template for the extra unit, or null when UseSpecialUnitInfo has ID 0.
	/// </summary>
	private BaseUnit[] OriExtendUnitSlot;
    /// <summary>
    /// Enemy templates, rebuilt for each wave by LoadEnemyUnitResource in the order of
    /// StageEnemyInfos.
    /// </summary>
    private List<BaseUnit> OriEnemyUnit = new List<BaseUnit>();
    private GameObject OriMainCharacter;

    /// <summary>
    /// Tower templates; OriEnemyBossUnit is null for an infinity wave whose boss code is U0000000,
    /// and TowerPreCreate then makes no enemy tower.
    /// </summary>
    private BaseUnit OriAllyBossUnit;
    private BaseUnit OriEnemyBossUnit;
    /// <summary>
    /// Starts as an empty array so GetOriUnit can loop over it in modes that never call
    /// InitFriendInfo.
    /// </summary>
    private BaseUnit[] OriFriendUnit = new BaseUnit[0];
    private MainCharacterBase m_MainCharacter;

    /// <summary>
    /// Live tower instances made by TowerPreCreate or LoadTutorialData; the tower HP getters and
    /// GetDistanceInUnit treat null as no tower.
    /// </summary>
    private BaseUnit UsedAllyBossTower;
    private  BaseUnit UsedEnemyBossTower;

    //Hero Aura Buff List
    protected List<gClass.Hero_Aura_State> AllyUnitBuffList = new List<gClass.Hero_Aura_State>();
    protected List<gClass.Hero_Aura_State> EnemyUnitBuffList = new List<gClass.Hero_Aura_State>();

    //Royal Buff List
    public enum RoyalUnitBuff
    { 
        Attack,
        Defence,
        Vital,
        MoveSpeed,
        AttackSpeed,
        None,
    }
    /// <summary>
    /// Holds at most one entry per royal buff type, filled once by CheckRoyalUnitBuff from the ally
    /// templates and applied in CreateUnit.
    /// </summary>
    private List<gClass.RoyalUnitBuffState> RoyalUnitBuffList = new List<gClass.RoyalUnitBuffState>();

    //Create Monster ..
    private int m_iCreateNum;
    private float m_fEnemyCreateTime;
    /// <summary>
    /// Set by EndDefenceControl; once true, the two code-based CreateUnit overloads return null at
    /// once.
    /// </summary>
    private bool DefenceEndPlug;
    private bool PauseDefencestate;

    //축약어 넣는 곳 ....
    public List<GameObject> OriConditionState;    
    /// <summary>
    /// Shadow template that SetShadow clones for every pooled unit and tower.
    /// </summary>
    public GameObject m_Shadow;
    
    /// <summary>
    /// Health bar template; UnitMake attaches a bar only when this is assigned.
    /// </summary>
    public UnitHpBar HpBar;
    
    //Infinity Need Var
    private int[] CreateUnitCount;
    /// <summary>
    /// Wave counter, raised by InitEnemyUnitData and InfinityEnemyUnitData; in infinity mode it is
    /// also the CreateWave stamped on enemy templates, and GetNowStageWave and GetLoopNumber derive
    /// the table row and the loop count from it.
    /// </summary>
    protected int m_iInfinityStageNumber;
    /// <summary>
    /// Boss damage saved when the infinity boss appears, so UsedRecervery can undo the 1.5x steps
    /// of InfiBossDamageUpgrade.
    /// </summary>
    protected float OriBossDamage;

    #endregion
    #region ...
    /// <summary>
    /// Side used to pick the spawn x and the alive list; the tag string passed alongside decides
    /// which list AliveUnitSetting files a unit in.
    /// </summary>
    public enum BaseCamp
    { 
        Ally,
        Enemy,
    }
    #endregion
    #region Property
    /// <summary>
    /// Counts only the entries of the alive list whose GetAliveState is true.
    /// </summary>
    public int GetAllyUnitCount
    { 
        get 
        {
            return UsedAllyAliveUnit.FindAll(m => {return m.GetAliveState;}).Count;
        }
    }

    public int GetEnemyUnitCount
    { 
        get 
        {
            return UsedEnemyAliveUnit.FindAll(m => { return m.GetAliveState; }).Count;
        }
    }

    public BaseUnit GetAllyBoss
    { 
        get 
        {
            return UsedAllyBossTower;
        }
    }
    /// <summary>
    /// Returns 0 while no ally tower exists yet.
    /// </summary>
    public float GetAllyTowerHp 
    {
        get 
        {
            if (UsedAllyBossTower != null)
            { 
                return UsedAllyBossTower.GetHp;
            } 
            return 0f;
        }
    }

    public BaseUnit GetEnemyBoss 
    {
        get 
        {
            return UsedEnemyBossTower;
        }
    }
    /// <summary>
    /// Returns 0 while no enemy tower exists, for example in an infinity wave whose boss code is
    /// U0000000.
    /// </summary>
    public float GetEnemyTowerHp {

        get {
            if (UsedEnemyBossTower != null)
            {
                return UsedEnemyBossTower.GetHp;
            }
            return 0f;
        }
    }

    /// <summary>
    /// The max HP getters follow the same null rule as the HP getters above.
    /// </summary>
    public float GetAllyTowerMaxHp 
    {
        get {
            if (UsedAllyBossTower != null)
            {
                return UsedAllyBossTower.GetMaxHp;
            }
            return 0f;
        }
    }

    public float GetEnemyTowerMaxHp 
    {
        get {
            if (UsedEnemyBossTower != null)
            {
                return UsedEnemyBossTower.GetMaxHp;
            }
            return 0f;
        }
    }


    public Transform GetProjectleRoot
    {
        get { return Root_Projectlle; }
    }

    public Transform GetUnitRoot
    {
        get { return Root_Unit; }
    }
    
    /// <summary>
    /// Exposes the ally aura list only; EnemyUnitBuffList has no getter here.
    /// </summary>
    public List<gClass.Hero_Aura_State> GetUnitBuffList
    {
        get { return AllyUnitBuffList; }
    }

    public MainCharacterBase GetCharacter
    {
        get { return m_MainCharacter; }
    }
    
    public List<BaseUnit> GetAllUnit
    {
        get { return UsedAllUnit; }
    }
    #endregion

    /// <summary>
    /// Registers this component on GameDataManager before anything else, so other components can
    /// reach it through m_cDefenceControl. It then finds the root transforms that LoadUnitResource
    /// and UnitMake parent to, reads the cap and zeroes the type counters.
    /// </summary>
    public void Awake()
    {
        //참조 보내기
        GameDataManager.Instance.m_cDefenceControl = this;
        InitFindRoot();

        CreateMaxUnitCount = Convert.ToInt32(GameDataManager.Instance.GameConfig.MAX_UNIT_COUNT);
        InitCreateMaxCount();
    }

    protected void InitFindRoot()
    { 
        Root_Unit = transform.FindChild("UseUnitList");
        Root_Projectlle = transform.FindChild("ProjectlleList");
        Root_OriUnit = transform.FindChild("OriUnit");
    }

    /// <summary>
    /// Allocates six counters indexed by (int)GameManager.Elemental and by
    /// (int)BaseUnit.SlotType.MULTI, so each of those values must stay below 6; subclasses may
    /// override the sizing.
    /// </summary>
    protected virtual void InitCreateMaxCount() 
    {
        CreateUnitCount = new int[6];
        for (int i = 0; i < CreateUnitCount.Length; i++)
        {
            CreateUnitCount[i] = 0;
        }
    }

    /// <summary>
    /// Builds the match in a fixed order: reset the spawn cursor, load the background, then run one
    /// mode branch that loads templates, pools and towers. Infinity is checked first, then event,
    /// raid and normal. The branch must come before InitMainCharacter because AllyUnitPreCreate
    /// creates m_MainCharacter, and the tick loop and spawner start last so they find filled pools.
    /// </summary>
    public virtual void Init()
    {
        InitDefenceControlData();
        InitStageInfo();

        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            InitInfinityData();
        }
        else if(GameDataManager.Instance.m_bEventStageState)
        {
            InitMinomexEventInitData();
        }
        else if (GameDataManager.Instance.RadiFlag)
        {
            InitRaidInitData();
        }
        else
        {
            InitData();
        }

        m_MainCharacter.InitMainCharacter();
        GameDataManager.Instance.m_cUnitEffectControl.Init();

        // UpdateCtr keeps running until StopAllCoroutines in EndDefenceControl or OnDestroy.
        StartCoroutine(UpdateCtr());

        // Infinity mode spawns from the wave tables; every other mode spawns from the
        // StageEnemyCreateTimeInfo script built by SetEnemyScheduler.
        if (GameDataManager.Instance.m_bInfinityStageState)
            StartCoroutine(CreateInfiEnemyUnit());
        else
            StartCoroutine(CreateEnemyUnit());
    }
    
    /// <summary>
    /// Resets the schedule cursor so CreateEnemyUnit starts from entry 0.
    /// </summary>
    private void InitDefenceControlData()
    {
        m_fEnemyCreateTime = Time.time;
        m_iCreateNum = 0;
    }

    /// <summary>
    /// Normal stage: allies first, then friend templates, enemy templates and both towers, with the
    /// enemy boss at the level the open stage lists.
    /// </summary>
    private void InitData()
    { 
        InitAllyInfo();
        InitFriendInfo();
        InitEnemyInfo();
        LoadTowerResource(GameDataManager.Instance.OpenStageInfo.sUnitNo_Boss, GameDataManager.Instance.OpenStageInfo.iLevel_Boss);
        TowerPreCreate();
    }

    /// <summary>
    /// Infinity setup skips InitEnemyUnitData and the script scheduler; InfinityEnemyUnitData
    /// raises the wave counter to the first wave before that wave's templates and tower are loaded.
    /// </summary>
    private void InitInfinityData()
    {
        InitAllyInfo();
        InfinityEnemyUnitData();
        LoadEnemyUnitResource();
        EnemyUnitPreCreate();
        LoadInfiTowerResource();
        InfiTowerPreCreate();
    }

    /// <summary>
    /// Event stage: InitAllyInfo must run first, because EventLevelEverage and
    /// EventBossLevelEverage both sum the ally templates it loads.
    /// </summary>
    private void InitMinomexEventInitData()
    {
        InitAllyInfo();
        InitEnemyInfo();
        LoadTowerResource(GameDataManager.Instance.EventStageInfo.sUnitNo_Boss, EventBossLevelEverage());
        TowerPreCreate();
    }

    /// <summary>
    /// Raid: the boss tower uses a fixed level of 10, and, as in the event branch, no friend
    /// templates are loaded.
    /// </summary>
    private void InitRaidInitData()
    {
        InitAllyInfo();
        InitEnemyInfo();
        LoadTowerResource(GameDataManager.Instance.EventStageInfo.sUnitNo_Boss, 10);
        TowerPreCreate();
    }

    /// <summary>
    /// The order matters: templates need the arrays from InitAllyUnitData, and pre-creation clones
    /// the finished templates.
    /// </summary>
    private void InitAllyInfo()
    { 
        InitAllyUnitData();
        LoadAllyUnitResource();
        AllyUnitPreCreate();
    }

    /// <summary>
    /// The slot array is sized by GameManager.GetElementalMaxNum; LoadAllyUnitResource writes index
    /// i for each UseReadyUnitList entry, so that list must not be longer.
    /// </summary>
    private void InitAllyUnitData()
    { 
        OriElementalUnit = new BaseUnit[GameDataManager.Instance.m_cGameManager.GetElementalMaxNum];
        OriExtendUnitSlot = new BaseUnit[1];
    }
    
    private void InitEnemyInfo()
    { 
        InitEnemyUnitData();
        LoadEnemyUnitResource();
        EnemyUnitPreCreate();        
    }

    /// <summary>
    /// Fills GameDataManager.StageEnemyInfos with the unit data that the spawners use, then
    /// rebuilds the spawn script. Event and raid stages build five codes from a prefix and the
    /// digits 2 to 6, with no option lists. Normal stages take the ten open-stage slots A to J,
    /// with options parsed by CreateEnemyOptionCode.
    /// </summary>
    private void InitEnemyUnitData()
    {
        GameDataManager.Instance.StageEnemyCreateTimeInfo.Clear();
        GameDataManager.Instance.StageEnemyInfos.Clear();

        if (GameDataManager.Instance.m_bEventStageState)
        {
            int m_iUnitLevel = EventLevelEverage();
            for (int i = 2; i < 7; i++)
            {
                GameDataManager.Instance.StageEnemyInfos.Add(gFunction.CalcEnemyLevel("US00000" + i.ToString(), m_iUnitLevel, false));       
            }
        }
        else if (GameDataManager.Instance.RadiFlag)
        {
            for (int i = 2; i < 7; i++)
            {
                GameDataManager.Instance.StageEnemyInfos.Add(gFunction.CalcEnemyLevel("UR00000" + i.ToString(), GameDataManager.Instance.EventStageInfo.iUnitLevel, false));
            }
        }
        else
        { 
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_A, GameDataManager.Instance.OpenStageInfo.iLevel_A, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_B, GameDataManager.Instance.OpenStageInfo.iLevel_B, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_C, GameDataManager.Instance.OpenStageInfo.iLevel_C, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_D, GameDataManager.Instance.OpenStageInfo.iLevel_D, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_E, GameDataManager.Instance.OpenStageInfo.iLevel_E, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_F, GameDataManager.Instance.OpenStageInfo.iLevel_F, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_G, GameDataManager.Instance.OpenStageInfo.iLevel_G, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_H, GameDataManager.Instance.OpenStageInfo.iLevel_H, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_I, GameDataManager.Instance.OpenStageInfo.iLevel_I, false)));
            GameDataManager.Instance.StageEnemyInfos.Add(CreateEnemyOptionCode(gFunction.CalcEnemyLevel(GameDataManager.Instance.OpenStageInfo.sUnitNo_J, GameDataManager.Instance.OpenStageInfo.iLevel_J, false)));
        }
        // The script is read from OpenStageInfo in every branch, event and raid included; the wave
        // counter is raised afterwards, and TutorialInit reaches this step too.
        SetEnemyScheduler(GameDataManager.Instance.OpenStageInfo.sScript);
        m_iInfinityStageNumber++;
    }

    /// <summary>
    /// Advances to the next infinity wave and loads its unit list from the matching
    /// InfinityStageInfo row. Levels grow with each pass through the table: a default level of 5,
    /// IncreaseLevel 3 and GetLoopNumber 1 give every unit level 5 + 3 * 1 = 8.
    /// </summary>
    private void InfinityEnemyUnitData()
    {
        GameDataManager.Instance.StageEnemyInfos.Clear();
        m_iInfinityStageNumber++;

        // The row is matched on iWaveLevel against the cycled index from GetNowStageWave, so the
        // rows need iWaveLevel values from 1 up to the table count.
        gStruct.InfinityStageInfo m_InfoData = GameDataManager.Instance.InfinityStageInfo.Find(m => m.iWaveLevel == GetNowStageWave());

        for (int i = 0; i < m_InfoData.UnitList.Length; i++)
        {
            int m_iLevel = m_InfoData.iDefaultLevel + GameDataManager.Instance.IncreaseLevel * GetLoopNumber();
            gStruct.UnitInfo m_data = CreateEnemyOptionCode(gFunction.CalcEnemyLevel(m_InfoData.UnitList[i], m_iLevel, false));
            GameDataManager.Instance.StageEnemyInfos.Add(m_data);
        }
    }

    /// <summary>
    /// Parses the stage script into timed spawn entries: entries are separated by '/' and each
    /// holds 'delay,code'. "3,A/5,B" adds entry 0, which spawns slot A after 3 seconds, and entry
    /// 1, which spawns slot B at least 5 seconds after that. An entry without exactly two fields is
    /// skipped but still uses up its index, so m_iNum follows the position in the script; a null or
    /// empty script adds nothing.
    /// </summary>
    private void SetEnemyScheduler(string Scripts)
    {
        if (!string.IsNullOrEmpty(Scripts))
        {
            string[] m_Scheduler = gFunction.GetSplitString(Scripts, new char[] { '/' });

            for (int i = 0; i < m_Scheduler.Length; i++)
            {
                string[] m_commadata = gFunction.GetSplitString(m_Scheduler[i], new char[] { ',' });
                if (m_commadata.Length == 2)
                {
                    // float.Parse reads the delay in the current culture's format and throws on
                    // text that is not a number.
                    GameDataManager.Instance.StageEnemyCreateTimeInfo.Add(CreateTimeInfo(i, m_commadata[1], float.Parse(m_commadata[0])));
                }
            }
        }
    }

    private gStruct.StageEnemyCreateTimeInfo CreateTimeInfo(int ID, string m_sCode, float m_fDelay)
    {
        gStruct.StageEnemyCreateTimeInfo info = new gStruct.StageEnemyCreateTimeInfo();
        info.m_iNum = ID;
        info.m_sCreateEnemyUnitCode = m_sCode;
        info.m_fDelayTime = m_fDelay;

        return info;
    }

    /// <summary>
    /// With bAutoLevel, each ally template adds its level plus ten for each grade above 1; half the
    /// sum, raised to at least 1, is then scaled by iUnitLevel as a percentage. Two templates at
    /// level 20 and grade 2 give (30 + 30) * 0.5 = 30, and iUnitLevel 150 turns that into 45.
    /// Without bAutoLevel, iUnitLevel is used directly.
    /// </summary>
    private int EventLevelEverage()
    {
        float m_iUnitLevelEverage = 0;

        if (GameDataManager.Instance.EventStageInfo.bAutoLevel)
        {
            for (int i = 0; i < OriElementalUnit.Length; i++)
            {
                if (OriElementalUnit[i] != null)
                {
                    m_iUnitLevelEverage += OriElementalUnit[i].m_iUnitLevel + ((OriElementalUnit[i].m_iGrade - 1) * 10);
                }
            }
            m_iUnitLevelEverage *= 0.5f;

            if (m_iUnitLevelEverage < 1f)
            {
                m_iUnitLevelEverage = 1f;
            }
            m_iUnitLevelEverage = (m_iUnitLevelEverage * GameDataManager.Instance.EventStageInfo.iUnitLevel) * 0.01f;
        }
        else
        {
            m_iUnitLevelEverage = GameDataManager.Instance.EventStageInfo.iUnitLevel;
        }
        //미리보기로 넘어갈때  레벨이 0이하 방지 코드
        if (m_iUnitLevelEverage < 1f)
        {
            m_iUnitLevelEverage = 1f;
        }
        // Convert.ToInt32 rounds to the nearest int, with halves going to the even neighbour, so
        // 2.5 becomes 2.
        return Convert.ToInt32(m_iUnitLevelEverage);
    }

    /// <summary>
    /// Sums the ally templates as EventLevelEverage does and halves the sum, but adds the user's
    /// tower level (the int from gFunction.DescriptionMD5 of UserInfo.sTowerLevel) instead of
    /// scaling by a percentage. A sum of 60 and tower level 12 give 30 + 12 = 42. Without
    /// bAutoLevel, EventStageInfo.iBossLevel is used.
    /// </summary>
    private int EventBossLevelEverage()
    {
        float m_iUnitLevelEverage = 0;

        if (GameDataManager.Instance.EventStageInfo.bAutoLevel)
        {
            for (int i = 0; i < OriElementalUnit.Length; i++)
            {
                if (OriElementalUnit[i] != null)
                {
                    m_iUnitLevelEverage += OriElementalUnit[i].m_iUnitLevel + ((OriElementalUnit[i].m_iGrade - 1) * 10);
                }
            }
            m_iUnitLevelEverage *= 0.5f;
            m_iUnitLevelEverage = Convert.ToInt32(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel)) + m_iUnitLevelEverage;
        }
        else
        {
            m_iUnitLevelEverage = GameDataManager.Instance.EventStageInfo.iBossLevel;
        }
        //미리보기로 넘어갈때  레벨이 0이하 방지 코드
        if (m_iUnitLevelEverage < 1f)
        {
            m_iUnitLevelEverage = 1f;
        }
        return Convert.ToInt32(m_iUnitLevelEverage);
    }

    /// <summary>
    /// Maps a script letter from A to J onto the open stage's unit code for that slot; any other
    /// letter yields an empty string.
    /// </summary>
    private string GetEnemyCode(string Code)
    {
        switch (Code)
        {
            case "A":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_A;
            case "B":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_B;
            case "C":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_C;
            case "D":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_D;
            case "E":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_E;
            case "F":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_F;
            case "G":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_G;
            case "H":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_H;
            case "I":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_I;
            case "J":
                return GameDataManager.Instance.OpenStageInfo.sUnitNo_J;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Attaches the base unit's option list to the enemy data. sUnitOption holds entries separated
    /// by '|', each parsed by CreateOptionCode; when sUnitOption is null, OptionCodeList is left as
    /// it came in.
    /// </summary>
    private gStruct.UnitInfo CreateEnemyOptionCode(gStruct.UnitInfo info)
    {
        //UnitCode 와 Option 을 검색할 수 있도록 변환
        gStruct.BaseUnitInfo baseinfo = gFunction.SearchUnitInfo(info.m_sUnitCode);
        
        if (baseinfo.sUnitOption != null)
        {
            string[] m_OptionLists = gFunction.GetSplitString(baseinfo.sUnitOption, new char[] { '|' });
            info.OptionCodeList = new List<gStruct.UnitOption>();
            
            for (int i = 0; i < m_OptionLists.Length; i++)
            {
                info.OptionCodeList.Add(CreateOptionCode(m_OptionLists[i]));
            }
        }

        return info;
    }

    /// <summary>
    /// Parses one option entry of the form 'code,a~b-a~b...' into the code and a dash-joined list
    /// of the parts to the right of each '~'. "OPTA,1~10-2~5" gives code OPTA and value "10-5". The
    /// entry needs a comma with text on both sides, and each piece needs a non-empty part after
    /// '~', or the index reads throw IndexOutOfRangeException.
    /// </summary>
    private gStruct.UnitOption CreateOptionCode(string OptionList)
    {
        string[] m_OptoinListString = OptionList.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        gStruct.UnitOption m_OptionInfo = new gStruct.UnitOption();
        
        m_OptionInfo.sOptionCode = m_OptoinListString[0];
        string[] m_OptionInfoString = m_OptoinListString[1].Split(new char[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);
        
        for (int i = 0; i < m_OptionInfoString.Length; i++)
        {
            string[] s = m_OptionInfoString[i].Split(new char[] { '~' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (m_OptionInfoString.Length - 1 == i)
            {
                m_OptionInfo.sValue += s[1].ToString();
            }
            else
            {
                m_OptionInfo.sValue += s[1].ToString() + "-";
            }
        }

        return m_OptionInfo;
    }

    /// <summary>
    /// Builds one template per ready slot (ID 0 leaves the slot null), then the extra slot template
    /// and the main character prefab. Templates are stamped with CreateWave 0, the wave number
    /// CreateUnit searches for when it revives ally units. The royal buff list is derived at the
    /// end because it reads the finished templates.
    /// </summary>
    private void LoadAllyUnitResource()
    {
        #region 주사위 유닛 초기 생성
        for (int i = 0; i < GameDataManager.Instance.UseReadyUnitList.Count; i++)
        {
            gStruct.UnitInfo m_info = GameDataManager.Instance.UseReadyUnitList[i];            
            if (m_info.m_iID == 0)
            {
                OriElementalUnit[i] = null;
            }
            else
            {
                OriElementalUnit[i] = LoadUnitResource(m_info);
                OriElementalUnit[i].CreateWave = 0;
            }
        }
        #endregion

        #region 추가유닛 초기 생성
        
        // The extra slot is cleared first, so a special unit with ID 0 leaves it empty.
        OriExtendUnitSlot[0] = null;
        gStruct.UnitInfo m_ExtendInfo = GameDataManager.Instance.UseSpecialUnitInfo;
        if (m_ExtendInfo.m_iID != 0)
        {
            OriExtendUnitSlot[0] = LoadUnitResource(m_ExtendInfo);
            OriExtendUnitSlot[0].CreateWave = 0;
        }
        #endregion
        
        // The character prefab is only loaded here; AllyUnitPreCreate instantiates it.
        OriMainCharacter = gFunction.LoadResource("Unit/" + GameDataManager.Instance.EquipCharacter.sCharacterNo);
        CheckRoyalUnitBuff();
    }

    /// <summary>
    /// Rebuilds the enemy template list from StageEnemyInfos in the same order. In infinity mode
    /// each template carries the current wave number, which CreateUnit and ReLoadEnemy use to tell
    /// waves apart. Outside infinity mode, a code without a prefab adds a null entry, which
    /// EnemyUnitPreCreate and GetOriUnit skip.
    /// </summary>
    private void LoadEnemyUnitResource()
    { 
        OriEnemyUnit.Clear();

        for (int i = 0; i < GameDataManager.Instance.StageEnemyInfos.Count; i++)
        {
            gStruct.UnitInfo info = GameDataManager.Instance.StageEnemyInfos[i];
            BaseUnit m_oritest = LoadUnitResource(info);

            if (GameDataManager.Instance.m_bInfinityStageState)
            {
                m_oritest.CreateWave = m_iInfinityStageNumber;
            }
            OriEnemyUnit.Add(m_oritest);
        }
    }

    /// <summary>
    /// The ally tower level is the int returned by gFunction.DescriptionMD5 for
    /// UserInfo.sTowerLevel.
    /// </summary>
    private void LoadAllyTowerResource()
    { 
        int m_iTowerLevel = Convert.ToInt32(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
        OriAllyBossUnit = LoadAllyTowerResource(m_iTowerLevel);

        SetBossState(OriAllyBossUnit);
    }

	/// <summary>
	/// Picks the tower prefab by level band, level / 5 with integer division (level 12 loads
	/// AllyTower2), and writes the defence and health of the matching TowerLevelTable row onto its
	/// BaseUnit. The component belongs to the loaded resource itself; TowerMakeUnit clones it
	/// later.
	/// </summary>
	private BaseUnit LoadAllyTowerResource(int m_iTowerLevel) 
	{
	    GameObject mAllButtonTower =  gFunction.LoadResource("Tower/AllyTower" + (m_iTowerLevel/5));

        BaseUnit mTower = mAllButtonTower.GetComponent<BaseUnit>();
             
        // 타워 레벨 정보 가져 오기
        gStruct.TowerLevelTable mTowerLevelTab = GameDataManager.Instance.TowerLevelTableList.Find(m => m.iTowerLevel == m_iTowerLevel);
        mTower.SetStatus(ConvertTowerInfoforUnitInfo(mTowerLevelTab));

        return mTower;
	}
    

    /// <summary>
    /// Loads the ally tower, then the enemy boss template at the given level. Boss data whose
    /// EquipMark lacks "M_BOSS" has its move speed halved and its attack speed value doubled before
    /// loading: speed "40" becomes "20" and attack speed "1.5" becomes "3".
    /// </summary>
    private void LoadTowerResource(string m_sBossCode, int m_iBossLevel)
    { 
        LoadAllyTowerResource();
        gStruct.UnitInfo m_Info = gFunction.CalcEnemyLevel(m_sBossCode, m_iBossLevel, false);
        #region DevilSpeedBugFix
        if (!m_Info.EquipMark.Contains("M_BOSS"))
        {
            m_Info.m_sSpeed = (float.Parse(m_Info.m_sSpeed) / 2).ToString();
            m_Info.m_sAttackSpeed = (float.Parse(m_Info.m_sAttackSpeed) * 2).ToString();
        }
        #endregion
        OriEnemyBossUnit = LoadUnitResource(m_Info);

        SetBossState(OriEnemyBossUnit);
    }

    /// <summary>
    /// Infinity version: the boss comes from the current wave's table row, and its level grows by
    /// IncreaseLevel per loop, like the wave units. The code U0000000 leaves OriEnemyBossUnit null,
    /// so CreateInfiEnemyUnit ends that wave after INFINITY_WAVE_WAIT_TIME instead of showing a
    /// boss.
    /// </summary>
    private void LoadInfiTowerResource()
    { 
        LoadAllyTowerResource();
        gStruct.InfinityStageInfo m_StageInfo = GameDataManager.Instance.InfinityStageInfo.Find(m => m.iWaveLevel == GetNowStageWave());
        string m_sTowerBossCode = m_StageInfo.sUnitNo_Boss;

        if (m_sTowerBossCode != "U0000000")
        {
            int m_iLevel = m_StageInfo.iDefalutBossLevel + GameDataManager.Instance.IncreaseLevel * GetLoopNumber();
            gStruct.UnitInfo m_Info = gFunction.CalcEnemyLevel(m_sTowerBossCode, m_iLevel, true);
            OriEnemyBossUnit = LoadUnitResource(m_Info);
        }
        else
        {
            OriEnemyBossUnit = null;
        }
    }
    
    private void SetBossState(BaseUnit m_Boss)
    { 
        m_Boss.m_bBossState = true;
    }

    /// <summary>
    /// Turns a tower level row into unit data with zero attack, speed, range and cost, keeping only
    /// the row's defence and health.
    /// </summary>
    private gStruct.UnitInfo ConvertTowerInfoforUnitInfo(gStruct.TowerLevelTable TowerLevelData)
    { 
        gStruct.UnitInfo info;
        info = new gStruct.UnitInfo();

        info.m_sUnitCode = "BaseTower";
        info.m_sAttackSpeed = "0";
        info.m_sDistance = "0";
        info.m_sDistance = "0";
        info.m_sCreateCost = "0";
        info.m_sSpeed = "0";
        info.m_sAttackPower = "0";
        info.m_sDefencePower = TowerLevelData.iDefencePoint.ToString();
        info.m_sVitalPower = TowerLevelData.iHealthPoint.ToString();

        return info;
    }

    /// <summary>
    /// Creates a template for a unit code: the animation prefab is cloned, given the data as both
    /// its original and its current status, and parked under Root_OriUnit. Pools are cloned from
    /// these templates, so each pooled copy starts from this data. Returns null when
    /// gFunction.LoadUnitAnimation finds no prefab.
    /// </summary>
    protected BaseUnit LoadUnitResource(gStruct.UnitInfo m_UnitInfo)
    {
        GameObject OriObj = gFunction.LoadUnitAnimation(m_UnitInfo.m_sUnitCode);
        BaseUnit m_pUnit = null;

        if (OriObj != null)
        {
            GameObject m_UnitObj = Instantiate(OriObj.gameObject)as GameObject;
            m_pUnit = m_UnitObj.GetComponent<BaseUnit>();

            m_pUnit.SetOriStatus(m_UnitInfo);
            m_pUnit.SetStatus();

            m_UnitObj.transform.parent = Root_OriUnit;

        }
        return m_pUnit;
    }

    /// <summary>
    /// Fills a pool for each ally slot and extra slot template. It then spawns the main character
    /// at a fixed spot, with a negative x scale that mirrors it, passes it the two equip values,
    /// and finally pre-creates the merged units.
    /// </summary>
    private void AllyUnitPreCreate()
    { 
        for (int i = 0; i < OriElementalUnit.Length; i++)
        {
            if (OriElementalUnit[i] != null)
            {
                PreCreateUnit(ref UsedAllUnit, OriElementalUnit[i].gameObject);
            }
        }

        for (int i = 0; i < OriExtendUnitSlot.Length; i++)
        {
            if (OriExtendUnitSlot[i] != null)
            {
                PreCreateUnit(ref UsedAllUnit, OriExtendUnitSlot[i].gameObject);
            }
        }

        GameObject m_UnitObj = Instantiate(OriMainCharacter) as GameObject;
        m_MainCharacter = m_UnitObj.GetComponent<MainCharacterBase>();
        m_MainCharacter.transform.parent = Root_Unit;

        m_MainCharacter.InitData(GameDataManager.Instance.EquipCharacter.iValue1, GameDataManager.Instance.EquipCharacter.iValue2);

        m_MainCharacter.transform.localPosition = new Vector3(-350f, 480f, -500f);
        m_MainCharacter.transform.localScale = new Vector3(-15f, 15f, 15f);

        AllyPlusUnitPreCreate();
    }

    /// <summary>
    /// Only the codes listed in PreCreatePlusUnit get a merged-unit pool; other slots add nothing.
    /// </summary>
    private void AllyPlusUnitPreCreate()
    {
        for (int i = 0; i < OriElementalUnit.Length; i++)
        {
            if (OriElementalUnit[i] != null)
            {
                PreCreatePlusUnit(OriElementalUnit[i].GetUnitCode);
            }
        }

        if (OriExtendUnitSlot[0] != null)
        {
            PreCreatePlusUnit(OriExtendUnitSlot[0].GetUnitCode);
        }
    }

    /// <summary>
    /// Clones the named prefab CreateMaxNum times into the inactive pool. InitPreCreateUnit names
    /// each clone OriUnitName, and CheckPlusUnit later finds a free clone by that object name, so
    /// the names used here and there must match. The fixed list from GetPlustUnitOptionCode
    /// replaces the prefab's options.
    /// </summary>
    private void PreMakePlusUnit(string OriUnitName, int CreateMaxNum, string UnitCode)
    {
        GameObject m_Unit = gFunction.LoadUnitAnimation(OriUnitName);

        for (int i = 0; i < CreateMaxNum; i++)
        {
            GameObject m_UnitObj = Instantiate(m_Unit) as GameObject;
            BaseUnit m_pUnit = m_UnitObj.GetComponent<BaseUnit>();

            InitPreCreateUnit(m_pUnit, OriUnitName);
            m_pUnit.OriState.OptionList = GetPlustUnitOptionCode(UnitCode);
            m_pUnit.SettingUnitOption();
        }
    }

    /// <summary>
    /// Maps each mergeable unit code to its merged prefab and a pool size: CreateMaxUnitCount / 3 +
    /// 1 for the dragon and asura codes (a cap of 10 gives 4), and the full cap for the werewolf
    /// codes. Codes not listed create nothing.
    /// </summary>
    private void PreCreatePlusUnit(string UnitCode)
    {
        const string Plus_RedDragon = "U0001302";
        const string Plus_RedDragon_2 = "U00A1302";
        const string Plus_RedDragon_3 = "U00B1302";

        const string Plus_GreenDragon = "U0001303";
        const string Plus_GreenDragon_2 = "U00A1303";
        const string Plus_GreenDragon_3 = "U00B1303";

        const string Plus_BlueDragon = "U0001304";
        const string Plus_BlueDragon_2 = "U00A1304";
        const string Plus_BlueDragon_3 = "U00B1304";

        const string Plus_Asura = "U0000601";
        const string Plus_Asura_2 = "U00A0601";
        const string Plus_Asura_3 = "U00B0601";

        const string Plus_Werewolf_1 = "U0000107";
        const string Plus_Werewolf_2 = "U000A107";
        const string Plus_Werewolf_3 = "U000B107";

        switch (UnitCode)
        {
            case Plus_RedDragon:
                PreMakePlusUnit("Unit_RedDragon", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_RedDragon_2:
                PreMakePlusUnit("Unit_RedDragon_2", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_RedDragon_3:
                PreMakePlusUnit("Unit_RedDragon_3", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_GreenDragon:
                PreMakePlusUnit("Unit_GreenDragon", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_GreenDragon_2:
                PreMakePlusUnit("Unit_GreenDragon_2", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_GreenDragon_3:
                PreMakePlusUnit("Unit_GreenDragon_3", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_BlueDragon:
                PreMakePlusUnit("Unit_BlueDragon", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_BlueDragon_2:
                PreMakePlusUnit("Unit_BlueDragon_2", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_BlueDragon_3:
                PreMakePlusUnit("Unit_BlueDragon_3", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_Asura:
                PreMakePlusUnit("Unit_Asura", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_Asura_2:
                PreMakePlusUnit("Unit_Asura_2", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_Asura_3:
                PreMakePlusUnit("Unit_Asura_3", CreateMaxUnitCount / 3 + 1, UnitCode);
                break;
            case Plus_Werewolf_1:
                PreMakePlusUnit("Unit_Werewolf_1", CreateMaxUnitCount, UnitCode);
                break;
            case Plus_Werewolf_2:
                PreMakePlusUnit("Unit_Werewolf_2", CreateMaxUnitCount, UnitCode);
                break;
            case Plus_Werewolf_3:
                PreMakePlusUnit("Unit_Werewolf_3", CreateMaxUnitCount, UnitCode);
                break;
        }

    }

    /// <summary>
    /// Fixed option sets per dragon group: all three share OPT00108 at "10" and differ in the
    /// second option and its value. Asura, werewolf and any other code get an empty list.
    /// </summary>
    private List<gStruct.UnitOption> GetPlustUnitOptionCode(string UnitCode)
    {
        List<gStruct.UnitOption> m_List = new List<gStruct.UnitOption>();
        const string Plus_RedDragon = "U0001302";
        const string Plus_RedDragon_2 = "U00A1302";
        const string Plus_RedDragon_3 = "U00B1302";
        
        const string Plus_GreenDragon = "U0001303";
        const string Plus_GreenDragon_2 = "U00A1303";
        const string Plus_GreenDragon_3 = "U00B1303";
        
        const string Plus_BlueDragon = "U0001304";
        const string Plus_BlueDragon_2 = "U00A1304";
        const string Plus_BlueDragon_3 = "U00B1304";

        switch (UnitCode)
        {
            case Plus_RedDragon:
            case Plus_RedDragon_2:
            case Plus_RedDragon_3:
                {
                    gStruct.UnitOption Span0 = new gStruct.UnitOption();
                    Span0.sOptionCode = "OPT00108";
                    Span0.sValue = "10";
                    m_List.Add(Span0);

                    gStruct.UnitOption Span1 = new gStruct.UnitOption();
                    Span1.sOptionCode = "OPT00202";
                    Span1.sValue = "10-1-10-5";
                    m_List.Add(Span1);
                }
                break;
            case Plus_GreenDragon:
            case Plus_GreenDragon_2:
            case Plus_GreenDragon_3:
                {
                    gStruct.UnitOption Span0 = new gStruct.UnitOption();
                    Span0.sOptionCode = "OPT00108";
                    Span0.sValue = "10";
                    m_List.Add(Span0);

                    gStruct.UnitOption Span1 = new gStruct.UnitOption();
                    Span1.sOptionCode = "OPT00207";
                    Span1.sValue = "10-1-10-5";
                    m_List.Add(Span1);
                }
                break;
            case Plus_BlueDragon:
            case Plus_BlueDragon_2:
            case Plus_BlueDragon_3:
                {
                    gStruct.UnitOption Span0 = new gStruct.UnitOption();
                    Span0.sOptionCode = "OPT00108";
                    Span0.sValue = "10";
                    m_List.Add(Span0);

                    gStruct.UnitOption Span1 = new gStruct.UnitOption();
                    Span1.sOptionCode = "OPT00203";
                    Span1.sValue = "10-3";
                    m_List.Add(Span1);
                }
                break;
        }
        return m_List;
    }

    /// <summary>
    /// Prepares a merged-unit clone: mark NONE keeps it out of the type counters, and it joins
    /// UsedAllUnit under Root_Unit with a shadow and a health bar and starts inactive. HpBar must
    /// be assigned.
    /// </summary>
    private void InitPreCreateUnit(BaseUnit unit, string UnitName)
    {
        unit.m_iEquipMark = (int)gConstant.Mark.NONE;
        UsedAllUnit.Add(unit);
        unit.transform.parent = Root_Unit;

        SetShadow(unit);        
        SetHpBar(unit);

        unit.SetAlive(false);
        unit.gameObject.name = UnitName;
        unit.m_bAlive = false;
    }

    /// <summary>
    /// Null templates from missing prefabs are skipped.
    /// </summary>
    private void EnemyUnitPreCreate()
    {
        for (int i = 0; i < OriEnemyUnit.Count; i++)
        {
            if (OriEnemyUnit[i] != null)
            {
                PreCreateUnit(ref UsedAllUnit, OriEnemyUnit[i].gameObject);
            }
        }
    }
    
    /// <summary>
    /// Any tag other than "Ally" gets the enemy position, which sits 300 units further back on z.
    /// </summary>
    private Vector3 GetTowerPosition(string TagString)
    { 
        if (TagString == "Ally")
        {
            return new Vector3(m_fCreateAllyXPosition, 350f, 0f);
        }
        else
        {
            return new Vector3(m_fCreateEnemyXPosition, 350f, -300f);
        }
    
    }

    /// <summary>
    /// Clones a tower template under Root_Unit, places it by tag, and sets scale 9 and the tag;
    /// callers change the scale afterwards for the enemy boss.
    /// </summary>
    private BaseUnit TowerMakeUnit(string TagString, GameObject Tower)
    { 
        GameObject m_pTower = Instantiate(Tower)as GameObject;
        m_pTower.transform.parent = Root_Unit;

        BaseUnit m_pUnit = m_pTower.GetComponent<BaseUnit>();

        m_pUnit.transform.localPosition = GetTowerPosition(TagString);
        m_pUnit.transform.localScale = Vector3.one * 9f;
        m_pUnit.gameObject.tag = TagString;

        return m_pUnit;
    }

    /// <summary>
    /// Creates the live towers from the templates. The ally tower is made only when AllyCreateState
    /// is set, so later infinity waves keep the first one. A boss whose mark contains "M_BOSS"
    /// stays at scale 9 with a shadow of size 30; others grow to 13.5 with a shadow of size 15.
    /// BossViewState true only sets m_bAlive, while false hides the boss with SetAlive(false) until
    /// CreateInfiEnemyUnit revives it.
    /// </summary>
    private void TowerPreCreate(bool AllyCreateState, bool BossViewState)
    { 
        if (AllyCreateState)
        {
            UsedAllyBossTower = TowerMakeUnit("Ally", OriAllyBossUnit.gameObject);
            UsedAllyBossTower.m_bAlive = true;
        }
        if (OriEnemyBossUnit == null)
        {
            UsedEnemyBossTower = null;
        }
        else
        {
            UsedEnemyBossTower = TowerMakeUnit("Enemy", OriEnemyBossUnit.gameObject);
            if (UsedEnemyBossTower.m_sMark.Contains("M_BOSS"))
            {
                UsedEnemyBossTower.transform.localScale = Vector3.one * 9f;
                SetShadow(UsedEnemyBossTower, 30f);
            }
            else
            {
                UsedEnemyBossTower.transform.localScale = Vector3.one * 13.5f;
                SetShadow(UsedEnemyBossTower, 15f);
            } 
            if (BossViewState)
            {
                UsedEnemyBossTower.m_bAlive = true;
            }
            else
            {
                UsedEnemyBossTower.SetAlive(false);
            }
            SetSortLayer(UsedEnemyBossTower);
            SetBossState(UsedEnemyBossTower);
        }
    }

    //Use Ready Initialize in defence
    private void TowerPreCreate()
    {
        TowerPreCreate(true, true);
    }

    /// <summary>
    /// The first infinity wave calls this with the default false and gets an ally tower;
    /// ReLoadEnemy passes true so the ally tower is not duplicated. The enemy boss always starts
    /// hidden here.
    /// </summary>
    private void InfiTowerPreCreate(bool state = false)
    {
        TowerPreCreate(!state, false);
    }
    
    /// <summary>
    /// Chooses the background prefab. Event and raid stages have their own; normal stages use one
    /// per block of 250 areas, ((iArea - 1) / 250) + 1, so area 250 gives 1 and area 251 gives 2,
    /// and that block number is stored in StagConsectNumber. A missing prefab falls back to
    /// DefenceBG1.
    /// </summary>
    protected void InitStageInfo()
    {
        GameObject m_StageObject=null;
    
        if(GameDataManager.Instance.m_bEventStageState)
        {
            m_StageObject= gFunction.LoadResource("DefenceBG/DefenceBGEvent");
        }
        else if (GameDataManager.Instance.RadiFlag)
        {
            m_StageObject = gFunction.LoadResource("DefenceBG/DefenceBGRaid");
        }
        else
        {
            int m_iArea = ((GameDataManager.Instance.OpenStageInfo.iArea - 1)/250) + 1;
            m_StageObject = gFunction.LoadResource("DefenceBG/DefenceBG" + m_iArea.ToString());
            GameDataManager.Instance.m_cGameManager.StagConsectNumber = m_iArea;
        }
        if (m_StageObject == null)
        {
            m_StageObject = gFunction.LoadResource("DefenceBG/DefenceBG1");
        }
        BackGround = Instantiate(m_StageObject)as GameObject;

        BackGround.transform.parent = transform;
        BackGround.transform.localPosition = new Vector3(0f, -15f, 0f);
        BackGround.transform.localScale = Vector3.one;
    }

    #region Infi
    /// <summary>
    /// Moves an infinity run to its next wave. It stops the boss coroutines by name, which works
    /// because they were started by name, resets the enemy HP bar, destroys the previous enemy and
    /// boss templates, and prunes old pooled units. It then repeats the steps of InitInfinityData
    /// without the ally part, restarts spawning, unpauses, and nudges allies standing right of x 0
    /// back by 0.3 world units.
    /// </summary>
    public void ReLoadEnemy()
    {        
        StopCoroutine("InfiBossDamageUpgrade");
        StopCoroutine("InfiCreateBossMonster");
    
        GameDataManager.Instance.m_cInGameUIControl.SetHpBar(gConstant.Tag.Enemy, 1.0f);

        for (int i = 0; i < OriEnemyUnit.Count; i++)
        {
            if (OriEnemyUnit[i] != null)
            {
                DestroyImmediate(OriEnemyUnit[i].gameObject);
            }
        }

        if (OriEnemyBossUnit != null)
        {
            DestroyImmediate(OriEnemyBossUnit.gameObject);
        }

        // Inactive pooled units from waves more than three behind are destroyed, while wave 0 is
        // kept. At wave 6, RemoveUnitStage is 3, so the dead units of waves 1 and 2 go and those
        // of waves 3 to 5 stay.
        if (m_iInfinityStageNumber > 3)
        {
            int RemoveUnitStage = m_iInfinityStageNumber - 3;
            BaseUnit[] m_BaseUnit = UsedAllUnit.FindAll(m => m.CreateWave < RemoveUnitStage && m.GetAliveState == false && m.CreateWave != 0).ToArray();

            for (int i = 0; i < m_BaseUnit.Length; i++)
            {
                UsedAllUnit.Remove(m_BaseUnit[i]);
                DestroyImmediate(m_BaseUnit[i].gameObject);
            }
        }

        InfinityEnemyUnitData();        
        LoadEnemyUnitResource();
        EnemyUnitPreCreate();
        LoadInfiTowerResource();
        InfiTowerPreCreate(true);

        StartCoroutine(CreateInfiEnemyUnit());

        GameDataManager.Instance.m_cInGameUIControl.MoveDoor(false);
        GameDataManager.Instance.m_cDefenceControl.PauseDefence(false);
        List<BaseUnit> list = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(BaseCamp.Ally).FindAll(m => m.transform.localPosition.x > 0f);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SetArcMove(new Vector3(list[i].transform.position.x - 0.3f, list[i].transform.position.y, list[i].transform.position.z));
        }	
    }
    #endregion
    
    /// <summary>
    /// One template per friend entry, at the same index; a missing prefab leaves null there.
    /// </summary>
    private void InitFriendInfo()
    { 
        OriFriendUnit = new BaseUnit[GameDataManager.Instance.UseFriendUnitList.Count];
        
        for (int i = 0; i < GameDataManager.Instance.UseFriendUnitList.Count; i++)
        {
            gStruct.UnitInfo info = GameDataManager.Instance.UseFriendUnitList[i];
            OriFriendUnit[i] = LoadUnitResource(info);
        }
    }

    private void PushFriendUnit()
    {
        StartCoroutine(CreateFriendUnit());
    }

    /// <summary>
    /// Sends friend units one per second as allies, using each template's own code and ID so that
    /// GetOriUnitInfo finds them in UseFriendUnitList. No pool is made for friends, so
    /// SearchDeathUnit clones the template as needed. Reached through PushFriendUnit from the X key
    /// in Update.
    /// </summary>
    private IEnumerator CreateFriendUnit()
    {
        for (int i = 0; i < OriFriendUnit.Length; i++)
        {
            CreateUnit(OriFriendUnit[i].OriState.UnitCode, OriFriendUnit[i].OriState.UnitID, BaseCamp.Ally, "Ally");
            yield return new WaitForSeconds(1.0f);
        }
    }

    #region Tutorial
    /// <summary>
    /// Tutorial setup without pools: it allocates the ally slot arrays, builds the enemy data,
    /// loads the background and stages a scripted scene between two tower prefabs.
    /// </summary>
    public virtual void TutorialInit()
    {
        InitAllyUnitData();
        InitEnemyUnitData();

        InitStageInfo();
        LoadTutorialData();
    }

    /// <summary>
    /// Both tutorial towers are cloned at scale 18 and y 360; the ally one gets a negative x scale,
    /// so it is drawn mirrored.
    /// </summary>
    public void LoadTutorialData()
    {
        const string mTutorial = "Tutorial/";

        const string mTutorialTowerEnemy = "T_Devil";
        GameObject OriObjEnemyTower = gFunction.LoadResource(mTutorial + mTutorialTowerEnemy);
        OriObjEnemyTower = Instantiate(OriObjEnemyTower)as GameObject;

        UsedEnemyBossTower = OriObjEnemyTower.GetComponent<BaseUnit>();
        SetShadow(UsedEnemyBossTower, 15f);
        UsedEnemyBossTower.transform.parent = Root_Unit;
        UsedEnemyBossTower.transform.localScale = Vector3.one * 18.0f;
        UsedEnemyBossTower.transform.localPosition = new Vector3(m_fCreateEnemyXPosition, 360f, 0f);

        const string mTutorialTowerAlly = "T_Princess";
        GameObject OriObjAllyTower = gFunction.LoadResource(mTutorial + mTutorialTowerAlly);
        OriObjAllyTower = Instantiate(OriObjAllyTower)as GameObject;

        UsedAllyBossTower = OriObjAllyTower.GetComponent<BaseUnit>();
        SetShadow(UsedAllyBossTower, 15f);
        UsedAllyBossTower.transform.parent = Root_Unit;
        UsedAllyBossTower.transform.localScale = new Vector3(-18.0f, 18.0f, 1f);
        UsedAllyBossTower.transform.localPosition = new Vector3(m_fCreateAllyXPosition, 360f, 0f);

        StartCoroutine(TutorialMoveOne());
    }

    /// <summary>
    /// The enemy tower walks left in 0.01 second steps until it is within 0.001 of the ally tower
    /// in x and y, and both then play CATCH. After 2 seconds the enemy is mirrored and walks right
    /// twice as fast until its local x passes 520, which clears the game.
    /// </summary>
    public IEnumerator TutorialMoveOne()
    {
        UsedEnemyBossTower.GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.BOSSMOVE);
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            UsedEnemyBossTower.transform.Translate(Vector3.left * Time.deltaTime * 0.03f);
            if (gFunction.Vector3ForVector2Distance(UsedEnemyBossTower.transform.position, UsedAllyBossTower.transform.position) < 0.001f)
	        {
                break;
	        }
        }

        UsedEnemyBossTower.GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.CATCH);
        UsedAllyBossTower.GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.CATCH);

        yield return new WaitForSeconds(2f);

        UsedEnemyBossTower.transform.localScale = new Vector3(-18f, 18f, 1f);

        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            UsedEnemyBossTower.transform.Translate(Vector3.right * Time.deltaTime * 0.06f);            
            if (UsedEnemyBossTower.transform.localPosition.x > (520f))
            {
                GameDataManager.Instance.m_cGameManager.ClearGame(true);
                break;
            }
        }
    }
    #endregion
    //DefenceGameControl
    public virtual BaseUnit GetElementalUnitInfo(GameManager.Elemental ElementalType)
    {
        // The slot index is the enum value; returns null for an empty slot.
        return OriElementalUnit[(int)ElementalType];
    }
    public BaseUnit GetExtendUnit()
    {
        return OriExtendUnitSlot[0];
    }
    //DefenceGameControl

    protected void PreCreateUnit(ref List<BaseUnit> ParentList, GameObject m_gCreateUnit)
    {
        // Pool size is INFINITY_UNIT_COUNT from config in infinity stages and CreateMaxUnit
        // otherwise; each clone is made by UnitMake.
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            int CreateMaxCount = Convert.ToInt32(GameDataManager.Instance.GameConfig.INFINITY_UNIT_COUNT);
            for (int i = 0; i < CreateMaxCount; i++)
            {
                UnitMake(ref ParentList, m_gCreateUnit);
            }
        }
        else
        {
            for (int i = 0; i < CreateMaxUnit; i++)
            {
                UnitMake(ref ParentList, m_gCreateUnit);
            }
        }
    }

    /// <summary>
    /// Finds the data for a unit by searching, in order: the ready list (ID and code), the special
    /// unit (ID, with the code checked below), the friend list (ID and code), and finally the stage
    /// enemy list by code alone. The checks treat m_iID 0 as no match. Enemies are spawned with ID
    /// -1, so they reach the last step and take the first enemy entry with that code.
    /// </summary>
    protected virtual gStruct.UnitInfo GetOriUnitInfo(string UnitCode, int UnitID)
    {            
        gStruct.UnitInfo info = GameDataManager.Instance.UseReadyUnitList.Find(m => m.m_iID == UnitID && m.m_sUnitCode == UnitCode);

        if (info.m_iID == 0 || info.m_sUnitCode != UnitCode)
        {
            if (GameDataManager.Instance.UseSpecialUnitInfo.m_iID == UnitID)
            {
                info = GameDataManager.Instance.UseSpecialUnitInfo;
            }
        }

        if (info.m_iID == 0 || info.m_sUnitCode != UnitCode)
        {
            info = GameDataManager.Instance.UseFriendUnitList.Find(m => m.m_iID == UnitID && m.m_sUnitCode == UnitCode);
        }

        if (info.m_iID == 0 || info.m_sUnitCode != UnitCode)
        {
            info = GameDataManager.Instance.StageEnemyInfos.Find(m => m.m_sUnitCode == UnitCode);
        }

        return info;
    }

    protected GameObject InstanceUnit(BaseUnit unit)
    {
        return Instantiate(unit.gameObject) as GameObject;
    }

    /// <summary>
    /// Clones a template into the pool. The clone gets condition effects, a shadow and, when HpBar
    /// is set, a health bar; its boss flag and tag are cleared, it is hidden, and its status is
    /// loaded from GetOriUnitInfo by the template's code and ID. The clone is added to UsedAllUnit
    /// directly, and InitPosition replaces the empty tag when the unit is spawned.
    /// </summary>
    protected BaseUnit UnitMake(ref List<BaseUnit> ParentUnitList, GameObject m_gOriCreateUnit)
    {
        BaseUnit OriUnit = m_gOriCreateUnit.GetComponent<BaseUnit>();
        GameObject obj = InstanceUnit(OriUnit);
        if (obj!=null)
        {
            obj.transform.parent = Root_Unit;
            
            {
                BaseUnit Unit = obj.GetComponent<BaseUnit>();
                SetConditionEffect(Unit);
                SetShadow(Unit);

                Unit.m_bBossState = false;
                Unit.tag = string.Empty;

                Unit.SetAlive(false);
                Unit.m_bAlive = false;
                if (HpBar != null)
                {
                    SetHpBar(Unit);
                } 

                gStruct.UnitInfo m_OriUnitInfo = GetOriUnitInfo(OriUnit.OriState.UnitCode, OriUnit.OriState.UnitID);

                Unit.SetOriStatus(m_OriUnitInfo);
                Unit.SetStatus();
                Unit.SettingUnitOption();

                UsedAllUnit.Add(Unit);

                return Unit;

            }
        }
        else
        {
            Debug.LogWarning("Unit Make is Null ");
        }
        return null;
    }
    
    /// <summary>
    /// The shadow hangs under the unit's animation transform, so it follows the animated body; the
    /// default size is 10, and towers pass 15 or 30.
    /// </summary>
    protected void SetShadow(BaseUnit Unit, float ShadowSize = 10f)
    {
        GameObject Shadow = Instantiate(m_Shadow)as GameObject;
        Shadow.transform.parent = Unit.GetAnimationScripts.transform;
        Shadow.transform.localPosition = Vector3.zero;
        Shadow.transform.localScale = Vector3.one * ShadowSize ;
    }
    
    /// <summary>
    /// Effect prefabs are looked up by object name in OriConditionState; a missing name passes null
    /// for that condition.
    /// </summary>
    private void SetConditionEffect(BaseUnit Unit)
    {
        Unit.SetConditionEffect(gConstant.ConditionState.Freezing, OriConditionState.Find(m => m.name == "Icing"));
        Unit.SetConditionEffect(gConstant.ConditionState.Poison, OriConditionState.Find(m => m.name == "Poison"));
        Unit.SetConditionEffect(gConstant.ConditionState.Sturn, OriConditionState.Find(m => m.name == "Sturn"));
        Unit.SetConditionEffect(gConstant.ConditionState.Bleeding, OriConditionState.Find(m => m.name == "Bleeding"));
        Unit.SetConditionEffect(gConstant.ConditionState.Flame, OriConditionState.Find(m => m.name == "Flame"));
        Unit.SetConditionEffect(gConstant.ConditionState.Slow, OriConditionState.Find(m => m.name == "Slow"));
    }

    /// <summary>
    /// Clones the HpBar template as a child at a fixed local offset and scale and registers it on
    /// the unit; HpBar must be assigned.
    /// </summary>
    private void SetHpBar(BaseUnit Unit)
    {
        GameObject OriHpBar = Instantiate(HpBar.gameObject)as GameObject;
        OriHpBar.transform.parent = Unit.transform;
        OriHpBar.transform.localPosition = new Vector3(-3f, 10f, -1f);
        OriHpBar.transform.localScale = new Vector3(1.5f, 3f, 2f);
        Unit.SetHpBar(OriHpBar.GetComponent<UnitHpBar>());
    }
    //CreateUnit
    public virtual BaseUnit CreateUnit(string UnitCode, int m_iID, BaseCamp CampType, string TagState = "Ally")
    {
        // Spawns or revives one unit by code; after EndDefenceControl nothing is created. Ally
        // units are searched for with wave 0 and enemy units with the current wave number, so
        // infinity waves only reuse their own enemies. When no unit is free, SearchDeathUnit
        // clones a new one.
        if (DefenceEndPlug)
        {
            return null;
        }

        BaseUnit unit = TagState == "Ally" ? SearchDeathUnit(UnitCode, 0) : SearchDeathUnit(UnitCode, m_iInfinityStageNumber);

        if (unit != null)
        {
            InitPosition(unit, CampType, TagState);            
            // The data is looked up afresh from GetOriUnitInfo on each spawn and tagged with the
            // camp string before it goes to SetStatus.
            gStruct.UnitInfo ReadyUnitInfo = GetOriUnitInfo(UnitCode, m_iID);
            //m_string Tag Setting
            ReadyUnitInfo.Tag_String = TagState;

            // Royal buffs apply only to the royal unit codes themselves, and only while
            // RoyalUnitBuffList holds more than one entry; otherwise the unbuffed data is used.
            if ((CheckRoyalUnit(unit.GetUnitCode) == true) && (RoyalUnitBuffList.Count > 1))
            {
                unit.SetStatus(GetRoyalBuffState(ReadyUnitInfo));
            }
            else
            {
                unit.SetStatus(ReadyUnitInfo);
            }
            unit.SetAlive(true);

            //Set Enemy(TowerForeGround) Hp Setting
            if (TagState == "Enemy" && GameDataManager.Instance.m_bInfinityRecoveryItemEnemyState == true)
            {
                // While the enemy-state recovery item is active, each enemy spawned here gets
                // SetHp with half its max HP and the third argument true.
                unit.SetHp(unit.GetMaxHp / 2f, null, true);
            }	            
        }
        return unit;
    }

    public virtual BaseUnit CreateUnit(string UnitCode, BaseCamp CampType, gStruct.UnitInfo SettingInfo, string TagState = "Ally")
    {
        // Same flow, but with caller-supplied data instead of GetOriUnitInfo and without royal
        // buffs.
        if (DefenceEndPlug)
        {
            return null;
        }

        BaseUnit unit = TagState == "Ally" ? SearchDeathUnit(UnitCode, 0) : SearchDeathUnit(UnitCode, m_iInfinityStageNumber);;

        if (unit != null)
        {
            InitPosition(unit, CampType, TagState);

            //m_string Tag Setting
            SettingInfo.Tag_String = TagState;

            unit.SetStatus(SettingInfo);
            unit.SetAlive(true);

            //Set Enemy(TowerForeGround) Hp Setting
            if (TagState == "Enemy" && GameDataManager.Instance.m_bInfinityRecoveryItemEnemyState == true)
            {
                unit.SetHp(unit.GetMaxHp / 2f, null, true);
            }
        }
        return unit;
    }

    public virtual BaseUnit CreateUnit(GameManager.Elemental UnitType, BaseCamp CampType, string TagState = "Ally")
    {
        // Checks the cap per elemental type: with CreateMaxUnitCount 10 and ten units of that type
        // already counted, nothing is created. The counter is raised before CheckPlusUnit, which
        // may then use this unit up in a merge.
        if (CreateMaxUnitCount > GetCreateUnitCount((int)UnitType))
        {
            if (GetElementalUnitInfo(UnitType)!=null)
            {
                BaseUnit Info = GetElementalUnitInfo(UnitType);
                BaseUnit unit = CreateUnit(Info.OriState.UnitCode, Info.OriState.UnitID, CampType, TagState);
                CountingUnitCount(true, (int)UnitType, unit);
                CheckPlusUnit(unit);
                return unit;                
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public virtual BaseUnit CreateUnit(ExtendUnit m_iExtendUnitSlot, BaseCamp CampType, string TagState = "Ally")
    { 
        // The extra slot uses the counter at BaseUnit.SlotType.MULTI and needs a loaded template.
        if (OriExtendUnitSlot[0] == null)
        {
            return null;
        }

        if (CreateMaxUnitCount > GetCreateUnitCount((int)BaseUnit.SlotType.MULTI))
        {
            BaseUnit Info = OriExtendUnitSlot[0];
            BaseUnit unit = CreateUnit(Info.OriState.UnitCode, Info.OriState.UnitID, CampType, TagState);
            CountingUnitCount(true, (int)BaseUnit.SlotType.MULTI, unit);
            CheckPlusUnit(unit);
            return unit;
        }
        else
        {
            return null;
        }
    }
    //CreateUnit

    public virtual void InitPosition(BaseUnit unit, BaseCamp CampType, string TagState)
    {
        // Picks a free row for a new unit. A random y between the land limits is rounded to an
        // int, then stepped up by one until no alive ally or enemy sits exactly on it, wrapping
        // from 401 back to 301. z then rises with y: y 350 gives z = -(500 - 350) * 2 = -300, and
        // y 400 gives -200.
        try
        {
            float CampCenter = 500f;
            int m_iUnitYPosition = Convert.ToInt32(UnityEngine.Random.Range(m_fLowLandLimit, m_fHightLandLimit));
           
            do 
            {
                m_iUnitYPosition += 1;
                m_iUnitYPosition = m_iUnitYPosition > 400 ? m_iUnitYPosition - 100 : m_iUnitYPosition;
            } while (UsedAllyAliveUnit.Find(m => m.transform.localPosition.y == m_iUnitYPosition) != null 
                    || UsedEnemyAliveUnit.Find(m => m.transform.localPosition.y == m_iUnitYPosition) != null);

            Vector3 m_localPosition;
            if (CampType == BaseCamp.Ally)
            {
                m_localPosition = new Vector3(m_fCreateAllyXPosition, m_iUnitYPosition, -(CampCenter - m_iUnitYPosition) * 2);
            }
            else
            {
                m_localPosition = new Vector3(m_fCreateEnemyXPosition, m_iUnitYPosition, -(CampCenter - m_iUnitYPosition) * 2);
            }

            InitPosition(unit, m_localPosition, TagState);
        }
        catch (System.Exception e)
        {            
            Debug.LogError("Init Position Error : " + e.Message);
        }
    }

    /// <summary>
    /// Places and tags the unit, then sets its sort order. Ally units get a negative x scale and
    /// are drawn mirrored; enemies get a positive one; both use size 9. The tag is set first
    /// because CompareTag below reads it.
    /// </summary>
    protected virtual void InitPosition(BaseUnit unit, Vector3 m_localPosition, string TagState)
    {
        try
        {

            if (unit != null)
            {
                float m_fDefaultSizeValue = 9f;
                
                unit.transform.localPosition = m_localPosition;
                unit.tag = TagState;

                SetSortLayer(unit);

                if (unit.CompareTag("Ally"))
                {
                    unit.transform.localScale = new Vector3(-m_fDefaultSizeValue, m_fDefaultSizeValue, 1.0f);
                }
                else
                {
                    unit.transform.localScale = new Vector3(m_fDefaultSizeValue, m_fDefaultSizeValue, 1.0f);
                }
            }
        }
        catch (System.Exception e)
        {            
            Debug.LogError("Init Position Error : " + e.Message);
        }
    }

    /// <summary>
    /// The sort order is (400 - y) - 200, so lower rows draw over higher ones: y 301 gives -101 and
    /// y 400 gives -200. The health bar sprites get the same order so they stay level with their
    /// unit.
    /// </summary>
    private void SetSortLayer(BaseUnit unit)
    {
        int m_iOrderValue = (int)((m_fHightLandLimit - unit.transform.localPosition.y) * 1f) - 200;        
        for (int j = 0; j < unit.SpriteRender.Count; j++)
        {
            unit.SpriteRender[j].sortingOrder = m_iOrderValue;
        }

        if (unit.GetHpBar() != null)
        {
            for (int j = 0; j < unit.GetHpBar().SpriteRenderList.Count; j++)
            {
                unit.GetHpBar().SpriteRenderList[j].sortingOrder = m_iOrderValue;
            }
        }
    }

    /// <summary>
    /// The index must be below the six counters made in InitCreateMaxCount.
    /// </summary>
    public virtual int GetCreateUnitCount(int m_iElemental)
    {
        return CreateUnitCount[m_iElemental];
    }

    /// <summary>
    /// Raises or lowers the counter of one type. On a raise, the unit's m_iEquipMark is set to the
    /// type index; a lowered counter never goes below 0, so lowering a counter at 0 leaves it at 0.
    /// </summary>
    public virtual void CountingUnitCount(bool state, int m_iELemental, BaseUnit unit)
    {
        if (unit != null && state == true)
        { 
            // Merged units (mark NONE) and "Special" units do not count toward the per-type cap.
            if( unit.m_iEquipMark == (int)gConstant.Mark.NONE || unit.m_sMark == "Special")
            {
                return;
            }
        }       

        if (state)
        {
            CreateUnitCount[m_iELemental] = CreateUnitCount[m_iELemental] + 1;
            if (unit != null)
            { 
                unit.m_iEquipMark = m_iELemental;
            }
        }
        else
        {
            CreateUnitCount[m_iELemental] = CreateUnitCount[m_iELemental] - 1;
            if (CreateUnitCount[m_iELemental] < 0)
            {
                CreateUnitCount[m_iELemental] = 0;
            }
        }
    }

    /// <summary>
    /// Merges three alive allies of the same dragon or asura code into one pooled special unit.
    /// When CheckDragonUnit or CheckAsuraUnit finds at least three, a free clone is looked up by
    /// the object name PreMakePlusUnit gave it; if the pool has none, nothing is merged and the
    /// three stay. Otherwise the first three matching alive units are killed, and the clone spawns
    /// at the ally edge with stats from CreateDragonUnitInfo or CreateAsuraUnitInfo.
    /// </summary>
    protected void CheckPlusUnit(BaseUnit unit)
    {
        const string Plus_RedDragon = "U0001302";
        const string Plus_RedDragon_2 = "U00A1302";
        const string Plus_RedDragon_3 = "U00B1302";

        const string Plus_GreenDragon = "U0001303";
        const string Plus_GreenDragon_2 = "U00A1303";
        const string Plus_GreenDragon_3 = "U00B1303";

        const string Plus_BlueDragon = "U0001304";
        const string Plus_BlueDragon_2 = "U00A1304";
        const string Plus_BlueDragon_3 = "U00B1304";

        const string Plus_Asura = "U0000601";
        const string Plus_Asura_2 = "U00A0601";
        const string Plus_Asura_3 = "U00B0601";

        if (unit != null)
        {
            if (unit.GetUnitCode == Plus_RedDragon || unit.GetUnitCode == Plus_GreenDragon || unit.GetUnitCode == Plus_BlueDragon || unit.GetUnitCode == Plus_RedDragon_2 || unit.GetUnitCode == Plus_GreenDragon_2 || unit.GetUnitCode == Plus_BlueDragon_2 || unit.GetUnitCode == Plus_RedDragon_3 || unit.GetUnitCode == Plus_GreenDragon_3 || unit.GetUnitCode == Plus_BlueDragon_3)
            {
                if (CheckDragonUnit(unit))
                {
                    BaseUnit m_PlusUnit = null;
                    switch (unit.GetUnitCode)
                    {
                        case Plus_RedDragon:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_RedDragon");
                            break;
                        case Plus_RedDragon_2:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_RedDragon_2");
                            break;
                        case Plus_RedDragon_3:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_RedDragon_3");
                            break;
                        case Plus_GreenDragon:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_GreenDragon");
                            break;
                        case Plus_GreenDragon_2:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_GreenDragon_2");
                            break;
                        case Plus_GreenDragon_3:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_GreenDragon_3");
                            break;
                        case Plus_BlueDragon:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_BlueDragon");
                            break;
                        case Plus_BlueDragon_2:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_BlueDragon_2");
                            break;
                        case Plus_BlueDragon_3:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_BlueDragon_3");
                            break;
                    }

                    if (m_PlusUnit != null)
                    {
                        
                        DeathOriUnitPlust(unit, m_PlusUnit, 3);
                        m_PlusUnit.transform.parent = Root_Unit;
                        // Uses the source unit's tag, so the merged unit is tagged like the units
                        // it replaces.
                        this.InitPosition(m_PlusUnit, BaseCamp.Ally, unit.tag);
                        // Mark NONE keeps the merged unit out of the type caps.
                        m_PlusUnit.m_iEquipMark = (int)gConstant.Mark.NONE;
                        m_PlusUnit.SetStatus(CreateDragonUnitInfo(unit));                    
                        m_PlusUnit.SetAlive(true);
                    }                    
                }
            }
            
            if (unit.GetUnitCode == Plus_Asura || unit.GetUnitCode == Plus_Asura_2 || unit.GetUnitCode == Plus_Asura_3)
            {
                if (CheckAsuraUnit(unit))
                {
                    BaseUnit m_PlusUnit = null;
                    switch (unit.GetUnitCode)
                    {
                        case Plus_Asura:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_Asura");
                            break;
                        case Plus_Asura_2:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_Asura_2");
                            break;
                        case Plus_Asura_3:
                            m_PlusUnit = UsedAllUnit.Find(m => m.GetAliveState == false && m.gameObject.name == "Unit_Asura_3");
                            break;
                    }
                    if (m_PlusUnit != null)
                    {                        
                        DeathOriUnitPlust(unit, m_PlusUnit, 3);
                        m_PlusUnit.transform.parent = Root_Unit;
                        this.InitPosition(m_PlusUnit, BaseCamp.Ally, unit.tag);
                        m_PlusUnit.m_iEquipMark = (int)gConstant.Mark.NONE;
                        m_PlusUnit.SetStatus(CreateAsuraUnitInfo(unit));
                        m_PlusUnit.SetAlive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True once the ally alive list holds three or more units with this code.
    /// </summary>
    protected bool CheckDragonUnit(BaseUnit unit)
    {
        List<BaseUnit> CreateList = GetAliveUnitList(DefenceGameControl.BaseCamp.Ally).FindAll(m => m.GetUnitCode == unit.GetUnitCode);
        if (CreateList.Count >= 3)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same test as CheckDragonUnit, used for the asura codes.
    /// </summary>
    protected bool CheckAsuraUnit(BaseUnit unit)
    {
        List<BaseUnit> CreateList = GetAliveUnitList(DefenceGameControl.BaseCamp.Ally).FindAll(m => m.GetUnitCode == unit.GetUnitCode);
        if (CreateList.Count >= 3)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Kills the first DeathCount alive allies with the source code and records their type slots on
    /// the merged unit, after clearing any slots left from an earlier merge. CheckPlusUnit calls
    /// this only after finding at least three such units, and the indexing into DeathList relies on
    /// that.
    /// </summary>
    private void DeathOriUnitPlust (BaseUnit OriUnit, BaseUnit PlusUnit, int DeathCount)
    {
        PlusUnit.CreateUnitSlot.Clear() ;
        List<BaseUnit> DeathList = GetAliveUnitList(DefenceGameControl.BaseCamp.Ally).FindAll(m => m.GetUnitCode == OriUnit.GetUnitCode);
        for (int i = 0; i < DeathCount; i++)
        {
            // The merged unit records the type slots of the three units it consumed. Counting them
            // is skipped only if they already carry mark NONE.
            PlusUnit.CreateUnitSlot.Add(DeathList[i].m_iEquipMark);
            GameDataManager.Instance.m_cDefenceControl.CountingUnitCount(true, DeathList[i].m_iEquipMark, DeathList[i]);
            DeathList[i].SetDeathEvent();
        }
    }
    
    /// <summary>
    /// Merged dragon stats: vital, speed, attack and defence are the source unit's values times the
    /// matching GetPlustUnitState factors, while attack speed 50, range 20, cost 0 and ID 999 are
    /// fixed. A source with 200 max HP and a vital factor of 3 gives "600". EquipMark is "Special".
    /// </summary>
    private gStruct.UnitInfo CreateDragonUnitInfo(BaseUnit unitinfo)
    {
        gStruct.UnitInfo info = new gStruct.UnitInfo()
        {
            m_iID = 999,
            m_sUnitCode = "Dragon",
            m_sAttackSpeed = "50",
            m_sDistance = "20",
            m_sCreateCost = "0",
            EquipMark = "Special",
        
            m_sVitalPower = (unitinfo.m_sMaxHp * unitinfo.GetPlustUnitState.m_fVitalValue).ToString(),
            m_sSpeed = (unitinfo.m_sSpeed * unitinfo.GetPlustUnitState.m_fMoveSpeedValue).ToString(),
            m_sAttackPower = (unitinfo.m_sDamage * unitinfo.GetPlustUnitState.m_fAttackValue).ToString(),
            m_sDefencePower = (unitinfo.m_sDefence * unitinfo.GetPlustUnitState.m_fDefneceValue).ToString(),
        };
        return info;
    
    }
    
    /// <summary>
    /// Asura version: fixed attack speed 30 and range 10, with vital taken from GetMaxHp times the
    /// vital factor.
    /// </summary>
    private gStruct.UnitInfo CreateAsuraUnitInfo(BaseUnit unitinfo)
    {
        gStruct.UnitInfo info = new gStruct.UnitInfo()
        {
            m_iID = 999,
            m_sUnitCode = "Asura",
            m_sAttackSpeed = "30",
            m_sDistance = "10",
            m_sCreateCost = "0",
            EquipMark = "Special",
        
            m_sVitalPower = (unitinfo.GetMaxHp * unitinfo.GetPlustUnitState.m_fVitalValue).ToString(),
            m_sSpeed = (unitinfo.m_sSpeed * unitinfo.GetPlustUnitState.m_fMoveSpeedValue).ToString(),
            m_sAttackPower = (unitinfo.m_sDamage * unitinfo.GetPlustUnitState.m_fAttackValue).ToString(),
            m_sDefencePower = (unitinfo.m_sDefence * unitinfo.GetPlustUnitState.m_fDefneceValue).ToString(),
        };
        return info;
    }

    /// <summary>
    /// Static form that other classes can call. Every stat is multiplied by its factor except
    /// attack speed, where the attack delay is divided by the factor, so delay 2 with factor 2
    /// gives "1"; cost is 0 and ID is 999.
    /// </summary>
    public static gStruct.UnitInfo CreatePlusUnitInfo(BaseUnit unitinfo, string CodeName, string EquipMark = "Special")
    {
        gStruct.UnitInfo info = new gStruct.UnitInfo()
        {
            m_iID = 999,
            m_sUnitCode = CodeName,
            m_sAttackPower = (unitinfo.m_sDamage * unitinfo.GetPlustUnitState.m_fAttackValue).ToString(),
            m_sDefencePower = (unitinfo.m_sDefence * unitinfo.GetPlustUnitState.m_fDefneceValue).ToString(),
            m_sVitalPower = (unitinfo.m_sMaxHp * unitinfo.GetPlustUnitState.m_fVitalValue).ToString(),
            m_sSpeed =  (unitinfo.m_sSpeed * unitinfo.GetPlustUnitState.m_fMoveSpeedValue).ToString(),
            m_sAttackSpeed = (unitinfo.m_sAttackDelay / unitinfo.GetPlustUnitState.m_fAttackSpeedValue).ToString(),
            m_sDistance = (unitinfo.m_sDistance * unitinfo.GetPlustUnitState.m_fDistanceValue).ToString(),
            m_sCreateCost = "0",
            EquipMark = EquipMark,
        };
        return info;
    }

    /// <summary>
    /// Scans the ally slots in order, then the extra slot, adding a buff for each royal code whose
    /// type is not in the list yet. A second unit of the same type is ignored, so the first slot's
    /// grade sets the value.
    /// </summary>
    private void CheckRoyalUnitBuff()
    {
        for (int i = 0; i < OriElementalUnit.Length; i++)
        {
            
            if (OriElementalUnit[i] != null)
            {
                RoyalUnitBuff m_buffstate = CheckRoyalBuffState(OriElementalUnit[i].GetUnitCode);
                if (m_buffstate != RoyalUnitBuff.None)
                {
                    RoyalUnitBuffList.Add(CreateRoyalUnitBuffState(m_buffstate, OriElementalUnit[i].m_iGrade));
                }
            }
        }

        if (OriExtendUnitSlot[0] != null)
        {
            RoyalUnitBuff m_buffstate = CheckRoyalBuffState(OriExtendUnitSlot[0].GetUnitCode);
            if (m_buffstate != RoyalUnitBuff.None)
            {
                RoyalUnitBuffList.Add(CreateRoyalUnitBuffState(m_buffstate, OriExtendUnitSlot[0].m_iGrade));
            }
        }
    }

    private gClass.RoyalUnitBuffState CreateRoyalUnitBuffState(RoyalUnitBuff Buffstate, int Grade)
    {
        gClass.RoyalUnitBuffState RoyalBuff = new gClass.RoyalUnitBuffState();
        RoyalBuff.BuffState = Buffstate;
        RoyalBuff.Value = GetRoyalBuffValue(Grade);
        return RoyalBuff;
    }

    /// <summary>
    /// Each of five code groups maps to one buff type, which is returned only while that type is
    /// missing from RoyalUnitBuffList; every other code gives None.
    /// </summary>
    private RoyalUnitBuff CheckRoyalBuffState(string m_sUnitCode)
    {
        switch (m_sUnitCode)
        {
            case "U0000012" : case "U000A012" : case "U000B012" :
                if (RoyalUnitBuffList.Find(m=>m.BuffState == RoyalUnitBuff.Attack) == null)
                {
                    return RoyalUnitBuff.Attack;
                }
                break;
            case "U0000116" : case "U000A116" : case "U000B116":
                if (RoyalUnitBuffList.Find(m => m.BuffState == RoyalUnitBuff.Vital) == null)
                {
                    return RoyalUnitBuff.Vital;
                }
                break;
            case "U0000212" : case "U000A212" : case "U000B212":
                if (RoyalUnitBuffList.Find(m => m.BuffState == RoyalUnitBuff.AttackSpeed) == null)
                {
                    return RoyalUnitBuff.AttackSpeed;
                }
                break;
            case "U0000308" : case "U000A308" : case "U000B308":
                if (RoyalUnitBuffList.Find(m => m.BuffState == RoyalUnitBuff.MoveSpeed) == null)
                {
                    return RoyalUnitBuff.MoveSpeed;
                }
                break;
            case "U0000411" : case "U000A411" : case "U000B411":
                if (RoyalUnitBuffList.Find(m => m.BuffState == RoyalUnitBuff.Defence) == null)
                {
                    return RoyalUnitBuff.Defence;
                }
                break;
        }
        return RoyalUnitBuff.None;
    }

    /// <summary>
    /// Converts a grade into a percent: grade 1 gives 5, 2 gives 10, 3 gives 15, 4 gives 20 and 6
    /// gives 25; any other grade gives 0.
    /// </summary>
    private int GetRoyalBuffValue(int m_iGrade)
    {
        switch (m_iGrade)
        {
            case 1:
                return 5;
            case 2:
                return 10;
            case 3:
                return 15;
            case 4:
                return 20;
            case 6:
                return 25;
        }
        return 0;
    }

    /// <summary>
    /// Applies every royal buff as a percentage: attack, defence, move speed and vital rise by the
    /// value, while attack speed is lowered by it. With a buff of 10, attack "100" becomes "110"
    /// and attack speed "2" becomes "1.8". Each stat goes through float.Parse, so the data strings
    /// must be numeric.
    /// </summary>
    private gStruct.UnitInfo GetRoyalBuffState(gStruct.UnitInfo info)
    {
        gStruct.UnitInfo m_reInfo = info;
        for (int i = 0; i < RoyalUnitBuffList.Count; i++)
        {
            switch (RoyalUnitBuffList[i].BuffState)
            {
                case RoyalUnitBuff.Attack:
                    float m_fAttackPowerValue = float.Parse(m_reInfo.m_sAttackPower);
                    m_reInfo.m_sAttackPower = (m_fAttackPowerValue + (m_fAttackPowerValue * RoyalUnitBuffList[i].Value * 0.01f)).ToString();
                    break;
                case RoyalUnitBuff.AttackSpeed:
                    float m_fAttackSpeedValue = float.Parse(m_reInfo.m_sAttackSpeed);
                    m_reInfo.m_sAttackSpeed = (m_fAttackSpeedValue - (m_fAttackSpeedValue * RoyalUnitBuffList[i].Value * 0.01f)).ToString();
                    break;
                case RoyalUnitBuff.Defence:
                    float m_fDefenceValue = float.Parse(m_reInfo.m_sDefencePower);
                    m_reInfo.m_sDefencePower = (m_fDefenceValue + (m_fDefenceValue * RoyalUnitBuffList[i].Value * 0.01f)).ToString();
                    break;
                case RoyalUnitBuff.MoveSpeed:
                    float m_fSpeedValue = float.Parse(m_reInfo.m_sSpeed);
                    m_reInfo.m_sSpeed = (m_fSpeedValue + (m_fSpeedValue * RoyalUnitBuffList[i].Value * 0.01f)).ToString();
                    break;
                case RoyalUnitBuff.Vital:
                    float m_fVitalValue = float.Parse(m_reInfo.m_sVitalPower);
                    m_reInfo.m_sVitalPower = (m_fVitalValue + (m_fVitalValue * RoyalUnitBuffList[i].Value * 0.01f)).ToString();
                    break;
            }
        }
        return m_reInfo;
    }

    /// <summary>
    /// Substring test against the slash-joined list of royal codes.
    /// </summary>
    private bool CheckRoyalUnit(string UnitCode)
    {
        string m_RoyalUnitCode = "U0000012/U000A012/U000B012/U0000116/U000A116/U000B116/U0000212/U000A212/U000B212/U0000308/U000A308/U000B308/U0000411/U000A411/U000B411";
        if (m_RoyalUnitCode.Contains(UnitCode))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the alive units of the target camp whose local x lies within m_fDistance of the
    /// point, ignoring y and z, plus that camp's tower when it is in range. Any tag other than
    /// "Ally" reads the enemy list, but the enemy tower is added only for "Enemy".
    /// </summary>
    public List<BaseUnit> GetDistanceInUnit(Vector3 m_vPoint, string m_sTargetTagStyle, float m_fDistance)
    {
        List<BaseUnit> m_ReList = new List<BaseUnit>();

        List<BaseUnit> list = m_sTargetTagStyle == "Ally" ? UsedAllyAliveUnit : UsedEnemyAliveUnit;
        
        m_ReList=list.FindAll(m => (m.GetAliveState == true) && (Mathf.Abs(m.transform.localPosition.x - m_vPoint.x) < m_fDistance));
        
        if (m_sTargetTagStyle == "Ally" && UsedAllyBossTower != null)
        {
            if (Mathf.Abs(m_vPoint.x - UsedAllyBossTower.transform.localPosition.x) < m_fDistance)
	        {
                m_ReList.Add(UsedAllyBossTower);
	        }            
        }

        if (m_sTargetTagStyle == "Enemy" && UsedEnemyBossTower != null)
        {
            if (Mathf.Abs(m_vPoint.x - UsedEnemyBossTower.transform.localPosition.x) < m_fDistance)
            {
                m_ReList.Add(UsedEnemyBossTower);
            }            
        }

        return m_ReList;
    }

    public virtual List<BaseUnit> GetAliveUnitList(BaseCamp CampType)
	{
		if (CampType == BaseCamp.Ally)
		{
            return UsedAllyAliveUnit;
		}
		else
		{
            return UsedEnemyAliveUnit;
		}
	}

    /// <summary>
    /// Keeps the per-camp alive lists in step with the unit's tag: adding skips a unit already
    /// present, and removing an absent one does nothing. A unit tagged neither "Ally" nor "Enemy",
    /// such as a fresh pool clone with an empty tag, is ignored.
    /// </summary>
    public virtual void AliveUnitSetting(BaseUnit unit, bool state)
    {
        if (unit.CompareTag("Ally"))
        {
            if (state)
            {
                if (UsedAllyAliveUnit.Exists(m => m == unit) == false)
                { 
                    UsedAllyAliveUnit.Add(unit);
                }                
            }
            else
            {
                UsedAllyAliveUnit.Remove(unit);
            }
        }
        else if (unit.CompareTag("Enemy"))
        {
            if (state)
            {
                if (UsedEnemyAliveUnit.Exists(m => m == unit) == false)
                {
                    UsedEnemyAliveUnit.Add(unit);
                }
            }
            else
            {
                UsedEnemyAliveUnit.Remove(unit);
            }
        }
    }

    /// <summary>
    /// Finds a reusable pool unit: same code, not alive, animation object inactive, action state
    /// NONE and the requested wave. When none is free, it clones the matching template through
    /// UnitMake, so pools grow on demand; it returns null only when no template has that code.
    /// </summary>
    private BaseUnit SearchDeathUnit(string m_sUnitCode, int WaveNum)
    {
        BaseUnit unit = UsedAllUnit.Find(m => (m.GetUnitCode == m_sUnitCode) && (m.GetAliveState == false) && (m.GetAnimationScripts.gameObject.activeSelf == false) && (m.GetActionState == BaseUnit.ActionState.NONE) && (m.CreateWave == WaveNum));
        if (unit == null)
        {
            BaseUnit m_oriUnit = GetOriUnit(m_sUnitCode);
            if (m_oriUnit != null)
            {
                unit = UnitMake(ref UsedAllUnit, m_oriUnit.gameObject);
            }	            
        }
        return unit;
    }

    /// <summary>
    /// Searches the templates in this order: ally slots, enemies, friends, then the extra slot; the
    /// first code match wins.
    /// </summary>
    private BaseUnit GetOriUnit(string m_sUnitCode)
    {
        for (int i = 0; i < OriElementalUnit.Length; i++)
        {
            if (OriElementalUnit[i] != null)
            {
                if (OriElementalUnit[i].GetUnitCode == m_sUnitCode)
                {
                    return OriElementalUnit[i];
                }
            }
        }

        for (int i = 0; i < OriEnemyUnit.Count; i++)
        {
            if (OriEnemyUnit[i] != null)
            {
                if (OriEnemyUnit[i].GetUnitCode == m_sUnitCode)
                {
                    return OriEnemyUnit[i];
                }
            }
        }

        for (int i = 0; i < OriFriendUnit.Length; i++)
        {
            if (OriFriendUnit[i] != null)
            {
                if (OriFriendUnit[i].GetUnitCode == m_sUnitCode)
                {
                    return OriFriendUnit[i];
                }
            }
        }

        if (OriExtendUnitSlot[0] != null)
        {
            if (OriExtendUnitSlot[0].GetUnitCode == m_sUnitCode)
            {
                return OriExtendUnitSlot[0];
            }
        }

        return null;
    }

    /// <summary>
    /// Every 0.04 seconds (25 ticks per second), while the game is not paused, calls UpdateCorutine
    /// on each alive ally, each alive enemy and each alive tower.
    /// </summary>
    protected IEnumerator UpdateCtr()
    {
        while (true)
        {
            if (GameDataManager.Instance.m_cGameManager.GamePauseFlag == false)
            {
                for (int i = 0; i < UsedAllyAliveUnit.Count; i++)
                {
                    if (UsedAllyAliveUnit[i].GetAliveState == true)
                    {
                        UsedAllyAliveUnit[i].UpdateCorutine();
                    }
                }

                for (int j = 0; j < UsedEnemyAliveUnit.Count; j++)
                {
                    if (UsedEnemyAliveUnit[j].GetAliveState == true)
                    {
                        UsedEnemyAliveUnit[j].UpdateCorutine();
                    }
                }

                if (UsedAllyBossTower != null && UsedAllyBossTower.GetAliveState == true)
                {
                    UsedAllyBossTower.UpdateCorutine();
                }

                if (UsedEnemyBossTower != null && UsedEnemyBossTower.GetAliveState == true)
                {
                    UsedEnemyBossTower.UpdateCorutine();
                }
            }

            yield return new WaitForSeconds(0.04f);
        }
    }
    #region Monster Create
    /// <summary>
    /// Plays the stage script. For each entry it looks up the one numbered m_iCreateNum, waits that
    /// entry's delay, waits at least 0.1 second more and for as long as the game is paused or
    /// TimeStopPlug is set, and spawns that slot's enemy with ID -1. The cursor then moves to the
    /// entry after the one just spawned.
    /// </summary>
    private IEnumerator CreateEnemyUnit()
    {
        float m_fDelayTime = 0f;

        for (int i = 0; i < GameDataManager.Instance.StageEnemyCreateTimeInfo.Count; i++)
        {
            gStruct.StageEnemyCreateTimeInfo info = GameDataManager.Instance.StageEnemyCreateTimeInfo.Find(m => m.m_iNum == m_iCreateNum);
            m_fDelayTime = info.m_fDelayTime;
            
            yield return new WaitForSeconds(m_fDelayTime);
            do
            {
                yield return new WaitForSeconds(0.1f);

            } while (GameDataManager.Instance.m_cGameManager.GamePauseFlag == true || GameDataManager.Instance.m_cGameManager.TimeStopPlug);

            CreateUnit(GetEnemyCode(info.m_sCreateEnemyUnitCode), -1, BaseCamp.Enemy, "Enemy");

            m_iCreateNum = info.m_iNum + 1;
        }
    }

    /// <summary>
    /// Runs one infinity wave in INFINITY_UNIT_COUNT rounds. In each round, for each wave unit
    /// index i, it waits in 0.1 second steps until INFINITY_UNIT_DISTATNCETIME has passed or no
    /// enemy is alive, and until the game is not paused. It then sends a group of up to seven types
    /// ending at i: i 2 sends types 0 to 2, and i 9 sends types 3 to 9.
    /// INFINITY_GROUP_DISTATNCETIME is read in milliseconds and spaces the members of a group.
    /// </summary>
    private IEnumerator CreateInfiEnemyUnit()
    {
        float m_fCreatDelayTime = float.Parse(GameDataManager.Instance.GameConfig.INFINITY_UNIT_DISTATNCETIME);
        int m_iMonsterCounter = GameDataManager.Instance.StageEnemyInfos.Count;
        int m_iInfinity_Unit_Count = Convert.ToInt32(GameDataManager.Instance.GameConfig.INFINITY_UNIT_COUNT);
        float m_fGardUnitDelayTime = float.Parse(GameDataManager.Instance.GameConfig.INFINITY_GROUP_DISTATNCETIME) * 0.001f;

        for (int Make = 0; Make < m_iInfinity_Unit_Count; Make++)
        {
            for (int i = 0; i < m_iMonsterCounter; i++)
            {
                //m_fCreatDelayTime 후 소환
                float m_fDelayTime = 0f;
                do
                {
                    yield return new WaitForSeconds(0.1f);
                    m_fDelayTime += 0.1f;
                } while (!(m_fDelayTime > m_fCreatDelayTime || GetAliveUnitList(BaseCamp.Enemy).Count == 0) || GameDataManager.Instance.m_cGameManager.GamePauseFlag == true);

                //Game Puase 가 된다면 while 구문으로 갇히고 풀리게 되면 빠져 나감                
                for (int j = (i >= 7 ? i - 6 : 0); j <= i; j++)
                {
                    BaseUnit unit = CreateUnit(GameDataManager.Instance.StageEnemyInfos[j].m_sUnitCode, -1, BaseCamp.Enemy, "Enemy");
                    do
                    {
                        yield return new WaitForSeconds(m_fGardUnitDelayTime);
                    } while (GameDataManager.Instance.m_cGameManager.GamePauseFlag == true);
                }
            }            
        }        
        // After the last round, a wave without a boss waits INFINITY_WAVE_WAIT_TIME and clears.
        // Otherwise the boss appears after INFINITY_BOSS_WAITTIME, allies past x 0 are pushed back
        // 0.6 world units, and the boss's base damage is saved for UsedRecervery. The two boss
        // coroutines start by name so that ReLoadEnemy and UsedRecervery can stop them with
        // StopCoroutine(string).
        if (UsedEnemyBossTower == null)
        {
            float EmptyBossWaveDelayTime = float.Parse(GameDataManager.Instance.GameConfig.INFINITY_WAVE_WAIT_TIME);
            yield return new WaitForSeconds(EmptyBossWaveDelayTime);
            GameDataManager.Instance.m_cGameManager.ClearGame(true);
        }
        else
        {
            float m_fCreateInfiBossUnitDelay = float.Parse(GameDataManager.Instance.GameConfig.INFINITY_BOSS_WAITTIME);
            yield return new WaitForSeconds(m_fCreateInfiBossUnitDelay);
            do
            {
                yield return new WaitForSeconds(0.1f);
            } while (GameDataManager.Instance.m_cGameManager.GamePauseFlag == true);
            List<BaseUnit> NuckBack = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(BaseCamp.Ally).FindAll(m => m.transform.localPosition.x > 0f);
            for (int i = 0; i < NuckBack.Count; i++)
            {
                NuckBack[i].SetArcMove(new Vector3(NuckBack[i].transform.position.x - 0.6f, NuckBack[i].transform.position.y, NuckBack[i].transform.position.z));
            }		
            OriBossDamage = UsedEnemyBossTower.m_sDamage;
            UsedEnemyBossTower.SetAlive(true);
            StartCoroutine("InfiBossDamageUpgrade");            
            StartCoroutine("InfiCreateBossMonster");
        }        
    }

    /// <summary>
    /// Loops over the wave's units without end, one spawn per INFINITY_UNIT_DISTANCETIME_BOSS
    /// seconds, repeating the wait while the game is paused; it stops only through StopCoroutine or
    /// StopAllCoroutines.
    /// </summary>
    private IEnumerator InfiCreateBossMonster()
    {
        float m_fCreatDelayTime = float.Parse(GameDataManager.Instance.GameConfig.INFINITY_UNIT_DISTANCETIME_BOSS);
                
        while (true)
        {
            for (int i = 0; i < GameDataManager.Instance.StageEnemyInfos.Count; i++)
            {
                CreateUnit(GameDataManager.Instance.StageEnemyInfos[i].m_sUnitCode, -1, BaseCamp.Enemy, "Enemy");
                do
                {
                    yield return new WaitForSeconds(m_fCreatDelayTime);
                } while (GameDataManager.Instance.m_cGameManager.GamePauseFlag == true);
            }
        }
    }

    /// <summary>
    /// Boss damage grows by half every 20 seconds after the first 60: 100 becomes 150 at 60 s, 225
    /// at 80 s and 337.5 at 100 s. Each step also shows the boss effect.
    /// </summary>
    private IEnumerator InfiBossDamageUpgrade()
    {
        yield return new WaitForSeconds(60f);
        while (true)
        {
            GameDataManager.Instance.m_cInGameUIControl.SetBossEffect();
            UsedEnemyBossTower.m_sDamage *= 1.5f;
            yield return new WaitForSeconds(20f);
        }
    }
    #endregion

    /// <summary>
    /// Ends the match for this component: the end flag blocks CreateUnit, all coroutines including
    /// UpdateCtr and the spawners stop, units are paused and two effect sounds are stopped. Errors
    /// are logged.
    /// </summary>
    public void EndDefenceControl()
    {
        try
        {
            DefenceEndPlug = true;

            StopAllCoroutines();

            PauseDefence(true);

            //SoundControl
            {
                GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_29);
                GameDataManager.Instance.m_cSoundControl.StopEffectAudio(SoundControl.PlayAudioName.SFX_30);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Sets the shared pause flag that UpdateCtr and the spawners poll, and freezes or resumes the
    /// animators of units whose CheckActionState is true and of the enemy boss. The unit list is
    /// copied before the loop. Pausing stops the main character's coroutines, and resuming restarts
    /// them through InitMainCharacter.
    /// </summary>
    public void PauseDefence(bool state)
    {
        GameDataManager.Instance.m_cGameManager.GamePauseFlag = state;
        List<BaseUnit> m_cAllUnitSave = new List<BaseUnit>();
        m_cAllUnitSave.AddRange(UsedAllUnit);
        for (int i = 0; i < m_cAllUnitSave.Count; i++)
        {
            if ((m_cAllUnitSave[i] != null) && (m_cAllUnitSave[i].CheckActionState() == true))
            {
                m_cAllUnitSave[i].GetAnimator.enabled = !state;
            }
        }
        if ((GetEnemyBoss != null) && (GetEnemyBoss.GetAnimationScripts != null) && (GetEnemyBoss.GetAnimator != null))
        {
            GetEnemyBoss.GetAnimator.enabled = !state;
        }
        
        if (m_MainCharacter != null)
        {
            if (state)
            {
                m_MainCharacter.StopAllCoroutines();
            }
            else
            {
                m_MainCharacter.InitMainCharacter();
            }
        }
    }

    /// <summary>
    /// Clears the infinity and recovery-item flags kept on GameDataManager, drops the global
    /// reference to this component and unloads assets that are no longer referenced.
    /// </summary>
    protected void OnDestroy()
    {
        GameDataManager.Instance.m_bInfinityStageState = false;
        //Infity setting
        GameDataManager.Instance.m_bInfinityRecoveryState = false;

        GameDataManager.Instance.m_bInfinityRecoveryItemBlock = false;
        GameDataManager.Instance.m_bInfinityRecoveryItemCreate = false;
        GameDataManager.Instance.m_bInfinityRecoveryItemState = false;
        GameDataManager.Instance.m_bInfinityRecoveryItemClear = false;

        GameDataManager.Instance.m_bInfinityRecoveryItemEnemyState = false;

        BackGround = null;
        StopAllCoroutines();

        GameDataManager.Instance.m_cDefenceControl = null;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// PECENT heals a share of max HP; FIX heals a flat amount.
    /// </summary>
    public enum HealType
    { 
        PECENT,
        FIX,
    }

    /// <summary>
    /// Heals every alive unit of the camp plus its tower and shows a heal label for each one from
    /// the puzzle control's pool. The label is placed at the unit's world position times 640 with z
    /// -500. When its tween ends, the label is hidden and both tweens and its alpha are reset so
    /// the pool can hand it out again.
    /// </summary>
    public void AllHeal(BaseCamp BaseCampType, int m_iValue, HealType type)
    {
        List<BaseUnit> m_aliveUnitList = new List<BaseUnit>();

        if (BaseCampType == BaseCamp.Ally)
        {
            m_aliveUnitList.AddRange(UsedAllyAliveUnit);
            m_aliveUnitList.Add(GetAllyBoss);
        }
        else
        {
            m_aliveUnitList.AddRange(UsedEnemyAliveUnit);
            m_aliveUnitList.Add(GetEnemyBoss);
        }

		for (int i = 0; i < m_aliveUnitList.Count; i++)
		{
            if (m_aliveUnitList[i].GetAliveState == true)
            {
                Heal(m_aliveUnitList[i], m_iValue, type);
                var ta = GameDataManager.Instance.m_cPuzzleGameControl.ObjectContainer.FindUnusedHealEffect();
                if (ta)
                {
                    ta.transform.parent.gameObject.SetActive(true);
                    ta.transform.parent.localPosition = m_aliveUnitList[i].transform.position * 640.0f + new Vector3(0, 0, -500.0f);
                    ta.SetOnFinished(new EventDelegate(delegate
                    {
                        ta.transform.parent.gameObject.SetActive(false);
                        ta.ResetToBeginning();
                        ta.enabled = true;
                        ta.GetComponent<UILabel>().alpha = 1.0f;
                        var twp = ta.GetComponent<TweenPosition>();
                        twp.ResetToBeginning();
                        twp.enabled = true;
                    }));
                }
            }
		}
    }
    /// <summary>
    /// PECENT takes the value as a percent of max HP, rounded to an int: max 500 and value 10 give
    /// 50. The amount is passed to SetHp negated.
    /// </summary>
    public void Heal(BaseUnit unit, float m_iValue, HealType type)
    {
        float m_iPureValue = 0;
        switch (type)
        {
            case HealType.FIX :
                m_iPureValue = m_iValue;
                break;
            case HealType.PECENT :
                m_iPureValue = Convert.ToInt32(unit.GetMaxHp * m_iValue * 0.01f);
                break;
        }
        unit.SetHp(-m_iPureValue);
    }

    /// <summary>
    /// Editor-only test keys: A, S, D, F and G spawn one ally of each elemental type, Q pauses, W
    /// resumes, X sends the friend units, and Z puts a slow condition on every alive ally.
    /// </summary>
    public void Update()
	{
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                CreateUnit(GameManager.Elemental.SWORD, DefenceGameControl.BaseCamp.Ally, "Ally");
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                CreateUnit(GameManager.Elemental.ARROW, DefenceGameControl.BaseCamp.Ally, "Ally");
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                CreateUnit(GameManager.Elemental.SPEAR, DefenceGameControl.BaseCamp.Ally, "Ally");
            }

            if (Input.GetKeyDown(KeyCode.F))
            {
                CreateUnit(GameManager.Elemental.FIST, DefenceGameControl.BaseCamp.Ally, "Ally");
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                CreateUnit(GameManager.Elemental.MAGIC, DefenceGameControl.BaseCamp.Ally, "Ally");
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                PauseDefence(true);
            }

            if (Input.GetKeyDown(KeyCode.W))
            {
                PauseDefence(false);
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                PushFriendUnit();
            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                List<BaseUnit> m_list = GameDataManager.Instance.m_cDefenceControl.GetAliveUnitList(BaseCamp.Ally);
                for (int i = 0; i < m_list.Count; i++)
                {
                    gClass.ConditionState CheckCCData = BaseUnit.CreateConditionState(gConstant.ConditionState.Slow, 10f, "111", 100f, 0f, 0f, 1);
                    m_list[i].SetConditionState(CheckCCData);
                }
            }
        }
	}

    //EndGame Animation	
    public void ClearAnimation()
    {
        // Win sequence: the door UI moves, every alive enemy is killed from a copy of the alive
        // list, and EndAnimationPlay starts with the current time as the start of the character's
        // arc.
        float m_fStartTime = Time.time;
        GameDataManager.Instance.m_cInGameUIControl.MoveDoor(true);
        List<BaseUnit> UnitList = new List<BaseUnit>();
        UnitList.AddRange(GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy));
        for (int i = 0; i < UnitList.Count; i++)
        {
            UnitList[i].SetDeathEvent();
        }
        StartCoroutine(EndAnimationPlay(m_MainCharacter, m_fStartTime));
    }

    /// <summary>
    /// Revives one inactive pool unit per filled ally slot at that slot's starting spot, then turns
    /// off their scripts and the character's so that only this coroutine moves them. Each frame the
    /// character follows ArcMove toward the end point while the units walk right. Once the
    /// character is within 1 unit of the end and every unit has reached its mark, the character
    /// acts, the units are parented to it, and it walks right until its local x passes 1000; then
    /// the result form opens.
    /// </summary>
    private IEnumerator EndAnimationPlay(MainCharacterBase m_MainCharacater, float m_fSTartTime)
    {
        Vector3 EndPosition = new Vector3(-95f, 330f, -340f);
        Vector3 StartPosition = m_MainCharacter.transform.localPosition;

        m_MainCharacter.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.WALK);
        List<BaseUnit> MoveUnit = new List<BaseUnit>();

        for (int i = 0; i < OriElementalUnit.Length; i++)
        {
            if (OriElementalUnit[i] != null)
            {
                BaseUnit unit = UsedAllUnit.Find(m => m.GetUnitCode == OriElementalUnit[i].GetUnitCode && m.GetAliveState == false);
                if (unit != null)
                {
                    MoveUnit.Add(unit);
                    InitPosition(unit, BaseCamp.Ally, "Ally");
                    SetEndingUnitPosition(unit, i);
                    unit.SetAlive(true);
                }
            }
        }

        m_MainCharacater.enabled = false;

        m_MainCharacater.m_Animator.GetComponent<Animator>().enabled = true;
        for (int i = 0; i < MoveUnit.Count; i++)
        {
            MoveUnit[i].enabled = false;
        }
        m_MainCharacater.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.WALK);

        while (true)
        {
            bool UnitMoveState = false;
            yield return gConstant.FrameMinmumDelayTimeWait;
            //ArcMove
            ArcMove(m_MainCharacter.transform, StartPosition, EndPosition, m_fSTartTime);
            UnitMoveState = EndAnimationUnitMove(MoveUnit);

            if (Vector3.Distance(EndPosition, m_MainCharacter.transform.localPosition) < 1.0f)
            {
                m_MainCharacater.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.IDLE);
                m_MainCharacter.transform.localPosition = EndPosition;

                if (UnitMoveState == true)
                {
                    break;
                }
            }
        }

        yield return new WaitForSeconds(1.0f);

        m_MainCharacater.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.ACTION);
        
        for (int i = 0; i < MoveUnit.Count; i++)
        {
            MoveUnit[i].GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.BOSSATTACKEND);
            MoveUnit[i].transform.parent = m_MainCharacater.transform;
        }
        
        yield return new WaitForSeconds(1.0f);

        m_MainCharacater.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.WALK);
        
        for (int i = 0; i < MoveUnit.Count; i++)
        {
            if (MoveUnit[i].GetActionState != BaseUnit.ActionState.DEATH && MoveUnit[i].GetActionState != BaseUnit.ActionState.NONE)
            {
                MoveUnit[i].GetAnimationScripts.MecanimOnTrigger(BaseUnit.MecanimState.ALIVE);
            }
        }

        while (true)
        {
            yield return gConstant.FrameMinmumDelayTimeWait;

            m_MainCharacter.transform.Translate(Vector3.right * Time.deltaTime);
            if (m_MainCharacater.transform.localPosition.x > 1000f)
            {
                break;
            }
        }

        GameDataManager.Instance.m_cGameManager.OnNomalResultForm(true);
    }

    /// <summary>
    /// Fixed starting spots per slot, all at x -400; an index above 4 keeps the position
    /// InitPosition gave.
    /// </summary>
    private void SetEndingUnitPosition(BaseUnit unit, int Number)
    {
        if (unit != null)
        {
            switch (Number)
            {
                case 0:
                    unit.transform.localPosition = new Vector3(-400f, m_fHightLandLimit, -200f);
                    break;
                case 1:
                    unit.transform.localPosition = new Vector3(-400f, 345f, -310f);
                    break;
                case 2:
                    unit.transform.localPosition = new Vector3(-400f, 295f, -410f);
                    break;
                case 3:
                    unit.transform.localPosition = new Vector3(-400f, m_fLowLandLimit, -400f);
                    break;
                case 4:
                    unit.transform.localPosition = new Vector3(-400f, 350f, -300f);
                    break;
            }
        }
    }

    /// <summary>
    /// Moves each unit that has not reached its mark right by 0.8 per second and returns true once
    /// all are at their marks; an empty list returns true at once.
    /// </summary>
    private bool EndAnimationUnitMove(List<BaseUnit> UnitList)
    {
        int m_BreakCounter = 0;
        for (int i = 0; i < UnitList.Count; i++)
        {
            if (CheckPositionEnd(i, UnitList[i].transform.localPosition.x))
            {
                UnitList[i].transform.Translate(Vector3.right * Time.deltaTime * 0.8f);
            }
            else
            {
                m_BreakCounter++;
            }
        }

        if (m_BreakCounter >= UnitList.Count)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True while x is still left of the mark for that index; an index above 4 uses mark 0.
    /// </summary>
    private bool CheckPositionEnd(int m_iUnitNumber, float m_fPositionX)
    {
        float m_EndPointX = 0f;
        switch (m_iUnitNumber)
        {
            case 0:
                m_EndPointX = -140f;
                break;
            case 1:
                m_EndPointX = -190f;
                break;
            case 2:
                m_EndPointX = -50f;
                break;
            case 3:
                m_EndPointX = -135f;
                break;
            case 4:
                m_EndPointX = -10f;
                break;
        }

        if (m_fPositionX >= m_EndPointX)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    //Character Down Animation
    public void FailAnimation()
    {
        GameDataManager.Instance.m_cInGameUIControl.MoveDoor(true);
        StartCoroutine(FailEndAnimationPlay());
    }
        
    /// <summary>
    /// Plays the character's death, waits 2 seconds, then opens the infinity fail flow or the
    /// normal loss result.
    /// </summary>
    private IEnumerator FailEndAnimationPlay()
    {
        Animator CharacteraAnimator = GetCharacter.m_Animator.GetComponent<Animator>();
        CharacteraAnimator.enabled = true;
        GetCharacter.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.DIE);

        yield return new WaitForSeconds(2f);

        GetCharacter.m_Animator.enabled = false;
        if (GameDataManager.Instance.m_bInfinityStageState)
        {
            GameDataManager.Instance.m_cGameManager.InfinityFailGame();
        }
        else
        {
            GameDataManager.Instance.m_cGameManager.OnNomalResultForm(false);
        }
    }

    //ArcMove
    protected void ArcMove(Transform Object, Vector3 ArcStartPosition, Vector3 ArcEndPosition, float m_fArcMoveStartTime)
    {
        // Moves along an arc that dips 100 units below the midpoint: the offsets of start and end
        // from that lowered centre are slerped by elapsed seconds, so the move takes one second,
        // and Vector3.Slerp clamps at the end point after that.
        Vector3 center = (ArcStartPosition + ArcEndPosition) * 0.5F;
        center -= new Vector3(0, 100, 0);
        Vector3 riseRelCenter = ArcStartPosition - center;
        Vector3 setRelCenter = ArcEndPosition - center;
        float fracComplete = (Time.time - m_fArcMoveStartTime) * 1f;
        Object.transform.localPosition = Vector3.Slerp(riseRelCenter, setRelCenter, fracComplete);
        Object.transform.localPosition += center;
    }

    /// <summary>
    /// Cycles the wave counter through the table rows 1 to N: with 10 rows, wave 10 gives 10 and
    /// wave 11 gives 1. The table must not be empty.
    /// </summary>
    protected int GetNowStageWave()
    {
        int m_iInfinityStageIndex = GameDataManager.Instance.InfinityStageInfo.Count;
        int m_iNowStageWave = m_iInfinityStageNumber;
        int m_iValue = m_iNowStageWave % m_iInfinityStageIndex;
        if (m_iValue == 0)
        {
            return m_iInfinityStageIndex;
        }
        else
        {
            return m_iValue;
        }
    }

    /// <summary>
    /// Counts completed passes through the table as (wave - 1) / N: with 10 rows, waves 1 to 10
    /// give 0 and wave 11 gives 1.
    /// </summary>
    protected int GetLoopNumber()
    {
        int m_iInfinityStageIndex = GameDataManager.Instance.InfinityStageInfo.Count;
        int m_iNowStageWave = m_iInfinityStageNumber - 1;

        return m_iNowStageWave / m_iInfinityStageIndex;
    }

    public int GetInfinityWave()
    {
        return m_iInfinityStageNumber;
    }

    #region RecoveryItem 

    /// <summary>
    /// Each value switches one GameDataManager flag in SetRecoveryItemState.
    /// </summary>
    public enum RecoveryItem
    { 
        STATE,
        BLOCK,
        ENEMYSTATE,
        CREATE
    }

    /// <summary>
    /// Runs the revive flow for a recovery item. It stops the boss damage timer, kills all alive
    /// enemies, revives the ally tower, refills its HP bar UI, turns on the chosen item for 60
    /// seconds, unpauses and reopens the door. An existing boss returns to the damage saved when it
    /// appeared, and its 1.5x timer restarts with the 60 second wait.
    /// </summary>
    public void UsedRecervery(RecoveryItem UsedItem)
    {
        StopCoroutine("InfiBossDamageUpgrade");

        List<BaseUnit> DeathList = new List<BaseUnit>();
        DeathList.AddRange(GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy));

        GameDataManager.Instance.m_cItemControl.UseLightning();

        for (int i = 0; i < DeathList.Count; i++)
        {
            DeathList[i].SetDeathEvent();
        }

        this.GetAllyBoss.SetAlive(true);

        GameDataManager.Instance.m_cInGameUIControl.SetHpBar(gConstant.Tag.Ally, 1.0f);

        GameDataManager.Instance.m_bInfinityRecoveryState = true;
        StartCoroutine(RecoveryItemDelay(UsedItem));

        PauseDefence(false);

        GameDataManager.Instance.m_cInGameUIControl.MoveDoor(false);

        m_MainCharacter.m_Animator.SetAnimationTrigger(HeroAnimationControll.HeroAction.IDLE);


        if (UsedEnemyBossTower != null)
        {
            UsedEnemyBossTower.m_sDamage = OriBossDamage;
            StartCoroutine("InfiBossDamageUpgrade");
        }

    }

    /// <summary>
    /// Keeps the item flag on for 60 seconds, then switches it off and hides the recovery stone UI.
    /// </summary>
    protected IEnumerator RecoveryItemDelay(RecoveryItem m_UsedItem)
    {
        SetRecoveryItemState(true, m_UsedItem);
        yield return new WaitForSeconds(60f);

        SetRecoveryItemState(false, m_UsedItem);
        GameDataManager.Instance.m_cInGameUIControl.DisableRecoveryStone();
    }

    /// <summary>
    /// ENEMYSTATE is the flag that CreateUnit reads to spawn enemies at half health.
    /// </summary>
    public void SetRecoveryItemState(bool m_State, RecoveryItem UsedItem)
    {
        switch (UsedItem)
        {
            case RecoveryItem.BLOCK:
                GameDataManager.Instance.m_bInfinityRecoveryItemBlock = m_State;
                break;
            case RecoveryItem.CREATE:
                GameDataManager.Instance.m_bInfinityRecoveryItemCreate = m_State;
                break;
            case RecoveryItem.STATE:
                GameDataManager.Instance.m_bInfinityRecoveryItemState = m_State;
                break;
            case RecoveryItem.ENEMYSTATE:
                GameDataManager.Instance.m_bInfinityRecoveryItemEnemyState = m_State;
                break;
        }
    }


    #endregion
}
