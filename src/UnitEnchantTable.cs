/*
 * Keeps each unit's enchantments as one stored string per unit ID, with entries of "stat,value"
 * joined by ";", and mirrors them into enchantList. Load and every change rebuild the whole mirror
 * through SetUnitEnchant, which then calls Save.
 */
using UnityEngine;
using System.Collections.Generic;
using gStruct;

public class UnitEnchantTable : BaseTable {

	public Dictionary<string, List<UnitEnchant>> enchantList = new Dictionary<string, List<UnitEnchant>>();

	public UnitEnchantTable() {
		tableName = "TB_UnitEnchant";
		SLDatabase.Instance.RegisterTable(tableName, this);
	}

	public override void WriteDefaultData() {
		base.WriteDefaultData();
	}

	public override void Load() {
		base.Load();
		SetUnitEnchant();
	}

	void SetUnitEnchant() {
		enchantList.Clear();
		foreach(string key in database.Keys) {
			enchantList.Add(key, new List<UnitEnchant>());
			// For "ATK,4;DEF,5" this yields two UnitEnchant entries, ATK 4 and DEF 5, so each part
			// must hold a stat name, a comma and an integer.
			string[] tempEnchantList = TwFunc.GetKVFromText(database[key].ToString(), ";");
			foreach(string part in tempEnchantList) {
				UnitEnchant enchant = new UnitEnchant();
				string[] temp = TwFunc.GetKVFromText(part, ",");
				enchant.sEnchantStat = temp[0];
				enchant.iValue = int.Parse(temp[1]);
				enchantList[key].Add(enchant);
			}
		}
		Save();
	}

	public bool UseElixir(int unitID, string itemCode, ref string enchantType, ref int enchantValue) {
		string temp = GetValue(unitID.ToString());
		int count = temp == null ? 0 : TwFunc.GetKVFromText(temp, ";").Length;
		// A unit holds at most five enchantments, and a sixth elixir is refused before the item is
		// looked up or consumed.
		if(count >= 5)
		    return false;

		BaseItemInfo tempInfo = GameDataManager.Instance.BaseItemInfoList.Find (delegate(BaseItemInfo ob) {
			return ob.sItemCode == itemCode;
		});
		enchantType = tempInfo.sEtc;
		// Integer Random.Range excludes its upper bound, so the value is 3 to 6.
		enchantValue = Random.Range(3, 7);
		if(temp == null)
			temp = enchantType + "," + enchantValue;
		else
			temp += ";" + enchantType + "," + enchantValue;
		SetValue(unitID.ToString(), temp);
		SLDatabase.Instance.tbInventory.HandleItemInfo(itemCode, false, 1);
		// Rebuilt so that enchantList matches the new string before unit info is recomputed from
		// it.
		SetUnitEnchant();
		SLDatabase.Instance.tbUnit.SetHaveUnitInfo();
		return true;
	}

	public List<UnitEnchant> GetUnitEnchant(int unitID) {
		if(enchantList.ContainsKey(unitID.ToString())) {
			return enchantList[unitID.ToString()];
		}
		else
			return new List<UnitEnchant>();
	}

	public void RemoveEnchant(string unitID) {
		if(enchantList.ContainsKey(unitID)) {
			DeleteKey(unitID); 
			SetUnitEnchant();
		}
	}
}
