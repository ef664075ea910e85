/*
 * Holds the game's shared runtime state in one lazily created object: server data tables, user and
 * inventory lists, stage and tutorial flags, and references to scene controllers. Callers reach
 * everything through Instance, which builds the object on first access. ClearInstance drops it, so
 * the next access starts again from the field defaults. Controller fields stay null until
 * something assigns them; for example, LanguageManager.Awake stores itself in m_LanguageControl.
 * VIP level is the only private data, and it changes only through its three methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDataManager
{
    /// <summary>
    /// Backing store for Instance; it is null until the first access and becomes null again after
    /// ClearInstance.
    /// </summary>
    private static GameDataManager _instance = null;
    public string puchares_CashID = string.Empty;    
    /// <summary>
    /// Reads and writes m_sGameID, so the property and the public field always hold the same value.
    /// </summary>
    public string GameID { get { return m_sGameID; } set { m_sGameID = value; } }

    public string m_sGCMID = string.Empty,
                    m_sDeviceIMEI = string.Empty,
                    m_MacAddress = string.Empty;

    public string m_sServerTime;
    public int m_iTimeDefference = 0;

    /// <summary>
    /// The four "first" flags start true, while the flags below start false; a fresh object built
    /// after ClearInstance returns to these starting values.
    /// </summary>
    public bool m_bFirstTowerBuyUpgrade = true;
    public bool m_bFirstEnterUnit = true;
    public bool m_bFirstOpenStage = true;
    public bool m_bFirstCheckSpecial = true;

    public bool m_bMoveCharacter = false;

    public bool m_bStartedGame = false;
    public bool m_bOpenInventory = false;
    public bool m_bOpenHeartShop = false;
    public bool m_bFirstConnect = false;

    public bool m_bFormAniState = false;

    public bool m_bInfinityOepn = false;
    public bool m_bFirstBilling = false;
    public bool m_bFirstNormalBox = false;
    public bool m_bFirstPremiumBox = false;

    public bool m_bFinishEliteUnit = false;

    public bool m_bEncrypt = false;
    public bool m_bDescript = false;

    public bool m_bMultiFlug = false;
    public bool m_bMultiGameStart = false;

    public bool m_bStageClear = false;

    public bool m_bTryLastStage = false;

    public int m_iLastStageNumber = 0;

    public int PensionRemained = 0;
    public bool FinishPension = false;

    public string m_sGameID;

    public bool bInvenOverflow = false;

    public gStruct.GameConfig GameConfig = new gStruct.GameConfig();

    public List<gStruct.InviteRewardTable> InviteRewardTableList = new List<gStruct.InviteRewardTable>();

    public List<string> ProhibitWordList = new List<string>();

    public gStruct.MainCharacterInfo EquipCharacter = new gStruct.MainCharacterInfo();

    public List<gStruct.EventState> EventStateList = new List<gStruct.EventState>();

    public List<gStruct.ResourceInfo> ResourceInfoList = new List<gStruct.ResourceInfo>();

    public gStruct.UserInfo UserInfo = new gStruct.UserInfo();

    public List<gStruct.AccountLevelTable> AccountLevelTableList = new List<gStruct.AccountLevelTable>();

    public List<gStruct.MainCharacterInfo> CharacterList = new List<gStruct.MainCharacterInfo>();
    public List<gStruct.CharacterShopInfo> CharacterShopInfoList = new List<gStruct.CharacterShopInfo>();

    public List<gStruct.CharacterLevelTable> CharacterLevelTable = new List<gStruct.CharacterLevelTable>();

    public List<gStruct.HaveUnitInfo> HaveUnitInfoList = new List<gStruct.HaveUnitInfo>();

    public List<gStruct.UnitInfo> UseReadyUnitList = new List<gStruct.UnitInfo>();
    public gStruct.UnitInfo UseSpecialUnitInfo = new gStruct.UnitInfo();
    public List<gStruct.UnitInfo> UseFriendUnitList = new List<gStruct.UnitInfo>();

    public List<gStruct.UnitCollection> UnitCollectionList = new List<gStruct.UnitCollection>();

    /// <summary>
    /// A new array of a reference type starts with every slot null, so each of the six slots needs
    /// its own list assigned before Add or Count is used on it.
    /// </summary>
    public List<gStruct.BaseUnitInfo>[] BaseUnitInfoList = new List<gStruct.BaseUnitInfo>[6];

    public List<gStruct.UnitLevelTable> UnitLevelTableList = new List<gStruct.UnitLevelTable>();
    public List<gStruct.UnitLevelFomula> UnitLevelFomulaList = new List<gStruct.UnitLevelFomula>();

    public List<gStruct.BaseOption> BaseOptionList = new List<gStruct.BaseOption>();

    public List<gStruct.GradeTable> GradeTableList = new List<gStruct.GradeTable>();

    public List<gStruct.SlotInfo> SlotInfoList = new List<gStruct.SlotInfo>();

    /// <summary>
    /// Also six slots that start null, like BaseUnitInfoList, and each needs a list assigned before
    /// use.
    /// </summary>
    public List<gStruct.SlotLevelTable>[] SlotLevelTableList = new List<gStruct.SlotLevelTable>[6];

    public gStruct.StageInfo OpenStageInfo = new gStruct.StageInfo();
    public List<gStruct.UnitInfo> StageEnemyInfos = new List<gStruct.UnitInfo>();

    //디펜스 스테이지

    public List<gStruct.StageViewInfo> StageViewInfo = new List<gStruct.StageViewInfo>();

    //디펜스 스테이지, 몹 생성 정보
    public List<gStruct.StageEnemyCreateTimeInfo> StageEnemyCreateTimeInfo = new List<gStruct.StageEnemyCreateTimeInfo>();

    //무한 타워 
    public List<gStruct.InfinityStageInfo> InfinityStageInfo = new List<gStruct.InfinityStageInfo>();
    public bool m_bInfinityStageState = false;
    public bool m_bInfinityRecoveryState = false;
	/// <summary>
	/// Starts at 1, unlike the neighbouring counters, which start at 0.
	/// </summary>
	public int IncreaseLevel= 1;

	public bool  m_bInfinityRecoveryItemCreate= false;
	public bool	 m_bInfinityRecoveryItemState = false;
	public bool  m_bInfinityRecoveryItemBlock = false;
	public bool  m_bInfinityRecoveryItemClear= false;
	public bool  m_bInfinityRecoveryItemEnemyState = false;

    //이벤트 스테이지
    public bool m_bEventStageState = false;
    public int EVENT_MAGPIE_COUNT = 0;
    public bool RadiFlag = false;
    public gStruct.EventStageInfo EventStageInfo = new gStruct.EventStageInfo();

    public List<gStruct.BaseItemInfo> BaseItemInfoList = new List<gStruct.BaseItemInfo>();

    public List<gStruct.ItemInfo> IngameItemInfoList = new List<gStruct.ItemInfo>();
    public List<gStruct.ItemInfo> BuffItemInfoList = new List<gStruct.ItemInfo>();

    public List<gStruct.ItemInfo> BoxItemInfoList = new List<gStruct.ItemInfo>();
    public List<gStruct.ItemInfo> GoldItemInfoList = new List<gStruct.ItemInfo>();
    public List<gStruct.ItemInfo> HeartItemInfoList = new List<gStruct.ItemInfo>();
    public List<gStruct.ItemInfo> BoxListInfoList = new List<gStruct.ItemInfo>();

    public List<gStruct.InventoryInfo> InventoryInfoList = new List<gStruct.InventoryInfo>();

    public List<gStruct.CashProductInfo> CashProductInfoList = new List<gStruct.CashProductInfo>();

    public List<gStruct.CashProductInfo> SpecialCashProductInfoList = new List<gStruct.CashProductInfo>();

    public List<gStruct.TowerLevelTable> TowerLevelTableList = new List<gStruct.TowerLevelTable>();

    public List<gStruct.Message> MessageList = new List<gStruct.Message>();

    public gStruct.Attendance AttendanceInfo = new gStruct.Attendance();

    public List<gStruct.CommonNotice> CommonNoticeList = new List<gStruct.CommonNotice>();

    public List<gStruct.QuestState> QuestStateList = new List<gStruct.QuestState>();

    /// <summary>
    /// Adds one to the private VIPLevel with no upper limit, so repeated calls starting from 0 give
    /// 1, 2, 3 and so on.
    /// </summary>
    public void VIPLevelUp()
    {
        VIPLevel++;
    }

    /// <summary>
    /// Replaces the level outright, discarding any earlier VIPLevelUp increments.
    /// </summary>
    public void SetVIPLevel(int Level)
    {
        VIPLevel = Level;
    }

    public int GetVIPLevel()
    {
        return VIPLevel;
    }

    /// <summary>
    /// Controller references start null. LanguageManager.Awake fills m_LanguageControl, so readers
    /// see null there until that component has woken.
    /// </summary>
    public GameManager m_cGameManager = null;
    public GameManager.Elemental RemoveBlock;
    public DefenceGameControl m_cDefenceControl = null;
    public UnitEffectControl m_cUnitEffectControl = null;
    public InGameUIControl m_cInGameUIControl = null;
	public PuzzleGameControl m_cPuzzleGameControl = null;
	public ItemControl m_cItemControl = null;
    
	public BaseSceneControl m_cNowOpenSceneControl;
	public EffectControl m_cEffectControl = null;
	public SoundControl m_cSoundControl = null;
	public LanguageManager m_LanguageControl = null;
	
	public SDKManager m_SDKControl = null;

    public Loading.LoadScene ChangeSceneName = Loading.LoadScene.NONE;

    //튜토리얼
    public bool m_bTutorialState;
    public bool m_bShowStageCartoon;
    public int m_iShowTutorial;
    
    public string StageItemBuyInfo = string.Empty;
    public string StageItemUseInfo = string.Empty;

    /// <summary>
    /// Kept private so it changes only through VIPLevelUp and SetVIPLevel and is read only through
    /// GetVIPLevel.
    /// </summary>
    private int VIPLevel = 0;

	public float m_fAutoCrushSpeed = 3f;
	public float m_fAutoGameSpeed = 1f;

	/// <summary>
	/// These fields have no initializer, so both bundles stay null until something assigns them.
	/// </summary>
	public AssetBundle UnitAssetBundle;
	public AssetBundle UIAssetBundle;

    /// <summary>
    /// Creates the object on the first get and returns that same object afterwards. After
    /// ClearInstance, the next get builds a new object, while references kept from before still
    /// point at the old state.
    /// </summary>
    public static GameDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameDataManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Only nulls the static reference; the old object's lists and controller references stay
    /// reachable through any variable that still holds it.
    /// </summary>
    public static void ClearInstance()
    {
        _instance = null;
    }
}
