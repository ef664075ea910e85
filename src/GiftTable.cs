/*
 * Records which stage gift boxes a player has bought and loads per-area gift settings from an XML
 * resource. Purchases are kept as one text entry, sRecord, in the encrypted table. ParseRecord
 * turns that entry into a lookup from "Area_n_Type" names to flags, which GetRecord reads and
 * AddRecord extends before saving. LoadConfig fills a dictionary of StageGiftInfo keyed by area,
 * which the two stage-gift methods read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gStruct;
using Mono.Xml;
using System.Security;

public class GiftTable : BaseTable
{
    /// <summary>
    /// One entry per iArea from the XML, filled by LoadConfig during Load.
    /// </summary>
    Dictionary<int, StageGiftInfo> stageGiftInfoDic = new Dictionary<int, StageGiftInfo>();
    /// <summary>
    /// Rebuilt from sRecord by ParseRecord after each change, so it always mirrors the stored text.
    /// </summary>
    Hashtable giftBuyData = new Hashtable();

    public GiftTable()
    {
        tableName = "TB_StageGift";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    public override void WriteDefaultData()
    {
        //default record string is empty string
        database.Add("sRecord", string.Empty);
        database.Add("sUpdateTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        base.WriteDefaultData();
    }

    public override void Load()
    {
        base.Load();

        LoadConfig();
        ParseRecord();
    }

    /// <summary>
    /// sRecord holds "key,flag/" segments. "Area_3_Block,True/Area_3_Result,False/" gives two
    /// entries plus an empty trailing segment, which is skipped. A repeated key keeps its last
    /// flag, and a non-empty segment without a comma makes KV[1] throw.
    /// </summary>
    void ParseRecord()
    {
        if (giftBuyData.Count != 0)
        {
            giftBuyData.Clear();
        }

        string buyData = GetValue("sRecord");
        if (buyData != null && buyData != string.Empty)
        {
            string[] splitData = buyData.Split(new string[] { "/" }, System.StringSplitOptions.None);
            foreach (string keyAndValue in splitData)
            {
                if (keyAndValue != null && keyAndValue != string.Empty)
                {
                    string[] KV = keyAndValue.Split(new string[] { "," }, System.StringSplitOptions.None);
                    giftBuyData[KV[0]] = bool.Parse(KV[1]);
                }
            }
        }
    }

    /// <summary>
    /// Sets any key and then re-parses sRecord so that the lookup stays in step.
    /// </summary>
    public bool SetRecordInfo(string key, string value)
    {
        SetValue(key, value);
        ParseRecord();
        return true;
    }

    /// <summary>
    /// 선물을 구매했을때, 기록
    /// </summary>
    /// <param name="iArea">몇번째 Area</param>
    /// <param name="bFinish">획득 여부</param>
    public void AddRecord(int iArea, bool bFinish, string sGiftType = "Block")
    {
        // Appends one segment: AddRecord(3, true) adds "Area_3_Block,True/". bool.ToString gives
        // "True", which bool.Parse reads back. The record and the time stamp are then saved at
        // once.
        string records = GetValue("sRecord");
        records += "Area_" + iArea + "_" + sGiftType + "," + bFinish.ToString() + "/";
        SetRecordInfo("sRecord", records);
        SetRecordInfo("sUpdateTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        Save();
    }

    /// <summary>
    /// 선물 상자 구매기록 여부를 가져오는 것
    /// </summary>
    /// <param name="iArea">몇번째 Area</param>
    public bool GetRecord(int iArea, bool bBlock = true)
    {
        // Builds the same key that AddRecord writes: area 3 gives "Area_3_Block", or
        // "Area_3_Result" when bBlock is false. A key that was never recorded reads as false.
        string key = "Area_" + iArea + "_";
        string giftType = "Block";
        if (bBlock == false)
        {
            giftType = "Result";
        }
        key+= giftType;
        if (!giftBuyData.ContainsKey(key))
        {
            return false;
        }

        bool bBuy = System.Convert.ToBoolean( giftBuyData[key]);
        return bBuy;
    }

    /// <summary>
    /// 스테이지 선물에 대한 설정을 Xml에서 로드
    /// </summary>
    public void LoadConfig()
    {
        // Each child of the root describes one area. Each iArea must appear only once, because
        // Dictionary.Add throws on a repeated key. sBlockType and sResultType must name EGiftType
        // members or Enum.Parse throws.
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_StageGiftConfig").ToString());
        SecurityElement element = parser.ToXml();

        foreach (SecurityElement stage in element.Children)
        {
            StageGiftInfo stageGiftInfo = new StageGiftInfo();
            foreach (SecurityElement meta in stage.Children)
            {
                switch (meta.Tag)
                {
                    case "iArea":
                        stageGiftInfo.iArea = int.Parse(meta.Text);
                        break;
                    case "bBlockGift":
                        stageGiftInfo.blockGift.bAppear = bool.Parse(meta.Text);
                        break;
                    case "sBlockType":
                        stageGiftInfo.blockGift.eType = (EGiftType)System.Enum.Parse(typeof(EGiftType), meta.Text);
                        break;
                    case "sBlockPrize":
                        stageGiftInfo.blockGift.prizeDic = gFunction.GetGiftPrizeDic(meta.Text);
                        break;
                    case "bResultGift":
                        stageGiftInfo.resultGift.bAppear = bool.Parse(meta.Text);
                        break;
                    case "sResultType":
                        stageGiftInfo.resultGift.eType = (EGiftType)System.Enum.Parse(typeof(EGiftType), meta.Text);
                        break;
                    case "sResultPrize":
                        stageGiftInfo.resultGift.prizeDic = gFunction.GetGiftPrizeDic(meta.Text);
                        break;
                }
            }
            stageGiftInfoDic.Add(stageGiftInfo.iArea, stageGiftInfo);
        }
    }

    /// <summary>
    /// 스테이지 선물에 대한 설정을 TWGiftManager로 로드
    /// </summary>
    public void SetStageGiftInfo(int iArea)
    {
        // A configured area is copied field by field into a new object. An area without XML
        // settings is passed on with only iArea set and every other field at its default.
        StageGiftInfo stageGiftInfo = new StageGiftInfo();
        stageGiftInfo.iArea = iArea;

        if (stageGiftInfoDic.ContainsKey(iArea))
        {
            stageGiftInfo.blockGift.bAppear = stageGiftInfoDic[iArea].blockGift.bAppear;
            stageGiftInfo.blockGift.eType = stageGiftInfoDic[iArea].blockGift.eType;
            stageGiftInfo.blockGift.prizeDic = stageGiftInfoDic[iArea].blockGift.prizeDic;
            stageGiftInfo.resultGift.bAppear = stageGiftInfoDic[iArea].resultGift.bAppear;
            stageGiftInfo.resultGift.eType = stageGiftInfoDic[iArea].resultGift.eType;
            stageGiftInfo.resultGift.prizeDic = stageGiftInfoDic[iArea].resultGift.prizeDic;
        }

        TWGiftManager.Instance.SetStageGiftInfo(stageGiftInfo);
    }

    /// <summary>
    /// Returns the stored object for a configured area and a new default object for any other area.
    /// </summary>
    public StageGiftInfo GetStageGiftInfo(int iArea)
    {
        if (stageGiftInfoDic.ContainsKey(iArea))
        {
            return stageGiftInfoDic[iArea];
        }
        return new StageGiftInfo();
    }


}
