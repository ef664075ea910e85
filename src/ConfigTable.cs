/*
 * Holds game settings as text entries in the encrypted table and passes them on to
 * GameDataManager. When the file is missing or empty, WriteDefaultData fills the table with
 * defaults. Load then reads the two encryption switches, copies the listed keys into the
 * GameConfig object, and splits the prohibited-word entry into a list. Values stay text
 * throughout, and turning them into numbers, ranges or flags is left to the code that reads
 * GameConfig.
 */
using UnityEngine;
using gStruct;
using System;
using System.Security;

using Mono.Xml;

public class ConfigTable : BaseTable
{
    public ConfigTable()
    {
        tableName = "TB_GameConfig";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    public override void Load()
    {
        // Every step below reads the table filled here, so base.Load must come first.
        base.Load();

        SetEncryptState();
        SetConfigInfo();
        SetResourcesList();
        SetProhibitWord();
    }

    /// <summary>
    /// This runs only when the file is missing or decrypts to nothing, and only after Load has
    /// cleared the table, so none of these Add calls meets an existing key. Defaults are never
    /// merged into a saved table, so a saved file that lacks a key added here later keeps lacking
    /// it.
    /// </summary>
    public override void WriteDefaultData()
    {
        // Several words can be stored here separated by ";", which SetProhibitWord splits on.
        // Serialize escapes the semicolons, so they survive Save and Load.
        database.Add("ProhibitWord", "FUCK"); 
        //network
        database.Add("EncryptSend", "TRUE");
        // SetEncryptState reads both switches with bool.Parse, so each must hold true or false in
        // any letter case.
        database.Add("EncryptReceive", "TRUE");
        // Counts are kept as decimal text and reach GameConfig unchanged.
        database.Add("TOTAL_PIECE_UNIT_NORMAL", "10"); 
        database.Add("TOTAL_PIECE_UNIT_ADVANCED", "30"); 
        //ForManagePage -> 관리자 페이지 데이터 로드시 파일 대상
        database.Add("MANAGEPAGE_RESOURCE_URL", "http://203.0.113.10:10105/pangtasy/ForManagePage/"); 
        // Stored as text with a decimal point. The entries that follow use comma lists, dash
        // ranges and "min,max" pairs, and nothing in this class parses them.
        database.Add("FIRST_CLEAR_EXP_RATE", "3.0"); 
        //조합횟수
        database.Add("ENCHANT_COMBINE_COUNT", "5,5,10-15,30-35,40-45,20-25,70-100"); 
        //작은 금덩어리
        database.Add("LOW_GOLD_POCKET_DROP_RANGE", "1000,5000");  
        //중간 금덩어리
        database.Add("HIGH_GOLD_POCKET_DROP_RANGE", "3000,10000"); 
        //큰 금덩어리
        database.Add("EXTRA_GOLD_POCKET_DROP_RANGE", "7000,20000"); 
        database.Add("TOTAL_PIECE_ITEM_ANCIENT", "10"); 
        // Download and upload addresses are kept as plain entries and copied into GameConfig
        // unchanged.
        database.Add("CLIENT_RESOURCE_DOWNLOAD_URL", "http://203.0.113.20:8000/ForClient");

        database.Add("MANAGEPAGE_RESOURCE_UPLOAD_FTP_URL", "ftp://203.0.113.20:8001/ForClient");
        // Each game server entry holds host:port text.
        database.Add("SERVER_GAME_1", "203.0.113.10:8001");
        database.Add("SERVER_GAME_2x", "203.0.113.10:8002");
        database.Add("SERVER_GAME_3x", "203.0.113.10:8003");
        // The upload login pair is stored like any other entry in the table file and is copied
        // into GameConfig with the rest.
        database.Add("MANAGEPAGE_RESOURCE_UPLOAD_FTP_ID", "FTP_USER_ID");
        database.Add("MANAGEPAGE_RESOURCE_UPLOAD_FTP_PW", "FTP_PASSWORD");
        //인벤토리 슬롯 정보
        database.Add("DEFAULT_INVENTORYSLOT_COUNT", "20");     //인벤토리 슬롯 생성수
        // The inventory slot entries are related counts: a default slot number, the increase per
        // purchase and a maximum. Nothing here checks that they are consistent.
        database.Add("INCREASE_CASH_INVENTORYSLOT", "10");
        //하트 정보
        database.Add("HEART_REFRESH_TIME", "300");           //하트 갱신 불가 시간 300 : 5분
        // HEART_REFRESH_TIME is in seconds, as its comment shows with 300 for five minutes.
        database.Add("DEFAULT_HEART_COUNT", "5");               //하트 갯수
        //인벤토리 슬롯 MAX 정보
        database.Add("MAX_INVENTORYSLOT_COUNT", "100");        //최대 슬롯 수
        database.Add("MULTISLOT_PRICE", "80");
        //카카오 client ID
        database.Add("KAKAO_CLIENT_ID", "KAKAO_CLIENT_ID_PLACEHOLDER");
        database.Add("KAKAO_SERVER_SECRET", "KAKAO_SERVER_SECRET_PLACEHOLDER");
        database.Add("RESET_ATTENDANCETABLE_PRICE", "10000");
        //2계 하트
        database.Add("DEFAULT_HEART2_COUNT", "3");
        database.Add("HEART2_REFRESH_TIME", "86400");
        //무한던전
        database.Add("INFINITY_PRICE_CASH", "10");
        database.Add("SEND_HEART_TIME", "86400");
        database.Add("INFINITY_UNIT_DISTATNCETIME", "7");
        database.Add("INFINITY_UNIT_COUNT", "1");
        database.Add("REVIVAL_COST", "10");
        database.Add("INFINITY_BOSS_WAITTIME", "10");
        // MAX_UNIT_COUNT and MAX_UNIT_HAVE_COUNT are separate entries with separate cases in
        // SetConfigInfo.
        database.Add("MAX_UNIT_COUNT", "6");
        database.Add("MAX_UNIT_HAVE_COUNT", "50");

        database.Add("INFINITY_GROUP_DISTATNCETIME", "300");

        //중보스 데미지
        database.Add("INFINITY_BOSS_DAMAGE_PERCENT1", "100");
        // Each damage entry is a percentage given as integer text.
        database.Add("INFINITY_BOSS_DAMAGE_PERCENT2", "30");
        //스테이지 보스 데미지
        database.Add("STAGE_BOSS_DAMAGE_PERCENT1", "100");
        database.Add("STAGE_BOSS_DAMAGE_PERCENT2", "30");
        database.Add("INFINITY_UNIT_DISTANCETIME_BOSS", "7");
        database.Add("INFINITY_WAVE_WAIT_TIME", "10");
        //boss attack limit percent ->50%
        database.Add("BOSS_ATTACKLIMIT_PERCENT", "50");
        //min-version, client-version
        database.Add("MIN_VERSION", "1.00");
        // Both version entries are plain text, and nothing here compares them.
        database.Add("CURRENT_VERSION", "1.01");
        database.Add("PENSION_EVENT_EXPIRE_DATE", "2015-12-31 12:00:47.167");

        //event 까치스테이지 on/off check
        database.Add("EVENT_MAGPIE_STAGE", "FALSE");
        // A comma pair. The event switches around it use TRUE or FALSE text.
        database.Add("COMBINE_TRY_BONUS_CHANCE", "3,5");
        database.Add("EVENT_BONUS_COMBINE_CHANCE", "0");
        // 럭키팩키지 이벤트
        database.Add("EVENT_LUCKYPACKAGE_ENABLE", "TRUE");

        // 앱 검색 URL
        database.Add("APP_URL_ANDROID", "https://play.google.com/store/apps/details?id=com.example.game");
        // Store addresses are copied into GameConfig like the other entries.
        database.Add("APP_URL_IOS", "https://itunes.apple.com/app/id000000000?mt=8");

        // 쿠폰 기능
        database.Add("COUPON_VERSION", "1.0.6");
        // A new setting needs a default here and a matching case in SetConfigInfo before it
        // reaches GameConfig.
        database.Add("COUPON_OPEN", "FALSE");

        // Called last so the table is marked dirty only once every default is in. Save is still
        // needed to write them.
        base.WriteDefaultData();
    }

    private void SetProhibitWord()
    {
        // The entry must exist, because GetValue returns null for a missing key.
        string prohibitWordStr = GetValue("ProhibitWord");

        // Empty parts are kept, so "a;;b" adds a, an empty string and b to ProhibitWordList.
        string[] splitWord = prohibitWordStr.Split(new string[] { ";" }, System.StringSplitOptions.None);
        for (int i = 0; i < splitWord.Length; i++)
        {
            GameDataManager.Instance.ProhibitWordList.Add(splitWord[i]);
        }
    }

    void SetEncryptState()
    {
        // bool.Parse throws on any text other than true or false, so both entries must exist and
        // hold one of these.
        GameDataManager.Instance.m_bEncrypt = bool.Parse(GetValue("EncryptSend"));
        GameDataManager.Instance.m_bDescript = bool.Parse(GetValue("EncryptReceive"));

    }

    /// <summary>
    /// Copies by key name, so the Hashtable's order of enumeration does not matter. Keys without a
    /// case, such as ProhibitWord and the two encryption switches, are skipped here.
    /// </summary>
    void SetConfigInfo()
    {
        // Works on a local copy that is written back at the end, so the result reaches
        // GameDataManager whether GameConfig is a struct or a class.
        GameConfig configInfo = GameDataManager.Instance.GameConfig;
        string value = null;

        foreach (string key in database.Keys)
        {
            // Each value is passed on as its stored text, so DEFAULT_HEART_COUNT reaches
            // GameConfig as "5", not as a number.
            value = database[key].ToString();
            switch (key)
            {
                // Each case fills the field with the same name. A key missing from a saved file
                // leaves that field holding whatever GameConfig already had.
                case "TOTAL_PIECE_UNIT_NORMAL":
                    configInfo.TOTAL_PIECE_UNIT_NORMAL = value;
                    break;
                case "TOTAL_PIECE_UNIT_ADVANCED":
                    configInfo.TOTAL_PIECE_UNIT_ADVANCED = value;
                    break;
                case "MANAGEPAGE_RESOURCE_URL":
                    configInfo.MANAGEPAGE_RESOURCE_URL = value;
                    break;
                case "FIRST_CLEAR_EXP_RATE":
                    configInfo.FIRST_CLEAR_EXP_RATE = value;
                    break;
                case "ENCHANT_COMBINE_COUNT":
                    configInfo.ENCHANT_COMBINE_COUNT = value;
                    break;
                case "LOW_GOLD_POCKET_DROP_RANGE":
                    configInfo.LOW_GOLD_POCKET_DROP_RANGE = value;
                    break;
                case "HIGH_GOLD_POCKET_DROP_RANGE":
                    configInfo.HIGH_GOLD_POCKET_DROP_RANGE = value;
                    break;
                case "EXTRA_GOLD_POCKET_DROP_RANGE":
                    configInfo.EXTRA_GOLD_POCKET_DROP_RANGE = value;
                    break;
                case "TOTAL_PIECE_ITEM_ANCIENT":
                    configInfo.TOTAL_PIECE_ITEM_ANCIENT = value;
                    break;
                case "CLIENT_RESOURCE_DOWNLOAD_URL":
                    configInfo.CLIENT_RESOURCE_DOWNLOAD_URL = value;
                    break;
                case "MANAGEPAGE_RESOURCE_UPLOAD_FTP_URL":
                    configInfo.MANAGEPAGE_RESOURCE_UPLOAD_FTP_URL = value;
                    break;
                case "SERVER_GAME_1":
                    configInfo.SERVER_GAME_1= value;
                    break;
                case "SERVER_GAME_2x":
                    configInfo.SERVER_GAME_2x= value;
                    break;
                case "SERVER_GAME_3x":
                    configInfo.SERVER_GAME_3x= value;
                    break;
                case "MANAGEPAGE_RESOURCE_UPLOAD_FTP_ID":
                    configInfo.MANAGEPAGE_RESOURCE_UPLOAD_FTP_ID = value;
                    break;
                case "MANAGEPAGE_RESOURCE_UPLOAD_FTP_PW":
                    configInfo.MANAGEPAGE_RESOURCE_UPLOAD_FTP_PW = value;
                    break;
                case "DEFAULT_INVENTORYSLOT_COUNT":
                    configInfo.DEFAULT_INVENTORYSLOT_COUNT = value;
                    break;
                case "INCREASE_CASH_INVENTORYSLOT":
                    configInfo.INCREASE_CASH_INVENTORYSLOT = value;
                    break;
                case "HEART_REFRESH_TIME":
                    configInfo.HEART_REFRESH_TIME = value;
                    break;
                case "DEFAULT_HEART_COUNT":
                    configInfo.DEFAULT_HEART_COUNT = value;
                    break;
                case "MAX_INVENTORYSLOT_COUNT":
                    configInfo.MAX_INVENTORYSLOT_COUNT = value;
                    break;
                case "MULTISLOT_PRICE":
                    configInfo.MULTISLOT_PRICE = value;
                    break;
                case "KAKAO_CLIENT_ID":
                    configInfo.KAKAO_CLIENT_ID = value;
                    break;
                case "KAKAO_SERVER_SECRET":
                    configInfo.KAKAO_SERVER_SECRET = value;
                    break;
                case "RESET_ATTENDANCETABLE_PRICE":
                    configInfo.RESET_ATTENDANCETABLE_PRICE = value;
                    break;
                case "DEFAULT_HEART2_COUNT":
                    configInfo.DEFAULT_HEART2_COUNT = value;
                    break;
                case "HEART2_REFRESH_TIME":
                    configInfo.HEART2_REFRESH_TIME = value;
                    break;
                case "INFINITY_PRICE_CASH":
                    configInfo.INFINITY_PRICE_CASH = value;
                    break;
                case "SEND_HEART_TIME":
                    configInfo.SEND_HEART_TIME = value;
                    break;
                case "INFINITY_UNIT_DISTATNCETIME":
                    configInfo.INFINITY_UNIT_DISTATNCETIME = value;
                    break;
                case "INFINITY_UNIT_COUNT":
                    configInfo.INFINITY_UNIT_COUNT = value;
                    break;
                case "REVIVAL_COST":
                    configInfo.REVIVAL_COST = value;
                    break;
                case "INFINITY_BOSS_WAITTIME":
                    configInfo.INFINITY_BOSS_WAITTIME = value;
                    break;
                case "MAX_UNIT_COUNT":
                    configInfo.MAX_UNIT_COUNT = value;
                    break;
                // The version strings are copied as text, with no comparison made between them
                // here.
                case "MIN_VERSION":
                    configInfo.MIN_VERSION = value;
                    break;
                case "CURRENT_VERSION":
                    configInfo.CURRENT_VERSION = value;
                    break;
                case "PENSION_EVENT_EXPIRE_DATE":
                    configInfo.PENSION_EVENT_EXPIRE_DATE = value;
                    break;
                case "MAX_UNIT_HAVE_COUNT":
                    configInfo.MAX_UNIT_HAVE_COUNT = value;
                    break;
                case "INFINITY_GROUP_DISTATNCETIME":
                    configInfo.INFINITY_GROUP_DISTATNCETIME = value;
                    break;
                case "INFINITY_BOSS_DAMAGE_PERCENT1":
                    configInfo.INFINITY_BOSS_DAMAGE_PERCENT1 = value;
                    break;
                case "INFINITY_BOSS_DAMAGE_PERCENT2":
                    configInfo.INFINITY_BOSS_DAMAGE_PERCENT2 = value;
                    break;
                case "STAGE_BOSS_DAMAGE_PERCENT1":
                    configInfo.STAGE_BOSS_DAMAGE_PERCENT1 = value;
                    break;
                case "STAGE_BOSS_DAMAGE_PERCENT2":
                    configInfo.STAGE_BOSS_DAMAGE_PERCENT2 = value;
                    break;
                case "INFINITY_UNIT_DISTANCETIME_BOSS":
                    configInfo.INFINITY_UNIT_DISTANCETIME_BOSS = value;
                    break;
                case "INFINITY_WAVE_WAIT_TIME":
                    configInfo.INFINITY_WAVE_WAIT_TIME = value;
                    break;
                case "BOSS_ATTACKLIMIT_PERCENT":
                    configInfo.BOSS_ATTACKLIMIT_PERCENT = value;
                    break;
                case "EVENT_MAGPIE_STAGE":
                    configInfo.EVENT_MAGPIE_STAGE = value;
                    break;
                case "COMBINE_TRY_BONUS_CHANCE":
                    configInfo.COMBINE_TRY_BONUS_CHANCE = value;
                    break;
                case "EVENT_BONUS_COMBINE_CHANCE":
                    configInfo.EVENT_BONUS_COMBINE_CHANCE = value;
                    break;
                case "EVENT_LUCKYPACKAGE_ENABLE":
                    configInfo.EVENT_LUCKYPACKAGE_ENABLE = value;
                    break;
                case "APP_URL_ANDROID":
                    configInfo.APP_URL_ANDROID = value;
                    break;
                case "APP_URL_IOS":
                    configInfo.APP_URL_IOS = value;
                    break;

                //쿠폰 기능
                case "COUPON_VERSION":
                    // Coupon settings follow the same pattern as every other key.
                    configInfo.COUPON_VERSION = value;
                    break;
                case "COUPON_OPEN":
                    configInfo.COUPON_OPEN = value;
                    break;
            }
        }

        // This write-back keeps the changes even if GameConfig is a value type, where edits to the
        // local copy would otherwise be lost.
        GameDataManager.Instance.GameConfig = configInfo;
    }

    void SetResourcesList()
    {
        
    }
}
