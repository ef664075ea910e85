/*
 * Drives the lobby buttons that call a game server against a GameServer.Server running inside the
 * test process, and the shop purchases whose payment answer comes from Device. The constructor
 * starts a server for each test instance and points GAME_HTTP_HOST at its port. Dispose calls the
 * base teardown, stops the server and restores the variable. Server-backed tests begin with
 * StartInMainWithServer and purchase tests with plain StartInMain. Results are read from screen
 * labels, PlayerPrefs, the local database, the fields the server received, and captured error
 * output.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The server-backed buttons against the in-process server stand-in, and the purchases through the device stand-in.</summary>
    public class ServerTests : GameTest
    {
        readonly GameServer.Server m_Server = new GameServer.Server();
        /// <summary>
        /// Read during field initialization, before the constructor overwrites the variable, so
        /// Dispose can restore the earlier value. If the variable was unset this is null, and
        /// restoring null removes the variable again.
        /// </summary>
        readonly string m_Host = Environment.GetEnvironmentVariable("GAME_HTTP_HOST");

        public ServerTests()
        {
            // Port 0 goes to Start and the real port is read back from Port, so the variable can
            // only be set once Start has returned.
            m_Server.Start(0);
            Environment.SetEnvironmentVariable("GAME_HTTP_HOST", "127.0.0.1:" + m_Server.Port);
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Server.Stop();
            Environment.SetEnvironmentVariable("GAME_HTTP_HOST", m_Host);
        }

        // As the Player does from GAME_SERVER_URL, once the program's statics are in place.
        void StartInMainWithServer()
        {
            StartInMain();
            gConstant.LocalUrl = "http://127.0.0.1:" + m_Server.Port;
        }

        /// <summary>
        /// Localized text for a key, so assertions follow the loaded language instead of fixed
        /// strings.
        /// </summary>
        static string Text(string key) { return GameDataManager.Instance.m_LanguageControl.XMLGetText(key); }

        static string Label(string path) { return Find(path).GetComponent<UILabel>().text; }

        [Fact]
        public void Settings_ReportPasswordChangeAndSecedeRunThroughTheServer()
        {
            StartInMainWithServer();
            Click("bt_Setting");
            Wait(1);

            Click("Form_SettingChina/Buttons/bt_QnA");
            Wait(1);
            Click("Form_Report/RadioButtons/2");
            Click("Form_Report/bt_Send");
            // The report form closing marks a finished send. The message box then holds the
            // localized Form_Report2 text.
            WaitUntil(() => !IsActive("Form_Report"), 5, "the report to be sent");
            Assert.Equal(Text("Form_Report2"), Label("m_Prefab_MessageBox/lb_Message"));
            Click("m_Prefab_MessageBox/bt_Check");

            Click("Form_SettingChina/Buttons/bt_PasswordChange");
            Wait(1);
            // Both fields get the same text, and the change is expected to land in PlayerPrefs
            // under "Password" once the form closes.
            Run("input Form_PasswordChange/Input_PW secret7");
            Run("input Form_PasswordChange/Input_RPW secret7");
            Click("Form_PasswordChange/bt_Sign");
            WaitUntil(() => !IsActive("Form_PasswordChange"), 5, "the password change");
            Assert.Equal("secret7", PlayerPrefs.GetString("Password"));

            Click("Form_SettingChina/Bottom/bt_Secede");
            Click("m_Prefab_MessageBox/bt_OK");
            // Waits for the message box to be active again, now carrying the server's answer to
            // the secede request.
            WaitUntil(() => IsActive("m_Prefab_MessageBox"), 5, "the secede answer");
            Assert.Equal(Text("Form_Setting15"), Label("m_Prefab_MessageBox/lb_Message"));
            Click("m_Prefab_MessageBox/bt_OK");
            // Acknowledging the answer asks the engine to quit, and the stored UserID is expected
            // to be the empty string.
            Assert.True(Engine.QuitRequested);
            Assert.Equal("", PlayerPrefs.GetString("UserID"));
        }

        /// <summary>
        /// Forwards a text command, such as the "input &lt;path&gt; &lt;text&gt;" used here to fill
        /// a field, to Player.Program.Run.
        /// </summary>
        static void Run(string command) { Player.Program.Run(command); }

        [Fact]
        public void Profile_TheTypedCommentIsUploaded_AProhibitedWordIsRefused()
        {
            StartInMainWithServer();
            Click("Form_Main/tx_UserProfile");
            Wait(1);
            // Before any edit, the comment label shows the localized Form_UserInfo11 prefix
            // followed by the user name "Tester".
            Assert.Equal(Text("Form_UserInfo11") + "Tester", Label("Form_UserInfo/BaseInfo/Comment/lb_Comment"));
            Run("input Form_UserInfo/BaseInfo/Comment/lb_Comment Hello from Tester");
            Click("Form_UserInfo/BaseInfo/Comment/bt_Comment");
            WaitUntil(() => IsActive("m_Prefab_MessageBox"), 5, "the comment upload");
            Assert.Equal(Text("Form_UserInfo1"), Label("m_Prefab_MessageBox/lb_Message"));
            // The "comment" field the server recorded for /Message/SetComment must equal the typed
            // text.
            Assert.Equal("Hello from Tester", m_Server.Received("/Message/SetComment", "comment"));

            Click("m_Prefab_MessageBox/bt_OK");
            Wait(1);
            Assert.False(IsActive("m_Prefab_MessageBox"));
            Run("input Form_UserInfo/BaseInfo/Comment/lb_Comment FUCK off");
            Click("Form_UserInfo/BaseInfo/Comment/bt_Comment");
            // The refusal is checked right after the click, without waiting. A second later the
            // server still holds the first comment, so the prohibited word never reached it.
            Assert.Equal(Text("Form_UserInfo2"), Label("m_Prefab_MessageBox/lb_Message"));
            Wait(1);
            Assert.Equal("Hello from Tester", m_Server.Received("/Message/SetComment", "comment"));
        }

        [Fact]
        public void Coupon_AKnownCodeMailsItsRewards_AnUnknownOneIsRefused()
        {
            StartInMainWithServer();
            int mails = GameDataManager.Instance.MessageList.Count;
            Click("Btns_Side/bt_Coupon");
            Wait(1);
            Run("input Form_Coupon/Input NOSUCHCODE");
            Click("Form_Coupon/bt_Check");
            WaitUntil(() => IsActive("Form_Coupon/lb_Result"), 5, "the coupon answer");
            Assert.Equal(Text("Form_Coupon2"), Label("Form_Coupon/lb_Result"));
            // An unknown code adds no mail, so the count stays at its value from before the
            // coupon.
            Assert.Equal(mails, GameDataManager.Instance.MessageList.Count);

            Wait(1);
            Run("input Form_Coupon/Input WELCOME");
            Click("Form_Coupon/bt_Check");
            WaitUntil(() => IsActive("m_Prefab_MessageBox"), 5, "the coupon answer");
            Assert.Equal(Text("Form_Coupon5"), Label("m_Prefab_MessageBox/lb_Message"));
            // The WELCOME code adds two mails, taking the count from mails to mails + 2.
            // Acknowledging the box then closes the coupon form.
            Assert.Equal(mails + 2, GameDataManager.Instance.MessageList.Count);
            Click("m_Prefab_MessageBox/bt_Check");
            Assert.False(IsActive("Form_Coupon"));
        }

        /// <summary>
        /// Read straight from the user table of the local database, not from GameDataManager's
        /// copy.
        /// </summary>
        static int Cash { get { return MonoSingleton<SLDatabase>.Instance.tbUser.GetInt("iCashMoney"); } }

        // The cash list of the shop: the first product (100 diamonds), bought through the device.
        void BuyTheFirstCashProduct()
        {
            Click("bt_Shop");
            Wait(2);
            Click("Form_Shop/Buttons/bt_Cash");
            Wait(1);
            // Checks that the first shop cell is the 100-diamond product before buying, so a
            // change in list order fails here rather than in the cash amounts.
            Assert.Equal("100 Diamonds", Label("Form_ShopListView/ScrollView/m_pf_Grid_ShopItem(Clone)/Title/lb_Title"));
            Click("m_pf_Grid_ShopItem(Clone)/bt_Buy");
            Wait(0.5f);
            Click("m_Prefab_MessageBox/bt_Buy");
            Wait(1);
        }

        [Fact]
        public void Purchase_TheDeviceAnswersUnpaid_NothingIsGranted()
        {
            StartInMain();
            BuyTheFirstCashProduct();
            // Without Device.AnswerPaid set, the device still receives a PurchaseItem call but
            // grants nothing, so iCashMoney stays 0.
            Assert.Contains(Device.Calls, c => c.StartsWith("PurchaseItem("));
            Assert.Equal(0, Cash);
        }

        [Fact]
        public void Purchase_PaidByTheDevice_GrantsTheProduct()
        {
            StartInMain();
            Device.AnswerPaid = true;
            BuyTheFirstCashProduct();
            Assert.Equal(200, Cash);   // the first purchase counts double
            Click("m_pf_Grid_ShopItem(Clone)/bt_Buy");
            Wait(0.5f);
            Click("m_Prefab_MessageBox/bt_Buy");
            Wait(1);
            // The second purchase adds 100 without doubling: 200 + 100 = 300.
            Assert.Equal(300, Cash);
        }

        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }

        /// <summary>A click, then the second that an MIButton stays locked after one, and until the lobby's moves and form animations end.</summary>
        void Press(string path)
        {
            Click(path);
            Wait(1.1f);
            WaitUntil(() => !GameDataManager.Instance.m_bMoveCharacter && !GameDataManager.Instance.m_bFormAniState, 5, "the lobby to settle");
        }

        [Fact]
        public void InfinityKeys_AnExpiredKeyTimerAsksTheServerOnce_TheDaysCheckRefillsTheKeys()
        {
            StartInMainWithServer();
            // Stage 10 cleared and m_bInfinityOepn set are there so that bt_Infinite opens
            // Form_Infinity. Two keys and a last generation 25 hours back make the key timer
            // already expired.
            Db.tbAttendance.SetValue("LastClearStage", 10);
            GameDataManager.Instance.m_bInfinityOepn = true;
            Db.tbUser.SetUserInfo("iHeart2", "2");
            Db.tbUser.SetUserInfo("dtLastHeart2Gen", DateTime.Now.AddHours(-25).ToString("yyyy-MM-dd HH:mm:ss"));
            // Error output is redirected into log so the client's requests can be counted. The
            // finally block restores it even when a wait fails.
            System.IO.TextWriter stderr = Console.Error;
            System.IO.StringWriter log = new System.IO.StringWriter();
            Console.SetError(log);
            try
            {
                Press("bt_Infinite");
                WaitUntil(() => IsActive("Form_Infinity"), 5, "the infinity form");
                Wait(3);
            }
            finally { Console.SetError(stderr); }
            // The stand-in keeps no accounts, so it grants no key: the client asks once and waits for the day's check.
            Assert.Single(log.ToString().Split('\n'), l => l.Contains("/Login/CheckHeart2"));
            // With no key granted, the count stays at 2 while the expired timer shows 00:00.
            Assert.Equal(2, GameDataManager.Instance.UserInfo.iHeart2);
            Assert.True(IsActive("Form_Infinity/KeyInfo/Count"));
            Assert.Equal("00:00", Label("Form_Infinity/KeyInfo/Count/lb_Count"));

            // After a restart the count goes from 2 to 3, one key added.
            RestartInMain();
            Wait(3);
            Assert.Equal(3, GameDataManager.Instance.UserInfo.iHeart2);
        }
    }
}
