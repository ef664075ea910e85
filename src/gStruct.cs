using System;
using System.Collections.Generic;
using UnityEngine;

namespace gStruct {

	public struct SingleItem
	{
		public string sItemCode;	// 아이템 코드
		public int  iItemCount;		// 아이템 갯수

		/// <summary>
		/// C# requires a struct constructor to assign every field before it returns. Adding a field
		/// to SingleItem therefore means adding an assignment here as well.
		/// </summary>
		public SingleItem(string code, int count)
		{
			sItemCode = code;
			iItemCount = count;
		}
	};

	public struct AccountLevelTable
	{
		public int	iAccountLevel;		// 레벨
		public int	iExpForNextLevel;	// 다음 레벨 업까지 필요한 골드
	};

	// 출석 관련
	public struct Attendance
	{
		public bool	ResetAttandance;	// 출석부 초기화 여부
		public bool	NewAttendance;		// 오늘 출석 여부

		public int	RemainDay;			// 출석부 초기화 까지 남은 날짜
		public int	AttendanceCount;	// 이번달 출석일 수

		/// <summary>
		/// Attendance is a struct, so copying it copies this list reference rather than the list.
		/// Both copies then see the same rows, and a default Attendance has a null list, so check
		/// it before iterating.
		/// </summary>
		public List<UserAttendanceTable> UserAttendanceTable;	// 유저 출석 정보
	};

	// 기본유닛정보
	public struct BaseItemInfo
	{
		public string sItemCode;		// 아이템 코드
		public string sItemName;		// 아이템 이름
		public string sItemType;		// 아이템 타입
		public string sDescription;		// 아이템 설명
		public string sEtc;
		public string sEtc2;
		public string sMoneyType;
		public string sVersion;			// 버젼
		public int itemPrice;
	};

	// 기본옵션
	public struct BaseOption
	{
		public string	sOptionCode;	// 옵션코드
		public string	sOptionDesc;	// 옵션툴팁
	}

	// 기본유닛정보
	public struct BaseUnitInfo
	{
		public bool		bBoss;				// 유닛 : false / 보스형 : true
		public bool		bUse;				// 사용여부
		public int		iAttackPower;		// 공격력
		public int		iAttackRange;		// 공격범위
		public int		iAttackSpeed;		// 공격속도
		public int		iCreatePoint;
		public int		iDefencePower;		// 방어력
		public int		iHealthPoint;		// 체력
		public int		iMaxLevel;			// 최대연성레벨
		public int		iMaxMaterial;		// 최대 소재 유닛 수
		public int		iMoveSpeed;			// 이동속도
		public int		iSlotPoint;
		/// <summary>
		/// sGrade is an int despite the s prefix. Grade lookups against GradeTable.iGrade and
		/// UnitLevelTable.iGrade compare integers.
		/// </summary>
		public int		sGrade;				// 유닛 등급
		
		public string	sDescription;		// 유닛 설명
		public string	sImageURL;			// 유닛 이미지의 URL
		public string	sSlotTypeString;	// 슬롯 타입
		public string	sUnitName;			// 유닛 이름
		public string	sUnitNo;			// 유닛 번호
		public string	sVersion;			// 유닛 버젼
		public string	sGroup;				// 슬롯 타입
		public string	sDescription2;		// 명성
		public string	sUnitOption;		// 유닛 옵션
		public string	sUnitValue;			// 유닛 옵션 값
	}

	// 캐시 상품 정보
	public struct CashProductInfo
	{
		public int		ID;
		public string 	sCashID;				// 캐쉬 ID
		public string	sDisplayName;			// 상품명
		public string	sInAppID_IOS;			// 인앱 상품 ID (IOS 캐쉬 결제용)
		public string	sInAppID_GooglePlay;	// 인앱 상품 ID (안드로이드 인터넷 연결 캐쉬결재용)
		public string	sInAppID_ChinaMobile;	// 인앱 상품 ID (중국 모바일 결제용)
		public string	sInAppID_Unicom;		// 인앱 상품 ID (중국 유니컴 결제용)
		public string	sInAppID_ChinaTelecom;	// 인앱 상품 ID (중국 텔레콤 결제용)
		public string	sInAppID_Baidu;			// 인앱 상품 ID (중국 바이두앱스토어 수퍼스타 결제용)
		public string	sInAppID_Offline;		// 인앱 상품 ID (중국 오프라인 결제용)
		public int 		iCashAmount;			// 획득 캐쉬
		/// <summary>
		/// The price is a float despite the i prefix, so it can hold fractional currency amounts.
		/// </summary>
		public float	iCashPrice;				// 가격
	}

	// 캐릭터별 레벨 테이블
	public struct CharacterLevelTable
	{
		public string	sCharacterNo;			// 캐릭터 번호
		public int		iCharacterLevel;		// 캐릭터 레벨
		/// <summary>
		/// The meaning of iValue1 and iValue2 is given by sValueDesc1 and sValueDesc2 on the
		/// matching CharacterShopInfo or MainCharacterInfo.
		/// </summary>
		public int		iValue1;				// 값1
		public int		iValue2;				// 값2
		public int		iGoldForNextLevel;		// 필요경험치
	}

	// 캐릭터 상점 정보
	public struct CharacterShopInfo
	{
		public string	sCharacterNo;			// 캐릭터 번호
		public string	sCharacterName;			// 캐릭터 명칭
		public string	sDescription;			// 캐릭터 설명
		public string	sValueDesc1;			// 값 설명1
		public string	sValueDesc2;			// 값 설명2
		public int		iPrice;					// 가격
	}

	// 일반 공지사항
	public struct	CommonNotice
	{
		public int    ID;						// 공지사항 ID
		public string sTitle; 					// 제목
		public string sContent; 				// 내용
		public string sType;					// 타입
		/// <summary>
		/// The display window is given as strings. It must be parsed before it can be compared with
		/// the current time.
		/// </summary>
		public string dtShowStart;				// 게시 시작일
		public string dtShowEnd;				// 게시 종료일
		public bool	  bUse;						// 게제여부
		public string sTestUserID;				// 관리자 계정 아이디!
	}

	// 이벤트스테이지 정보
	public struct EventStageInfo
	{
		public bool					bAutoLevel;		// 자동레벨 조절 여부 (true:몹레벨 강제 조정, false:몹레벨테이블 무시)
		public int					iBossLevel;		// 보스 레벨
		public int					iUnitLevel;		// 일반유닛 레벨
		public string				sDescription;	// 스테이지 정보(이벤트 명)
		public string				sScript;		// 대화
		public string				sUnitNo_Boss;	// 보스 유닛
		/// <summary>
		/// DropItems is null unless the loader assigns a list. A copied EventStageInfo shares the
		/// same list.
		/// </summary>
		public List< string >		DropItems;		// 드랍아이템
	}

	// 이벤트 상태
	public struct EventState
	{
		public int		ID;				// 이벤트 ID (EventManager.EventID 과 동일해야 함)
		public string	sEventName;		// 이벤트 이름 (캘린다에 표시될 이름)
		public string	sDescription;	// 이벤트 설명 (이벤트 이용 약관 정보랑 도 연결될 수 있음)
		public bool		bUse;			// 이벤트 실행 여부
	}

	public struct FriendBestStage
	{
		public string	sUserID;		// UserID
		public string	sPlatformURL;	// 사진
		public int		iArea;			// 해당 계정의 최대 클리어 지역 (Area)
		public int		iRank;			// 해당 지역 중에서 최대 스테이지 클리어 스테이지 (Rank)
		/// <summary>
		/// The score is the star count, from 1 to 3, of the best stage, not a point total.
		/// </summary>
		public int		iScore;			// 해당 스테이지의 클리어 등급?? - 별 3개면 3, 2개면 2
	}

	// 게임 설정
	public struct GameConfig
	{
		/// <summary>
		/// This holds several piece numbers, listed as 1, 2, 3, 4, inside one string. The reader
		/// must split the string rather than parse it as a single number.
		/// </summary>
		public string TOTAL_PIECE_UNIT_NORMAL;					// 일반유닛 받을 수 있는 조각 아이템 1, 2, 3, 4 숫자 추가 
		public string TOTAL_PIECE_UNIT_ADVANCED;				// 고급유닛 받을 수 있는 조각 아이템 1, 2, 3, 4 숫자 추가
		public string MANAGEPAGE_RESOURCE_URL;
		public string FIRST_CLEAR_EXP_RATE;						// 유닛도감 보상경험치 %
		public string ENCHANT_COMBINE_COUNT;					// 유닛 연성가능횟수
		public string LOW_GOLD_POCKET_DROP_RANGE;				// 골드주머니3 드랍 확률
		public string HIGH_GOLD_POCKET_DROP_RANGE;				// 골드주머니1 드랍 확률
		public string EXTRA_GOLD_POCKET_DROP_RANGE;				// 골드주머니2 드랍 확률
		public string TOTAL_PIECE_ITEM_ANCIENT;				// 레전드 유닛 받을 수 있는 조각 아이템 1, 2, 3, 4 숫자 추가
		public string CLIENT_RESOURCE_DOWNLOAD_URL;
		public string MANAGEPAGE_RESOURCE_UPLOAD_FTP_URL;
		public string SERVER_GAME_1;							// 1서버 주소
		public string SERVER_GAME_2x;							// 2서버 주소
		public string SERVER_GAME_3x;							// 3서버 주소
		public string MANAGEPAGE_RESOURCE_UPLOAD_FTP_ID;
		public string MANAGEPAGE_RESOURCE_UPLOAD_FTP_PW;
		public string DEFAULT_INVENTORYSLOT_COUNT;				
		public string INCREASE_CASH_INVENTORYSLOT;
		public string HEART_REFRESH_TIME;
		public string DEFAULT_HEART_COUNT;
		public string MAX_INVENTORYSLOT_COUNT;
		public string MULTISLOT_PRICE;
		public string KAKAO_CLIENT_ID;
		public string KAKAO_SERVER_SECRET;
		public string RESET_ATTENDANCETABLE_PRICE;
		public string DEFAULT_HEART2_COUNT;
		public string HEART2_REFRESH_TIME;
		public string INFINITY_PRICE_CASH;
		public string SEND_HEART_TIME;
		public string INFINITY_UNIT_DISTATNCETIME;
		public string INFINITY_UNIT_COUNT;
		public string REVIVAL_COST;
		public string INFINITY_BOSS_WAITTIME;
		public string MAX_UNIT_COUNT;
		/// <summary>
		/// MIN_VERSION and CURRENT_VERSION are strings. Comparing them as plain text does not order
		/// multi-digit parts numerically.
		/// </summary>
		public string MIN_VERSION;
		public string CURRENT_VERSION;
		public string PENSION_EVENT_EXPIRE_DATE;
		public string MAX_UNIT_HAVE_COUNT;
		public string INFINITY_GROUP_DISTATNCETIME;
		public string INFINITY_BOSS_DAMAGE_PERCENT1;
		public string INFINITY_BOSS_DAMAGE_PERCENT2;
		public string STAGE_BOSS_DAMAGE_PERCENT1;
		public string STAGE_BOSS_DAMAGE_PERCENT2;
		public string INFINITY_UNIT_DISTANCETIME_BOSS;
		public string INFINITY_WAVE_WAIT_TIME;
		public string BOSS_ATTACKLIMIT_PERCENT;
		public string EVENT_MAGPIE_STAGE;
		public string COMBINE_TRY_BONUS_CHANCE;
		public string EVENT_BONUS_COMBINE_CHANCE;
		public string EVENT_LUCKYPACKAGE_ENABLE;
		public string APP_URL_ANDROID;
		public string APP_URL_IOS;
		public string COUPON_VERSION;
		public string COUPON_OPEN;
	}

	public struct GradeTable
	{
		public int iGrade;						// 등급
		public int iLevel;						// 연성레벨
		public int iGoldForNextCombine;			// 다음 연성 필요 골드
		/// <summary>
		/// iCombineChance and iFailureBonus are percentage-style chances. Each failed attempt adds
		/// iFailureBonus to the unit's iTryCombineBonus.
		/// </summary>
		public int iCombineChance;				// 연성 성공 확률
		public int iNeedForEvolution;			// 다음 진화 필요 소재 수
		public int iGoldForNextEvolution;		// 다음 진화 필요 골드
		public int iFailureBonus;				// 연성 실패 시 보너스 확률
	}

	public struct HaveUnitInfo
	{
		public int					ID;						// ID
		/// <summary>
		/// sUnitNo identifies the unit type. ID identifies this owned copy, so duplicates of one
		/// sUnitNo are expected in inventory.
		/// </summary>
		public string				sUnitNo;				// 모든 유닛에서 차별화되는 고유값 (UK)
		public int					iUnitLevel;				// 유닛 레벨
		public int					iExp;					// 유닛 경험치
		/// <summary>
		/// As in BaseUnitInfo, sGrade holds an int. It keys into GradeTable together with the
		/// enchant level.
		/// </summary>
		public int					sGrade;					// 유닛 등급
		public int					iTryCombineCount;		// 연성 시도 횟수
		/// <summary>
		/// This accumulated bonus is added to the grade's combine chance on the next attempt.
		/// </summary>
		public int					iTryCombineBonus;		// 연성 실패 보너스 확률
		public string				sSlotTypeString;		// 슬롯 타입 미리보기 코드
		public string				sSlotType;				// 슬롯 타입
		/// <summary>
		/// HaveUnitInfo is copied by value, but this list and UnitOptionList are reference fields.
		/// Editing an element of a copy's list changes the original's list too. Both are null in a
		/// default-constructed value.
		/// </summary>
		public List<UnitEnchant>	UnitEnchantList;		// 연성 스텟 리스트
		public List<UnitOption>		UnitOptionList;			// 옵션 코드 리스트
	}

	public struct InfinityMyRank
	{
		public string sUserID;			// 유저 아이디
		public int iScore;				// 점수
		public int iLastLevel;			// 최종 도달 레벨
		public int myRank;				// 무한대전 랭킹
		public int myRankPercent;		// 무한대전 순위 퍼센트
	}

	public struct InfinityRank
	{
		public string	sUserID;		// 유저 아이디
		public string	sComment;		// 코멘트
		public string	sPlatformURL;	// 페북 사진
		public string	sNickName;		// 닉네임
		public string	sCharacterNo;	// 캐릭터 넘버
		public int		iLastLevel;		// 최종 도달 레벨
		public int		iScore;			// 점수
		public int		Ranking;		// 무한대전 랭킹
	}

	public struct InfinityReward
	{
		public int		iChance;		// 드랍 확률
		public string 	sItemCode;		// 드랍 아이템 코드
	}

	public struct InfinityStageInfo
	{
		public int		iWaveLevel;			// 무한 대전 웨이브 정보
		public string	sUnitNo_Boss;		// 보스 유닛
		public string[]	UnitList;			// 일반 유닛
		/// <summary>
		/// The base boss level and mob level rise as the wave level increases.
		/// </summary>
		public int		iDefalutBossLevel;	// 보스의 기본 레벨 (레벨업 시 보스 레벨 증가)
		public int		iDefaultLevel;		// 몹들의 기본 레벨 (레벨업 시 몹들 레벨 증가)
		public int		iScore;				// 보스 처지하면 받는 점수 (유저의 무한대전 최종 점수에 반영된다.)
		public int		iGold;				// 기본 내려주는 골드
	}

	// 인벤토리 아이템 정보
	public struct InventoryInfo
	{
		public int		ID;					// 테이블 키값 - 인벤토리에서 사용
		public string	sItemCode;			// 아이템 코드
		public string	sItemName;			// 아이템 이름
		public string	sItemType;			// 아이템 타입
		public string	sDescription;		// 아이템 설명
		public string	sEtc;				// 슬롯 오픈 여부
		public string	sEtc2;				// 아이템 사용 여부
		public string	sMoneyType;			// 구매 시 제화 종류
		public string	sVersion;			// 버전
		public int		iCount;				// 보유갯수
		public int		itemPrice;			// 아이템 가격
	}

	// 초대 보상
	public struct InviteRewardTable
	{
		public int		ID;					// 보상 아이디
		public int		iInviteCount;		// 초대 횟수
		public string 	sRewardType;		// 보상 종류
		public string	sRewardString;		// 보상 수량
	};

	// 상점 상품 정보
	public struct ItemInfo
	{
		public string	sShopItemCode;		// 아이템 코드
		public string	sItemName;			// 아이템 이름
		public string	sDescription;		// 아이템 설명
		public string	sProductType;		// 아이템 종류
		public string	sMoneyType;			// 화폐 종류
		public string	sETC;				// 타 정보 (메인페이지에서 잘 모르겠음)
		public string	sVersion;			// 버전 추후 삭제 가능
		public int		itemPrice;			// 아이템 가격
	}

	// 캐릭터 정보 구조체
	public struct MainCharacterInfo
	{
		/// <summary>
		/// Character IDs span 13001 to 99999, five digits.
		/// </summary>
		public int		iCharacterID;		// 캐릭터 인벤에서 보유하는 ID (13001~99999)	1.3.1 최대자리수 3자리 -> 5자리 변경 ( 홀수개로 나누기 위해 )
		public string	sCharacterNo;		// 캐릭터 번호
		public bool		bSelect;			// 캐릭터 보유 여부
		public string	sCreateDate;		// 캐릭터 생성날짜
		public int		iCharacterLevel;	// 캐릭터 레벨
		public string	sValueDesc1;		// 값 설명1
		public string	sValueDesc2;		// 값 설명2
		public int		iValue1;			// 값1
		public int		iValue2;			// 값2
	}

	// 메시지 정보
	public struct Message
	{
		public int		ID;					// 메세지 ID
		public string	sSenderUserID;		// 보낸 유저 ID
		public string	sTargetUserID;		// 받는 유저 ID
		public string	sTitle;				// 메시지 제목
		public string	sContent;			// 메시지 내용 (제목과 비슷할 듯)
		public string	sMessage;			// 보낸 사람이 입력한 메시지
		/// <summary>
		/// The post date and end date are strings that bound the message's validity window.
		/// </summary>
		public string	dtPostDate;			// 시작일
		public string	dtEndDate;			// 종료일
		public string	sMessageType;		// 메시지 타입 
		/// <summary>
		/// bReceived is used only to refresh a message after it is received. Received messages are
		/// then removed from the list.
		/// </summary>
		public bool		bReceived;			// 받았는지 여부 갱신 용 확인후 지움.
	}

	public struct MyStageRecord
	{
		public int		iArea;			// 해당 계정의 최대 클리어 지역 (Area)
		public int		iRank;			// 해당 지역 중에서 최대 스테이지 클리어 스테이지 (Rank)
		/// <summary>
		/// The same meaning as FriendBestStage.iScore applies: this is a star count, not points.
		/// </summary>
		public int		iScore;			// 해당 스테이지의 클리어 등급?? - 별 3개면 3, 2개면 2
	}

	public struct ProbabilityEx
	{
		/// <summary>
		/// Each entry claims the span from StartRangeChance to EndRangeChance. EndRangeChance is
		/// filled in after the probabilities are calculated. For a roll to select exactly one
		/// entry, the spans must not overlap and must line up end to start. For example, chances 30
		/// and 70 give 0–30 and 30–100.
		/// </summary>
		public string	sValue;				// 항목 (드롭 아이템 코드 등)
		/// <summary>
		/// An int is used here rather than a short so that cumulative ranges over many entries keep
		/// fitting.
		/// </summary>
		public int		StartRangeChance;	// 범위 시작 (낮은 수, 종류가 많아질 수 있음을 대비하여 short형이 아닌 int형)
		public int		EndRangeChance;		// 범위 종료 (높은수, 결과 확률 계산 후 들어감)
	}

	// 퀘스트 상태 구조체
	public struct QuestState
	{
		public string	sQuestID;					// 퀘스트 ID
		public string	sQuestName;					// 퀘스트 명칭
		public string	sQuestType;					// 퀘스트 진행 종류(ex: 스테이지 진행, 유닛 수집, 유닛 보유, 유닛합성 등)
		public string	sQuestDescription;			// 퀘스트 설명
		public int		iMaxValue;					// 퀘스트 달성 조건 수치
		public int		iQuestStep;					// 퀘스트 단계
		public string	sRewardType;				// 보상 종류
		public string	sRewardCount;				// 보상 수량
		public int		ProgressValue;				// 퀘스트 진행 상황
		public bool		RewardOn;					// 보상받기를 했는지 여부
		public bool		Progress;					// 퀘스트 진행 상태 (true 인 경우 진행중)
	}

	// 레이드 정보 구조체
	public struct RaidInfo
	{
		public string	sResourceCode;		// 자원 코드
		public string	sRemainingTime;		// 남은시간
		public int		iBossHP;			// 보스 전체 체력
		public int		iRank;				// 레이드 랭킹
		public int		iMaxCount;			// 일일 레이드 횟수
		public int		iRemainingCount;	// 남은 횟수
		public int		iCurrentCount;		// 현재 스테이지 횟수
		public int		iDamage;			// 총 레이드 데미지
	}

	public struct RecipeItemInfo
	{
		public int					iIndex;			// 슬롯 번호
		public int					iMaxItemCount;	// 필요 한 개 수
		public int					iHaveItemCount;	// 가진 아이템 개 수
		public int					iItemPrice;		// 아이템 가격
		public string				sItemName;		// 아이템 이름
		public string				sItemCode;		// 아이템 코드
		public bool					bItemActive;	// 연금 가능 조건 검사
		/// <summary>
		/// eRecipeType selects how the slot's item is interpreted when checking bItemActive.
		/// </summary>
		public eRecipeItemType		eRecipeType;	// 레시피 타입
	}

	// 리소스 (리다이렉션)
	public struct ResourceInfo
	{
		public int		iID;					// UK ID using unity - Unity 상에서 필요
		public int		iVersion;				// 버전
		public int		iFileSize;				// 파일 사이즈
		public bool		bUse;					// 명시적 리소스 삭제를 위한 flag
		public string	sFileName;				// 파일 명
		public string	sDescription;			// 파일 설명
		public string	sModifyTime;			// 파일 update 시간
		public string	sType;					// 리소스 타입
	}

	public struct SlotInfo
	{
		public string	sSlotType;				// 슬롯 타입
		public int		iUnitID;				// 유닛의 ID값
		public int		iSlotLevel;				// 슬롯 연성 레벨
	}

	public struct SlotLevelTable
	{
		public int		iAttackPower;			// 공격력
		public int		iAttackRange;			// 공격 범위
		public int		iAttackSpeed;			// 공격 속도
		public int		iDefencePower;			// 방어력
		public int		iHealthPoint;			// 체력
		public int		iMoveSpeed;				// 이동 속도
		public int		iNeedCountA;			// 특수 소재 A 갯수
		public int		iNeedCountB;			// 특수 소재 B 갯수
		public int		iNeedCountC;			// 특수 소재 C 갯수
		public int		iNeedGold;				// 소요 골드
		public int		iSlotEnchantLevel;		// 슬롯 연성 레벨
		public int		iSuccessChance;			// 슬롯 연성 확률
		public string	sSlotType;				// 슬롯 타입 (최상위 참조 키로 유닛에 적용)
		public string	sStuffA;				// 특수 소재 A 코드
		public string	sStuffB;				// 특수 소재 B 코드
		public string	sStuffC;				// 특수 소재 C 코드
		public int		iSlotPower;				// 슬롯 파워
	}

	public struct StageEnemyCreateTimeInfo
	{
		public int		m_iNum;					// 스테이지 번호
		public string	m_sCreateEnemyUnitCode;	// 유닛 코드
		public float	m_fDelayTime;			// 딜레이 시간
	}

	// 스테이지 정보
	public struct StageInfo
	{
		/// <summary>
		/// iArea is an int. Only numeric areas can be stored here, so any non-numeric area name
		/// would need a mapping before being stored.
		/// </summary>
		public int		iArea;					// 스테이지 대분류(ex: "0", "1", "2", "3", "x1", "chapterPerapeoli" 등)
		public int		iDefaultExp;			// 기본 지급 경험치
		public int		iDefaultGold;			// 기본 지급 골드
		public int		iDefaultScore;			// 기본 스테이지 1회 클리어시 점수
		public int		iMaxRewardItemCount;	// 클리어 랜덤 보상 최대 수
		/// <summary>
		/// A star rating follows from the score. One star is given for clearing, two stars from
		/// iRankScore2 up, and three stars from iRankScore3 up. The thresholds must rise from
		/// iRankScore2 to iRankScore3.
		/// </summary>
		public int		iRankScore2;			// 별 2개 도달 점수 - 별 1개는 최초 진행 점수
		public int		iRankScore3;			// 별 3개 도달 점수
		public string	sScript;				// 대화
		/// <summary>
		/// The stage roster is fixed at ten slots, A to J, plus the boss. Each unit code pairs with
		/// the level field directly after it, and unused slots are left empty by the data.
		/// </summary>
		public string	sUnitNo_A;				// 스테이지에 참전 할 유닛 A
		public int		iLevel_A;				// 스테이지에 참전할 유닛 A의 레벨
		public string	sUnitNo_B;				// 스테이지에 참전 할 유닛 B
		public int		iLevel_B;				// 스테이지에 참전할 유닛 B의 레벨
		public string	sUnitNo_C;				// 스테이지에 참전 할 유닛 C
		public int		iLevel_C;				// 스테이지에 참전할 유닛 C의 레벨
		public string	sUnitNo_D;				// 스테이지에 참전 할 유닛 D
		public int		iLevel_D;				// 스테이지에 참전할 유닛 D의 레벨
		public string	sUnitNo_E;				// 스테이지에 참전 할 유닛 E
		public int		iLevel_E;				// 스테이지에 참전할 유닛 E의 레벨
		public string	sUnitNo_F;				// 스테이지에 참전 할 유닛 F
		public int		iLevel_F;				// 스테이지에 참전할 유닛 F의 레벨
		public string	sUnitNo_G;				// 스테이지에 참전 할 유닛 G
		public int		iLevel_G;				// 스테이지에 참전할 유닛 G의 레벨
		public string	sUnitNo_H;				// 스테이지에 참전 할 유닛 H
		public int		iLevel_H;				// 스테이지에 참전할 유닛 H의 레벨
		public string	sUnitNo_I;				// 스테이지에 참전 할 유닛 I
		public int		iLevel_I;				// 스테이지에 참전할 유닛 I의 레벨
		public string	sUnitNo_J;				// 스테이지에 참전 할 유닛 J
		public int		iLevel_J;				// 스테이지에 참전할 유닛 J의 레벨
		/// <summary>
		/// There is always exactly one boss per stage. Its level is iLevel_Boss.
		/// </summary>
		public string	sUnitNo_Boss;			// 스테이지 보스(무조건 1마리)
		public int		iLevel_Boss;			// 스테이지에 참전할 유닛의 레벨
	}

	public struct StageViewInfo
	{
		public int				iArea;					// 스테이지 대분류(ex: 0, 1, 2, 3, 99 등)
		public int				iLevel_Boss;			// 보스 레벨
		public string			sUnitNo_Boss;			// 스테이지 보스(무조건 1마리)
		/// <summary>
		/// The item list is null in a default StageViewInfo and shared between copies.
		/// </summary>
		public List< string >	sItemCodeList;			// 드랍 아이템 코드 리스트
	}

	public struct	TowerLevelTable
	{
		public int		iTowerLevel;					// 타워레벨
		public int		iPriceNextLevelUp;				// 다음레벨로 진화하기 위해 필요한 게임머니
		public int 		iHealthPoint;					// 현재레벨 본진 체력
		public int 		iDefencePoint;					// 현재레벨 본진 방어력
		public int		iMaxSlotPoint;					// 유닛을 놓을 수 있는 총 포인트
		/// <summary>
		/// When this is false, iPriceNextLevelUp is paid in gold. When it is true, it is paid in
		/// cash.
		/// </summary>
		public bool		bPriceCash;						// false(Gold 사용), true(Cash 사용)
	}

	// 유닛 수집 구조체
	public struct UnitCollection
	{
		public int		ID;				// 테이블 키(의미x)
		public string	sUnitNo;		// 유닛 번호
	}

	// 유닛에 적용된 연성효과 구조체
	public struct UnitEnchant
	{
		public string	sEnchantStat;		// 연성에 의한 스탯 종류
		public int		iValue;				// 스탯 변경된 값
	}

	// 유닛 구조체 (1.2.0: 하위 클래스 용 변경)
	public struct UnitInfo
	{
		public int					m_iID;					// ID 값 지만 의미없음
		/// <summary>
		/// All of UnitInfo's stat values are strings. Callers must parse them before doing
		/// arithmetic.
		/// </summary>
		public string				m_sUnitLevel;			// 유닛 레벨
		public string				m_sUnitCode;			// 유닛 코드
		public string				EquipMark;				// 유닛 배치 UI화면에 표시될 코드
		public string				m_sEquipCost;			// 유닛 배치 비용
		public string				m_sCreateCost;			// 1.2.0: 소환 비용으로 변경
		public string				m_sDistance;			// 유닛 공격 범위
		public string				m_sAttackPower;			// 유닛 공격력
		public string				m_sDefencePower;		// 유닛 방어력
		public string				m_sVitalPower;			// 유닛 체력
		public string				m_sSpeed;				// 유닛 이동속도

		/// <summary>
		/// This numeric code is stored as a string. Its values 0 to 5 are not in speed order; for
		/// example, 3 is slower than 2.
		/// </summary>
		public string				m_sAttackSpeed;			// 공격속도 0: 매우 느림 1: 샐놈 2: 보통 3: 느림 4: 빠름 5: 매우 빠름
		public string				m_sGrade;				// 1.2.0: 아이템 등급 및 출력될 색상에 대한 코드
		public string				Tag_String;				// 아이템의 카테고리
		/// <summary>
		/// A default UnitInfo leaves this list null. Copies of a UnitInfo share the same list
		/// instance.
		/// </summary>
		public List<UnitOption>		OptionCodeList;			// 유닛 옵션 코드
	}

	public struct UnitLevelFomula
	{
		public int		iAttackPower;			// 공격력에 공식을 적용하여 나온 값
		public int		iAttackRange;			// 공격범위에 공식을 적용하여 나온값
		public int		iAttackSpeed;			// 공격속도에 공식을 적용하여 나온값
		public int		iDefencePower;			// 방어력에 공식을 적용하여 나온값
		public int		iHealthPoint;			// 체력에 공식을 적용하여 나온값
		public int		iMoveSpeed;				// 이동속도에 공식을 적용하여 나온값
		public string	sSlotType;				// 슬롯 타입
		public int		iGrade;					// 등급
	}

	public struct UnitLevelTable
	{
		public int		iNeedExpForNextLevel;	// 현재레벨업에 필요한 경험치
		public int		iUnitLevel;				// 단위 레벨
		public int		iGrade;					// 유닛 등급
	}

	// 유닛 옵션 구조체
	public struct UnitOption
	{
		public string	sOptionCode;		// 옵션 코드
		public string	sValue;				// 옵션 값
	}

	// 유저 출석 정보
	public struct UserAttendanceTable
	{
		public int		iDay;				// 일차
		public int		iCount;				// 보상 개수
		public int		iGrade;				// 유닛 등급
		public string	sType;				// 보상 종류
		public string	sContent;			// 보상 아이템 코드
		public bool		bChecked;			// 지급 여부
	}

	// 유저 계정 정보
	public struct UserInfo
	{
		public string	sUserID;			// 핸드폰을 대상으로 계정 단위를 나누는 CID 혹은 ID...!! 유니크아이디
		public string	sUUID;				// 같은 핸드폰으로 생성된 계정을 구분하는 UID
		public string	sPassword;			// 암호화된 핸드폰 정보 (Android ID) 실제로 User를 구분하는 데 사용되는 값
		public string	sNickName;			// 사용자 닉네임
		public string	sPhoneNumber;		// 폰 번호
		/// <summary>
		/// Gold, cash, tower level, inventory size and hearts are carried as strings. They must be
		/// parsed before any arithmetic or comparison.
		/// </summary>
		public string	sGameMoney;			// 현재 보유한 게임 골드
		public string	sCashMoney;			// 현재 보유한 캐쉬
		public string	sCreateDate;		// 계정정보 생성 날짜
		public string	sLastPlayDate;		// 게임 플레이 일시
		public string	sGCMID;				// Google Cloud Message System Service에 Push서비스를 위해 사용되는 값!
		public string	sOS;				// 단말기 정보
		public string	sPlatformURL;		// SNS의 사진 URL
		public string	sVersion;			// Client 버젼코드
		public string	sTowerLevel;		// 탑 레벨
		public string	sInvenSlotCount;	// 인벤토리 최대숫자
		public string	sHeart;				// 현재 보유 하트
		public string	sCustomString;		// 차후 사용되는 필드
		public string	dtLastHeartGen;		// 하트 갱신 마지막 시간
		/// <summary>
		/// The attendance creation time decides which day counts as attended. The
		/// Attendance.ResetAttandance and RemainDay values are computed against it.
		/// </summary>
		public string	dtAttendanceCreated;// 출석부 마지막 생성 날짜(출석인정시간용)
		public bool		bOpenMultislot;		// 슬롯 열기 여부

		public bool		bBlockedUser;		// 블락 된 유저인지 여부
		public bool		bExposeURL;			// 사진 약관 허용 여부
		public bool		bAllowPush;			// 푸시 허용 여부
		public bool		bAllowKakaoMessage;	// 카카오톡 허용 여부
		/// <summary>
		/// The total cost of placed units must stay within iMaxSlotPoint. It is compared against
		/// iCurrentSlotPoint.
		/// </summary>
		public int		iMaxSlotPoint;		// 유닛 배치할 수 있는 포인트 수
		public int		iCurrentSlotPoint;	// 현재 유닛 배치 포인트
		public int		iTotalInviteCount;	// 초대 횟수
		public int		iHeart2;			// 진화석 하트
		public string	dtLastHeart2Gen;	// 진화석 하트 갱신 시간
		public bool		bManagerID;			// 운영 관리자 계정 여부
		public int		iAccountLevel;		// 계정 별 레벨
		public int		iAccountExp;		// 계정 별 최소 필요 경험치
		/// <summary>
		/// The expiry timestamp is a string, so any check for an active multislot must parse it
		/// first.
		/// </summary>
		public string	dtMultislotExpire;	// 1.1.3 유료 멀티슬롯 만료일 (Copied by sTowerLevel)
		public string	dtBuyPackage1;		// 패키지 구매 여부 1 만료일
		public string	dtBuyPackage2;		// 패키지 구매 여부 2 만료일
		public string	dtPensionCreated;	// 개월 요금제 생성일
		/// <summary>
		/// This holds the last pension reward day. The reward check compares it with the current
		/// day.
		/// </summary>
		public string	dtLastPension;		// 개월 요금제 마지막 보상날(요일) st.sLastDate에 넣었음
		public string	dtLastBilling;		// 마지막으로 결제한 시간(인앱과 캐쉬구분x, 퀘스트 참조)
	}
}
