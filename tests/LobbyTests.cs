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
        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }
        static int Gold { get { return Db.tbUser.GetInt("iGameMoney"); } }
        static int Cash { get { return Db.tbUser.GetInt("iCashMoney"); } }
        static string Label(string path) { return Find(path).GetComponent<UILabel>().text; }

        /// <summary>Form_Main with the day's notice and attendance closed, as a player dismisses them.</summary>
        void StartInLobby()
        {
            StartInMain();
            WaitUntil(() => IsActive("Form_Notice"), 10, "the notice");
            Wait(0.5f);
            Click("Form_Notice/bt_Close");
            WaitUntil(() => IsActive("Form_Attendance"), 5, "the attendance");
            Wait(0.5f);
            Click("Form_Attendance/bt_Close");
            Wait(1);
        }

        static void Dump(string n) { File.WriteAllText("/tmp/lob/" + n + ".txt", string.Join("\n", Screen().Split('\n').Where(l => !l.Contains("/Form_Main/")))); }

        [Fact]
        public void ShopSellsGoldForCashAndABoxForGoldThatGrantsTheUnitDrawn()
        {
            StartInLobby();
            Db.tbUser.HandleGameCash(true, 15);
            Db.tbUser.HandleGameMoney(true, 500);
            Click("bt_Shop");
            Wait(2);
            Click("Form_Shop/Buttons/bt_Gold");
            Wait(1);
            Assert.Equal("Gold Pouch", Label("Form_ShopListView/ScrollView/m_pf_Grid_ShopItem(Clone)/Title/lb_Title"));
            Click("m_pf_Grid_ShopItem(Clone)/bt_Buy");
            Wait(0.5f);
            Click("m_Prefab_MessageBox/bt_Buy");
            Assert.Equal(1500, Gold);
            Assert.Equal(5, Cash);
            Click("m_Prefab_MessageBox/bt_Check");
            Click("m_pf_Grid_ShopItem(Clone)/bt_Buy");
            Assert.False(IsActive("m_Prefab_MessageBox/bt_Buy"));
            Assert.Equal(5, Cash);

            // A unit box for gold: Form_BoxInfo, then Form_OpenBox draws from TB_Box
            Click("Form_ShopListView/bt_Close");
            Wait(1);
            var before = GameDataManager.Instance.HaveUnitInfoList.Select(u => u.sUnitNo).ToList();
            Click("Form_Shop/Buttons/bt_NormalBox");
            Wait(1);
            Click("Form_BoxInfo/bt_Check");
            WaitUntil(() => IsActive("Form_OpenBox"), 3, "the opened box");
            Wait(1);
            Assert.Equal(1000, Gold);
            var now = GameDataManager.Instance.HaveUnitInfoList.Select(u => u.sUnitNo).ToList();
            foreach (string u in before)
                now.Remove(u);
            Assert.Equal(Db.tbUnit.baseUnitList.Find(b => b.sUnitNo == Assert.Single(now)).sUnitName, Label("Form_OpenBox/UnitCard/lb_Unit"));
        }
    }
}
