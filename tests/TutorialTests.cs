/*
 * Checks the tutorial from a fresh start: the intro comic leading to a scripted battle and back to
 * the stage map, the paged guides that record themselves in sCustomString and are not shown again,
 * the battle guide that holds time at zero, and the nickname form. Each test sets up its save
 * through StartSaved's callback or the SLDatabase singleton. It then clicks UI paths and checks
 * labels, sprites, time scale and the database.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class TutorialTests : GameTest
    {
        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }

        /// <summary>
        /// True when any loaded object of type T exists, which is how the tests tell which scene is
        /// up.
        /// </summary>
        static bool InScene<T>() where T : Object { return Object.FindObjectOfType(typeof(T)) != null; }

        [Fact]
        public void IntroCartoonLeadsToTheTutorialBattleAndBackToTheStageMap()
        {
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the intro cartoon");
            // The comic's Animator sits on its first child; its clips are blank, so the test sets them.
            Animator comic = Find("Cartoon_0_0").transform.GetChild(0).GetComponent<Animator>();
            // With this clip, a click moves the comic to StateNum 1 and the comic stays open.
            Engine.SetClip(comic, "Cartoon_0_0_1");
            Click("Cartoon_0_0");
            Assert.Equal(1, comic.GetInteger("StateNum"));
            Assert.True(IsActive("Cartoon_0_0"));

            // With the skip clip, a click ends the comic and saves iTutorialState 1.
            Engine.SetClip(comic, "skip");
            Click("Cartoon_0_0");
            Assert.Equal(1, Db.tbUser.GetInt("iTutorialState"));
            WaitUntil(() => InScene<InGameUIControl>(), 30, "the tutorial battle");
            Assert.True(GameDataManager.Instance.m_bTutorialState);
            // The doors open, then the game stops at the tutorial's message.
            WaitUntil(() => !IsActive("ReadyStart") && Time.timeScale == 0f, 10, "the tutorial message");
            Click("Tutorial_0");
            // The result panel stays hidden until the scripted battle ends.
            Assert.False(IsActive("GuideResult"));

            GameObject devil = Find("T_Devil(Clone)"), princess = Find("T_Princess(Clone)");
            float start = devil.transform.position.x;
            Wait(20);
            // The devil moves left toward the princess first, then right past local x 520; only
            // after that does GuideResult show.
            Assert.True(devil.transform.position.x < start, "the devil walks to the princess");
            WaitUntil(() => devil.transform.localPosition.x > 520f, 60, "the devil carrying the princess off");
            Assert.True(IsActive("GuideResult"));

            Click("GuideResult/bt_Confirm");
            WaitUntil(() => IsActive("Form_Stage"), 30, "the stage map");
            Assert.False(IsActive("Cartoon_0_0"));
        }

        [Fact]
        public void GuideShowsItsPagesClosesOnTheLastAndIsNotShownAgain_TheLastGuideGrantsAUnit()
        {
            // iTutorialState 1 skips the intro, so the stage map opens with guide 1.
            StartSaved(db => db.tbUser.SetUserInfo("iTutorialState", "1"));
            WaitUntil(() => IsActive("Tutorial_1/Pages/Page_0"), 30, "the stage map's guide");
            LanguageManager text = GameDataManager.Instance.m_LanguageControl;
            // Each page's label comes from the language manager under the key TutorialN_page.
            Assert.Equal(text.XMLGetText("Tutorial1_0"), Find("Tutorial_1/Pages/Page_0/Label").GetComponent<UILabel>().text);
            Click("Tutorial_1/Pages/Page_0");
            Assert.True(IsActive("Tutorial_1/Pages/Page_1"));
            Wait(1);
            Click("Tutorial_1/Pages/Page_1");
            Wait(1);
            Click("Tutorial_1/Pages/Page_2");
            Wait(1);
            Assert.False(IsActive("Tutorial_1"));
            // Closing the guide appends "Tuto_1/" to sCustomString, and the stage item form is
            // left open.
            Assert.Contains("Tuto_1/", Db.tbUser.GetValue("sCustomString"));
            Assert.True(IsActive("Form_StageItem"));

            // The map shows guide 1 again until stage 1 is cleared; then it goes on to the next guide.
            Db.tbStage.UpdateStageInfo(1, 100, 3);
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Stage"), 30, "the stage map");
            Wait(1);
            Assert.False(IsActive("Tutorial_1"));
            Assert.True(IsActive("Tutorial_100"));

            // Guide 7, the last of the unit guides, ends by granting one of the guide units and opening the box.
            string[] rewards = { "U0000101", "U0000201", "U0000301", "U0000401" };
            // Owned reward units are counted first, so the grant is measured as exactly one more.
            int units = GameDataManager.Instance.HaveUnitInfoList.Count(u => rewards.Contains(u.sUnitNo));
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Unit);
            gFunction.CheckTutorial(7);
            // One engine step lets guide 7 appear before its pages are clicked.
            Engine.Step();
            for (int page = 0; page < 3; page++)
            {
                Click("Tutorial_7/Pages/Page_" + page);
                Wait(1);
            }
            Wait(1);
            Assert.Equal(units + 1, GameDataManager.Instance.HaveUnitInfoList.Count(u => rewards.Contains(u.sUnitNo)));
            Assert.True(IsActive("Form_OpenBox"));
        }

        [Fact]
        public void TheFirstBattleShowsGuideThreeAndPausesUntilItsLastPage()
        {
            StartInMain();
            // An empty sCustomString marks no guide as seen, so guide 3 shows in the first battle.
            Db.tbUser.SetUserInfo("sCustomString", "");
            Click("bt_Stage");
            WaitUntil(() => IsActive("StageMap_0/1/1"), 5, "the stage map");
            Click("StageMap_0/1/1");
            WaitUntil(() => IsActive("Form_StageItem/bt_StartGame"), 5, "the stage item form");
            Wait(1);
            Click("Form_StageItem/bt_StartGame");
            WaitUntil(() => IsActive("Tutorial_3/Pages/Page_0"), 20, "the battle's guide");
            Assert.Equal(GameDataManager.Instance.m_LanguageControl.XMLGetText("Tutorial3_0"), Find("Tutorial_3/Pages/Page_0/Label").GetComponent<UILabel>().text);
            // Time scale is zero while the guide is up and back to 1 after its last page.
            Assert.Equal(0f, Time.timeScale);
            for (int page = 0; page < 3; page++)
            {
                Click("Tutorial_3/Pages/Page_" + page);
                Wait(1);
            }
            Assert.Equal(1f, Time.timeScale);
            Assert.False(IsActive("Tutorial_3"));
            Assert.Contains("Tuto_3/", Db.tbUser.GetValue("sCustomString"));
        }

        [Fact]
        public void NicknameAfterStageThree_RefusesEmptyAndProhibitedNames_RandomFillsOne_CreateSavesIt()
        {
            StartSaved(db =>
            {
                db.tbUser.SetUserInfo("iTutorialState", "1");
                // A cleared stage 3 brings up the nickname form on start.
                db.tbStage.UpdateStageInfo(3, 100, 3);
            });
            WaitUntil(() => IsActive("Form_Nickname"), 30, "the nickname form");
            Engine.Step();
            LanguageManager text = GameDataManager.Instance.m_LanguageControl;
            UIInput input = Find("Form_Nickname/Input").GetComponent<UIInput>();

            // Checking an empty name shows the Form_Nickname9 message.
            Click("Form_Nickname/bt_Check");
            Assert.Equal(text.XMLGetText("Form_Nickname9"), Find("m_Prefab_MessageBox/lb_Message").GetComponent<UILabel>().text);
            Click("m_Prefab_MessageBox/bt_Check");
            Wait(1);

            // A name the filter refuses shows the Form_Nickname8 message, clears the input and
            // saves no nickname.
            input.value = "BADFUCKNAME";
            Click("Form_Nickname/bt_Check");
            Click("Form_Nickname/bt_Create");
            Assert.Equal(text.XMLGetText("Form_Nickname8"), Find("m_Prefab_MessageBox/lb_Message").GetComponent<UILabel>().text);
            Assert.Equal("", input.value);
            Click("m_Prefab_MessageBox/bt_Check");
            Wait(1);
            Assert.True(string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.sNickName));

            // Random fills the input with a name, which Check and then Create save as sNickName.
            Click("Form_Nickname/bt_Random");
            string name = input.value;
            Assert.False(string.IsNullOrEmpty(name));
            Click("Form_Nickname/bt_Check");
            Click("Form_Nickname/bt_Create");
            Wait(1);
            Assert.False(IsActive("Form_Nickname"));
            Assert.Equal(name, Db.tbUser.GetValue("sNickName"));
            WaitUntil(() => IsActive("Form_Main"), 5, "the main form");
        }
    }
}
