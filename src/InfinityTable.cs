/*
 * Keeps the player's best endless-mode result in the TB_InfinityRecord table and loads
 * endless-mode stage and reward definitions from XML resources. Load runs the base load, fills
 * GameDataManager's stage list and this table's reward list, then copies the stored score and
 * level into iScore and iLastLvel. GetInfinitytReward turns a reward list into weighted ranges and
 * draws items from them. UpdateInfinityResult overwrites the stored record only when a new total
 * beats it, then saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InfinityTable : BaseTable
{
    /// <summary>
    /// Filled by SetInfinityReward in file order; the order matters because GetInfinitytReward
    /// boosts entries by their index.
    /// </summary>
    public List<gStruct.InfinityReward> infinityRewads = new List<gStruct.InfinityReward>();
    /// <summary>
    /// Cached copy of the stored "iLastLevel" key, refreshed by SetUserInfinity.
    /// </summary>
    public int iLastLvel;
    public int iScore;

    /// <summary>
    /// Registers with the SLDatabase singleton under tableName, so tableName has to be assigned
    /// before the call.
    /// </summary>
    public InfinityTable()
    {
        tableName = "TB_InfinityRecord";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    /// <summary>
    /// Seeds a fresh record with level 1, score 0 and placeholder timestamps, then lets the base
    /// class finish writing defaults.
    /// </summary>
    public override void WriteDefaultData()
    {
        database.Add("iLastLevel", 1);
        database.Add("iScore", 0);
        database.Add("dtCreateDate", "1001-01-01 00:00:00");
        database.Add("dtUpdateDate", "1001-01-01 00:00:00");

        base.WriteDefaultData();
    }

    public override void Load()
    {
        // The base load runs first so that SetUserInfinity reads the stored keys.
        base.Load();

        SetBaseInfinity();
        SetInfinityReward();
        SetUserInfinity();
    }

    private void SetBaseInfinity()
    {
        //무한 맵 정보 담기
        GameDataManager.Instance.InfinityStageInfo.Clear();
        // Each child of the root is one stage row, and each grandchild is a field matched by tag.
        // Unknown tags are ignored, and int.Parse throws on non-numeric text.
        var parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_Infinity").ToString());
        var XmlData = parser.ToXml();

        foreach (System.Security.SecurityElement YdataInfo in XmlData.Children)
        {
            var Data = new gStruct.InfinityStageInfo();
            foreach (System.Security.SecurityElement data in YdataInfo.Children)
            {
                switch (data.Tag)
                {
                    case "iWaveLevel":
                        Data.iWaveLevel = int.Parse(data.Text);
                        break;

                    case "sUnitNo_Boss":
                        Data.sUnitNo_Boss = data.Text;
                        break;

                    case "sScript":
                        // sScript is split on commas into the stage's unit list.
                        Data.UnitList = TwFunc.GetKVFromText(data.Text, ",");
                        break;
                    case "iDefaultBossLevel":
                        Data.iDefalutBossLevel = int.Parse(data.Text);
                        break;
                    case "iDefaultLevel":
                        Data.iDefaultLevel = int.Parse(data.Text);
                        break;
                    case "iScore":
                        Data.iScore = int.Parse(data.Text);
                        break;
                    case "iGold":
                        Data.iGold = int.Parse(data.Text);
                        break;
                    default:
                        break;
                }
            }
            GameDataManager.Instance.InfinityStageInfo.Add(Data);
        }
    }

    private void SetInfinityReward()
    {
        //무한 맵 보상 정보 담기
        var parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_InfinityReward").ToString());
        System.Security.SecurityElement XmlData = parser.ToXml();

        foreach (System.Security.SecurityElement YdataInfo in XmlData.Children)
        {
            var Data = new gStruct.InfinityReward();
            foreach (System.Security.SecurityElement data in YdataInfo.Children)
            {
                switch (data.Tag)
                {
                    case "sItemCode":
                        Data.sItemCode = data.Text;
                        break;

                    case "iChance":
                        Data.iChance = int.Parse(data.Text);
                        break;
                }
            }
            infinityRewads.Add(Data);
        }
    }

    /// <summary>
    /// Each reward gets a half-open range [start, end) stacked on the previous one. For example,
    /// chances 5, 3 and 2 with a bonus of 2, all at indices below 40, give the ranges [0,10),
    /// [10,16) and [16,20), for a total of 20.
    /// </summary>
    public Dictionary<string, int> GetInfinitytReward(List<gStruct.InfinityReward> rewardList, int dropCount)
    {
        List<gStruct.ProbabilityEx> dropTable = new List<gStruct.ProbabilityEx>();

        //레어 보상 아이템 드랍 확률 가중치.
        int dropRateBonus = MonoSingleton<SLDatabase>.Instance.tbConfig.GetInt("EVENT_BONUS_RAREITEM_DROPCHANCE", 1);

        //일반 보상 아이템 Index
        int NormalRewardIndex = 40;

        int totalWeight = 0;
        int targetWeight = 0;

        for (int i = 0; i < rewardList.Count; i++)
        {
            gStruct.InfinityReward item = rewardList[i];
            targetWeight = item.iChance;
            // Entries at positions 0 to 39 are rare rewards and get their weight multiplied by the
            // configured bonus, which defaults to 1.
            if (i < NormalRewardIndex) //레어 보상 아이템 : 드랍 가중치 적용. 
            {
                targetWeight *= dropRateBonus;
            }

            dropTable.Add(new gStruct.ProbabilityEx
            {
                sValue = rewardList[i].sItemCode,
                StartRangeChance = totalWeight,
                EndRangeChance = totalWeight + targetWeight
            }
            );

            totalWeight += targetWeight;
        }

        Dictionary<string, int> dropResult = new Dictionary<string, int>();

        // With a total of zero, from an empty list or all-zero chances, no draws are made and the
        // result is an empty dictionary.
        if (totalWeight > 0)
        {
            for (int i = 0; i < dropCount; i++)
            {
                // The integer Random.Range excludes its maximum, so the roll lies in 0..total-1,
                // which matches the exclusive range ends.
                int rndResult = UnityEngine.Random.Range(0, totalWeight);
                // A zero-weight entry has an equal start and end, so it can never match.
                gStruct.ProbabilityEx result = dropTable.Find(p => (p.StartRangeChance <= rndResult) && (p.EndRangeChance > rndResult));

                string ItemCode = result.sValue;
                // Repeated draws of the same code increase its count rather than adding a new key.
                if (!dropResult.ContainsKey(ItemCode))
                {
                    dropResult.Add(ItemCode, 1);
                }
                else
                {
                    ++dropResult[ItemCode];
                }
            }
        }

        return dropResult;
    }

    private void SetUserInfinity()
    {
        //무한 카운트 유저 정보
        iScore = GetInt("iScore", 0);
        iLastLvel = GetInt("iLastLevel", 1);
    }

    /// <summary>
    /// Returns the higher of the stored best and the new total, and an equal score does not
    /// overwrite. For example, with 500 stored and a total of 480, it returns 500 without saving.
    /// </summary>
    public int UpdateInfinityResult(int totalScore, int lastWaveLevel)
    {
        int bestScore = GetInt("iScore", 0);

        if (bestScore < totalScore)
        {
            SetValue("iScore", totalScore);
            SetValue("iLastLevel", lastWaveLevel);

            // Uses the same timestamp format as the defaults written in WriteDefaultData.
            SetValue("dtUpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            bestScore = totalScore;

            // Refreshes the cached fields so they match the values just written before saving.
            SetUserInfinity();

            Save();
        }

        return bestScore;
    }
}
