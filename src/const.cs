/*
 * Holds shared constants, chiefly separator strings and table names. Its static helpers build
 * table file paths, split and join delimited strings, rank a value inside a range and count
 * calendar days between two times.
 */
using UnityEngine;

//각종 상수들.
public class TwConst{
	

	//결제시 시험용으로 사용할것. (백서버에서 처리한다.)
	public const bool PAY_TEST_KEY = false;

	//대기시간
	public const float WAIT_TIME = 0.1f;
	//무한도전 오픈 레벨.
	public const int INFINITY_OPEN_LEVEL = 10;
	//개막토스트!
	public const float BLOCK_GIFT_WAIT_TIME = 10f;

	//특별할인 한번 시간이 지나면 한번 나옴.
	public const float SPECIAL_APPEAR_INTERVAL = 6f;

	//온세일이 오픈하는 스테이지 번호
	public const int OPEN_ONSALE_STAGE = 5;
	//xml 경로
	public const string XML_DIR = "Xml/";
	
	//구분점.
	public const string STR_SPIT_PARAM = ";";
	public const string STR_SPIT_KV = ":";
	public const string STR_SPIT_KVPAIR = ",";
	public const string STR_SPIT_PLUS = "+";
	public const string STR_SPIT_LINE = "_";
	public const string STR_SPIT_MULTI = "x";
	
	/// <테이블>///
	//정의하는 Table들
	
	//게임 설정 테이블
	public const string TB_GIFT_CONFIG = "TB_StageGiftConfig";
	public const string TB_NAME_CONFIG = "TB_NameConfig";
	public const string TB_GAME_CONFIG = "TB_GameConfig";
	
	//유저데이터 
	public const string TB_UNIT_INFO = "TB_UnitInfo";
	public const string TB_TOWER_INFO = "TB_TowerInfo";
	public const string TB_SLOT_INFO = "TB_SlotInfo";
	public const string TB_INVENTORY = "TB_Inventory";
	public const string TB_CHARACTER = "TB_Character";
	public const string TB_SHOP_INFO = "TB_ShopInfo";
	public const string TB_STAGE_INFO = "TB_StageInfo";
	public const string TB_ATTENDANCE = "TB_Attendance";
	public const string TB_USER_INFO = "TB_UserInfo";
	public const string TB_NOTICE = "TB_Notice";
	public const string TB_QUEST_PROGRESS = "TB_QuestProgress";
	public const string TB_INFINITY_RECORD = "TB_InfinityRecord";
	
	//유닛 정보
	public const string TB_UNIT_ENCHANT = "TB_UnitEnchant";
	public const string TB_UNIT_OPTION = "TB_UnitOption"; 
	public const string TB_UNIT_COLLECT = "TB_UnitCollect";
	public const string TB_BASE_UNIT = "TB_BaseUnit";
	public const string TB_UNIT_LEVEL = "TB_UnitLevelTable";
	public const string TB_UNIT_FOMULA = "TB_UnitFomula";
	public const string TB_MAT_DEFAULT = "TB_UnitMaterialDefault";
	public const string TB_MAT_SLOT ="TB_UnitMaterialSlot";
	public const string TB_MAT_SPECIAL = "TB_UnitMaterialSpecial";
	//기타 핵심 정보
	public const string TB_TOWER_LEVEL = "TB_TowerLevelTable";
	public const string TB_SLOT_LEVEL = "TB_SlotEnchantTable";
	public const string TB_ACCOUNT_LEVEL = "TB_AccountLevelTable";
	//기타 유닛 정보
	public const string TB_BASE_ITEM = "TB_BaseItem";
	public const string TB_BASE_CHAR = "TB_BaseCharacter";
	public const string TB_CHAR_LEVEL = "TB_CharacterLevelTable";
	public const string TB_SHOP_ITEM = "TB_SellProduct";
	public const string TB_CASH_PRODUCT = "TB_CashProduct";
	public const string TB_CASH_SPECIAL = "TB_CashSpecial";
	
	//기준 정보로 사용되는 테이블
	public const string TB_BASE_OPTION = "TB_BaseOption";
	public const string TB_GRADE = "TB_GradeTable";
	
	//스테이지 아이템 관련.
	public const string TB_STAGE_VIEW = "TB_StageView";
	public const string TB_STAGE = "TB_Stage";
	public const string TB_STAGE_REWARD = "TB_StageReward";
	public const string TB_CM_STAGE_REWARD = "TB_CommonStageReward";
	
	
	//출석 리스트 
	public const string TB_BASE_ATTENDANCE = "TB_BaseAttendanceTable";
	//중지된 공지사항 리스트
	public const string TB_COMMON_NOTICE = "TB_CommonNotice";
	//박스 
	public const string TB_BOX = "TB_Box";
	//퀘스트
	public const string TB_QUEST = "TB_Quest";
	//무한도전
	public const string TB_BASE_INFINITY = "TB_Infinity";
	public const string TB_INFINITY_REWARD = "TB_InfinityReward";
	public const string TB_STAGE_GIFT = "TB_StageGift";
	
}

public class TwFunc {
	
	//xml경로를 얻어냄.
	public static string GetTablePath(string fileName) {
		
		string path = null;
		
		//iOS일 경우
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Strips the last five characters of the data path, then cuts at the last slash, so
			// Table is placed one folder above the trimmed path.
			path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path =  path.Substring(0, path.LastIndexOf('/')) + "/Table";

		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			path = Application.persistentDataPath + "/Table";
		}
		else {
			path = Application.dataPath + "/Table";
		}

		// The folder is created if it is missing, so callers get a path whose directory exists
		// even if the file does not.
		if(!System.IO.Directory.Exists(path)) {
			System.IO.Directory.CreateDirectory(path);
		}
		
		return path + "/" + fileName;
	}
	
	//문자열을 ;,: 에 따라서 구분지은 문자열을 배열로 리턴.
	public static string[] GetKVFromText(string text, string splitStr) {
		if(text == null)
		{
			return null;
		}
		
		// StringSplitOptions.None keeps empty pieces, so "a;;b" split on ";" gives three entries.
		// Null input returns null instead of throwing.
		return text.Split(new string[]{splitStr}, System.StringSplitOptions.None);
	}
	
	//배열의 문자열을 결합함.
	public static string GetStrFromArray(string[] pars, string splitStr = ",") {
		// Starting from null lets the first item skip the separator, so {"a","b"} gives "a,b". An
		// empty array returns null rather than an empty string.
		string writeStr = null;
		
		for(int i=0; i<pars.Length; i++) {
			if(writeStr != null) {
				writeStr += splitStr;
			}
			writeStr += pars[i];
		}
		
		return writeStr;
	}
	
	//특정 문자열일 경우, null을 리턴.
	public static string IsNullStr(string str) {
		// The comparison ignores case, so null, Null and NULL all become a real null.
		if(str.ToUpper() == "NULL") {
			return null;
		}
		return str;
	}
	
	//min,max,value,값에 해당하는 결과값을 리턴 (0,1, 2) 트리플 기준
	public static int CheckRank(int min, int max, int value) {
		
		// A zero-width range returns the middle rank 1 and avoids division by zero.
		if(max - min == 0) {
			return 1;
		}
		
		// Integer percentage of the way from min to max. With min 0, max 10 and value 7 it gives
		// 70, which falls in the 60 to 79 band and returns 1.
		int result = ((value - min) * 100) / (max - min);
		
		if(result < 60) {
			return 0;
		} else if(result < 80) {
			return 1;
		} else {
			// A range of width one never reaches rank 2. With min 4, max 5 and value 5 it gives
			// 100 but still returns 1.
			if(max-min == 1 || max==min) {
				return 1;
			}else{
				return 2;
			}
		}
	}
	
	//날짜 차이를 구함. 물리적인 날짜 변경이 기준이 됨.
	public static int CheckDateDistance(System.DateTime after, System.DateTime before)
	{		
		if(after.CompareTo(before) == 0)
		{
			return 0;	
		}
		else
		{
			System.TimeSpan time = after - before;
			// Floor keeps only whole 24-hour spans, so 1.9 days counts as 1 before the clock-time
			// check.
			int date = (int)System.Math.Floor(time.TotalDays);				
			
			// Only the time of day is compared, on a fixed date. If before's clock time is later,
			// one more calendar day has been crossed, so 23:00 followed by 01:00 the next day
			// gives 0 full days plus 1.
			System.DateTime afterTime = new System.DateTime(2000,1,1,after.Hour,after.Minute, after.Second);
			System.DateTime beforeTime = new System.DateTime(2000,1,1,before.Hour,before.Minute, before.Second);
			
			//before가 after보다 시간이 나중에 있다면 1을 추가한다.
			if(beforeTime > afterTime)
			{
				date = date + 1;
			}
			
			return date;
		}
	}
}
