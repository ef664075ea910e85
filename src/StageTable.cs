/*
 * Stores each stage area's best stars and score as "stars,score" rows keyed by the area number,
 * and loads the stage, reward, common-reward and stage-view definitions from XML resources. Load
 * reads the definitions first, since SetStageViewInfo copies item codes out of the reward lists
 * that SetStageReward builds, and then derives the best cleared stage. Entering a stage goes
 * through SetStageInfo(Dictionary), which spends items, currency and a heart; finishing one goes
 * through UpdateStageInfo, which updates the row and the best record. GetStageReward and
 * GetCommonReward draw items by weighted random choice over the loaded lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;
using System;

public class StageTable : BaseTable
{
    /// <summary>
    /// The highest area whose stored stars are non-zero, rebuilt by SetStageRecord; all zeros when
    /// no stage is cleared.
    /// </summary>
    public gStruct.MyStageRecord bestStageRecord = new gStruct.MyStageRecord();
    /// <summary>
    /// Area number to its drop entries; each list is sorted by ascending iDropChance once loading
    /// is done.
    /// </summary>
    private Dictionary<int, List<StageReward>> stageRewardList = new Dictionary<int, List<StageReward>>();
	/// <summary>
	/// Every common drop row, including ones with zero chance; GetCommonReward filters those out on
	/// each call.
	/// </summary>
	private List<CommonStageReward> CMstageRewardList = new List<CommonStageReward>();
    /// <summary>
    /// Area number to stage definition from TB_Stage; SetStageInfo(Dictionary) looks the entered
    /// stage up here.
    /// </summary>
    private Dictionary<int, gStruct.StageInfo> stages = new Dictionary<int, gStruct.StageInfo>();

    public StageTable() : base()
    {
        this.tableName = "TB_StageInfo";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(this.tableName, this);
    }

    public override void WriteDefaultData()
    {
        // Area 1 starts with 0 stars and score 0, so a new player has a row but no cleared stage.
        database.Add("1", "0,0");
        base.WriteDefaultData();
    }

    /// <summary>
    /// SetStageReward must run before SetStageViewInfo, which copies item codes from
    /// stageRewardList; SetStageRecord reads this.database, which base.Load fills.
    /// </summary>
    public override void Load()
    {
        base.Load();
        this.SetStageInfo();
        this.SetStageReward();
        this.SetCommonStageReward();
        this.SetStageViewInfo();
        this.SetStageRecord();
    }

    public void SetStageReward()
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_StageReward").ToString());
        SecurityElement se = sp.ToXml();
        // StageReward is a struct created once outside the loop, so each Add stores a copy, and a
        // row lacking a tag keeps that field's value from the row before it.
        StageReward pList = new StageReward();
        foreach (SecurityElement elementA in se.Children)
        {
            foreach (SecurityElement elementB in elementA.Children)
            {
                if (elementB.Tag == "iArea")
                    pList.iArea = int.Parse(elementB.Text);
                else if (elementB.Tag == "sItemCode")
                    pList.sItemCode = elementB.Text;
                else if (elementB.Tag == "iDropChance")
                    pList.iDropChance = int.Parse(elementB.Text);
            }
            if (!stageRewardList.ContainsKey(pList.iArea)) stageRewardList.Add(pList.iArea, new List<StageReward>());
            stageRewardList[pList.iArea].Add(pList);
        }
        // Ascending order puts the rarest items first, which fixes their order in the stage-view
        // lists and the order of the cumulative ranges in GetStageReward.
        foreach (int key in stageRewardList.Keys )
            stageRewardList[key].Sort((x, y) => { return x.iDropChance.CompareTo(y.iDropChance); });
    }

	public void SetCommonStageReward()
	{
		SecurityParser sp = new SecurityParser();
		sp.LoadXml(Resources.Load("Xml/TB_CommonStageReward").ToString());
		SecurityElement se = sp.ToXml();
		// Same single-struct pattern as SetStageReward: each Add copies the value, and missing
		// tags carry over from the previous row.
		CommonStageReward pList = new CommonStageReward();
		foreach (SecurityElement elementA in se.Children)
		{
			foreach (SecurityElement elementB in elementA.Children)
			{
				if (elementB.Tag == "sDropStageInfo")
					pList.sDropStageInfo = elementB.Text;
				else if (elementB.Tag == "sItemCode")
					pList.sItemCode = elementB.Text;
				else if (elementB.Tag == "iChance")
					pList.iChance = int.Parse(elementB.Text);
			}
			CMstageRewardList.Add(pList);
		}
	}

    /// <summary>
    /// Builds one StageViewInfo per TB_StageView row and lists the area's drop item codes in
    /// ascending drop-chance order; an area without drops gets an empty list, not null.
    /// </summary>
    public void SetStageViewInfo()
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_StageView").ToString());
        SecurityElement se = sp.ToXml();
        foreach (SecurityElement elementA in se.Children)
        {
            gStruct.StageViewInfo pList = new gStruct.StageViewInfo();
            foreach (SecurityElement elementB in elementA.Children)
            {
                switch (elementB.Tag)
                {
                    case ("iArea"):
                        pList.iArea = int.Parse(elementB.Text);
                        break;
                    case ("iLevel_Boss"):
                        pList.iLevel_Boss = int.Parse(elementB.Text);
                        break;
                    case ("sUnitNo_Boss"):
                        pList.sUnitNo_Boss = elementB.Text;
                        break;
                }
            }
            pList.sItemCodeList = new List<string>();
            if (stageRewardList.ContainsKey(pList.iArea))
                foreach (StageReward sr in stageRewardList[pList.iArea])
                    pList.sItemCodeList.Add(sr.sItemCode);
            GameDataManager.Instance.StageViewInfo.Add(pList);
        }
    }

    /// <summary>
    /// Reads every TB_Stage row into stages keyed by iArea; Dictionary.Add throws on a repeated
    /// area, and a row without iArea is stored under 0.
    /// </summary>
    public void SetStageInfo()
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(Resources.Load("Xml/TB_Stage").ToString());
        SecurityElement se = sp.ToXml();

        foreach (SecurityElement elementA in se.Children)
        {
            gStruct.StageInfo pList = new gStruct.StageInfo();
            foreach (SecurityElement elementB in elementA.Children)
            {
                switch (elementB.Tag)
                {
                    case ("iArea"):
                        pList.iArea = int.Parse(elementB.Text);
                        break;

                    case ("iDefaultExp"):
                        pList.iDefaultExp = int.Parse(elementB.Text);
                        break;

                    case ("iDefaultGold"):
                        pList.iDefaultGold = int.Parse(elementB.Text);
                        break;

                    case ("iDefaultScore"):
                        pList.iDefaultScore = int.Parse(elementB.Text);
                        break;

                    case ("iRankScore2"):
                        pList.iRankScore2 = int.Parse(elementB.Text);
                        break;

                    case ("iRankScore3"):
                        pList.iRankScore3 = int.Parse(elementB.Text);
                        break;

                    case ("iMaxRewardItemCount"):
                        pList.iMaxRewardItemCount = int.Parse(elementB.Text);
                        break;

                    case ("sScript"):
                        pList.sScript = elementB.Text;
                        break;

                    case ("sUnitNo_A"):
                        pList.sUnitNo_A = elementB.Text;
                        break;

                    case ("sUnitNo_B"):
                        pList.sUnitNo_B = elementB.Text;
                        break;

                    case ("sUnitNo_C"):
                        pList.sUnitNo_C = elementB.Text;
                        break;

                    case ("sUnitNo_D"):
                        pList.sUnitNo_D = elementB.Text;
                        break;

                    case ("sUnitNo_E"):
                        pList.sUnitNo_E = elementB.Text;
                        break;

                    case ("sUnitNo_F"):
                        pList.sUnitNo_F = elementB.Text;
                        break;

                    case ("sUnitNo_G"):
                        pList.sUnitNo_G = elementB.Text;
                        break;

                    case ("sUnitNo_H"):
                        pList.sUnitNo_H = elementB.Text;
                        break;

                    case ("sUnitNo_I"):
                        pList.sUnitNo_I = elementB.Text;
                        break;

                    case ("sUnitNo_J"):
                        pList.sUnitNo_J = elementB.Text;
                        break;

                    case ("sUnitNo_Boss"):
                        pList.sUnitNo_Boss = elementB.Text;
                        break;

                    case ("iLevel_A"):
                        pList.iLevel_A = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_B"):
                        pList.iLevel_B = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_C"):
                        pList.iLevel_C = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_D"):
                        pList.iLevel_D = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_E"):
                        pList.iLevel_E = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_F"):
                        pList.iLevel_F = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_G"):
                        pList.iLevel_G = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_H"):
                        pList.iLevel_H = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_I"):
                        pList.iLevel_I = int.Parse(elementB.Text);
                        break;

                    case ("iLevel_J"):
                        pList.iLevel_J = int.Parse(elementB.Text);

                        break;
                    case ("iLevel_Boss"):
                        pList.iLevel_Boss = int.Parse(elementB.Text);
                        break;

                }
            }
            this.stages.Add(pList.iArea, pList);
        }
    }

    /// <summary>
    /// Recomputes bestStageRecord from all stored rows and then saves. A row replaces the best only
    /// when its area is above the best so far and its first part (stars) is non-zero.
    /// </summary>
    private void SetStageRecord()
    {
        bestStageRecord.iArea = 0;
        bestStageRecord.iRank = 0;
        bestStageRecord.iScore = 0;
        gStruct.MyStageRecord temp = new gStruct.MyStageRecord();
        foreach (string key in this.database.Keys)
        {
            temp.iArea = int.Parse(key);

            string[] value = TwFunc.GetKVFromText(database[key].ToString(), ",");
            temp.iRank = int.Parse(value[0]);
            temp.iScore = int.Parse(value[1]);
            if (temp.iArea > bestStageRecord.iArea && temp.iRank != 0)
                bestStageRecord = temp;
        }

        this.Save();
    }

    /// <summary>
    /// Applies the cost of entering a stage. stageInfo must hold stageNum, buyingItems, spendGold
    /// and spendCash, and stageNum must be a key of stages, or the indexers throw. Each bought item
    /// code is used up once through the shop table, and gold and cash are spent unless their text
    /// is exactly "0".
    /// </summary>
    public void SetStageInfo(Dictionary<string, string> stageInfo)
    {
        int stageNum = int.Parse(stageInfo["stageNum"]);
        GameDataManager.Instance.OpenStageInfo = stages[stageNum];
        string[] buyingItems = TwFunc.GetKVFromText(stageInfo["buyingItems"], ",");
        foreach (string item in buyingItems)
        {
            MonoSingleton<SLDatabase>.Instance.tbShop.HandleShopItem(item, false, 1);
        }
        MonoSingleton<SLDatabase>.Instance.tbStageGift.SetStageGiftInfo(stageNum);

        if (stageInfo["spendGold"] != "0")
            MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(false, int.Parse(stageInfo["spendGold"]));
        if (stageInfo["spendCash"] != "0")
            MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(false, int.Parse(stageInfo["spendCash"]));

        // The regen timestamp is reset when the heart is spent from a full stock, e.g. 5 going
        // down to 4 with a default of 5. It is written first: saving the heart restarts the
        // lobby's refill timer, which reads it.
        if (MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iHeart") >= int.Parse(GameDataManager.Instance.GameConfig.DEFAULT_HEART_COUNT))
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("dtLastHeartGen", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

        MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart", (MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iHeart") - 1).ToString());
    }

    /// <summary>
    /// The higher stars and the higher score are kept, each on its own, so a loss with a better
    /// score keeps the stars of a clear. Returns true only the first time a stage goes from 0 stars
    /// to some stars.
    /// </summary>
    public bool UpdateStageInfo(int iArea, int score, int star)
    {
        bool firstCleared = false;
        if (this.HasKey(iArea.ToString()))
        {
            // data[0] is stars and data[1] is score; nothing is written unless one of them
            // improves. For example, stored "2,500" with star 1 and score 700 becomes "2,700", and
            // firstCleared stays false because the stored stars were not 0.
            string[] data = TwFunc.GetKVFromText(GetValue(iArea.ToString()), ",");
            if (int.Parse(data[0]) < star || int.Parse(data[1]) < score)
            {
                if (int.Parse(data[0]) < star && int.Parse(data[0]) == 0)
                    firstCleared = true;
                SetValue(iArea.ToString(), Mathf.Max(int.Parse(data[0]), star) + "," + Mathf.Max(int.Parse(data[1]), score));
            }
        }
        else
        {
            // A first result with no stars is still stored, so the area gets a row.
            if (star > 0)
                firstCleared = true;
            SetValue(iArea.ToString(), star + "," + score);
        }
        // Runs on every call, whether or not anything improved, and saves the table.
        this.SetStageRecord();
        if (star > 0)
            MonoSingleton<SLDatabase>.Instance.tbAttendance.ResetLastClearStage(iArea);
        return firstCleared;
    }

    /// <summary>
    /// Draws dropCount items, with repeats, from the area's list by weight. Each entry owns the
    /// range [start, start+chance) of a running total: chances 10, 30 and 60 give 0-9, 10-39 and
    /// 40-99 out of 100, so a roll of 25 picks the second item. An unknown area or a total of 0
    /// gives an empty list.
    /// </summary>
    public List<string> GetStageReward(int area, int dropCount = 1)
    {
        List<string> dropList = new List<string>();
        if (!this.stageRewardList.ContainsKey(area)) return dropList;

        List<gStruct.ProbabilityEx> gList = new List<gStruct.ProbabilityEx>();
        int chanceMax = 0;
        for (var i = 0; i < stageRewardList[area].Count; i++)
        {
            gList.Add(new gStruct.ProbabilityEx() { sValue = stageRewardList[area][i].sItemCode, StartRangeChance = chanceMax, EndRangeChance = chanceMax + stageRewardList[area][i].iDropChance });
            chanceMax += stageRewardList[area][i].iDropChance;
        }
        
        if (chanceMax>0)
        {
            for (int i = 0; i < dropCount; i++)
            {
                int rndResult = UnityEngine.Random.Range(0, chanceMax);
                // Zero-chance entries get an empty range and are never picked; each roll below
                // chanceMax falls in exactly one range.
                string dropItemCode = gList.Find(ob => (ob.StartRangeChance <= rndResult && ob.EndRangeChance > rndResult)).sValue;
                dropList.Add(dropItemCode);
            }
        }
        return dropList;
    }

	public Dictionary<string, int> GetCommonReward(int dropCount)
	{
		// Zero-chance rows are dropped and the rest are sorted ascending, so the first 40 entries
		// are the lowest-chance ones.
		var avlDropDataList = new List<CommonStageReward>();

		foreach (var avlDropData in CMstageRewardList)
		{
			if (avlDropData.iChance != 0)
			avlDropDataList.Add(avlDropData);
		}

		avlDropDataList.Sort((x, y) => { return x.iChance.CompareTo(y.iChance); });

		var gList = new List<gStruct.ProbabilityEx>();
		// With firstDropWeight at 1 the multiplication below leaves every chance unchanged; a
		// larger value would scale only those first 40 entries.
		var firstDropWeight = 1;
		var firstDropItemCount = 40;

        int chanceMax = 0;

        for (var i = 0; i < avlDropDataList.Count; i++)
        {
			var chance = avlDropDataList[i].iChance;
			if (i<firstDropItemCount)
			{
				chance *= firstDropWeight;
			}

			gList.Add(new gStruct.ProbabilityEx() { sValue = avlDropDataList[i].sItemCode, StartRangeChance = chanceMax, EndRangeChance = chanceMax + chance });
			chanceMax += chance;
        }

		// Holds how many times each item code was drawn, so rolls landing on A, B, A give {A: 2,
		// B: 1}; a dropCount of 0 or no non-zero rows gives an empty dictionary. sDropStageInfo is
		// not consulted in the draw.
		var dropCountDic = new Dictionary<string, int>();

		if (chanceMax>0)
		{
			for (int i = 0; i < dropCount; i++)
			{
				int rndResult = UnityEngine.Random.Range(0, chanceMax);
				var dropItem = gList.Find(ob => (ob.StartRangeChance <= rndResult && ob.EndRangeChance > rndResult));
				var key = dropItem.sValue;
				if (!dropCountDic.ContainsKey(key))
				{
					dropCountDic.Add(key,1);
				}
				else
				{
                    dropCountDic[key]++;
				}
			}
		}
		return dropCountDic;
	}

    public struct StageReward { public int iArea; public string sItemCode; public int iDropChance; }
	public struct CommonStageReward { public int iChance; public string sItemCode; public string sDropStageInfo; }
}
