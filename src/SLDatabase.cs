/*
 * Keeps each quest's saved progress as a four-field comma-separated string (step, progress, reward
 * flag, in-progress flag) in a BaseTable, and pairs it with the quest definitions read from an XML
 * resource. Load reads the definitions before the base load, and WriteDefaultData seeds one record
 * per defined quest ID. OnQuestEvent adds to a quest's progress, and CheckQuest then advances the
 * step or caps it, queues the state in GameDataManager.QuestStateList and sends the reward notice.
 * SLDatabase is the singleton that builds every table and saves all registered ones when it is
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security;
using Mono.Xml;

public class QuestTable : BaseTable
{
    /// <summary>
    /// Quest definitions from the XML, keyed by quest ID and then by step number.
    /// </summary>
    private Dictionary<string, Dictionary<int, BaseQuest>> BaseQuestList = new Dictionary<string, Dictionary<int, BaseQuest>>();
    public QuestTable()
    {
        // The name is also the key under which the table registers with SLDatabase; a second table
        // with the same name would be ignored there.
        tableName = "TB_QuestProgress";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }
    public override void WriteDefaultData()
    {
        // Only IDs already read by SetBaseQuest get a record, so this adds nothing unless Load has
        // run first.
        foreach (var item in BaseQuestList.Keys)
        {
            // Fields are step 0, progress 0, reward flag false and in-progress flag true.
            database.Add(item, "0,0,false,true");
        }
        base.WriteDefaultData();
    }
    /// <summary>
    /// One XML row: a quest ID at one step, with its target value and reward.
    /// </summary>
    private struct BaseQuest
    {
        public string sQuestID;
        public string sQuestName;
        public string sQuestType;
        public string sQuestDescription;
        public int iMaxValue;
        public int iQuestStep;
        public string sRewardType;
        public string sRewardCount;
    }
    public override void Load()
    {
        // Definitions must exist before the base load, because the methods below look up each
        // saved record in BaseQuestList.
        SetBaseQuest();
        base.Load();
    }
    private void SetBaseQuest()
    {
        SecurityParser xml = new SecurityParser();
        // Each child of the root element is one quest row, and each of that row's children is one
        // field, matched by tag.
        xml.LoadXml(Resources.Load("Xml/TB_Quest").ToString());
        SecurityElement index = xml.ToXml();
        foreach (SecurityElement item in index.Children)
        {
            BaseQuest tData = new BaseQuest();
            foreach (SecurityElement i in item.Children)
            {
                switch (i.Tag)
                {
                    case "sQuestID": tData.sQuestID = i.Text; break;
                    // int.Parse throws on non-numeric text; a missing tag leaves the field at its
                    // struct default.
                    case "iQuestStep": tData.iQuestStep = int.Parse(i.Text); break;
                    case "sQuestType": tData.sQuestType = i.Text; break;
                    case "sQuestName": tData.sQuestName = i.Text; break;
                    case "sQuestDescription": tData.sQuestDescription = i.Text; break;
                    case "sRewardCount": tData.sRewardCount = i.Text; break;
                    case "sRewardType": tData.sRewardType = i.Text; break;
                    case "iMaxValue": tData.iMaxValue = int.Parse(i.Text); break;
                }
            }
            // For a repeated ID and step, the first row is kept and later ones are dropped.
            if (!BaseQuestList.ContainsKey(tData.sQuestID))
            {
                BaseQuestList.Add(tData.sQuestID, new Dictionary<int, BaseQuest>());
            }
            if (!BaseQuestList[tData.sQuestID].ContainsKey(tData.iQuestStep))
            {
                BaseQuestList[tData.sQuestID].Add(tData.iQuestStep, tData);
            }
        }
    }
    public void SetQuestState()
    {
        // Only shows the quest-clear view when the open scene is the lobby; otherwise nothing
        // happens.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            if ((GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl) != null)
            {
                (GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl).StartQuestClearView();
            }
        }
    }
    public void OnQuestEvent(string questID, int count = 1)
    { // 퀘스트 카운팅 업데이트하는 함수 퀘스트가 존재하면..
        // The ID must have both a saved record and an XML definition.
        if (HasKey(questID) && BaseQuestList.ContainsKey(questID))
        {
            bool isContinue = true;
            string[] tResult = TwFunc.GetKVFromText(GetValue(questID), ",");
            // Field 3 false means the quest is finished and field 2 true means a reward is already
            // flagged; either way the count is dropped and no check runs.
            if (!bool.Parse(tResult[3]) || bool.Parse(tResult[2]))
            {
                isContinue = false;
            }
            else
            {
                // Example: stored "0,4,false,true" with count 1 becomes "0,5,false,true" before
                // CheckQuest.
                tResult[1] = (int.Parse(tResult[1]) + count).ToString();
                SetValue(questID, TwFunc.GetStrFromArray(tResult, ","));
            }
            if (isContinue)
            {
                CheckQuest(questID);
            }
        }
    }
    public void CheckQuest(string questID)
    {
        gStruct.QuestState tState = new gStruct.QuestState();
        tState.sQuestID = questID;
        // The same parsing and definition lookup is repeated in GetQuestState.
        string[] tResult = TwFunc.GetKVFromText(database[questID].ToString(), ",");
        tState.iQuestStep = int.Parse(tResult[0]);
        tState.ProgressValue = int.Parse(tResult[1]);
        tState.RewardOn = bool.Parse(tResult[2]);
        tState.Progress = bool.Parse(tResult[3]);
        if (BaseQuestList.ContainsKey(tState.sQuestID) && BaseQuestList[tState.sQuestID].ContainsKey(tState.iQuestStep))
        {
            var tQuest = BaseQuestList[tState.sQuestID][tState.iQuestStep];
            tState.sQuestType = tQuest.sQuestType;
            tState.sQuestName = tQuest.sQuestName;
            tState.sQuestDescription = tQuest.sQuestDescription;
            tState.sRewardCount = tQuest.sRewardCount;
            tState.sRewardType = tQuest.sRewardType;
            tState.iMaxValue = tQuest.iMaxValue;
        }
        // When the target is reached, the step moves on if the next step exists; otherwise
        // progress is held at the maximum and the quest stops.
        if (tState.ProgressValue >= tState.iMaxValue)
        { // 보상받을수 있음.
            if (BaseQuestList[tState.sQuestID].ContainsKey((tState.iQuestStep + 1)))
            { // 다음 스탭 있으면 넘기고 아니면 건 그냥 최대값으로 설정.
                // Example: "0,5,false,true" with iMaxValue 5 and a step 1 defined is saved as
                // "1,0,False,True"; with no step 1 it becomes "0,5,False,False".
                tState.iQuestStep++;
                tState.ProgressValue = 0;
                tState.Progress = true;
            }
            else
            {
                tState.ProgressValue = tState.iMaxValue;
                tState.Progress = false;
            }
            // RewardOn is true only in the state queued for display; the saved record always
            // stores it as false.
            tState.RewardOn = true;
            GameDataManager.Instance.QuestStateList.Add(tState);
            tState.RewardOn = false;
            tResult[0] = tState.iQuestStep.ToString();
            tResult[1] = tState.ProgressValue.ToString();
            // bool.ToString writes "True"/"False", which bool.Parse reads back without regard to
            // case.
            tResult[2] = tState.RewardOn.ToString();
            tResult[3] = tState.Progress.ToString();
            SetValue(questID, TwFunc.GetStrFromArray(tResult, ","));
            LanguageManager lang = GameDataManager.Instance.m_LanguageControl;
            // The reward is sent as a notice message from "System", titled with the text for
            // COMMON_11 and named by the quest. Reward types not listed here send nothing.
            switch (tState.sRewardType)
            {
                case "ITEM":
                    {
                        // For ITEM and UNIT, sRewardCount holds an ID and an amount separated by a
                        // comma; field 0 is the ID and field 1 is parsed as the amount.
                        string[] result = TwFunc.GetKVFromText(tState.sRewardCount, ",");
                        MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Item("System", lang.XMLGetText("COMMON_11"), tState.sQuestName, result[0], int.Parse(result[1]), DateTime.Now, false);
                    }
                    break;
                case "UNIT":
                    {
                        string[] result = TwFunc.GetKVFromText(tState.sRewardCount, ",");
                        MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Unit("System", lang.XMLGetText("COMMON_11"), tState.sQuestName, result[0], int.Parse(result[1]), DateTime.Now, false);
                    }
                    break;
                case "CASH":
                    // For CASH, GOLD and HEART, the whole sRewardCount is parsed as one integer
                    // amount.
                    MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Cash("System", lang.XMLGetText("COMMON_11"), tState.sQuestName, int.Parse(tState.sRewardCount), DateTime.Now, false);
                    break;
                case "GOLD":
                    MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Gold("System", lang.XMLGetText("COMMON_11"), tState.sQuestName, int.Parse(tState.sRewardCount), DateTime.Now, false);
                    break;
                case "HEART":
                    MonoSingleton<SLDatabase>.Instance.tbNotice.SendMessage_Heart("System", lang.XMLGetText("COMMON_11"), tState.sQuestName, int.Parse(tState.sRewardCount), DateTime.Now, false);
                    break;
            }
        }
    }
    /// <summary>
    /// Builds one state per saved record, including records with no XML definition; for those, only
    /// the saved fields are filled. It returns true in every case.
    /// </summary>
    public bool GetQuestState(out List<gStruct.QuestState> m_QuestList)
    {
        m_QuestList = new List<gStruct.QuestState>();
        foreach (string keys in database.Keys)
        {
            gStruct.QuestState tState = new gStruct.QuestState();
            tState.sQuestID = keys;
            string[] tResult = TwFunc.GetKVFromText(database[keys].ToString(), ",");
            tState.iQuestStep = int.Parse(tResult[0]);
            tState.ProgressValue = int.Parse(tResult[1]);
            tState.RewardOn = bool.Parse(tResult[2]);
            tState.Progress = bool.Parse(tResult[3]);
            if (BaseQuestList.ContainsKey(tState.sQuestID) && BaseQuestList[tState.sQuestID].ContainsKey(tState.iQuestStep))
            {
                var tQuest = BaseQuestList[tState.sQuestID][tState.iQuestStep];
                tState.sQuestType = tQuest.sQuestType;
                tState.sQuestName = tQuest.sQuestName;
                tState.sQuestDescription = tQuest.sQuestDescription;
                tState.sRewardCount = tQuest.sRewardCount;
                tState.sRewardType = tQuest.sRewardType;
                tState.iMaxValue = tQuest.iMaxValue;
            }
            m_QuestList.Add(tState);
        }
        return true;
    }
    /// <summary>
    /// Rebuilds the full state list on every call and then picks the entry whose ID matches.
    /// </summary>
    public int GetQuestStep(string questID)
    {
        List<gStruct.QuestState> tList;
        GetQuestState(out tList);
        gStruct.QuestState tState = tList.Find(i => i.sQuestID == questID);
        return tState.iQuestStep;
    }
}

/// <summary>
/// 각종 저장을 필요로 하는 정보를 모아서 관리하는 데이터베이스
/// </summary>
public class SLDatabase : MonoSingleton<SLDatabase>
{
    public ConfigTable tbConfig;
    public UnitTable tbUnit;
    public UnitEnchantTable tbUnitEnchant;
    public UnitOptionTable tbUnitOption;
    public UnitCollectTable tbUnitCollect;
    public TowerTable tbTower;
    public SlotTable tbSlot;
    public InventoryTable tbInventory;
    public CharacterTable tbCharacter;
    public ShopTable tbShop;
    public StageTable tbStage;
    public AttendanceTable tbAttendance;
    public UserTable tbUser;
    public NoticeTable tbNotice;
    public QuestTable tbQuest;
    public InfinityTable tbInfinity;
    public GiftTable tbStageGift;
    /// <summary>
    /// Tables by name, filled through RegisterTable; only these are written by Save.
    /// </summary>
    public Dictionary<string, BaseTable> tables = new Dictionary<string, BaseTable>();
    /// <summary>
    /// database 클래스 생성
    /// </summary>
    public void Init()
    {
        // Tables register themselves from their constructors, as QuestTable does, so creating them
        // here also fills the tables dictionary.
        tbConfig = new ConfigTable();
        tbUnit = new UnitTable();
        tbTower = new TowerTable();
        tbSlot = new SlotTable();
        tbInventory = new InventoryTable();
        tbCharacter = new CharacterTable();
        tbShop = new ShopTable();
        tbStage = new StageTable();
        tbAttendance = new AttendanceTable();
        tbUser = new UserTable();
        tbNotice = new NoticeTable();
        tbQuest = new QuestTable();
        tbInfinity = new InfinityTable();
        tbUnitCollect = new UnitCollectTable();
        tbUnitEnchant = new UnitEnchantTable();
        tbUnitOption = new UnitOptionTable();
        tbStageGift = new GiftTable();
    }

    public void SetMainInfo()
    {
        // The as cast yields null for any scene other than the lobby, and then the main info is
        // left alone.
        LobbySceneControl lobbySceneControl = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
        if (lobbySceneControl != null && lobbySceneControl.MainFormInstance != null)
        {
            lobbySceneControl.MainFormInstance.SetMainInfo(false, false);
        }
    }

    public void RegisterTable(string name, BaseTable table)
    {
        // The first table registered under a name is kept, and later ones are ignored.
        if (!tables.ContainsKey(name))
        {
            tables.Add(name, table);
        }
    }

    public void Save()
    {
        // Saves every registered table in dictionary order.
        foreach (var item in tables.Keys)
        {
            tables[item].Save();
        }
    }

    private void OnDestroy()
    {
        // Unity calls OnDestroy when this object is destroyed, so all tables are saved at that
        // point.
        Save();
    }
}
