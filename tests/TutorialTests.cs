using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class TutorialTests : GameTest
    {
        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }

        static bool InScene<T>() where T : Object { return Object.FindObjectOfType(typeof(T)) != null; }

        [Fact]
        public void IntroCartoonLeadsToTheTutorialBattleAndBackToTheStageMap()
        {
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the intro cartoon");
            // The comic's Animator sits on its first child; its clips are blank, so the test sets them.
            Animator comic = Find("Cartoon_0_0").transform.GetChild(0).GetComponent<Animator>();
            Engine.SetClip(comic, "Cartoon_0_0_1");
            Click("Cartoon_0_0");
            Assert.Equal(1, comic.GetInteger("StateNum"));
            Assert.True(IsActive("Cartoon_0_0"));

            Engine.SetClip(comic, "skip");
            Click("Cartoon_0_0");
            Assert.Equal(1, Db.tbUser.GetInt("iTutorialState"));
            WaitUntil(() => InScene<InGameUIControl>(), 30, "the tutorial battle");
            Assert.True(GameDataManager.Instance.m_bTutorialState);
            // The doors open, then the game stops at the tutorial's message.
            WaitUntil(() => !IsActive("ReadyStart") && Time.timeScale == 0f, 10, "the tutorial message");
            Click("Tutorial_0");

            GameObject devil = Find("T_Devil(Clone)"), princess = Find("T_Princess(Clone)");
            float start = devil.transform.position.x;
            Wait(20);
            Assert.True(devil.transform.position.x < start, "the devil walks to the princess");
            WaitUntil(() => devil.transform.localPosition.x > 520f, 60, "the devil carrying the princess off");
            Assert.True(IsActive("GuideResult"));

            Click("GuideResult/bt_Confirm");
            WaitUntil(() => IsActive("Form_Stage"), 30, "the stage map");
            Assert.False(IsActive("Cartoon_0_0"));
        }

        [Fact]
        public void StageMapOpensItsGuideUntilTheGuideIsMarkedDone_TheGuideRewardGrantsAUnit()
        {
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the first start");
            Db.tbUser.SetUserInfo("iTutorialState", "1");
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Stage"), 30, "the stage map");
            Engine.Step();
            Assert.NotNull(Find("Tutorial_1").GetComponent<TutorialControl>());

            // Stage 1 cleared and guide 1 finished: the map goes on to the next guide.
            Db.tbStage.UpdateStageInfo(1, 100, 3);
            Db.tbUser.SetUserInfo("sCustomString", "Tuto_1/");
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Stage"), 30, "the stage map");
            Engine.Step();
            Assert.False(IsActive("Tutorial_1"));
            Assert.True(IsActive("Tutorial_100"));

            // The last guide's reward (its last page is prefab structure, so it is called here).
            string[] rewards = { "U0000101", "U0000201", "U0000301", "U0000401" };
            int units = GameDataManager.Instance.HaveUnitInfoList.Count(u => rewards.Contains(u.sUnitNo));
            gFunction.FinishTutorial();
            Wait(1);
            Assert.Equal(units + 1, GameDataManager.Instance.HaveUnitInfoList.Count(u => rewards.Contains(u.sUnitNo)));
            Assert.True(IsActive("Form_OpenBox"));
        }

        [Fact]
        public void NicknameAfterStageThree_RefusesEmptyAndProhibitedNames_RandomFillsOne_CreateSavesIt()
        {
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the first start");
            Db.tbUser.SetUserInfo("iTutorialState", "1");
            Db.tbStage.UpdateStageInfo(3, 100, 3);
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Nickname"), 30, "the nickname form");
            Engine.Step();
            LanguageManager text = GameDataManager.Instance.m_LanguageControl;
            UIInput input = Find("Form_Nickname/Input").GetComponent<UIInput>();

            Click("Form_Nickname/bt_Check");
            Assert.Equal(text.XMLGetText("Form_Nickname9"), Find("m_Prefab_MessageBox/lb_Message").GetComponent<UILabel>().text);
            Click("m_Prefab_MessageBox/bt_Check");
            Wait(1);

            input.value = "BADFUCKNAME";
            Click("Form_Nickname/bt_Check");
            Click("Form_Nickname/bt_Create");
            Assert.Equal(text.XMLGetText("Form_Nickname8"), Find("m_Prefab_MessageBox/lb_Message").GetComponent<UILabel>().text);
            Assert.Equal("", input.value);
            Click("m_Prefab_MessageBox/bt_Check");
            Wait(1);
            Assert.True(string.IsNullOrEmpty(GameDataManager.Instance.UserInfo.sNickName));

            Click("Form_Nickname/bt_Random");
            string name = input.value;
            Assert.False(string.IsNullOrEmpty(name));
            Click("Form_Nickname/bt_Check");
            Click("Form_Nickname/bt_Create");
            Wait(1);
            Assert.False(IsActive("Form_Nickname"));
            Assert.Equal(name, Db.tbUser.GetValue("sNickName"));
            // The form opens Form_Main from a handler it adds after Close, which fires at the end of the
            // prefab's close animation; a blank form closes at once, so the main form comes at the next start.
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Main"), 30, "the main form");
            Assert.Equal(name, GameDataManager.Instance.UserInfo.sNickName);
        }
    }
}
