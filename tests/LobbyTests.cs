/*
 * Lobby tests drive the game as a player would. Each test reaches Form_Main through the GameTest
 * start helpers. It changes the save directly through the SLDatabase tables, clicks objects by
 * hierarchy path and runs game time with Wait or WaitUntil. It then checks both what the screen
 * shows (labels, sprites, active objects) and what the game stored (user table values,
 * GameDataManager lists, PlayerPrefs). A test's clicks only find their targets after StartInLobby
 * or StartInMain has returned, since the forms exist only once the lobby is open.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class LobbyTests : GameTest
    {
        /// <summary>
        /// A property rather than a field, so it fetches the singleton on every access and follows
        /// the new instance after a restart.
        /// </summary>
        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }
        /// <summary>
        /// Gold and Cash read the stored user values, so the money checks stay independent of how
        /// any label formats the amount.
        /// </summary>
        static int Gold { get { return Db.tbUser.GetInt("iGameMoney"); } }
        static int Cash { get { return Db.tbUser.GetInt("iCashMoney"); } }
        static string Label(string path) { return Find(path).GetComponent<UILabel>().text; }

        /// <summary>Form_Main of a player who has seen the lobby's tutorials 0 and 8 (the box one), with the day's notice and attendance closed.</summary>
        void StartInLobby()
        {
            // This returns with Form_Main open on a save that has a nickname and tutorial state 2.
            StartInMain();
            // The tutorial marks are appended to the existing "Tuto_3/" so earlier marks are kept,
            // and the string keeps its slash-terminated list form.
            Db.tbUser.SetUserInfo("sCustomString", Db.tbUser.GetValue("sCustomString") + "Tuto_0/Tuto_8/");
            // The day's notice comes before the attendance form, so the two are waited for and
            // closed in this order.
            WaitUntil(() => IsActive("Form_Notice"), 10, "the notice");
            Wait(0.5f);
            Click("Form_Notice/bt_Close");
            WaitUntil(() => IsActive("Form_Attendance"), 5, "the attendance");
            Wait(0.5f);
            Click("Form_Attendance/bt_Close");
            Wait(1);
        }


        [Fact]
        public void ShopSellsGoldForCash_EachBoxGrantsWhatItDraws()
        {
            StartInLobby();
            // Gold is 0 here, which the later sums assume: 500 gold plus a 1000-gold pouch bought
            // for 10 cash gives the asserted 1500 gold and 15 - 10 = 5 cash.
            Db.tbUser.HandleGameCash(true, 15);
            Db.tbUser.HandleGameMoney(true, 500);
            // from another bottom tab: the unit form closes, then the shop opens
            Db.tbUser.SetUserInfo("sCustomString", Db.tbUser.GetValue("sCustomString") + "Tuto_14/");
            Click("bt_Unit");
            Wait(2);
            Click("bt_Shop");
            Wait(2);
            Assert.False(IsActive("Form_Unit"));
            Click("Form_Shop/Buttons/bt_Gold");
            Wait(1);
            Assert.Equal("Gold Pouch", Label("Form_ShopListView/ScrollView/m_pf_Grid_ShopItem(Clone)/Title/lb_Title"));
            Click("m_pf_Grid_ShopItem(Clone)/bt_Buy");
            Wait(0.5f);
            Click("m_Prefab_MessageBox/bt_Buy");
            Assert.Equal(1500, Gold);
            Assert.Equal(5, Cash);
            Click("m_Prefab_MessageBox/bt_Check");
            // With 5 cash left, a second pouch at 10 cash is not affordable. No confirm button
            // appears and the cash is unchanged.
            Click("m_pf_Grid_ShopItem(Clone)/bt_Buy");
            Assert.False(IsActive("m_Prefab_MessageBox/bt_Buy"));
            Assert.Equal(5, Cash);

            // another bottom tab waits while the list is open, and still takes a later click
            Click("bt_Bag");
            Wait(1);
            Assert.True(IsActive("Form_ShopListView"));

            // A unit box for gold: Form_BoxInfo, then Form_OpenBox draws from TB_Box
            Click("Form_ShopListView/bt_Close");
            Wait(1);
            Assert.Equal("500", Label("Form_Shop/Buttons/bt_NormalBox/Label/lb_Price"));
            // The gold boxes run 1500 - 500 (normal box) = 1000, then 1000 - 300 (piece box) =
            // 700.
            OpenUnitBox("bt_NormalBox");
            Assert.Equal(1000, Gold);

            // the piece box for gold grants pieces; the first premium box one of its first-box units, the next a two star unit; the special box a three star unit
            Assert.Equal("300", Label("Form_Shop/Buttons/bt_PieceBox/Label/lb_Price"));
            OpenBox("bt_PieceBox");
            Assert.Equal(700, Gold);
            // Assert.Single also proves the piece box added exactly one piece entry to the
            // inventory.
            var piece = Assert.Single(GameDataManager.Instance.InventoryInfoList, i => i.sItemCode.StartsWith("IPIECE"));
            Assert.Equal(piece.iCount.ToString(), Label("Form_OpenBox/ItemBox/Label"));
            Assert.StartsWith("[d5aaff]Unit Piece", Label("Form_OpenBox/Result/lb_Info"));
            // The cash is 5 + 105 = 110. Two premium boxes at 30 and one special box at 50 cost
            // 110, which leaves the asserted 0.
            Db.tbUser.HandleGameCash(true, 105);
            Assert.Equal("30", Label("Form_Shop/Buttons/bt_PremiumBox/Label/lb_Price"));
            // The first premium box must draw from the first list and the second from the other
            // list, so the call order matters.
            Assert.Contains(OpenUnitBox("bt_PremiumBox"), new[] { "U000A009", "U000A111", "U000A210", "U000A308", "U000A405" });
            Assert.Contains(OpenUnitBox("bt_PremiumBox"), new[] { "U0000007", "U0000107", "U0000206", "U0000307", "U0000409" });
            Assert.Equal("50", Label("Form_Shop/Buttons/bt_SpecialBox/Label/lb_Price"));
            Assert.Contains(OpenUnitBox("bt_SpecialBox"), new[] { "U0000010", "U0000108", "U0000211", "U0000306", "U0000410" });
            Assert.Equal(0, Cash);
            Click("Form_OpenBox/Result/bt_Close");
            Wait(1);
            Click("bt_Bag");
            WaitUntil(() => Form<Form_Inventory>() != null, 5, "the bag");
        }

        /// <summary>Buys a box of Form_Shop: its Form_BoxInfo, OK, then Form_OpenBox shows what it drew.</summary>
        void OpenBox(string button)
        {
            // A result left over from the previous box is closed first, so several boxes can be
            // bought in a row.
            if (IsActive("Form_OpenBox"))
            {
                Click("Form_OpenBox/Result/bt_Close");
                Wait(1);
            }
            Click("Form_Shop/Buttons/" + button);
            Wait(1);
            Click("Form_BoxInfo/bt_Check");
            WaitUntil(() => IsActive("Form_OpenBox/Result"), 5, "the opened box");
        }

        /// <summary>Buys a unit box; the one unit it granted is the one the card names.</summary>
        string OpenUnitBox(string button)
        {
            // The unit numbers are snapshotted before the purchase, so the new unit can be found
            // by difference.
            var before = GameDataManager.Instance.HaveUnitInfoList.Select(u => u.sUnitNo).ToList();
            OpenBox(button);
            var now = GameDataManager.Instance.HaveUnitInfoList.Select(u => u.sUnitNo).ToList();
            // List.Remove drops only the first match. A box that grants a copy of a unit already
            // owned therefore still leaves one entry in now.
            foreach (string u in before)
                now.Remove(u);
            // Assert.Single fails unless exactly one unit was added, which also makes now[0] below
            // valid.
            Assert.Equal(Db.tbUnit.baseUnitList.Find(b => b.sUnitNo == Assert.Single(now)).sUnitName, Label("Form_OpenBox/UnitCard/lb_Unit"));
            return now[0];
        }

        [Fact]
        public void MailboxListsTheMailAndReceivesAndDeletesOneOrAll()
        {
            StartInLobby();
            Db.tbNotice.SendMessage_Item("System", "Stones", "", "IMTL0101", 2, DateTime.Now, true);
            Db.tbNotice.SendMessage_Unit("System", "Unit", "", "U0000101", 1, DateTime.Now, true);
            Db.tbNotice.SendMessage_Cash("System", "Cash", "", 30, DateTime.Now, true);
            Db.tbNotice.SendMessage_Heart("System", "Meat", "", 2, DateTime.Now, true);
            // These are baseline values taken before any mail is received, so each reward is
            // checked as a difference.
            int gold = Gold, units = GameDataManager.Instance.HaveUnitInfoList.Count, hearts = Db.tbUser.GetInt("iHeart");
            Click("Btns_Side/bt_Message");
            Wait(1);
            // the welcome mail of a new save, today's attendance gold and the four above
            Assert.Equal("6/100", Label("Form_Message/lb_Count"));
            // The index in MessageList is also the name of the row under ScrollView, which is why
            // the click path is built from it.
            int goldMail = GameDataManager.Instance.MessageList.FindIndex(m => m.sMessageType == "GOLD");
            Assert.Equal("5000", GameDataManager.Instance.MessageList[goldMail].sContent);
            Click("Form_Message/ScrollView/" + goldMail);
            Click("Form_Message/Message/bt_Check");
            Assert.Equal(gold + 5000, Gold);
            // Get All after the gold mail was already received must not pay that gold twice, as
            // the unchanged gold + 5000 check below shows.
            Click("Form_Message/bt_GetAll");
            Assert.Equal(2, GameDataManager.Instance.InventoryInfoList.Find(i => i.sItemCode == "IMTL0101").iCount);
            Assert.Equal(units + 1, GameDataManager.Instance.HaveUnitInfoList.Count);
            Assert.Equal(30, Cash);
            Assert.Equal(hearts + 2, Db.tbUser.GetInt("iHeart"));
            Assert.Equal(gold + 5000, Gold);
            Assert.All(GameDataManager.Instance.MessageList, m => Assert.True(m.bReceived));
            // Deleting row 0 takes the count from 6 to 5, and Delete All then empties the list and
            // shows the NotHave placeholder.
            Click("Form_Message/ScrollView/0/bt_Delete");
            Assert.Equal("5/100", Label("Form_Message/lb_Count"));
            Click("Form_Message/bt_DelAll");
            Assert.Equal("0/100", Label("Form_Message/lb_Count"));
            Assert.True(IsActive("Form_Message/NotHave"));
        }

        [Fact]
        public void NoticeNotTodayIsKeptAndTheNoticeListOpensItAgain()
        {
            StartInMain();
            WaitUntil(() => IsActive("Form_Notice"), 10, "the notice");
            Wait(0.5f);
            Assert.Equal("Welcome", Label("Form_Notice/Title/lb_MessageTitle"));
            // The "not today" toggle writes a non-empty PlayerPrefs value under the notice's key,
            // and the following check relies on that.
            Click("Form_Notice/Toggle");
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("12345_NOTICE_1")));
            WaitUntil(() => IsActive("Form_Attendance"), 5, "the attendance after the last notice");
            Wait(0.5f);
            Click("Form_Attendance/bt_Close");
            Wait(1);
            Click("Btns_Side/bt_NoticeList");
            Wait(1);
            // The notice list's first row reopens the same notice even though it was hidden for
            // today.
            Click("Form_NoticeList/ScrollView/0");
            Wait(1);
            Assert.Equal("Welcome", Label("Form_Notice/Title/lb_MessageTitle"));

            // kept across a restart: no notice, and attendance was taken today
            RestartInMain();
            Wait(6);
            Assert.False(IsActive("Form_Notice"));
            Assert.False(IsActive("Form_Attendance"));
        }

        [Fact]
        public void AttendanceShowsTheTenDaysMailsTodaysRewardAndResetsForGoldOrTheItem()
        {
            StartInMain();
            WaitUntil(() => IsActive("Form_Notice"), 10, "the notice");
            Wait(0.5f);
            Click("Form_Notice/bt_Close");
            WaitUntil(() => IsActive("Form_Attendance"), 5, "the attendance");
            Wait(1);
            // The date label is the day number followed directly by the text, for example
            // "3Attendance day" for Item_2.
            for (int day = 1; day <= 10; day++)
                Assert.Equal(day + "Attendance day", Label("Form_Attendance/Items/Item_" + (day - 1) + "/lb_Date"));
            Assert.Equal("+5,000", Label("Form_Attendance/Items/Item_0/lb_Name"));
            Assert.True(IsActive("Form_Attendance/Items/Item_0/sp_Mark"));
            Assert.False(IsActive("Form_Attendance/Items/Item_1/sp_Mark"));
            Assert.Contains(GameDataManager.Instance.MessageList, m => m.sMessageType == "GOLD" && m.sContent == "5000");

            // reset with gold: day 1 again, its reward mailed again
            Db.tbUser.HandleGameMoney(true, 10000);
            Click("Form_Attendance/Info_Bottom/bt_Reset");
            Click("m_Prefab_MessageBox/bt_OK");
            Wait(1);
            Assert.Equal(0, Gold);
            // Resetting makes day 1 today again, which mails a second 5000-gold message.
            Assert.Equal(2, GameDataManager.Instance.MessageList.Count(m => m.sMessageType == "GOLD"));
            // after the reset, a day not yet stamped still shows its item while pressed
            GameObject day3 = Find("Form_Attendance/Items/Item_2");
            // The Information panel shows only while the cell is held. It appears on Press and is
            // gone after Lift.
            Engine.Press(day3);
            Assert.True(IsActive("Form_Attendance/Information"));
            Engine.Lift(day3);
            Assert.False(IsActive("Form_Attendance/Information"));
        }

        [Fact]
        public void ProfileShowsLevelTowerBestStageInfinityAndSquad()
        {
            StartInLobby();
            var unit = GameDataManager.Instance.HaveUnitInfoList.Find(u => u.sSlotTypeString.Contains("SWORD"));
            // Putting a sword-slot unit into the squad makes it Unit_0 on the profile, whose level
            // and sprite name are checked below.
            Assert.True(Db.tbSlot.SetSlot("SWORD", unit.ID));
            Click("tx_UserProfile");
            Wait(1);
            Assert.Equal("Tester", Label("Form_UserInfo/BaseInfo/lb_UserName"));
            // The battle rank label shows the area of the best stage record, not a stage number.
            Assert.Equal(Db.tbStage.bestStageRecord.iArea.ToString(), Label("Form_UserInfo/StateInfo/Battle/lb_Rank"));
            Assert.Equal("0", Label("Form_UserInfo/StateInfo/Infinity/lb_Score"));
            Assert.Equal("Lv." + unit.iUnitLevel, Label("Form_UserInfo/Units/Unit_0/UnitInfo/lb_Level"));
            Assert.Equal(unit.sUnitNo, Find("Form_UserInfo/Units/Unit_0/UnitImage/sp_UnitImage").GetComponent<UISprite>().spriteName);
        }

        [Fact]
        public void SettingsSoundTogglesWritePlayerPrefsAndLogoutStartsTheLoginAgain()
        {
            StartInLobby();
            Click("InfoBox/bt_Setting");
            Wait(1);
            // Each toggle click flips the setting: the first turns it off, which stores -1, and a
            // second click on BGM turns it back on, which stores 0.
            Click("Form_SettingChina/CheckList/tg_Bgm");
            Click("Form_SettingChina/CheckList/tg_EffectSound");
            Assert.Equal(-1, PlayerPrefs.GetInt("BGM"));
            Assert.Equal(-1, PlayerPrefs.GetInt("EffectSound"));
            Click("Form_SettingChina/CheckList/tg_Bgm");
            Assert.Equal(0, PlayerPrefs.GetInt("BGM"));
            Click("Form_SettingChina/Bottom/bt_Logout");
            // Logout must first reach the login scene. The same save, which has a nickname and
            // finished tutorials, then leads straight back to Form_Main.
            WaitUntil(() => UnityEngine.Object.FindObjectOfType(typeof(LoginSceneControl)) != null, 10, "the login scene");
            WaitUntil(() => IsActive("Form_Main"), 30, "the lobby again");
        }

        /// <summary>
        /// Count sums every entry with the code, so split stacks add up and an item that is absent
        /// counts as 0.
        /// </summary>
        static int Count(string item) { return GameDataManager.Instance.InventoryInfoList.Where(i => i.sItemCode == item).Sum(i => i.iCount); }

        /// <summary>Clicks the inventory cell of the item, as its grid shows it.</summary>
        static void ChooseItem(string item)
        {
            // The cells are named by their index in InventoryInfoList. FindIndex gives -1 for an
            // item that is missing, which makes a path that matches no cell.
            Click("Form_Inventory/ScrollView/" + GameDataManager.Instance.InventoryInfoList.FindIndex(i => i.sItemCode == item));
        }

        [Fact]
        public void InventorySellsJunkUsesAPotionOpensABoxAndResetsAttendance()
        {
            StartInLobby();
            // Each item starts at 2, so each single use below leaves a count of 1.
            foreach (string item in new[] { "IMTL0101", "IGB00001", "IUSE0011", "IBOX1001", "IUSE0009", "IMTL0301" })
                Db.tbInventory.HandleItemInfo(item, true, 2);
            var unit = GameDataManager.Instance.HaveUnitInfoList.Find(u => u.sSlotTypeString.Contains("SWORD"));
            Db.tbSlot.SetSlot("SWORD", unit.ID);
            int level = unit.iUnitLevel;
            Click("bt_Bag");
            Wait(2);

            // an evolution stone is a material that the bag names
            ChooseItem("IMTL0301");
            Assert.Equal("Sword Evolution Stone", Label("Form_Inventory/InfoBox/lb_Name"));
            Assert.Equal("2", Label("Form_Inventory/Item/lb_Count"));

            ChooseItem("IMTL0101");
            Click("Form_Inventory/InfoBox/bt_Sell");
            Click("Form_Inventory/SellBox/bt_Max");
            Click("Form_Inventory/SellBox/bt_SellCheck");
            // Selling both stones at the maximum takes gold from 0 to 100, and Sell All then adds
            // 20 for the junk item, giving 120.
            Assert.Equal(100, Gold);
            Assert.Equal(0, Count("IMTL0101"));

            Click("Form_Inventory/bt_SellAll");
            Click("m_Prefab_MessageBox/bt_OK");
            Assert.Equal(120, Gold);
            Assert.Equal(0, Count("IGB00001"));
            // This dismisses the message box that follows Sell All, before the next item is
            // chosen.
            Click("m_Prefab_MessageBox/bt_OK");

            ChooseItem("IUSE0011");
            Click("Form_Inventory/InfoBox/bt_Use");
            Click("m_Prefab_MessageBox/bt_OK");
            // The level potion raises the squad's sword unit by one level. This is looked up again
            // by ID, because the list entry may have been replaced.
            Assert.Equal(level + 1, GameDataManager.Instance.HaveUnitInfoList.Find(u => u.ID == unit.ID).iUnitLevel);
            Assert.Equal(1, Count("IUSE0011"));
            Click("m_Prefab_MessageBox/bt_OK");

            ChooseItem("IBOX1001");
            Click("Form_Inventory/InfoBox/bt_Use");
            WaitUntil(() => IsActive("Form_OpenBox"), 3, "the opened box");
            Assert.Equal(1, Count("IBOX1001"));
            WaitUntil(() => IsActive("Form_OpenBox/Result/bt_Close"), 3, "the box's result");
            Click("Form_OpenBox/Result/bt_Close");
            Wait(1);

            ChooseItem("IUSE0009");
            Click("Form_Inventory/InfoBox/bt_Use");
            Click("m_Prefab_MessageBox/bt_OK");
            // The attendance reset item reopens Form_Attendance from the bag.
            WaitUntil(() => IsActive("Form_Attendance"), 3, "the reset attendance");
            Assert.Equal(1, Count("IUSE0009"));
        }

        [Fact]
        public void QuestListShowsProgressThatATowerUpgradeMovesOnAndTheRewardComesByMail()
        {
            StartInLobby();
            Db.tbUser.HandleGameMoney(true, 100000);
            Click("bt_Quest");
            Wait(1);
            Assert.Equal("Daily Battle", Label("Form_Quest/ScrollView/0/lb_Title"));
            Assert.Equal("0/1", Label("Form_Quest/ScrollView/0/lb_Progress"));
            // Toggle_CONTINUE switches the list from daily quests to the continuing ones, whose
            // first row is the tower quest.
            Click("Form_Quest/Toggle_CONTINUE");
            Assert.Equal("Tower Builder 1", Label("Form_Quest/ScrollView/0/lb_Title"));
            Click("Form_Quest/bt_Close");
            Wait(1);

            Click("bt_Unit");
            Wait(2);
            Click("Form_Unit/TowerLevel/sp_Background");
            // With 100000 gold, the upgrade can be paid, and it takes the tower from level 1 to 2,
            // which completes "Tower Builder 1" and shows "Tower Builder 2" at 0/1.
            Click("Form_Unit/TowerUpgrade/bt_Check");
            Assert.Equal(2, Db.tbUser.GetInt("iTowerLevel"));
            Click("bt_Quest");
            Wait(1);
            Click("Form_Quest/Toggle_CONTINUE");
            Assert.Equal("Tower Builder 2", Label("Form_Quest/ScrollView/0/lb_Title"));
            Assert.Equal("0/1", Label("Form_Quest/ScrollView/0/lb_Progress"));
            // the reward is in the mailbox (read as it lists it)
            Db.tbNotice.CheckMessage();
            Assert.Contains(GameDataManager.Instance.MessageList, m => m.sMessageType == "ITEM" && m.sContent == "IMTL0101,1" && m.sMessage == "Tower Builder 1");
        }

        [Fact]
        public void HeartsComeBackOnePerRefreshTimeUpToTheMaximumAcrossARestartAndInTheLobby()
        {
            // a player who had one heart left 730 s ago (refresh 300 s, maximum 5): two periods and 130 s
            DateTime last = DateTime.Parse(DateTime.Now.AddSeconds(-730).ToString("yyyy-MM-dd HH:mm:ss"));
            // The first start writes the save, and these values are then stored before the second
            // start. That start must credit the hearts that were missed while the game was closed.
            StartSaved(db =>
            {
                db.tbUser.SetUserInfo("sNickName", "Tester");
                db.tbUser.SetUserInfo("iTutorialState", "2");
                db.tbUser.SetUserInfo("iHeart", "1");
                db.tbUser.SetUserInfo("dtLastHeartGen", last.ToString("yyyy-MM-dd HH:mm:ss"));
            });
            WaitUntil(() => IsActive("Form_Main"), 30, "the main form");
            Wait(1);
            // two hearts, and the next one counts from the end of the second period
            Assert.Equal("3", Label("Form_Main/lb_Heart"));
            Assert.Equal(3, Db.tbUser.GetInt("iHeart"));
            // last was rounded to whole seconds when it was parsed, so last plus 600 s formats to
            // exactly the stored text.
            Assert.Equal(last.AddSeconds(600).ToString("yyyy-MM-dd HH:mm:ss"), Db.tbUser.GetValue("dtLastHeartGen"));
            // Since the last credited period, 130 + 200 = 330 s have passed, which is at least
            // 300, so one more heart gives 4.
            Wait(200);
            Assert.Equal("4", Label("Form_Main/lb_Heart"));
            // Another 301 s makes 631 s, past the 600 s needed for the next heart. That gives 5,
            // the maximum, at which the regeneration timer is hidden.
            Wait(301);
            Assert.Equal("5", Label("Form_Main/lb_Heart"));
            Assert.False(IsActive("InfoBox/CostInfo/HeartGen"));
            // A further 310 s, more than one period, must leave the stored count capped at 5.
            Wait(310);
            Assert.Equal(5, Db.tbUser.GetInt("iHeart"));
        }
    }
}
