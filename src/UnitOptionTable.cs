/*
 * Stores every option as its own row under a generated ID, with the value
 * "unitID,optionCode,value". SetUnitOption groups the rows per unit into optionList and keeps
 * their row IDs, in the same order, in optionIDList so that RemoveOption can delete them. Each
 * change rebuilds both and calls Save.
 */
using UnityEngine;
using System.Collections.Generic;
using gStruct;

public class UnitOptionTable : BaseTable {
	
	public Dictionary<string, List<UnitOption>> optionList = new Dictionary<string, List<UnitOption>>();
	public Dictionary<string, List<int>> optionIDList = new Dictionary<string, List<int>>();
	
	public UnitOptionTable() {
		tableName = "TB_UnitOption";
		SLDatabase.Instance.RegisterTable(tableName, this);
	}
	
	public override void WriteDefaultData() {
		base.WriteDefaultData();
	}
	
	public override void Load() {
		base.Load();
		SetUnitOption();
	}
	
	void SetUnitOption() {
		optionList.Clear();
		optionIDList.Clear();
		foreach(string key in database.Keys) {
			// The FID row is not an option row and is skipped.
			if(key == "FID")
				continue;
			string[] value = TwFunc.GetKVFromText(database[key].ToString(), ",");
			UnitOption unitOption = new UnitOption();
			unitOption.sOptionCode = value[1];
			unitOption.sValue = value[2];
			if(!optionList.ContainsKey(value[0])) {
				optionList.Add(value[0], new List<UnitOption>());
				optionIDList.Add(value[0], new List<int>());
			}
			optionList[value[0]].Add(unitOption);
			// Row keys other than FID must parse as integers.
			optionIDList[value[0]].Add(int.Parse(key));
		}
		Save();
	}

	public void AddUnitOption(int UnitID, UnitOption option) {
		SetValue(CreateID().ToString(), UnitID.ToString() + "," + option.sOptionCode + "," + option.sValue);
		SetUnitOption();
	}

	public List<UnitOption> GetUnitOption(int unitID) {
		if(optionList.ContainsKey(unitID.ToString())) {
			return optionList[unitID.ToString()];
		}
		else
			return new List<UnitOption>();
	}

	/// <summary>
	/// Deletes every stored row of the unit, then rebuilds; an unknown unit changes nothing.
	/// </summary>
	public void RemoveOption(string unitID) {
		if(optionIDList.ContainsKey(unitID)) {
			foreach(int key in optionIDList[unitID]) {
				DeleteKey(key.ToString());
			}
			SetUnitOption(); 
		}
	}
}
