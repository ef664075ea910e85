/*
 * Keeps a ten-day attendance reward cycle. Base reward rows come from the TB_BaseAttendanceTable
 * XML resource, and per-user state lives in this table's key/value store under keys Day1 to Day10,
 * each holding "ID,count,checked". Load fills the base rows, then SetUserAttendance copies stored
 * values and the rebuilt day list into GameDataManager. OpenAttendance rolls a new cycle through
 * ResetAttendance when needed, then CheckAttendance marks the first unchecked day once per
 * calendar date and sends its reward as a notice. Changes go through SetValue and are then reread
 * by SetUserAttendance, so the stored keys and GameDataManager stay in step.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Mono.Xml;
using System.Security;

public class AttendanceTable : BaseTable
{
    /// <summary>
    /// One row of the base reward table: ID identifies the row, iDay is the cycle day it can be
    /// drawn for, iMinCount and iMaxCount bound the rolled amount, and sType selects the reward
    /// kind handled in CheckAttendance.
    /// </summary>
    public struct BaseAttendance
    {
        public int ID;
        public int iDay;
        public int iMinCount;
        public int iMaxCount;
        public string sType;
        public string sContent;
    }

    /// <summary>
    /// Filled during Load; ResetAttendance draws from it by iDay and SetUserAttendance looks rows
    /// up by ID.
    /// </summary>
    public List<BaseAttendance> baseAttendances = new List<BaseAttendance>();

    public AttendanceTable()
    {
        tableName = "TB_Attendance";
		MonoSingleton<SLDatabase>.Instance.RegisterTable (tableName, this);
    }

    /// <summary>
    /// No Day keys are seeded here, so the first Load finds no Day1 key and the first
    /// OpenAttendance rolls a cycle; RemainDay -1 means no day of the cycle has been checked yet.
    /// </summary>
    public override void WriteDefaultData()
    {
        database.Add("NewAccount", true);
        database.Add("RemainDay", -1);
        database.Add("FirstBilling", true);
        database.Add("LastClearStage", 1);
        database.Add("FinishPension", false);
        database.Add("PensionRemained", 0);
		database.Add("EVENT_MAGPIE_COUNT", 0);
		database.Add("FirstNormalBox", true);
		database.Add("FirstPremiumBox", true);
		database.Add("FinishEliteUnit", false);

        base.WriteDefaultData();
    }

    public override void Load()
    {
        // Base rows must be loaded before SetUserAttendance, which resolves each stored day's ID
        // against baseAttendances.
        base.Load();
        SetBaseAttendance();
        SetUserAttendance();
		PlayerPrefs.SetString ("UserID", "12345");
		PlayerPrefs.SetString ("Password", string.Empty);
    }

    /// <summary>
    /// Each child of the XML root becomes one BaseAttendance; inner tags fill matching fields,
    /// unknown tags are ignored, a missing tag leaves its field at 0 or null, and non-numeric text
    /// in an int field makes int.Parse throw.
    /// </summary>
    void SetBaseAttendance()
    {
		var sp = new SecurityParser();
		sp.LoadXml(Resources.Load("Xml/TB_BaseAttendanceTable").ToString());
        var se = sp.ToXml();
        
        foreach (SecurityElement sec in se.Children)
        {
			BaseAttendance baseAttendance = new BaseAttendance();

            foreach (SecurityElement childSec in sec.Children)
            {
                switch (childSec.Tag)
                {
                    case "ID":
                        baseAttendance.ID = int.Parse(childSec.Text);
                        break;

                    case "iDay":
                        baseAttendance.iDay = int.Parse(childSec.Text);
                        break;

                    case "iMinCount":
                        baseAttendance.iMinCount = int.Parse(childSec.Text);
                        break;

                    case "iMaxCount":
                        baseAttendance.iMaxCount = int.Parse(childSec.Text);
                        break;

                    case "sType":
                        baseAttendance.sType = childSec.Text;
                        break;

                    case "sContent":
                        baseAttendance.sContent = childSec.Text;
                        break;                    

                    default:
                        break;
                }
            }
            baseAttendances.Add(baseAttendance);
        }
    }

    /// <summary>
    /// Copies stored flags and counters into GameDataManager, then, only when a Day1 key exists,
    /// rebuilds UserAttendanceTable from Day1 to Day10 and saves.
    /// </summary>
    void SetUserAttendance()
    {
        GameDataManager.Instance.AttendanceInfo.RemainDay = GetInt("RemainDay");
		GameDataManager.Instance.m_bFirstNormalBox = bool.Parse(GetValue("FirstNormalBox"));
		GameDataManager.Instance.m_bFirstPremiumBox = bool.Parse(GetValue("FirstPremiumBox"));
		GameDataManager.Instance.m_bFirstBilling = bool.Parse(GetValue("FirstBilling"));
		// m_bInfinityOepn is true once LastClearStage reaches 10, e.g. 9 gives false and 10 gives
		// true.
		GameDataManager.Instance.m_bInfinityOepn = GetInt("LastClearStage") >= 10;
		GameDataManager.Instance.FinishPension = bool.Parse(GetValue("FinishPension"));
		GameDataManager.Instance.PensionRemained = GetInt("PensionRemained");
		GameDataManager.Instance.EVENT_MAGPIE_COUNT = GetInt ("EVENT_MAGPIE_COUNT");

		// A missing Day1 key means no cycle has been rolled yet, which OpenAttendance treats as a
		// reason to call ResetAttendance.
		if (HasKey ("Day1")) {
			GameDataManager.Instance.AttendanceInfo.ResetAttandance = false;
		} else {
			GameDataManager.Instance.AttendanceInfo.ResetAttandance = true;
		}

		if(!GameDataManager.Instance.AttendanceInfo.ResetAttandance)
		{
			if(GameDataManager.Instance.AttendanceInfo.UserAttendanceTable == null)
			{
				GameDataManager.Instance.AttendanceInfo.UserAttendanceTable = new List<gStruct.UserAttendanceTable>();
			}
			// Cleared before refilling so repeated calls keep exactly ten entries.
			GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Clear();

			int currentAttendanceID = 1;
			
			for (int i = 1; i <= 10; i++)
			{
				gStruct.UserAttendanceTable unitTable = new gStruct.UserAttendanceTable();
				
				// Each Day value is read as three comma-separated fields, e.g. "7,4,false" gives
				// base ID 7, count 4, unchecked.
				var kvText = TwFunc.GetKVFromText(GetValue("Day" + i), ",");
				currentAttendanceID = int.Parse(kvText[0]);
				unitTable.iDay = i;
				unitTable.iCount = int.Parse(kvText[1]);
				unitTable.bChecked = bool.Parse(kvText[2]);
				
				// If no base row has that ID, Find returns a default BaseAttendance, leaving sType
				// and sContent null and both bounds 0.
				BaseAttendance baseAttendance = baseAttendances.Find(ob => ob.ID == currentAttendanceID);
				unitTable.sType = baseAttendance.sType;
				unitTable.sContent = baseAttendance.sContent;
				unitTable.iGrade = TwFunc.CheckRank(baseAttendance.iMinCount, baseAttendance.iMaxCount, unitTable.iCount);
				
				GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Add(unitTable);
			}

			CheckFinishEliteUnit();

			Save();
		}
    }
    
    /// <summary>
    /// For each day 1 to 10 picks a random base row with that iDay and rolls its count. Unity's
    /// integer Random.Range excludes the upper bound, so iMinCount 3 and iMaxCount 5 yield 3 or 4;
    /// each day needs at least one base row, or the index throws. Returns true on every path that
    /// completes.
    /// </summary>
    public bool ResetAttendance()
    {
        MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtLastPlayDate", "1001-01-01 00:00:00");
        SetValue("RemainDay", "-1");
        
        for (int i = 1; i <= 10; i++)
        {
            int idx = i;
            var baseAttendance = baseAttendances.FindAll(ob => ob.iDay == idx);
            int rand = UnityEngine.Random.Range(0, baseAttendance.Count);
            int iCount = UnityEngine.Random.Range(baseAttendance[rand].iMinCount, baseAttendance[rand].iMaxCount);
            SetValue("Day" + idx, baseAttendance[rand].ID + "," + iCount + ",false");
        }
        
        // SetUserAttendance must run before CheckAttendance, which looks for the first unchecked
        // entry in the rebuilt UserAttendanceTable.
        SetUserAttendance();
        CheckAttendance();

        return true;
    }

	/// <summary>
	/// Only ever raises the stored value: with LastClearStage 4, iArea 6 stores 6 and iArea 3
	/// changes nothing.
	/// </summary>
	public void ResetLastClearStage( int iArea )
	{
		if( iArea > GetInt("LastClearStage") )
		{
			SetValue( "LastClearStage", iArea );
		}
	}

	public void OpenAttendance ()
	{
		// RemainDay starts at -1 and CheckAttendance adds one per new date, so it reaches 9 once
		// all ten days are checked and the next open rolls a fresh cycle.
		if (GameDataManager.Instance.AttendanceInfo.RemainDay >= 9||GameDataManager.Instance.AttendanceInfo.ResetAttandance)
        {
			ResetAttendance();
		}
		// When TwFunc.CheckDateDistance reports a positive distance since dtLastHeart2Gen, iHeart2
		// is set back to 3 and the timestamp renewed.
		if (TwFunc.CheckDateDistance (DateTime.Now, Convert.ToDateTime (GameDataManager.Instance.UserInfo.dtLastHeart2Gen)) > 0) {
			MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo ("dtLastHeart2Gen", DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart2", "3");
        }
		CheckAttendance ();
	}
	
	/// <summary>
	/// Runs on every open but grants only when today differs from the stored last play date by
	/// year, month or day; the time of day is ignored.
	/// </summary>
	private void CheckAttendance ()
	{
		GameDataManager.Instance.AttendanceInfo.NewAttendance = false;
		DateTime iToday = DateTime.Now;
        DateTime iLastDate = Convert.ToDateTime(GameDataManager.Instance.UserInfo.sLastPlayDate);

		if (iToday.Year != iLastDate.Year || iToday.Month != iLastDate.Month || iToday.Day != iLastDate.Day) {
			GameDataManager.Instance.AttendanceInfo.NewAttendance = true;
			// The first unchecked day in list order is the one granted, so days are claimed in
			// sequence.
			gStruct.UserAttendanceTable unitTable = GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.Find(ob => ob.bChecked == false);
			string[] kvText = TwFunc.GetKVFromText (GetValue ("Day" + unitTable.iDay), ",");
			// Only the checked field is rewritten; ID and count keep their stored values.
			kvText[2] = true.ToString();

			SetValue("Day" + unitTable.iDay, TwFunc.GetStrFromArray(kvText, ","));
			
			SetValue("RemainDay", GetInt("RemainDay") + 1);

			// Rebuilds UserAttendanceTable from the updated keys and saves.
			SetUserAttendance();

			LanguageManager lcLanguage = GameDataManager.Instance.m_LanguageControl;
			// ITEM and UNIT notices also pass sContent, CASH, GOLD and HEART pass only the count,
			// and any other type sends nothing while the day still counts as checked.
			switch(unitTable.sType)
			{
			case "ITEM":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Item("System", string.Format(lcLanguage.XMLGetText("COMMON_10"), unitTable.iDay), lcLanguage.XMLGetText("COMMON_1"), unitTable.sContent, unitTable.iCount, System.DateTime.Now, false);
				break;
			case "UNIT":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Unit("System", string.Format(lcLanguage.XMLGetText("COMMON_10"), unitTable.iDay), lcLanguage.XMLGetText("COMMON_2"), unitTable.sContent, unitTable.iCount, System.DateTime.Now, false);
				break;
			case "CASH":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", string.Format(lcLanguage.XMLGetText("COMMON_10"), unitTable.iDay), lcLanguage.XMLGetText("COMMON_3"), unitTable.iCount, System.DateTime.Now, false);
				break;
			case "GOLD":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Gold("System", string.Format(lcLanguage.XMLGetText("COMMON_10"), unitTable.iDay), lcLanguage.XMLGetText("COMMON_4"), unitTable.iCount, System.DateTime.Now, false);
				break;
			case "HEART":
				MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Heart("System", string.Format(lcLanguage.XMLGetText("COMMON_10"), unitTable.iDay), lcLanguage.XMLGetText("COMMON_5"), unitTable.iCount, System.DateTime.Now, false);
				break;
			default:
				break;
			}
		}
		
		// The last play date is updated on every call, even on a day already claimed.
		MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtLastPlayDate", iToday.ToString("yyyy-MM-dd HH:mm:ss"));

		// AttendanceCount is recounted from the checked entries rather than taken from RemainDay.
		GameDataManager.Instance.AttendanceInfo.AttendanceCount = GameDataManager.Instance.AttendanceInfo.UserAttendanceTable.FindAll(ob => ob.bChecked == true).Count;
	}

	/// <summary>
	/// m_bFirstEnterUnit is set to the inverse of the stored FinishEliteUnit flag; bool.Parse
	/// throws if the stored text is not a boolean string.
	/// </summary>
	public void CheckFinishEliteUnit()
	{
		GameDataManager.Instance.m_bFinishEliteUnit = bool.Parse(GetValue("FinishEliteUnit"));

		if( GameDataManager.Instance.m_bFinishEliteUnit )
		{
			//엘리트 지원군 획득 끝낸 유저.
			GameDataManager.Instance.m_bFirstEnterUnit = false;
		}
		else
		{
			//엘리트 지원군 획득 끝내지 못한 유저.
			GameDataManager.Instance.m_bFirstEnterUnit = true;
		}
	}
}
