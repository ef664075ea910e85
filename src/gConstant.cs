/*
 * Holds the game's shared constants: frame-timing values, tag strings, build-target settings,
 * enums used across gameplay and the storefront layer, and the relative route strings for server
 * calls. Everything is static or const, so it is read without creating an instance. The route
 * strings are grouped by their first path segment, and each one begins with a slash, so it reads
 * as a path to be appended to a base address. LocalUrl is the only member that code can reassign.
 */
using UnityEngine;

public class gConstant
{
    public const float FrameMinimumDelayTime = 0.01f;
    /// <summary>
    /// Built once with the same 0.01 second delay as FrameMinimumDelayTime, so coroutines can yield
    /// this one instance each frame instead of allocating a new wait object. The literal is
    /// repeated here, so changing one value without the other makes the two disagree.
    /// </summary>
    public static WaitForSeconds FrameMinmumDelayTimeWait = new WaitForSeconds(0.01f);

    public const float ConvertWorldToLocalMagnification = 640f;

    /// <summary>
    /// These strings equal the names of the Tag enum members, so Tag.Ally.ToString() gives "Ally"
    /// and matches Tag_Ally.
    /// </summary>
    public const string Tag_Ally = "Ally";
    public const string Tag_Enemy = "Enemy";

    /// <summary>
    /// As const values, these are copied into any assembly that reads them at compile time.
    /// Switching the target platform means editing this line and rebuilding.
    /// </summary>
    public const DeviceOsType OsType = DeviceOsType.ANDROID;
    /// <summary>
    /// ANDROID_THREEPAY sits at position 8 in SDKPlatform, so its underlying value is 8.
    /// </summary>
    public const SDKPlatform UseSDK = SDKPlatform.ANDROID_THREEPAY;
    public const bool EditorMode = false;

    public enum ConditionState
    {
        Bleeding,
        Slow,
        Sturn,
        Freezing,
        Flame,
        Poison
    }

    // 유닛 장착 마크 (m_iEquipMark 10 = 슬롯에 속하지 않은 유닛, m_sMark 문자열과 비교)
    public enum Mark
    {
        /// <summary>
        /// The later members count on from NONE, so Special is 11 and M_BOSS is 12.
        /// </summary>
        NONE = 10,
        Special,
        M_BOSS
    }

    // 튜토리얼 번호 ("Tuto_n/" 기록)
    public static class TutorialState
    {
        public const int Form_OpenBox = 7;
        public const int Form_PakageEliteUnit = 8;
        /// <summary>
        /// The four CLOSE_BATTLEANGEL steps are consecutive, 10 to 13, and CLOSE_TOWERANGEL follows
        /// at 14. No member of this class uses 9.
        /// </summary>
        public const int CLOSE_BATTLEANGEL1 = 10;
        public const int CLOSE_BATTLEANGEL2 = 11;
        public const int CLOSE_BATTLEANGEL3 = 12;
        public const int CLOSE_BATTLEANGEL4 = 13;
        public const int CLOSE_TOWERANGEL = 14;
    }

    public static class TutorialStep
    {
        /// <summary>
        /// This class is separate from TutorialState, so its value of 9 does not clash with any
        /// state number.
        /// </summary>
        public const int Unit_DisCheck = 9;
    }

    /// <summary>
    /// The members take the values 0 to 4 in the order listed, starting with ATTACK_POWER at 0.
    /// </summary>
    public enum EnchatType
    {
        ATTACK_POWER,
        DEFENCE_POWER,
        HEALTH_POINT,
        MOVE_SPEED,
        ATTACK_SPEED
    }

    public enum UMEventType
    {
        /// <summary>
        /// NONE is 0, the default value of an unset UMEventType field.
        /// </summary>
        NONE,
        CLICK_BUY,
        BUY_CANCEL,
        PAY_CANCEL,
        BUY_SUCCESS,
        USE_PROP,
        CLEAR_LEVEL,
        INFINITY_WAVE
    }

    public enum DeviceOsType
    {
        ANDROID,
        IOS
    }

    public enum SDKPlatform
    {
        /// <summary>
        /// Members are numbered by position, from 0 here to 13 at IOS_PP. Inserting a member
        /// anywhere but the end would shift the number of every member after it.
        /// </summary>
        ANDROID_KAKAO,
        ANDROID_CHINAMOBILE,
        IOS_KAKAO,
        IOS_CHINAMOBILE,
        ANDROID_NONSDK,
        ANDROID_UNICOM,
        ANDROID_CHINATELECOM,
        ANDROID_BAIDU,
        ANDROID_THREEPAY,
        IOS_KY,
        IOS_XY,
        IOS_TBGAME,
        IOS_ND,
        IOS_PP
    }

    public enum Tag
    {
        Enemy,
        Ally
    }

    /// <summary>
    /// Starts as an empty string. Unlike the const routes, it is a mutable static field and can be
    /// assigned at run time.
    /// </summary>
    public static string LocalUrl = string.Empty;

    //
    // 서버 주소 읽어오는 위치
    //

    public const string GetServerURL = "http://203.0.113.10:8011/fangtasy_chinaMobile_android.txt";

    //
    // Login Server Methods
    //

    public const string GetConfig = "/Login/GetConfig";

    public const string LoginConfirm = "/Login/LoginConfirm";

    public const string SetNickName = "/Login/SetNickName";

    public const string SetUserInfo = "/Login/SetUserInfo";

    public const string CheckHeart = "/Login/CheckHeart";
    public const string CheckHeart2 = "/Login/CheckHeart2";

    public const string GetUserInfo = "/Login/GetUserInfo";

    public const string ResetAttendanceTable = "/Login/ResetAttendanceTable";

    public const string UpdateFriendList = "/Login/UpdateFriendList";

    public const string GetInviteRewardTable = "/Login/GetInviteRewardTable";

    public const string Invite = "/Login/Invite";

    public const string GetInfinityRanking = "/Login/GetInfinityRanking";

	public const string GetStageInfo = "/Login/GetStageInfo";
	
    public const string Secede = "/Login/Secede";

    public const string GetEncryptState = "/Login/GetEncryptState";

    public const string GetAccountLevelTable = "/Login/GetAccountLevelTable";

    public const string ChangePassword = "/Login/ChangePassword";

    //
    // Character Server Methods
    //

    public const string GetCharacterShopList = "/Character/GetCharacterShopList";

    public const string BuyCharacter = "/Character/BuyCharacter";

    public const string UpgradeCharacter = "/Character/UpgradeCharacter";

    public const string EquipCharacter = "/Character/EquipCharacter";

    //
    // Unit Server Methods
    //

    public const string GetUnitList = "/Unit/GetUnitList";

    public const string SetSlot = "/Unit/SetSlot";

    public const string GetSlotLevelTable = "/Unit/GetSlotLevelTable";

    public const string UseElixir = "/Unit/UseElixir";

    /// <summary>
    /// The path uses a lowercase "absorb", unlike the member name, so searching for the route text
    /// by the member name will not find it.
    /// </summary>
    public const string UnitAbsorb = "/Unit/Unitabsorb";

    public const string UnitDismantle = "/Unit/UnitDismantle";

    public const string SlotEnchant = "/Unit/SlotEnchant";

    public const string OpenSpecialSlot = "/Unit/OpenSpecialSlot";

    public const string GetGradeTable = "/Unit/GetGradeTable";

    public const string GetOptionTable = "/Unit/GetOptionTable";

    public const string UnitCombine = "/Unit/UnitCombine";

    public const string UnitEvolution = "/Unit/UnitEvolution";

    //
    // Shop Server Methods
    //

    public const string GetShopList = "/Shop/GetShopList";

    public const string BuyItem = "/Shop/BuyItem";

    //
    // Play Server Methods
    //

    public const string GetMyStageInfo = "/Play/GetMyStageInfo";

    public const string StartPlayStage = "/Play/StartPlayStage";

    public const string EndPlayStage = "/Play/EndPlayStage";

    /// <summary>
    /// The member name ends in "Stage", but the path does not. Its matching end route is
    /// EndPlayInfinity.
    /// </summary>
    public const string StartPlayInfinityStage = "/Play/StartPlayInfinity";

    public const string EndPlayInfinity = "/Play/EndPlayInfinity";

		public const string FinishTutorial = "/Play/FinishTutorial";
	
    public const string StartEventStage = "/Play/StartEventStage";
	
    public const string EndEventStage = "/Play/EndEventStage";

    //
    // Tower Server Methods
    //

    public const string GetTowerLevelTable = "/Tower/GetTowerLevelTable";

    public const string UpgradeTower = "/Tower/UpgradeTower";

    //
    // Inventory Server Methods
    //

    public const string GetAllItemInfo = "/Inventory/GetAllItemInfo";

    public const string SellItem = "/Inventory/SellItem";

    public const string UseItem = "/Inventory/UseItem";

    public const string OpenInventory = "/Inventory/OpenInventory";

    public const string SellUselessItemAll = "/Inventory/SellUselessItemAll";

    //
    // Message Server Methods
    //

    public const string GetMessages = "/Message/GetMessages";

    public const string ReceiveMessage = "/Message/ReceiveMessage";

    public const string DeleteMessage = "/Message/DeleteMessage";

    public const string GetCommonNotice = "/Message/GetCommonNotice";

    public const string SendUserReport = "/Message/SendUserReport";

    public const string GetFriendList = "/Message/GetFriendList";

    public const string SendHeart = "/Message/SendHeart";

    public const string SetComment = "/Message/SetComment";

    public const string DeleteMessageAll = "/Message/DeleteMessageAll";

    public const string ReceiveMessageAll = "/Message/ReceiveMessageAll";

    public const string GetQuestState = "/Message/GetQuestState";

	/// <summary>
	/// Although it is listed with the message routes, this path is under /Shop. UseCoupon below
	/// uses /Event.
	/// </summary>
	public const string BuyCashSuccess = "/Shop/BuyCashSuccess";
	
    public const string UseCoupon = "/Event/UseCoupon";

	/// <summary>
	/// As a const false, any code branching on this flag is fixed at compile time to the
	/// non-printing path.
	/// </summary>
	public const bool UnitDamagePrint = false;

    public const string UserID = "12345";
}
