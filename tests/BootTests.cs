/*
 * Boot tests that drive the whole program through GameTest, starting at the Login scene and
 * stepping frames until named objects turn active. They check that the first start writes a save
 * and that a restart reads it back, that the activity is reached by way of the AndroidDevice
 * object, and what the loading scene shows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class BootTests : GameTest
    {
        [Fact]
        public void FirstStartWritesTheSaveAndReachesTheLobby_SecondStartReadsItBack()
        {
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the intro cartoon in the lobby");
            Assert.True(File.Exists(Path.Combine(DataDir, "Table", "TB_UserInfo.txt")));
            Assert.Equal("12345", GameDataManager.Instance.UserInfo.sUserID);
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("sNickName", "Tester");
            MonoSingleton<SLDatabase>.Instance.tbUser.SetUserInfo("iTutorialState", "2");

            // Restart resets the engine and the game's statics but keeps DataDir, so the second
            // start reads the save that the first start wrote.
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Main"), 30, "the main form of a saved player");
            Assert.Equal("Tester", GameDataManager.Instance.UserInfo.sNickName);
            Assert.False(IsActive("Cartoon_0_0"));
        }

        [Fact]
        public void ADeviceObjectAlreadyInTheSceneStillReachesTheActivity()
        {
            new GameObject("AndroidDevice").AddComponent<AndroidDevice>();
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the intro cartoon in the lobby");
            // Device.Calls records only calls made on the activity object, so a GetSoundState
            // entry shows that the activity was reached.
            Assert.Contains(Device.Calls, c => c.StartsWith("GetSoundState("));
        }

        [Fact]
        public void LoadingShowsAUnitOrATipThenLoadsTheSceneAskedFor()
        {
            StartGame();
            WaitUntil(() => Object.FindObjectOfType(typeof(Loading)) != null, 30, "the loading scene");
            Engine.Step();
            string name = Find("Loading/InfoBox/lb_Name").GetComponent<UILabel>().text;
            string info = Find("Loading/InfoBox/lb_Information").GetComponent<UILabel>().text;
            Assert.False(string.IsNullOrEmpty(name));
            Assert.False(string.IsNullOrEmpty(info));
            // BaseUnitInfoList is a list of lists, so any unit name in any inner list passes, as
            // does the literal "Tip".
            Assert.True(name == "Tip" || GameDataManager.Instance.BaseUnitInfoList.Any(l => l.Any(u => u.sUnitName == name)));
            WaitUntil(() => Object.FindObjectOfType(typeof(LobbySceneControl)) != null, 5, "the lobby");
        }
    }
}
