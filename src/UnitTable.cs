/*
 * Keeps the player's owned units as comma-separated records in the inherited key/value table and
 * mirrors them into GameDataManager lists. Load reads the stored records plus XML resources for
 * base unit stats, level experience thresholds, level formulas and three disassembly drop tables.
 * SetHaveUnitInfo joins each record with the grade and slot data gathered from the base XML and
 * with the unit's enchants and options. Each operation (add, level, absorb, combine, disassemble,
 * upgrade, delete) edits the stored record through GetValue/SetValue or DeleteUnit and then calls
 * SetHaveUnitInfo, which rebuilds the owned list and saves.
 */
using UnityEngine;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Collections.Generic;
using Mono.Xml;

public class UnitTable : BaseTable
{
	/// <summary>
	/// One row of the default disassembly drop table; public because GetMaterial_Default takes a
	/// list of it.
	/// </summary>
	public struct MaterialDefault
	{
		public string sItemCode;
		public int iDropChance;
		public int iMaxDropCount;
	}
	
	struct MaterialSlot
	{
		public string sSlotTypeString;
		public string sItemCode;
		public int iDropChance;
		public int iMaxDropCount;
	}
	
	struct MaterialSpecial
	{
		public string sUnitNo;
		public string sItemCode;
		public int iDropChance;
		public int iMaxDropCount;
	}
	
	/// <summary>
	/// Per-unit-number data copied from the base XML so that SetHaveUnitInfo can fill grade and
	/// slot fields on owned units; sSlotType and sSlotTypeString receive the same text.
	/// </summary>
	struct UnitExtra
	{
		public int sGrade;
		public string sSlotTypeString;
		public string sSlotType;
	}
	
	/// <summary>
	/// Keyed by sUnitNo. SetHaveUnitInfo indexes it directly, so every stored record must name a
	/// unit number that SetBaseUnitInfo added here.
	/// </summary>
	Dictionary<string, UnitExtra> unitExtraList = new Dictionary<string, UnitExtra>();
	/// <summary>
	/// The three drop lists are sorted by ascending iDropChance after loading, and DisassembleUnit
	/// walks them in that order.
	/// </summary>
	List<MaterialDefault> materialDefault = new List<MaterialDefault>();
	List<MaterialSlot> materialSlot = new List<MaterialSlot>();
	List<MaterialSpecial> materialSpecial = new List<MaterialSpecial>();
	
	/// <summary>
	/// Every base unit kept after the filter in SetBaseUnitInfo; AddUnitInfo looks up a unit's
	/// option template here.
	/// </summary>
	public List<gStruct.BaseUnitInfo> baseUnitList = new List<gStruct.BaseUnitInfo>();
	
	/// <summary>
	/// Registers this instance with SLDatabase under the table name, so the table is reachable as
	/// soon as it is constructed.
	/// </summary>
	public UnitTable() : base()
	{
		tableName = "TB_UnitInfo";
		SLDatabase.Instance.RegisterTable(tableName, this);
	}
	
	public override void WriteDefaultData()
	{
		//ID, U0000001, 레벨, 경험치, 합성횟수, 합성보너스
		database.Add( CreateID().ToString(), "U0000001,1,0,0,0" );
        
        base.WriteDefaultData();
	}
	
	public override void Load()
	{
        // base.Load fills database first; the enchant and option tables are loaded next because
        // SetHaveUnitInfo reads them for each unit.
        base.Load();
        
        SLDatabase.Instance.tbUnitEnchant.Load();
        SLDatabase.Instance.tbUnitOption.Load();
        SLDatabase.Instance.tbUnitCollect.Load();
		
        // Must run before SetHaveUnitInfo, since it fills unitExtraList, which that method indexes
        // for every record.
        SetBaseUnitInfo();
		SetHaveUnitInfo();
		
		SetUnitLevelTableList();
		SetUnitLevelFomulaList();
		
		SetMaterialDefault();
		SetMaterialSlot();
		SetMaterialSpecial();
	}
	
	/// <summary>
	/// Rebuilds HaveUnitInfoList from scratch out of the stored records, so every change to the
	/// table becomes visible only after this runs; it also ends with Save, persisting the table.
	/// </summary>
	public void SetHaveUnitInfo()
	{
		GameDataManager.Instance.HaveUnitInfoList.Clear();

		foreach ( string key in database.Keys )
		{
			// The FID entry is not a unit record and would fail the field parsing below.
			if ( key.Equals("FID") ) continue;
			
			// Record layout is unitNo,level,exp,tryCombineCount,tryCombineBonus; a record with
			// fewer than five fields or a non-numeric field throws here.
			string[] temp = TwFunc.GetKVFromText( database[key].ToString(), "," );
			
			gStruct.HaveUnitInfo item = new gStruct.HaveUnitInfo();
			
			item.ID = int.Parse( key );
			item.sUnitNo = temp[0];
			item.iUnitLevel = int.Parse( temp[1] );
			item.iExp = int.Parse( temp[2] );
			item.iTryCombineCount = int.Parse( temp[3] );
			item.iTryCombineBonus = int.Parse( temp[4] );
			
			// Throws KeyNotFoundException if the unit number was not loaded by SetBaseUnitInfo,
			// for example when that entry was skipped by the sDescription2 filter.
			item.sGrade = unitExtraList[item.sUnitNo].sGrade;
			item.sSlotTypeString = unitExtraList[item.sUnitNo].sSlotTypeString;
			item.sSlotType = unitExtraList[item.sUnitNo].sSlotType;
			
			item.UnitEnchantList = SLDatabase.Instance.tbUnitEnchant.GetUnitEnchant( item.ID );
			item.UnitOptionList = SLDatabase.Instance.tbUnitOption.GetUnitOption( item.ID );
			
			GameDataManager.Instance.HaveUnitInfoList.Add( item );
		}
		
		// The ready list is cleared and refilled per slot type after the owned list is complete,
		// so it is built from the current units.
		GameDataManager.Instance.UseReadyUnitList.Clear();
		
		gFunction.SetUseReadyUnit("SWORD");
		gFunction.SetUseReadyUnit("HAMMER");
		gFunction.SetUseReadyUnit("SPEAR");
		gFunction.SetUseReadyUnit("BOW");
		gFunction.SetUseReadyUnit("MAGIC");
		gFunction.SetUseReadyUnit("MULTI");
		
		Save();
	}
	
	void SetBaseUnitInfo()
	{
		// Resets every bucket before parsing; the switch below writes to indexes 0 to 5, so the
		// array needs at least six slots.
		for ( int i=0; i < GameDataManager.Instance.BaseUnitInfoList.Length; ++i  )
		{
			GameDataManager.Instance.BaseUnitInfoList[i] = new List<gStruct.BaseUnitInfo>();
		}

        SecurityParser parser = new SecurityParser();
        parser.LoadXml( Resources.Load( "Xml/TB_BaseUnit" ).ToString() );
        SecurityElement temp = parser.ToXml();

        foreach( SecurityElement unit in temp.Children )
        {
            gStruct.BaseUnitInfo item = new gStruct.BaseUnitInfo();
            
            foreach ( SecurityElement infos in unit.Children )
            {
                // Tags not listed are ignored, and missing tags leave the field at its default.
                switch ( infos.Tag )
                {
                    case "bBoss":
                        // Any text other than "0" counts as true, including an empty element.
                        item.bBoss = infos.Text.Equals("0") ? false : true;
                        break;
                    case "bUse":
                        item.bUse = infos.Text.Equals("0") ? false : true;
                        break;
                    case "iAttackPower":
                        item.iAttackPower = int.Parse( infos.Text );
                        break;
                    case "iAttackRange":
                        item.iAttackRange = int.Parse( infos.Text );
                        break;
                    case "iAttackSpeed":
                        item.iAttackSpeed = int.Parse( infos.Text );
                        break;
                    case "iCreatePoint":
                        item.iCreatePoint = int.Parse( infos.Text );
                        break;
                    case "iDefencePower":
                        item.iDefencePower = int.Parse( infos.Text );
                        break;
                    case "iHealthPoint":
                        item.iHealthPoint = int.Parse( infos.Text );
                        break;
                    case "iMaxLevel":
                        item.iMaxLevel = int.Parse( infos.Text );
                        break;
                    case "iMaxMaterial":
                        item.iMaxMaterial = int.Parse( infos.Text );
                        break;
                    case "iMoveSpeed":
                        item.iMoveSpeed = int.Parse( infos.Text );
                        break;
                    case "iSlotPoint":
                        item.iSlotPoint = int.Parse( infos.Text );
                        break;
                    case "sGrade":
                        item.sGrade = int.Parse( infos.Text );
                        break;
                    case "sDescription":
                        item.sDescription = infos.Text;
                        break;
                    case "sImageURL":
                        item.sImageURL = infos.Text;
                        break;
                    case "sSlotTypeString":
                        item.sSlotTypeString = infos.Text;
                        break;
                    case "sUnitName":
                        item.sUnitName = infos.Text;
                        break;
                    case "sUnitNo":
                        item.sUnitNo = infos.Text;
                        break;
                    case "sVersion":
                        item.sVersion = infos.Text;
                        break;
                    case "sGroup":
                        item.sGroup = infos.Text;
                        break;
                    case "sDescription2":
                        item.sDescription2 = infos.Text;
                        break;
                    case "sUnitOption":
                        item.sUnitOption = infos.Text;
                        break;
                    case "sUnitValue":
                        item.sUnitValue = infos.Text;
                    break;
                }
            }
			
			// Entries with this exact marker are dropped entirely: they enter no bucket,
			// baseUnitList or unitExtraList.
			if ( !string.IsNullOrEmpty(item.sDescription2) && item.sDescription2.Equals("?? ??") ) continue; //제작중 입니다라는 의미
			
			// Slot types map to buckets 0 to 4; MULTI, any other text, or a missing slot type all
			// fall into bucket 5.
			switch ( item.sSlotTypeString )
			{
				case "SWORD":
				GameDataManager.Instance.BaseUnitInfoList[0].Add( item );
				break;
				
				case "HAMMER":
				GameDataManager.Instance.BaseUnitInfoList[1].Add( item );
				break;
				
				case "SPEAR":
				GameDataManager.Instance.BaseUnitInfoList[2].Add( item );
				break;
				
				case "BOW":
				GameDataManager.Instance.BaseUnitInfoList[3].Add( item );
				break;

				case "MAGIC":
				GameDataManager.Instance.BaseUnitInfoList[4].Add( item );
				break;
				
				default:
				GameDataManager.Instance.BaseUnitInfoList[5].Add( item );
				break;
			}
			
			baseUnitList.Add( item ); //팩 뽑기를 위한것
			UnitExtra data = new UnitExtra();
			data.sGrade = item.sGrade;
			data.sSlotType = item.sSlotTypeString;
			data.sSlotTypeString = item.sSlotTypeString;
			// Dictionary.Add throws on a repeated sUnitNo, and unitExtraList is never cleared, so
			// each unit number may appear only once per load.
			unitExtraList.Add( item.sUnitNo, data );
        }
    }
	
	void SetUnitLevelTableList()
	{
		SecurityParser parser = new SecurityParser();
        parser.LoadXml( Resources.Load( "Xml/TB_UnitLevelTable" ).ToString() );
        SecurityElement temp = parser.ToXml();

        foreach( SecurityElement unit in temp.Children )
        {
            gStruct.UnitLevelTable item = new gStruct.UnitLevelTable();
            
            foreach ( SecurityElement infos in unit.Children )
            {
                switch ( infos.Tag )
                {
					case "iNeedExpForNextLevel":
					item.iNeedExpForNextLevel = int.Parse( infos.Text );
					break;

					case "iUnitLevel":
					item.iUnitLevel = int.Parse( infos.Text );
					break;
					
					case "iGrade":
					item.iGrade = int.Parse( infos.Text );
					break;
				}
			}
			
			// Appends to the shared list without clearing it, so rows from every call accumulate.
			GameDataManager.Instance.UnitLevelTableList.Add( item );
		}
	}
	
	void SetUnitLevelFomulaList()
	{
		SecurityParser parser = new SecurityParser();
        parser.LoadXml( Resources.Load( "Xml/TB_UnitFomula" ).ToString() );
        SecurityElement temp = parser.ToXml();

        foreach( SecurityElement unit in temp.Children )
        {
            gStruct.UnitLevelFomula item = new gStruct.UnitLevelFomula();
            
            foreach ( SecurityElement infos in unit.Children )
            {
                switch ( infos.Tag )
                {
					case "iAttackPower":
					item.iAttackPower = int.Parse( infos.Text );
					break;
					
					case "iAttackRange":
					item.iAttackRange = int.Parse( infos.Text );
					break;

					case "iAttackSpeed":
					item.iAttackSpeed = int.Parse( infos.Text );
					break;

					case "iDefencePower":
					item.iDefencePower = int.Parse( infos.Text );
					break;
					
					case "iHealthPoint":
					item.iHealthPoint = int.Parse( infos.Text );
					break;
					
					case "iMoveSpeed":
					item.iMoveSpeed = int.Parse( infos.Text );
					break;
					
					case "sSlotType":
					item.sSlotType = infos.Text;
					break;
					
					case "iGrade":
					item.iGrade = int.Parse( infos.Text );
					break;
				}
			}
			
			// Each row is a per-slot-type and per-grade stat formula; like the level table, the
			// list is appended to, not replaced.
			GameDataManager.Instance.UnitLevelFomulaList.Add( item );
		}
	}
	
	void SetMaterialDefault()
	{
		SecurityParser parser = new SecurityParser();
        parser.LoadXml( Resources.Load( "Xml/TB_UnitMaterialDefault" ).ToString() );
        SecurityElement temp = parser.ToXml();

        foreach( SecurityElement unit in temp.Children )
        {
            MaterialDefault item = new MaterialDefault();
            
            foreach ( SecurityElement infos in unit.Children )
            {
                switch ( infos.Tag )
                {
					case "sItemCode":
					item.sItemCode = infos.Text;
					break;
					
					case "iDropChance":
					item.iDropChance = int.Parse( infos.Text );
					break;
					
					case "iMaxDropCount":
					item.iMaxDropCount = int.Parse( infos.Text );
					break;
				}
			}
			
			materialDefault.Add( item );
		}
		// This comparer is a consistent ordering on drop chance, so the result of the sort is
		// well defined. It is meant to put lower drop chances first.
		materialDefault.Sort(delegate(MaterialDefault x, MaterialDefault y) { return x.iDropChance.CompareTo( y.iDropChance ); });
	}
	
	void SetMaterialSlot()
	{
		SecurityParser parser = new SecurityParser();
        parser.LoadXml( Resources.Load( "Xml/TB_UnitMaterialSlot" ).ToString() );
        SecurityElement temp = parser.ToXml();

        foreach( SecurityElement unit in temp.Children )
        {
            MaterialSlot item = new MaterialSlot();
            
            foreach ( SecurityElement infos in unit.Children )
            {
                switch ( infos.Tag )
                {
					case "sSlotTypeString":
					item.sSlotTypeString = infos.Text;
					break;
					
					case "sItemCode":
					item.sItemCode = infos.Text;
					break;
					
					case "iDropChance":
					item.iDropChance = int.Parse( infos.Text );
					break;
					
					case "iMaxDropCount":
					item.iMaxDropCount = int.Parse( infos.Text );
					break;
				}
			}
			
			materialSlot.Add( item );
		}
		// Ascending order means rarer drops are tested first in DisassembleUnit and
		// GetMaterial_Default.
		materialSlot.Sort(delegate(MaterialSlot x, MaterialSlot y) { return x.iDropChance.CompareTo( y.iDropChance ); });
	}
	
	void SetMaterialSpecial()
	{
		SecurityParser parser = new SecurityParser();
        parser.LoadXml( Resources.Load( "Xml/TB_UnitMaterialSpecial" ).ToString() );
        SecurityElement temp = parser.ToXml();

        foreach( SecurityElement unit in temp.Children )
        {
            MaterialSpecial item = new MaterialSpecial();
            
            foreach ( SecurityElement infos in unit.Children )
            {
                switch ( infos.Tag )
                {
					case "sUnitNo":
					item.sUnitNo = infos.Text;
					break;
					
					case "sItemCode":
					item.sItemCode = infos.Text;
					break;
					
					case "iDropChance":
					item.iDropChance = int.Parse( infos.Text );
					break;
					
					case "iMaxDropCount":
					item.iMaxDropCount = int.Parse( infos.Text );
					break;
				}
			}
			
			materialSpecial.Add( item );
		}
		materialSpecial.Sort(delegate(MaterialSpecial x, MaterialSpecial y) { return x.iDropChance.CompareTo( y.iDropChance ); });
	}
	
	/// <summary>
	/// Adds a new owned unit at level 1 and rolls its options from the base unit's sUnitOption
	/// template, then rebuilds the owned list.
	/// </summary>
	public void AddUnitInfo( string unitNo )
	{
		// The collection entry is added only the first time this unit number is owned.
		if ( GameDataManager.Instance.UnitCollectionList.FindAll( ( ob ) => ob.sUnitNo == unitNo ).Count == 0 ) SLDatabase.Instance.tbUnitCollect.AddCollectInfo( unitNo );
		
		int id = CreateID();
		// The record is written before the options so the options can be keyed by the new id.
		SetValue<string>( id.ToString(), unitNo + ",1,0,0,0" );
		
		gStruct.BaseUnitInfo baseInfo = baseUnitList.Find( (ob) => ob.sUnitNo == unitNo );
		
		string unitOption = baseInfo.sUnitOption;
		
		if ( !string.IsNullOrEmpty( unitOption ) )
		{
			// Template format is options separated by "|", each "CODE,ranges", where ranges are
			// separated by "-" and each range is "min~max"; because "-" splits ranges, a bound
			// cannot carry a minus sign.
			string[] unitOptions = unitOption.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries );
						
			bool isHidden = false;
			string HiddenValue = string.Empty;
			
			foreach ( string option in unitOptions )
			{
				string[] optionInfo = option.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries );
				
				string sOptionCode = optionInfo[0];
				string sValue = string.Empty;
				
				// Once OPT00510 has been rolled, any later option whose numeric code lies in 500
				// to 599 copies its value instead of rolling. Example: "OPT00510,1~5|OPT00520,2~3"
				// rolls a value for the first and reuses that same text for the second, since
				// "OPT00520" strips to 520.
				if ( isHidden )
				{
					// Only codes after the hidden option are parsed as numbers, so a later code
					// that is not "OPT" followed by digits throws here.
					int temp = int.Parse( sOptionCode.Replace( "OPT", string.Empty ) );
					
					if ( temp >= 500 && temp < 600 )
					{
						sValue = HiddenValue;
					}
				}
				
				if ( string.IsNullOrEmpty( sValue ) )
				{
					string[] values = optionInfo[1].Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries );
					foreach ( string value in values )
					{
						// Multiple ranges produce values joined by "-", such as "1.5-3.2", in the
						// same order as the template.
						if ( !string.IsNullOrEmpty( sValue ) ) sValue += "-";
						string[] realValues = value.Split(new string[] { "~" }, StringSplitOptions.RemoveEmptyEntries );
						
						double minValue = double.Parse( realValues[0] );
						double maxValue = double.Parse( realValues[1] );
						
						double realValue = GetRandomValue( minValue, maxValue, 1 );

						sValue += realValue.ToString();
					}
					
					if ( sOptionCode.Equals("OPT00510") ) //히든 옵션인가
					{
						isHidden = true;
						HiddenValue = sValue;
					}
				}
				
				gStruct.UnitOption userOption = new gStruct.UnitOption();
				userOption.sOptionCode = sOptionCode;
				userOption.sValue = sValue;
				
				SLDatabase.Instance.tbUnitOption.AddUnitOption( id, userOption );
			}
		}

		// Rebuilds the owned list so the new unit shows up with the options just written.
		SetHaveUnitInfo();
	}
	
	/// <summary>
	/// Charges 80 through HandleGameCash, marks the multislot open and sets its expiry seven days
	/// from the local time; it returns true without checking the charge.
	/// </summary>
	public bool OpenSpecialSlot()
    {
        SLDatabase.Instance.tbUser.HandleGameCash( false, 80 );
		
        SLDatabase.Instance.tbUser.SetUserInfo("bOpenMultislot", true.ToString() );
        SLDatabase.Instance.tbUser.SetUserInfo("dtMultislotExpire", DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss") );

        GameDataManager.Instance.UserInfo.bOpenMultislot = true;
        return true;
    }
	
	/// <summary>
	/// Each of the three drop lists yields at most one item, so disItems gains zero to three
	/// entries. Within a list, entries are tried from lowest chance up, each with its own
	/// independent roll, and the first hit ends that list. Entries are not matched against the
	/// unit's slot type or unit number.
	/// </summary>
	public bool DisassembleUnit( gStruct.HaveUnitInfo unitInfo, ref List<gStruct.SingleItem> disItems )
	{
		foreach ( MaterialDefault data in materialDefault )
		{
			// Random.Range with int arguments excludes the maximum, so the roll is 1 to 100; an
			// iDropChance of 30 hits on 30 of those values.
			if ( UnityEngine.Random.Range(1, 101) <= data.iDropChance )
			{
				gStruct.SingleItem item = new gStruct.SingleItem();
				
				item.sItemCode = data.sItemCode;
				// Count is 1 to iMaxDropCount inclusive; a max of 3 gives 1, 2 or 3.
				item.iItemCount = UnityEngine.Random.Range(1, data.iMaxDropCount+1);
				
				disItems.Add( item );
				break;
			}
		}
		
		foreach ( MaterialSlot data in materialSlot )
		{
			if ( UnityEngine.Random.Range(1, 101) <= data.iDropChance )
			{
				gStruct.SingleItem item = new gStruct.SingleItem();
				
				item.sItemCode = data.sItemCode;
				item.iItemCount = UnityEngine.Random.Range(1, data.iMaxDropCount+1);
				
				disItems.Add( item );
				break;
			}
		}
		
		foreach ( MaterialSpecial data in materialSpecial )
		{
			if ( UnityEngine.Random.Range(1, 101) <= data.iDropChance )
			{
				gStruct.SingleItem item = new gStruct.SingleItem();
				
				item.sItemCode = data.sItemCode;
				item.iItemCount = UnityEngine.Random.Range(1, data.iMaxDropCount+1);
				
				disItems.Add( item );
				break;
			}
		}
		
		// The unit is removed before the items are granted; afterwards the loop grants every entry
		// in disItems, including any it held on entry.
		DeleteUnit( unitInfo.ID.ToString() );
		
		foreach ( gStruct.SingleItem item in disItems )
		{
			SLDatabase.Instance.tbInventory.HandleItemInfo( item.sItemCode, true, item.iItemCount );
		}
		
		SetHaveUnitInfo();
		
		return true;
	}
	
	/// <summary>
	/// Adds addExp to the unit and levels it up while the leftover covers the need for the current
	/// level and grade, recursing with the leftover. Example: level 3, exp 40, need 100, add 150
	/// gives 90 left, so the unit becomes level 4 with exp 0 and recurses with 90. Returns the
	/// number of levels gained; the ref unit is updated so the caller sees the new level.
	/// </summary>
	public int UnitExpUp( ref gStruct.HaveUnitInfo unit, int addExp, int levelUpCount = 0 ) //addExp만큼 경험치를 얻었을시
	{     
		// Level 20 is the hard cap: no exp is added and 0 levels are returned.
		if ( unit.iUnitLevel == 20 ) return 0;
		
		int currentExp = unit.iExp;
		
		int level = unit.iUnitLevel;
		int grade = unit.sGrade;
		
		int needExp = GameDataManager.Instance.UnitLevelTableList.Find( ( ob ) => ob.iUnitLevel == level && ob.iGrade == grade ).iNeedExpForNextLevel;
		
		int resultExp = currentExp + addExp - needExp;
		
		if ( resultExp >= 0 )
		{
			// The next-level check ignores grade; without any row for level+1 the unit stays put
			// and its exp is clamped to needExp, dropping the surplus.
			if ( GameDataManager.Instance.UnitLevelTableList.FindAll( ( ob ) => ob.iUnitLevel == level + 1 ).Count > 0 ) //다음 레벨이 있음 == 20레벨은 없음
			{
				unit.iUnitLevel++;
				unit.iExp = 0;
				
				levelUpCount++;
				
				// The level and exp fields of the stored record are rewritten before recursing, so
				// each step is persisted.
				string[] temp = TwFunc.GetKVFromText( GetValue( unit.ID.ToString() ), "," );
				temp[1] = unit.iUnitLevel.ToString();
				temp[2] = unit.iExp.ToString();
				
				SetValue<string>( unit.ID.ToString(), TwFunc.GetStrFromArray( temp, "," ) );
				
				if ( unit.iUnitLevel == 20 )
				{
					// Reaching level 20 returns at once; the leftover exp is discarded and
					// SetHaveUnitInfo is not called on this path.
					return levelUpCount;
				}
				
				return UnitExpUp( ref unit, resultExp, levelUpCount );
			}
			else //20레벨이면
			{
				unit.iExp = needExp;
			}
		}
		else
		{
			// Not enough for a level: this equals currentExp + addExp.
			unit.iExp = needExp + resultExp;
		}
		
		string[] temp2 = TwFunc.GetKVFromText( GetValue( unit.ID.ToString() ), "," );
		temp2[2] = unit.iExp.ToString();
		
		SetValue<string>( unit.ID.ToString(), TwFunc.GetStrFromArray( temp2, "," ) );

		SetHaveUnitInfo();
		
		return levelUpCount;
	}
	
	/// <summary>
	/// Feeds the units listed in stuffCode ("+"-separated ids) into the main unit, deleting each
	/// one, then applies the summed exp through UnitExpUp. The out values are the total exp added
	/// (original), the last stuff unit's bonus (overwritten each pass) and the rolled bonus
	/// percent.
	/// </summary>
	public bool UnitAbsorb( int mainUnitID, string stuffCode, out int original, out int bonus, out int percent )
	{
		gStruct.HaveUnitInfo mainUnit = GameDataManager.Instance.HaveUnitInfoList.Find( ( ob ) => ob.ID == mainUnitID );
		string[] stuffString = TwFunc.GetKVFromText( stuffCode, "+" );
		
		bonus = 0;
		original = 0;
		percent = 0;
		
		// With n stuff units the percent is 0 to 5n-1; three units give 0 to 14.
		percent = UnityEngine.Random.Range(0, stuffString.Length * 5);
		
		foreach ( string str in stuffString )
		{
			int unitExp = 0;
			gStruct.HaveUnitInfo unit = GameDataManager.Instance.HaveUnitInfoList.Find( ( ob ) => ob.ID == int.Parse(str) );
			
			// A match is a substring test: the main unit's slot type string must contain the stuff
			// unit's.
			if ( mainUnit.sSlotTypeString.Contains( unit.sSlotTypeString ) )  //속성 일치
			{
				if ( unit.iUnitLevel > 1 ) //전레벨 경험치 값
				{
					unitExp = GameDataManager.Instance.UnitLevelTableList.Find( ( ob ) => ob.iUnitLevel == unit.iUnitLevel-1 && ob.iGrade == unit.sGrade ).iNeedExpForNextLevel;
				}
				else
				{
					// A level-1 stuff unit gives half of its own level need on a match, and a
					// quarter on a mismatch; higher levels give the previous level's full need on
					// a match, half on a mismatch.
					unitExp = (int)(GameDataManager.Instance.UnitLevelTableList.Find( ( ob ) => ob.iUnitLevel == unit.iUnitLevel && ob.iGrade == unit.sGrade ).iNeedExpForNextLevel * 0.5f);
				}
			}
			else //속성 불일치
			{
				if ( unit.iUnitLevel > 1 ) //전레벨 경험치 값의 50%
				{
					unitExp = (int)(GameDataManager.Instance.UnitLevelTableList.Find( ( ob ) => ob.iUnitLevel == unit.iUnitLevel-1 && ob.iGrade == unit.sGrade ).iNeedExpForNextLevel * 0.5f);
				}
				else //경험치 그자체의 25%
				{
					unitExp = (int)(GameDataManager.Instance.UnitLevelTableList.Find( ( ob ) => ob.iUnitLevel == unit.iUnitLevel && ob.iGrade == unit.sGrade ).iNeedExpForNextLevel * 0.25f);
				}
			}
			
			// Truncated integer bonus; unitExp 200 with percent 10 gives 20, so original grows by
			// 220.
			bonus = (int)(unitExp * percent * 0.01f);
			original += (unitExp + bonus);
			// Every stuff unit also adds the level-5 exp need for its grade, regardless of its own
			// level.
			original += GameDataManager.Instance.UnitLevelTableList.Find( ( ob ) => ob.iUnitLevel == 5 && ob.iGrade == unit.sGrade ).iNeedExpForNextLevel;
			DeleteUnit( str );
		}
		
        int check1 = mainUnit.iUnitLevel;
        int check2 = UnitExpUp( ref mainUnit, original );
        // check2 > 0 means at least one level was gained; quest events fire only when this absorb
        // crosses level 10 or level 20.
        if (check1 < 10 && mainUnit.iUnitLevel >= 10 && check2 > 0) SLDatabase.Instance.tbQuest.OnQuestEvent("QST00017", 1);
        if (check1 < 20 && mainUnit.iUnitLevel >= 20 && check2 > 0) SLDatabase.Instance.tbQuest.OnQuestEvent("QST00045", 1);


        SetHaveUnitInfo();
		return true;
	}
	
	/// <summary>
	/// Tries to merge two owned units of the base unit's grade into one unit of the next box tier,
	/// charging expGold first. On failure the added unit is still consumed, a default material is
	/// granted and the base unit's stored combine bonus grows. Returns false only when the grade is
	/// too high, before any charge.
	/// </summary>
	public bool UnitCombine( int baseUnitID, int addUnitID, int expGold, ref bool CombineResult, ref string newUnitID, ref gStruct.SingleItem DismantleItem )
	{
		gStruct.HaveUnitInfo baseUnitInfo = GameDataManager.Instance.HaveUnitInfoList.Find( ( ob ) => ob.ID == baseUnitID );
		
		int currentGrade = baseUnitInfo.sGrade;
		
		if ( currentGrade >= 3 ) return false; //3일때는 합성 불가
		
		// Gold is deducted before the roll, so it is spent whether the combine succeeds or fails.
		SLDatabase.Instance.tbUser.HandleGameMoney( false, expGold );
		
		gStruct.HaveUnitInfo unit1 = GameDataManager.Instance.HaveUnitInfoList.Find( ( ob ) => ob.ID == baseUnitID );
		gStruct.HaveUnitInfo unit2 = GameDataManager.Instance.HaveUnitInfoList.Find( ( ob ) => ob.ID == addUnitID );
		
		int unit1Level = unit1.iUnitLevel;
		int unit2Level = unit2.iUnitLevel;
		
		gStruct.GradeTable unit1Grade = GameDataManager.Instance.GradeTableList.Find( ( ob ) => ob.iGrade == currentGrade && ob.iLevel == unit1Level );
		// Both rows are looked up with the base unit's grade, not each unit's own grade.
		gStruct.GradeTable unit2Grade = GameDataManager.Instance.GradeTableList.Find( ( ob ) => ob.iGrade == currentGrade && ob.iLevel == unit2Level );
		
		int bEvent = SLDatabase.Instance.tbConfig.GetInt("EVENT_BONUS_COMBINE_CHANCE");
		int totalChance = unit1Grade.iCombineChance + unit2Grade.iCombineChance; //합성의뢰 확률표에 따른 확률 합
		
		totalChance += unit1.iTryCombineBonus; //실패보너스 : 처음과 다르게 실패시 가지고 있는 주 유닛의 시도횟수당 보너스 증가
		
		totalChance += bEvent; //합성할때 보너스
		
		// The roll is 0 to 100 inclusive, and success needs roll < totalChance, so a totalChance
		// of 30 succeeds on 30 of 101 values and any total above 100 always succeeds.
		if ( UnityEngine.Random.Range(0, 101) < totalChance ) //합성 성공
		{
			string[] temp = new string[] { "IBOX0014", "IBOX0015" };
			
			// Grade 1 picks the first box code and grade 2 the second; grades of 3 or more were
			// rejected above.
			string ibox = temp[currentGrade - 1]; //각각 2,3성
			
			newUnitID = SLDatabase.Instance.tbShop.PickUpBox( ibox );
			
			DeleteUnit( baseUnitID.ToString() );
			DeleteUnit( addUnitID.ToString() );
			
			// AddUnitInfo ends with SetHaveUnitInfo, so no separate rebuild is needed on this
			// branch.
			AddUnitInfo( newUnitID );
			CombineResult = true;
		}
		else
		{
			//합성 실패시 합성의뢰 분해율표에 따른 아이템 제공 + 합성 보너스 부여
			DismantleItem = GetMaterial_Default( materialDefault );
			SLDatabase.Instance.tbInventory.HandleItemInfo( DismantleItem.sItemCode, true, DismantleItem.iItemCount );

			CombineResult = false;
			
			string[] temp = TwFunc.GetKVFromText( GetValue( baseUnitID.ToString() ), "," );
			// Only the combine bonus field is rewritten; the try count field is left as stored.
			temp[4] = (baseUnitInfo.iTryCombineBonus + unit2Grade.iFailureBonus).ToString(); //기존에 주 유닛의 횟수를 참고하여 보너스 횟수 증가
			SetValue<string>( baseUnitID.ToString(), TwFunc.GetStrFromArray( temp, "," ) );
			
			DeleteUnit( addUnitID.ToString() );
			
			SetHaveUnitInfo();
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns the first entry whose independent 1 to 100 roll is within its chance, trying entries
	/// in list order, with a count of 1 to iMaxDropCount; if nothing hits, the item has an empty
	/// code and count 0.
	/// </summary>
	public gStruct.SingleItem GetMaterial_Default( List<UnitTable.MaterialDefault> unitDefault )
	{
		string itemCode = string.Empty;
		int getCount = 0;
		
		foreach ( UnitTable.MaterialDefault item in unitDefault )
		{
			if ( UnityEngine.Random.Range(1, 101) <= item.iDropChance )
			{
				itemCode = item.sItemCode;
				getCount = UnityEngine.Random.Range(1, item.iMaxDropCount+1);
				break;
			}
		}
		
		return new gStruct.SingleItem( itemCode, getCount );
	}
	
	/// <summary>
	/// Raises the stored level field by one without touching exp or checking the level-20 cap used
	/// by UnitExpUp.
	/// </summary>
	public void Upgrade( int unitID )
	{
		string[] temp2 = TwFunc.GetKVFromText( GetValue( unitID.ToString() ), "," );
		temp2[1] = (int.Parse( temp2[1] ) + 1).ToString();
		
		SetValue<string>( unitID.ToString(), TwFunc.GetStrFromArray( temp2, "," ) );

		SetHaveUnitInfo();
	}
	
	/// <summary>
	/// Removes the unit record and its enchants and options, and saves, but does not rebuild
	/// HaveUnitInfoList; callers run SetHaveUnitInfo afterwards.
	/// </summary>
	public void DeleteUnit( string unitID )
	{
		DeleteKey( unitID );
		SLDatabase.Instance.tbUnitEnchant.RemoveEnchant( unitID );
		SLDatabase.Instance.tbUnitOption.RemoveOption( unitID );

		Save();
	}
}
