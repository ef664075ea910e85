/*
 * Stores in-game mail in the TB_Notice table, one key per message ID, with the fields joined by
 * semicolons, and loads common notices from an XML resource into GameDataManager. CheckMessage
 * rebuilds MessageList from the table and deletes expired messages. ReceiveMessage grants a
 * message's reward once and marks it received. The SendMessage_ methods write the same nine-field
 * record: content, message, type, sender, target, title, end date, post date and received flag.
 * Both readers index the fields by that position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NoticeTable : BaseTable
{
    public NoticeTable()
    {
        tableName = "TB_Notice";
        MonoSingleton<SLDatabase>.Instance.RegisterTable(tableName, this);
    }

    /// <summary>
    /// Writes a welcome message valid for 100 days; this method does not save it itself before the
    /// base call.
    /// </summary>
    public override void WriteDefaultData()
    {
        SendMessage_Message("System", "你好，勇士", "Default", "让我们开始冒险吧!", DateTime.Now, DateTime.Now.AddDays(100));
        base.WriteDefaultData();
    }

    public override void Load()
    {
        base.Load();
        UpdateCommonNotice();
    }

    /// <summary>
    /// Appends to CommonNoticeList without clearing it first.
    /// </summary>
    private void UpdateCommonNotice()
    {
        //게임 정보 XML 불러오기.
        var parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("Xml/TB_CommonNotice").ToString());
        System.Security.SecurityElement DB = parser.ToXml();

        foreach (System.Security.SecurityElement YdataInfo in DB.Children)
        {
            var info = new gStruct.CommonNotice();
            foreach (System.Security.SecurityElement StuxmlElement in YdataInfo.Children)
            {
                switch (StuxmlElement.Tag)
                {
                    case "ID":
                        info.ID = int.Parse(StuxmlElement.Text);
                        break;

                    case "sTitle":
                        info.sTitle = StuxmlElement.Text;
                        break;

                    case "sContent":
                        info.sContent = StuxmlElement.Text;
                        break;

                    case "sType":
                        info.sType = StuxmlElement.Text;
                        break;

                    case "dtShowStart":
                        info.dtShowStart = StuxmlElement.Text;
                        break;

                    case "dtShowEnd":
                        info.dtShowEnd = StuxmlElement.Text;
                        break;

                    case "bUse":
                        // Only the exact text "0" disables a notice; any other text enables it.
                        info.bUse = StuxmlElement.Text.Equals("0") ? false : true;
                        break;

                    default:
                        break;
                }
            }
            GameDataManager.Instance.CommonNoticeList.Add(info);
        }
    }

    /// <summary>
    /// Rebuilds MessageList from the table, skipping the FID key, which is never parsed as a
    /// message.
    /// </summary>
    public bool CheckMessage()
    {
        GameDataManager.Instance.MessageList.Clear();

        List<int> emptyMessageList = new List<int>();

        foreach (string key in database.Keys)
        {
            if (key == "FID")
            {
                continue;
            }

            gStruct.Message MessageData = new gStruct.Message();
            MessageData.ID = int.Parse(key);

            string[] messageInfo = TwFunc.GetKVFromText(database[key].ToString(), ";");
            MessageData.sContent = messageInfo[0];
            MessageData.sMessage = messageInfo[1];
            MessageData.sMessageType = messageInfo[2];
            MessageData.sSenderUserID = messageInfo[3];
            MessageData.sTargetUserID = messageInfo[4];
            MessageData.sTitle = messageInfo[5];
            MessageData.dtEndDate = messageInfo[6];
            MessageData.dtPostDate = messageInfo[7];
            MessageData.bReceived = bool.Parse(messageInfo[8]);

            // Messages for which TwFunc.CheckDateDistance from now to the end date is positive are
            // collected here and deleted after the loop. Deleting during the loop would change the
            // keys while they are being enumerated.
            if (TwFunc.CheckDateDistance(DateTime.Now, Convert.ToDateTime(MessageData.dtEndDate)) > 0)
            {
                emptyMessageList.Add(MessageData.ID);
            }
            else
            {
                GameDataManager.Instance.MessageList.Add(MessageData);
            }
        }

        for (int i = 0; i < emptyMessageList.Count; ++i)
        {
            DeleteMessage(emptyMessageList[i]);
        }

        return true;
    }

    /// <summary>
    /// Returns false for an unknown ID or a message already received. An ITEM message's content is
    /// "code,count", so "IUSE0006,3" grants three of that item through the inventory table. A UNIT
    /// message adds one unit. CASH, GOLD and HEART messages parse the content as the amount. A
    /// MESSAGE grants nothing but is still marked received.
    /// </summary>
    public bool ReceiveMessage(int messageID)
    {
        if (HasKey(messageID.ToString()))
        {
            string[] messageInfo = TwFunc.GetKVFromText(GetValue(messageID.ToString()), ";");

            //수령 여부 확인
            if (bool.Parse(messageInfo[8]))
            {
                //이미수령한 메시지
                return false;
            }

            switch (messageInfo[2])
            {
                case "MESSAGE":
                    //텍스트 메시지
                    break;

                case "ITEM":
                    string[] scriptData = TwFunc.GetKVFromText(messageInfo[0], ",");
                    MonoSingleton<SLDatabase>.Instance.tbInventory.HandleItemInfo(scriptData[0], true, int.Parse(scriptData[1]));
                    break;

                case "UNIT":
                    string[] unitData = TwFunc.GetKVFromText(messageInfo[0], ",");
                    MonoSingleton<SLDatabase>.Instance.tbUnit.AddUnitInfo(unitData[0]);
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00044", 1);
                    break;

                case "CASH":
                    //캐시
                    MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(true, int.Parse(messageInfo[0]));
                    break;

                case "GOLD":
                    //골드
                    MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameMoney(true, int.Parse(messageInfo[0]));
                    //퀘스트 수락 - 메서드호출
                    MonoSingleton<SLDatabase>.Instance.tbQuest.OnQuestEvent("QST00032", int.Parse(messageInfo[0]));
                    break;

                case "HEART":
                    //아버지의 마음
                    MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iHeart", (MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iHeart") + int.Parse(messageInfo[0])).ToString());
                    break;
            }

            // Rewrites the flag and rejoins the fields with ";", so later calls for this ID return
            // false.
            messageInfo[8] = true.ToString();

            SetValue(messageID.ToString(), TwFunc.GetStrFromArray(messageInfo, ";"));
            Save();
            return true;
        }
        return false;
    }

    /// <summary>
    /// ReceiveMessage changes only the table, not MessageList, so iterating the list here is not
    /// disturbed.
    /// </summary>
    public bool ReceiveMessageAll()
    {
        foreach (gStruct.Message MessageInfo in GameDataManager.Instance.MessageList)
        {
            ReceiveMessage(MessageInfo.ID);
        }
        return true;
    }

    public bool DeleteMessage(int messageID)
    {
        if (HasKey(messageID.ToString()))
        {
            DeleteKey(messageID.ToString());
            Save();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deletes from the table only; MessageList keeps the entries until the next CheckMessage.
    /// </summary>
    public bool DeleteMessageAll()
    {
        foreach (gStruct.Message MessageInfo in GameDataManager.Instance.MessageList)
        {
            DeleteMessage(MessageInfo.ID);
        }
        return true;
    }

    /// <summary>
    /// Writes the record with type MESSAGE and does not call Save.
    /// </summary>
    public void SendMessage_Message(string senderUserID,string title, string content,string message, DateTime postDate, DateTime endDate, bool save = false)
    {
        string targetUserID = "123456";
        string dtPostDate = postDate.ToString("yyyy-MM-dd HH:mm:ss");
        string dtEndDate = endDate.ToString("yyyy-MM-dd HH:mm:ss");
        SetValue(CreateID().ToString(), content + ";" + message + ";" + "MESSAGE" + ";" + senderUserID + ";" + targetUserID + ";" + title + ";" + dtEndDate + ";" + dtPostDate + ";" + "false");
    }

    /// <summary>
    /// The message expires 7 days after postDate, and its content is written as "code,count", the
    /// form ReceiveMessage splits.
    /// </summary>
    public void SendMessage_Item(string senderUserID, string title, string message, string itemCode, int itemCount, DateTime postDate, bool save = false)
    {
        string targetUserID = "123456";
        DateTime endDate = postDate.AddDays(7);
        string dtPostDate = postDate.ToString("yyyy-MM-dd HH:mm:ss");
        string dtEndDate = endDate.ToString("yyyy-MM-dd HH:mm:ss");
        SetValue(CreateID().ToString(), itemCode + "," + itemCount + ";" + message + ";" + "ITEM" + ";" + senderUserID + ";" + targetUserID + ";" + title + ";" + dtEndDate + ";" + dtPostDate + ";" + "false");
        Save();
    }

    /// <summary>
    /// The count is stored in the content, but ReceiveMessage adds one unit for a UNIT message.
    /// </summary>
    public void SendMessage_Unit(string senderUserID, string title, string message, string unitCode, int unitCount, DateTime postDate, bool save = false)
    {
        string targetUserID = "123456";
        DateTime endDate = postDate.AddDays(7);
        string dtPostDate = postDate.ToString("yyyy-MM-dd HH:mm:ss");
        string dtEndDate = endDate.ToString("yyyy-MM-dd HH:mm:ss");
        SetValue(CreateID().ToString(), unitCode + "," + unitCount + ";" + message + ";" + "UNIT" + ";" + senderUserID + ";" + targetUserID + ";" + title + ";" + dtEndDate + ";" + dtPostDate + ";" + "false");
        Save();
    }

    /// <summary>
    /// The content field holds only the cash amount, which ReceiveMessage parses as an integer.
    /// </summary>
    public void SendMessage_Cash(string senderUserID, string title, string message, int cashAmount, DateTime postDate, bool save = false)
    {
        string targetUserID = "123456";
        DateTime endDate = postDate.AddDays(7);
        string dtPostDate = postDate.ToString("yyyy-MM-dd HH:mm:ss");
        string dtEndDate = endDate.ToString("yyyy-MM-dd HH:mm:ss");
        SetValue(CreateID().ToString(), cashAmount + ";" + message + ";" + "CASH" + ";" + senderUserID + ";" + targetUserID + ";" + title + ";" + dtEndDate + ";" + dtPostDate + ";" + "false");
        Save();
    }

    /// <summary>
    /// The content field holds only the gold amount, which is also reported to the quest event when
    /// the message is received.
    /// </summary>
    public void SendMessage_Gold(string senderUserID, string title, string message, int goldAmount, DateTime postDate, bool save = false)
    {
        string targetUserID = "123456";
        DateTime endDate = postDate.AddDays(7);
        string dtPostDate = postDate.ToString("yyyy-MM-dd HH:mm:ss");
        string dtEndDate = endDate.ToString("yyyy-MM-dd HH:mm:ss");
        SetValue(CreateID().ToString(), goldAmount + ";" + message + ";" + "GOLD" + ";" + senderUserID + ";" + targetUserID + ";" + title + ";" + dtEndDate + ";" + dtPostDate + ";" + "false");
        Save();
    }

    /// <summary>
    /// The content field holds the heart amount, which ReceiveMessage adds to the user's iHeart
    /// value.
    /// </summary>
    public void SendMessage_Heart(string senderUserID, string title, string message, int heartAmount, DateTime postDate, bool save = false)
    {
        string targetUserID = "123456";
        DateTime endDate = postDate.AddDays(7);
        string dtPostDate = postDate.ToString("yyyy-MM-dd HH:mm:ss");
        string dtEndDate = endDate.ToString("yyyy-MM-dd HH:mm:ss");
        SetValue(CreateID().ToString(), heartAmount + ";" + message + ";" + "HEART" + ";" + senderUserID + ";" + targetUserID + ";" + title + ";" + dtEndDate + ";" + dtPostDate + ";" + "false");
        Save();
    }
}
