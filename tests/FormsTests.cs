/*
 * Tests for forms run against a local game server. Each test object starts a GameServer.Server and
 * points GAME_HTTP_HOST at it, so WWW sends its http requests there. It also swaps Console.Error
 * for a StringWriter, so Debug output lands in m_Log. The theory starts the main or the Login
 * scene, points gConstant.LocalUrl at the server and clears the log. It then gives each form the
 * data or prefab parts it needs, opens it modally, presses its main button and checks the outcome,
 * and finally requires that nothing logged mentions "Exception". Dispose restores the error
 * writer, LocalUrl and the environment variable, then stops the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using FormName = BaseSceneControl.FormName;

namespace Tests
{
    /// <summary>
    /// The forms that no button of this build opens: each opens through its FormName and its main button runs to
    /// its end, on local data or against the game server stand-in. And the Kakao login button of the Login scene.
    /// </summary>
    public class FormsTests : GameTest
    {
        readonly StringWriter m_Log = new StringWriter();
        /// <summary>
        /// Field initializers run before the constructor body, so these three hold the values from
        /// before this test changed them, and Dispose puts them back.
        /// </summary>
        readonly TextWriter m_OldError = Console.Error;
        readonly string m_OldUrl = gConstant.LocalUrl;
        readonly string m_OldHost = Environment.GetEnvironmentVariable("GAME_HTTP_HOST");
        readonly GameServer.Server m_Server = new GameServer.Server();

        public FormsTests()
        {
            m_Server.Start(0);
            Environment.SetEnvironmentVariable("GAME_HTTP_HOST", "127.0.0.1:" + m_Server.Port);
            // From here until Dispose, Debug output goes to m_Log rather than to stderr.
            Console.SetError(m_Log);
        }

        public override void Dispose()
        {
            // The real error writer is restored first, so anything written during base.Dispose is
            // not captured. The server stops last, once the environment variable no longer points
            // at it.
            Console.SetError(m_OldError);
            base.Dispose();
            gConstant.LocalUrl = m_OldUrl;
            Environment.SetEnvironmentVariable("GAME_HTTP_HOST", m_OldHost);
            m_Server.Stop();
        }

        static BaseSceneControl Scene { get { return GameDataManager.Instance.m_cNowOpenSceneControl; } }

        static string Text(string key) { return GameDataManager.Instance.m_LanguageControl.XMLGetText(key); }

        /// <summary>Opens a form as its callers do (modal), and lets its show animation end.</summary>
        static T Open<T>(FormName name) where T : Form_Base
        {
            // The cast throws if the form opened under that name is not a T.
            T form = (T)Scene.OpenForm(name, false, true);
            Wait(1);
            return form;
        }

        /// <summary>A click on the object at PATH under the form, then frames until the server has answered.</summary>
        static void Press(Component under, string path)
        {
            // A null path clicks the component's own object. Transform.Find returns null for a
            // missing path, so a wrong path throws here.
            Engine.Click(path == null ? under.gameObject : under.transform.Find(path).gameObject);
            Wait(1.5f);
        }

        static void PressOk() { Press(Scene.MessageBox.Button_OK, null); }

        static bool IsOpen(Form_Base form) { return form != null && form.gameObject.activeInHierarchy; }

        static JSONObject UserInfoFromServer()
        {
            JSONObject info = null;
            // Requests /Login/GetUserInfo and keeps the reply object only when arg.Result is true.
            // The loop then steps up to 120 frames while it waits, and a reply that never comes
            // fails the NotNull check.
            MINetworkUtil.Instance.WebConnect("/Login/GetUserInfo", null, (arg, obj) => { if (arg.Result) info = (JSONObject)obj; });
            for (int i = 0; i < 120 && info == null; i++) Engine.Step();
            Assert.NotNull(info);
            return info;
        }

        /// <summary>A child of a form's (blank) prefab, as the prefab would hold it, so that the form's clones have it.</summary>
        static GameObject PrefabChild(FormName name, string path) { return Scene.GetFormPrefab(name).transform.Find(path).gameObject; }

        /// <summary>The point shop prefab's five item buttons, which its inspector list holds.</summary>
        static void PointShopItems()
        {
            // Appends Items/0 to Items/4 to the prefab's gameObjectList, so that clones made from
            // it afterwards have them. Calling it twice would list every button twice.
            for (int i = 0; i < 5; i++)
                Scene.GetFormPrefab(FormName.PointShop).GetComponent<Form_PointShop>().gameObjectList.Add(PrefabChild(FormName.PointShop, "Items/" + i));
        }

        [Theory]
        [InlineData(FormName.Friend)] [InlineData(FormName.Invite)] [InlineData(FormName.SimpleFriend)] [InlineData(FormName.EventStage)]
        [InlineData(FormName.WorldMap)] [InlineData(FormName.PointShop)] [InlineData(FormName.UserProfile)] [InlineData(FormName.GiftDisplay)]
        [InlineData(FormName.GiftShop)] [InlineData(FormName.GiftInfo)] [InlineData(FormName.Raid)] [InlineData(FormName.RaidResult)]
        [InlineData(FormName.Recipe)] [InlineData(FormName.TotalRank)] [InlineData(FormName.SoulShotListView)] [InlineData(FormName.SoulItemInfo)]
        [InlineData(FormName.Pakage)] [InlineData(FormName.Login)] [InlineData(FormName.SignUp)] [InlineData(FormName.Clause)]
        public void FormWithoutOpenerOpensByItsNameAndItsMainButtonRuns(FormName name)
        {
            // Login, SignUp and Clause need the Login scene, so StartGame and a one-second wait
            // are used instead of StartInMain.
            bool loginScene = name == FormName.Login || name == FormName.SignUp || name == FormName.Clause;
            if (loginScene)
            {
                // These three belong to the Login scene: their handlers speak to its LoginSceneControl.
                StartGame();
                Wait(1);
            }
            else
                StartInMain();
            gConstant.LocalUrl = "http://127.0.0.1:" + m_Server.Port;
            // The log is cleared here, so the final "Exception" check covers only this form's
            // steps.
            m_Log.GetStringBuilder().Clear();

            switch (name)
            {
                case FormName.Friend:
                {
                    // Adds four invite reward rows with counts 10, 20, 30 and 40, alternating GOLD
                    // and HEART, plus one leaderboard friend F1, all before the form opens.
                    for (int i = 0; i < 4; i++)
                        GameDataManager.Instance.InviteRewardTableList.Add(new gStruct.InviteRewardTable { ID = i, iInviteCount = 10 * (i + 1), sRewardType = i % 2 == 0 ? "GOLD" : "HEART", sRewardString = "5" });
                    KakaoGameFriends.Instance.leaderboardFriends["F1"] = new KakaoGameFriends.LeaderboardFriend { userid = "F1", nickname = "Friend1", profileImageUrl = "" };
                    var form = Open<Form_Friend>(name);
                    // An empty server FriendList is passed, so row 0, whose send button is pressed
                    // next, has to come from F1.
                    form.SetFriendList(new JSONObject("{\"FriendList\":[]}"), true);
                    Engine.Step();
                    Press(form, "ScrollView/0/bt_Send");
                    PressOk();
                    // After the send and the OK, the message box must be visible and show the text
                    // for the key Grid_Friend11.
                    Assert.Equal(Text("Grid_Friend11"), Scene.MessageBox.transform.Find("lb_Message").GetComponent<UILabel>().text);
                    Assert.True(Scene.MessageBox.transform.Find("lb_Message").gameObject.activeInHierarchy);
                    // KakaoGameFriends is reached through a shared Instance, so the added friend
                    // is removed again here.
                    KakaoGameFriends.Instance.leaderboardFriends.Clear();
                    break;
                }
                case FormName.Invite:
                {
                    for (int i = 0; i < 4; i++)
                        GameDataManager.Instance.InviteRewardTableList.Add(new gStruct.InviteRewardTable { ID = i, iInviteCount = 10 * (i + 1), sRewardType = "CASH", sRewardString = "5" });
                    KakaoGameFriends.Instance.kakaotalkFriends["T1"] = new KakaoGameFriends.KakaotalkFriend { userid = "T1", nickname = "Talk1", profileImageUrl = "", supportedDevice = true };
                    // The friend form is opened first because the invite form is handed it through
                    // SetFriendForm.
                    var friend = Open<Form_Friend>(FormName.Friend);
                    // As Form_Friend's invite button does: the friend form is given before the first frame.
                    var form = (Form_Invite)Scene.OpenForm(name, false, true);
                    form.SetFriendForm(friend);
                    Wait(1);
                    Press(form, "ScrollView/0/bt_Invite");
                    PressOk();   // send the invite
                    PressOk();   // the "invited" notice
                    // T1 must be the only entry in UsedList, and its row's invite button must be
                    // hidden.
                    Assert.Equal("T1", form.UsedList.Single().userid);
                    Assert.False(form.transform.Find("ScrollView/0/bt_Invite").gameObject.activeSelf);
                    KakaoGameFriends.Instance.kakaotalkFriends.Clear();
                    break;
                }
                case FormName.SimpleFriend:
                {
                    var form = Open<Form_SimpleFriend>(name);
                    // The form is filled with the server's reply for the current user, and then
                    // its close button must close it.
                    form.Init(UserInfoFromServer(), ProfileButton.ProfileState.USER);
                    Press(form, "CloseButton");
                    Assert.False(IsOpen(form));
                    break;
                }
                case FormName.EventStage:
                {
                    // One magpie count and an empty drop list are set. Starting must then spend
                    // the count down to 0, set the event stage flag and produce a game ID.
                    GameDataManager.Instance.EVENT_MAGPIE_COUNT = 1;
                    GameDataManager.Instance.EventStageInfo.DropItems = new List<string>();
                    // The boss prefab holds its animation on a child, as every unit prefab does.
                    ((GameObject)Resources.Load("Unit/US000001")).transform.Find("Animation").gameObject.AddComponent<UnitAnimationControl>();
                    var form = Open<Form_EventStage>(name);
                    // Opening the form alone must log no exception. This is checked before the
                    // start click moves to another scene.
                    Assert.DoesNotContain("Exception", m_Log.ToString());
                    Engine.Click(form.transform.Find("SubPanel/bt_Start").gameObject);
                    // A Loading object appearing within 5 seconds marks the move to the loading
                    // scene.
                    WaitUntil(() => UnityEngine.Object.FindObjectOfType(typeof(Loading)) != null, 5, "the loading scene");
                    Assert.True(GameDataManager.Instance.m_bEventStageState);
                    Assert.Equal(0, GameDataManager.Instance.EVENT_MAGPIE_COUNT);
                    Assert.False(string.IsNullOrEmpty(GameDataManager.Instance.GameID));
                    break;
                }
                case FormName.WorldMap:
                {
                    // The point shop buttons are prepared first because bt_CPShop opens that shop.
                    // The label wraps the 100 in NGUI colour markup.
                    PointShopItems();
                    var form = Open<Form_WorldMap>(name);
                    Press(form, "bt_CPShop");
                    var shop = Form<Form_PointShop>();
                    Assert.True(shop.CommunityPointSHopBG.gameObject.activeSelf);
                    Assert.Equal("[00ff00]100[-]/1000", shop.transform.Find("communityPoint/Label").GetComponent<UILabel>().text);
                    break;
                }
                case FormName.PointShop:
                {
                    PointShopItems();
                    var form = Open<Form_PointShop>(name);
                    // The test calls PointShopInit with GamePointShop and waits 1.5 s for the
                    // server. Item 0's name must then read "1", and pressing it must open a
                    // message box whose text starts with the asserted prompt.
                    form.PointShopInit(Form_PointShop.ShopType.GamePointShop);
                    Wait(1.5f);
                    Assert.Equal("[00ff00]100[-]/1000", form.transform.Find("gamePoint/Label").GetComponent<UILabel>().text);
                    Assert.Equal("1", form.transform.Find("Items/0/ItemName").GetComponent<UILabel>().text);
                    Press(form, "Items/0");
                    Assert.StartsWith("아이템을 구매? 0", Scene.MessageBox.transform.Find("lb_Message").GetComponent<UILabel>().text);
                    PressOk();
                    break;
                }
                case FormName.UserProfile:
                {
                    var form = Open<Form_UserProfile>(name);
                    form.Init(UserInfoFromServer(), ProfileButton.ProfileState.USER);
                    Engine.Step();
                    // One frame after Init, the level label must read "1".
                    Assert.Equal("1", form.transform.Find("Background/UserInfo/InfoBG/LevelBG/Level").GetComponent<UILabel>().text);
                    Press(form, "Background/GiftDisplayButton");
                    Assert.NotNull(Form<Form_GiftDisplay>());
                    break;
                }
                case FormName.GiftDisplay:
                {
                    var form = Open<Form_GiftDisplay>(name);
                    form.Init(UserInfoFromServer(), ProfileButton.ProfileState.USER);
                    Assert.Equal(15, form.transform.Find("Background/ScrollView").childCount);
                    Press(form, "CloseButton");
                    Assert.False(IsOpen(form));
                    break;
                }
                case FormName.GiftShop:
                {
                    // Item0 gets an MIButton on its Button child and is added to the prefab's
                    // m_items before opening, so that pressing it in the clone can open
                    // Form_GiftInfo.
                    GameObject item = PrefabChild(name, "Items/Item0");
                    item.transform.Find("Button").gameObject.AddComponent<MIButton>();
                    Scene.GetFormPrefab(name).GetComponent<Form_GiftShop>().m_items.Add(item);
                    var form = Open<Form_GiftShop>(name);
                    Press(form, "Items/Item0/Button");
                    Assert.NotNull(Form<Form_GiftInfo>());
                    break;
                }
                case FormName.GiftInfo:
                {
                    var form = Open<Form_GiftInfo>(name);
                    Press(form, "Send");
                    Assert.NotNull(Form<Form_SimpleFriend>());
                    break;
                }
                case FormName.Raid:
                {
                    var form = Open<Form_Raid>(name);
                    Assert.Equal("1%", form.transform.Find("lb_Hp").GetComponent<UILabel>().text);
                    Press(form, "bt_TopRanking");
                    Assert.NotNull(Form<Form_Attendance>());
                    break;
                }
                case FormName.RaidResult:
                {
                    // It has no button: its effect is the damage counting up.
                    var form = Open<Form_RaidResult>(name);
                    Wait(0.5f);
                    // Half a second after opening, the count-up must show its final value with
                    // thousands separators.
                    Assert.Equal("1,234,567", form.transform.Find("lb_Damage").GetComponent<UILabel>().text);
                    break;
                }
                case FormName.Recipe:
                {
                    // The row prefab holds the ingredient slots 0-2 and the result slot 3.
                    GameObject row = Scene.GetFormPrefab(name).GetComponent<Form_Recipe>().Grid_Recipe;
                    // Item0 to Item3 get a Grid_RecipeItem with m_ItemIndex 0 to 3 before opening.
                    // The scroll view must then hold 15 rows.
                    for (int i = 0; i < 4; i++)
                        row.transform.Find("Item" + i).gameObject.AddComponent<Grid_RecipeItem>().m_ItemIndex = i;
                    var form = Open<Form_Recipe>(name);
                    Assert.Equal(15, form.m_ScrollView.transform.childCount);
                    Press(form, "bt_Close");
                    Assert.False(IsOpen(form));
                    break;
                }
                case FormName.TotalRank:
                {
                    var form = Open<Form_TotalRank>(name);
                    // One other player ranked 1 with 500 points and the user's own rank 2 with 100
                    // points are given. The InfinityMyRank sets no nickname, yet the own row must
                    // show "Tester".
                    form.Init(new List<gStruct.InfinityRank> { new gStruct.InfinityRank { sUserID = "U2", sNickName = "Other", sCharacterNo = "CHAR0001", iScore = 500, Ranking = 1, sComment = "", sPlatformURL = "" } },
                        new gStruct.InfinityMyRank { sUserID = "12345", iScore = 100, myRank = 2 });
                    Engine.Step();
                    Assert.Equal("Tester", form.transform.Find("MyRank/lb_Name").GetComponent<UILabel>().text);
                    Assert.True(form.transform.Find("ScrollView/0").gameObject.activeSelf);
                    Press(form, "bt_Close");
                    Assert.False(IsOpen(form));
                    break;
                }
                case FormName.SoulShotListView:
                {
                    var form = Open<Form_SoulshotListView>(name);
                    // The list must hold exactly one row, and that row's info button must open
                    // Form_SoulItemInfo.
                    Assert.Equal(1, form.scrollView.childCount);
                    Press(form.scrollView.GetChild(0), "bt_ItemInfo");
                    Assert.NotNull(Form<Form_SoulItemInfo>());
                    break;
                }
                case FormName.SoulItemInfo:
                {
                    var form = Open<Form_SoulItemInfo>(name);
                    // The item is built by hand, and SetInfo must put its name on Label_ItemName.
                    var item = new gStruct.InventoryInfo { ID = 1, sItemCode = "IGB00016", sItemName = "Soul", sDescription = "A soul item", sItemType = "", iCount = 1 };
                    form.SetInfo(item);
                    Assert.Equal(item.sItemName, form.transform.Find("SoulItem/Info/Label_ItemName").GetComponent<UILabel>().text);
                    Press(form, "EventButtons/bt_Ok");
                    Assert.False(IsOpen(form));
                    break;
                }
                case FormName.Pakage:
                {
                    var form = Open<Form_Pakage>(name);
                    Press(form, "bt_Buy_0");
                    // After bt_Buy_0, one entry of Device.Calls must contain pangtasy_package_1.
                    Assert.Contains(Device.Calls, c => c.Contains("pangtasy_package_1"));
                    Press(form, "bt_Close");
                    // Closing the form brings up a message box, and the form counts as closed only
                    // after its OK is pressed.
                    PressOk();
                    Assert.False(IsOpen(form));
                    break;
                }
                case FormName.Login:
                {
                    var form = Open<Form_Login>(name);
                    Press(form, "bt_Sign");
                    Assert.NotNull(Form<Form_SignUp>());
                    break;
                }
                case FormName.SignUp:
                {
                    var form = Open<Form_SignUp>(name);
                    // A two-letter ID and two matching passwords are entered. The check label must
                    // then be active and show the text for Form_Login5 behind [f03040] colour
                    // markup.
                    form.transform.Find("Input_ID").GetComponent<UIInput>().value = "ab";
                    form.transform.Find("Input_PW").GetComponent<UIInput>().value = "secret1";
                    form.transform.Find("Input_RPW").GetComponent<UIInput>().value = "secret1";
                    Press(form, "bt_Sign");
                    UILabel check = form.transform.Find("lb_CheckID").GetComponent<UILabel>();
                    Assert.True(check.gameObject.activeSelf);
                    Assert.Equal("[f03040]" + Text("Form_Login5"), check.text);
                    break;
                }
                case FormName.Clause:
                {
                    var form = Open<Form_Clause>(name);
                    var login = (LoginSceneControl)Scene;
                    // The Kakao button is hidden first, so the test can see the form's agreement
                    // show it again.
                    login.bt_KakaoLogin.gameObject.SetActive(false);
                    // The prefab sends both toggles' changes to SetAgree.
                    foreach (string toggle in new[] { "Toggle_Top", "Toggle_Bottom" })
                        form.transform.Find(toggle).GetComponent<UIToggle>().onChange.Add(new EventDelegate(form.SetAgree));
                    // After only the top toggle the form stays open. Once the bottom toggle is
                    // also pressed, the form closes and the Kakao button shows.
                    Press(form, "Toggle_Top");
                    Assert.True(IsOpen(form));
                    Press(form, "Toggle_Bottom");
                    Assert.True(login.bt_KakaoLogin.gameObject.activeSelf);
                    Assert.False(IsOpen(form));
                    break;
                }
            }
            // Every case ends here, requiring that nothing logged since the log was cleared
            // mentions an exception.
            Assert.DoesNotContain("Exception", m_Log.ToString());
        }

        [Fact]
        public void KakaoLoginButtonRunsForKakaosHandlerToItsEnd()
        {
            // The test starts the Login scene, activates and clicks the Kakao button, and steps
            // one frame. The handler must log "KakaoLogin", hide the button and leave
            // GetSDK_IDSuccess true.
            StartGame();
            Wait(1);
            m_Log.GetStringBuilder().Clear();
            var login = (LoginSceneControl)Scene;
            login.bt_KakaoLogin.gameObject.SetActive(true);
            Engine.Click(login.bt_KakaoLogin.gameObject);
            Engine.Step();
            Assert.Contains("KakaoLogin", m_Log.ToString());
            Assert.False(login.bt_KakaoLogin.gameObject.activeSelf);
            Assert.True(DeviceManager.Instance.GetSDK_IDSuccess);
            Assert.DoesNotContain("Exception", m_Log.ToString());
        }
    }
}
