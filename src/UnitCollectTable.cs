/*
 * Records which unit codes have been collected as rows of TB_UnitCollect keyed by unit code, and
 * mirrors them into GameDataManager.UnitCollectionList, rebuilding the list and saving after each
 * change.
 */
using UnityEngine;

public class UnitCollectTable : BaseTable
{
    public UnitCollectTable()
    {
        this.tableName = "TB_UnitCollect";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(this.tableName, this);
    }

    public override void WriteDefaultData()
    {
        base.WriteDefaultData();
    }

    public override void Load()
    {
        base.Load();
        SetUnitCollect();
    }

    public void SetUnitCollect()
    {
        GameDataManager.Instance.UnitCollectionList.Clear();

        foreach (string key in this.database.Keys)
        {
            gStruct.UnitCollection temp = new gStruct.UnitCollection();
            temp.ID = System.Convert.ToInt32(database[key]);
            temp.sUnitNo = key;

            GameDataManager.Instance.UnitCollectionList.Add(temp);
        }

        this.Save();
    }

    /// <summary>
    /// Only a code that is not yet stored is added, with value 1; repeated calls do nothing.
    /// </summary>
    public void AddCollectInfo(string unitCode)
    {
        if (this.HasKey(unitCode) == false)
        {
            this.SetValue(unitCode, "1");

            SetUnitCollect();
        }
    }
}
