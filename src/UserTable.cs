/*
 * Keeps the player's account record as a key/value table registered with SLDatabase and mirrors it
 * into GameDataManager.Instance.UserInfo. Load and every write through SetUserInfo recopy all
 * fields into UserInfo, refresh an open lobby main form and save, so UserInfo stays in step with
 * the table. Money, cash, tower level, slot count and hearts sit in UserInfo only in
 * gFunction.EnscriptionMD5 form and are decoded with DescriptionMD5 before arithmetic. The
 * remaining methods apply heart refill, multislot expiry and account experience on top of the
 * table.
 */
using UnityEngine;
using System;

public class UserTable : BaseTable
{	
	/// <summary>
	/// Registering in the constructor makes the instance reachable through SLDatabase under
	/// TB_UserInfo.
	/// </summary>
	public UserTable()
	{
		tableName = "TB_UserInfo";
		MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);		
	}
	
	/// <summary>
	/// Seeds every account key before the base class finishes; dates use the yyyy-MM-dd HH:mm:ss
	/// form CheckHeart parses and writes, and several unset dates hold "NULL".
	/// </summary>
	public override void WriteDefaultData()
	{
		database.Add("bExposeURL", true);
		database.Add("dtCreateDate", "1001-01-01 00:00:00");
		database.Add("dtLastPlayDate", "1001-01-01 00:00:00");
		database.Add("iCashMoney", 0);
		database.Add("iGameMoney", 0);
		database.Add("iTowerLevel", 1);
		database.Add("sGCMID", "");
		database.Add("sNickName", "");
		database.Add("sOS", "ANDROID");		
		database.Add("sPassword", "");
		database.Add("sPhoneNumber", "null");
		database.Add("sPlatformURL", "");
		database.Add("sUserID", "12345");
		database.Add("sUUID", "");
		database.Add("sVersion", "1.12");
		database.Add("bBlockedUser", false);
		database.Add("iHeart", 5);
		database.Add("iInvenSlotCount", 20);	
		database.Add("dtLastHeartGen", "1001-01-01 00:00:00");
		database.Add("bOpenMultislot", false);
		database.Add("bAllowPush", true);
		database.Add("bAllowKakaoMessage", true);
		database.Add("sCustomString", "");		
		database.Add("iMaxSlotPoint", 51);
		database.Add("iCurrentSlotPoint", 0);
		database.Add("dtAttendanceCreated", "1001-01-01 00:00:00");
		database.Add("iTotalInviteCount", 0);
		database.Add("iHeart2", 3);
		database.Add("dtLastHeart2Gen", "1001-01-01 00:00:00");
		database.Add("bManagerID", false);
		database.Add("iAccountLevel", 1);	
		database.Add("iAccountExp", 0);
		database.Add("dtMultislotExpire", "NULL");
		database.Add("dtBuyPackage1", "");
		database.Add("dtBuyPackage2", "");		
		database.Add("dtPensionCreated", "NULL");
		database.Add("dtLastPension", "NULL");
		database.Add("dtLastBilling", "NULL");
		base.WriteDefaultData();
	}
	/// <summary>
	/// Base loading runs first so SetUserInfo copies the loaded values, not stale ones.
	/// </summary>
	public override void Load()
	{
		base.Load();
		SetUserInfo();
	}
	
	
	/// <summary>
	/// Also the sync step behind every write in this class: it ends by saving, so callers that
	/// SetValue and then call this persist the change.
	/// </summary>
	public void SetUserInfo()
	{		
		GameDataManager.Instance.UserInfo.sUserID = GetValue("sUserID");
		GameDataManager.Instance.UserInfo.sUUID = GetValue("sUUID");
		GameDataManager.Instance.UserInfo.sPassword = GetValue("sPassword") ;
		GameDataManager.Instance.UserInfo.sNickName = GetValue("sNickName") ;
		GameDataManager.Instance.UserInfo.sPhoneNumber = GetValue("sPhoneNumber") ;
		GameDataManager.Instance.UserInfo.sCreateDate =  GetValue("dtCreateDate") ;
		GameDataManager.Instance.UserInfo.sLastPlayDate = GetValue("dtLastPlayDate") ;
		GameDataManager.Instance.UserInfo.sGCMID = GetValue("sGCMID") ;
		GameDataManager.Instance.UserInfo.sOS = GetValue("sOS") ;
		GameDataManager.Instance.UserInfo.sPlatformURL = GetValue("sPlatformURL") ;
		GameDataManager.Instance.UserInfo.sVersion = GetValue("sVersion");
		GameDataManager.Instance.UserInfo.sCustomString = GetValue("sCustomString");
		GameDataManager.Instance.UserInfo.dtLastHeartGen = GetValue("dtLastHeartGen");		
		GameDataManager.Instance.UserInfo.dtAttendanceCreated = GetValue("dtAttendanceCreated");
		// These counts reach UserInfo only encoded; HasEnoughMoney, GetTowerLevel and the others
		// decode them before use.
		GameDataManager.Instance.UserInfo.sGameMoney = (string)gFunction.EnscriptionMD5(GetValue("iGameMoney").ToString());
		GameDataManager.Instance.UserInfo.sCashMoney = (string)gFunction.EnscriptionMD5(GetValue("iCashMoney").ToString());
		GameDataManager.Instance.UserInfo.sTowerLevel = (string)gFunction.EnscriptionMD5(GetValue("iTowerLevel").ToString());
		GameDataManager.Instance.UserInfo.sInvenSlotCount = (string)gFunction.EnscriptionMD5(GetValue("iInvenSlotCount").ToString());
		GameDataManager.Instance.UserInfo.sHeart = (string)gFunction.EnscriptionMD5(GetValue("iHeart").ToString());	
		// Boolean.Parse throws FormatException unless the stored text is true or false, ignoring
		// case.
		GameDataManager.Instance.UserInfo.bOpenMultislot = Boolean.Parse(GetValue("bOpenMultislot"));
		GameDataManager.Instance.UserInfo.bBlockedUser = Boolean.Parse(GetValue("bBlockedUser"));		
		GameDataManager.Instance.UserInfo.bExposeURL = Boolean.Parse(GetValue("bExposeURL"));		
		GameDataManager.Instance.UserInfo.bAllowPush = Boolean.Parse(GetValue("bAllowPush"));
		GameDataManager.Instance.UserInfo.bAllowKakaoMessage = Boolean.Parse(GetValue("bAllowKakaoMessage"));		
		GameDataManager.Instance.UserInfo.iMaxSlotPoint = GetInt("iMaxSlotPoint");
		GameDataManager.Instance.UserInfo.iCurrentSlotPoint = GetInt("iCurrentSlotPoint");
		GameDataManager.Instance.UserInfo.iTotalInviteCount = GetInt("iTotalInviteCount");	
		GameDataManager.Instance.UserInfo.iHeart2 = GetInt("iHeart2");
		GameDataManager.Instance.UserInfo.dtLastHeart2Gen = GetValue("dtLastHeart2Gen");
		GameDataManager.Instance.UserInfo.bManagerID = Boolean.Parse(GetValue("bManagerID"));
		GameDataManager.Instance.UserInfo.iAccountLevel = GetInt("iAccountLevel");
		GameDataManager.Instance.UserInfo.iAccountExp = GetInt("iAccountExp");
		GameDataManager.Instance.UserInfo.dtMultislotExpire = TwFunc.IsNullStr(GetValue("dtMultislotExpire"));
		GameDataManager.Instance.UserInfo.dtBuyPackage1 = GetValue("dtBuyPackage1");
		GameDataManager.Instance.UserInfo.dtBuyPackage2 = GetValue("dtBuyPackage2");
		GameDataManager.Instance.UserInfo.dtLastPension = TwFunc.IsNullStr(GetValue("dtLastPension"));
		GameDataManager.Instance.UserInfo.dtPensionCreated = TwFunc.IsNullStr(GetValue("dtPensionCreated"));
		GameDataManager.Instance.UserInfo.dtLastBilling = TwFunc.IsNullStr(GetValue("dtLastBilling"));
		
		GameDataManager.Instance.m_iShowTutorial = GetInt("iTutorialState");
		GameDataManager.Instance.m_iTimeDefference = 0;
		
		LobbySceneControl cLobbySec = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;		
		
		// The main form is refreshed only while the lobby is the open scene and its form exists.
		if (cLobbySec != null && cLobbySec.MainFormInstance != null)		
		{
			cLobbySec.MainFormInstance.SetMainInfo(false,false);			
		}
		
		// True once the item count reaches the slot count, e.g. 20 items in 20 slots.
		GameDataManager.Instance.bInvenOverflow = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount)) <= GameDataManager.Instance.InventoryInfoList.Count;
		Save();
	}
	
	public void CheckMultiSlotExpire()
	{
		// && short-circuits, so the expiry date is parsed only while multislot is open; on expiry
		// the flag, date and MULTI slot are all reset.
		if(GameDataManager.Instance.UserInfo.bOpenMultislot && DateTime.Now > Convert.ToDateTime(GameDataManager.Instance.UserInfo.dtMultislotExpire))
		{			
			this.SetValue("bOpenMultislot", false);
			this.SetValue("dtMultislotExpire", "NULL");
			SetUserInfo();
			MonoSingleton<SLDatabase>.Instance.tbSlot.SetSlot("MULTI",0);
		}
	}
	
	/// <summary>
	/// Refills hearts by whole elapsed intervals while below the default count.
	/// </summary>
	public void CheckHeart()
	{		
		if(GetInt("iHeart") < int.Parse(GameDataManager.Instance.GameConfig.DEFAULT_HEART_COUNT))
		{
			TimeSpan t = DateTime.Now - DateTime.Parse(GetValue("dtLastHeartGen"));
						
			int generateTimeSecCount = (int.Parse(GameDataManager.Instance.GameConfig.HEART_REFRESH_TIME));
			// The cast applies to TotalSeconds before dividing, giving whole intervals: with 600 s
			// per heart and 1500 s elapsed, count is 2 and 300 s stay pending. A clock set back
			// gives zero or less, so nothing changes.
			int count = (int)t.TotalSeconds / generateTimeSecCount;			
			
			if(count > 0)
			{
				int heart = GetInt("iHeart");
				heart += count;
				SetValue("iHeart", heart.ToString());
				// Advancing the timestamp by count × interval instead of to now keeps the partial
				// interval toward the next heart.
				SetValue("dtLastHeartGen", DateTime.Parse(GetValue("dtLastHeartGen")).AddSeconds(count * generateTimeSecCount).ToString("yyyy-MM-dd HH:mm:ss"));
				
				// Only an overshoot is capped; a total exactly equal to the default keeps the
				// advanced timestamp.
				if(heart > int.Parse(GameDataManager.Instance.GameConfig.DEFAULT_HEART_COUNT))
				{
					SetValue("iHeart", GameDataManager.Instance.GameConfig.DEFAULT_HEART_COUNT);
					DateTime nextGentime = DateTime.Now.AddSeconds(-(t.Seconds%generateTimeSecCount));
					SetValue("dtLastHeartGen", nextGentime.ToString("yyyy-MM-dd HH:mm:ss"));
				}
				SetUserInfo();
			}
		}
	}
	
	/// <summary>
	/// Decodes the stored money string each call; int.Parse throws if the decoded text is not a
	/// number.
	/// </summary>
	public bool HasEnoughMoney(int price)
	{
		{
		return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney)) >= price;
		}
		
	}
	
	public bool HasEnoughCash(int price)
	{
		{
			return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney)) >= price;
		}
		
	}
	
	/// <summary>
	/// type true adds amount; false subtracts and clamps at zero, so spending 50 from 30 leaves 0.
	/// The table value is written, re-encoded into UserInfo, then saved.
	/// </summary>
	public void HandleGameMoney(bool type, int amount)
	{
		int gameMoney = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney));	
		if(type)
			gameMoney += amount;
		else
		{
			gameMoney -= amount;
			gameMoney = gameMoney < 0 ? 0 : gameMoney;
		}
		
		SetValue("iGameMoney", gameMoney);
		GameDataManager.Instance.UserInfo.sGameMoney = (string)gFunction.EnscriptionMD5(GetValue("iGameMoney").ToString());
		Save();
	}
	
	public void HandleGameCash(bool type, int amount)
	{
		int gameCash = int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney));	
		if(type)
			gameCash += amount;
		else
		{
			gameCash -= amount;
			gameCash = gameCash < 0 ? 0 : gameCash;			
		}
		
		SetValue("iCashMoney", gameCash);
		GameDataManager.Instance.UserInfo.sCashMoney = (string)gFunction.EnscriptionMD5(GetValue("iCashMoney").ToString());
		Save();
	}
	
	/// <summary>
	/// Writes one key, then resyncs and saves everything; the result is always true.
	/// </summary>
	public bool SetUserInfo(string key, string value)
	{	
		SetValue(key, value);
		SetUserInfo();
		return true;
	}
	
	public int GetTowerLevel()
	{	
		return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel));
	}
	
	public int GetInventorySlotCount()
	{	
		return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sInvenSlotCount));
	}	
	
	/// <summary>
	/// Adds experience and levels up through AccountLevelTableList, recursing with the surplus;
	/// returns the number of levels gained.
	/// </summary>
	public int AccountExpUp(int addExp, int levelUpCount = 0)
	{
		gStruct.UserInfo uInfo = GameDataManager.Instance.UserInfo;
		
		// At level 100 nothing is added and 0 is returned, even inside a recursive call.
		if(uInfo.iAccountLevel == 100) return 0;		
		
		int currentExp = uInfo.iAccountExp;
		int level = uInfo.iAccountLevel;
				
		int nextLevelUpExp = GameDataManager.Instance.AccountLevelTableList.Find(i=> i.iAccountLevel == level).iExpForNextLevel;					
		// Negative exp is the shortfall to the next level, non-negative the surplus: level 3 with
		// 40 exp needing 100, plus 150, gives 90.
		int exp = currentExp + addExp - nextLevelUpExp ;
		
		//decide up or not
		if(exp >= 0)
		{			
			//start level up
			if(GameDataManager.Instance.AccountLevelTableList.FindAll(i=> i.iAccountLevel == level + 1).Count > 0)
			{
				// Level and exp are persisted through SetUserInfo, so the recursive call re-reads
				// the refreshed UserInfo and starts from the new level.
				uInfo.iAccountLevel ++;
				uInfo.iAccountExp = 0;
				levelUpCount ++;
				
				SetUserInfo("iAccountLevel",uInfo.iAccountLevel.ToString());
				SetUserInfo("iAccountExp",uInfo.iAccountExp.ToString());
				
				// Reaching level 20 stops here and the remaining surplus is dropped.
				if(uInfo.iAccountLevel == 20)
				{
					return levelUpCount;
				}
				
				//go to next level up
				return AccountExpUp(exp, levelUpCount);				
			}
			else
			{
				// With no next level in the table, exp is pinned at the threshold.
				uInfo.iAccountExp = nextLevelUpExp;
			}
				
		}else{
			// Equals currentExp + addExp: continuing the example, level 4 needing 120 with 90
			// surplus stores 90.
			uInfo.iAccountExp = nextLevelUpExp + exp;
		}
		
		SetUserInfo("iAccountLevel",uInfo.iAccountLevel.ToString());
		SetUserInfo("iAccountExp",uInfo.iAccountExp.ToString());
		
		return levelUpCount;		
	}
	
	/// <summary>
	/// Deletes each Tuto_&lt;id&gt;/ token from sCustomString and persists it; the trailing slash
	/// keeps id 1 from touching Tuto_11/, so Tuto_1/Tuto_11/ becomes Tuto_11/.
	/// </summary>
	public void RemoveTutoRecord(params int[] rid)
	{
		string csData = this.GetValue("sCustomString");
		
		foreach(int i in rid)
		{
			csData = csData.Replace("Tuto_"+i+"/", string.Empty);
		}
		
		Debug.Log(csData);
		this.SetUserInfo("sCustomString", csData);
	}
}
