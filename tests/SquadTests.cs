/*
 * Walks the lobby's unit screens from button to stored result: putting a unit in a slot and
 * upgrading the tower, enchanting a slot to its maximum, unit stats with elixir and consume,
 * disassembly, evolution and mix, the hero shop and the unit book. Each test starts from
 * StartSquad and seeds gold, cash, items or units through Db. It then moves through forms with
 * Press, which waits out the button lock and lobby animations before the next step. Gold, cash and
 * tower level are read back from UserInfo's strings through gFunction.DescriptionMD5. Prices in
 * the checks come from the tables named beside them, and the first test restarts the game to check
 * what was stored.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>Squad jobs of the lobby: tower and slots, slot enchant, unit detail, hero shop, unit book.</summary>
    public class SquadTests : GameTest
    {
        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }
        /// <summary>
        /// UserInfo holds these amounts as strings. Each is passed through gFunction.DescriptionMD5
        /// and parsed, and int.Parse throws if the result is not a whole number.
        /// </summary>
        static int Gold { get { return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney)); } }
        static int Cash { get { return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney)); } }
        static int TowerLevel { get { return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sTowerLevel)); } }
        static gStruct.SlotInfo Slot(string type) { return GameDataManager.Instance.SlotInfoList.Find(s => s.sSlotType == type); }
        /// <summary>
        /// Sums iCount over every inventory entry with the code, since one code may sit in several
        /// entries. A code with no entry gives 0.
        /// </summary>
        static int Items(string code) { return GameDataManager.Instance.InventoryInfoList.Where(i => i.sItemCode == code).Sum(i => i.iCount); }
        static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }

        /// <summary>Form_Main of a player who has also seen the unit screens' guides (their pages are prefab content).</summary>
        void StartSquad()
        {
            StartInMain();
            // Marks the guides Tuto_5, Tuto_9 and Tuto_14 as seen, each name closed by '/'.
            Db.tbUser.SetUserInfo("sCustomString", "Tuto_5/Tuto_9/Tuto_14/");
        }

        /// <summary>A click, then the second that an MIButton stays locked after one, and until the lobby's moves and form animations end.</summary>
        void Press(string path)
        {
            Click(path);
            Wait(1.1f);
            WaitUntil(() => !GameDataManager.Instance.m_bMoveCharacter && !GameDataManager.Instance.m_bFormAniState, 5, "the lobby to settle");
        }

        /// <summary>The first cell of the unit list that shows this level.</summary>
        static string Cell(string level)
        {
            // Only cells 0 to 7 are searched, and First throws if no active cell shows the level,
            // which fails the test. For example, if cell 2 is the first active one reading "LV5",
            // Cell("LV5") returns "Form_UnitListView/ScrollView/2".
            return "Form_UnitListView/ScrollView/" + Enumerable.Range(0, 8).First(i => IsActive("Form_UnitListView/ScrollView/" + i)
                && Text("Form_UnitListView/ScrollView/" + i + "/lb_Level") == level);
        }

        void OpenSwordList()
        {
            Press("bt_Unit");
            WaitUntil(() => IsActive("Form_Unit"), 5, "the unit form");
            Press("UnitButtons/bt_SWORD");
            // The first cell becoming active marks the sword list as filled.
            WaitUntil(() => IsActive("Form_UnitListView/ScrollView/0"), 5, "the sword unit list");
        }

        [Fact]
        public void ElementButtonListsOwnedUnitsAndOneGoesInTheSlot_TowerUpgradeSpendsGoldOrIsRefused()
        {
            StartSquad();
            OpenSwordList();
            // Single throws unless exactly one unit is owned, so the list shows just that unit,
            // the Swordsman.
            gStruct.HaveUnitInfo sword = GameDataManager.Instance.HaveUnitInfoList.Single();
            Assert.Equal("Swordsman", Text("Form_UnitListView/ScrollView/0/lb_Unit"));
            Press("ScrollView/0");
            Press("Form_UnitInfo/UnitInfo/bt_Choice");
            // Choosing in the unit info puts that unit's ID in the SWORD slot and lights the equip
            // mark on its list cell.
            Assert.Equal(sword.ID, Slot("SWORD").iUnitID);
            Assert.True(IsActive("Form_UnitListView/ScrollView/0/sp_Equip"));

            // The tower: 300 gold for level 2 (TB_TowerLevelTable), refused with none.
            Press("TowerLevel/sp_Background");
            Assert.Equal("300", Text("TowerUpgrade/lb_Price"));
            Press("TowerUpgrade/bt_Check");
            // With no gold the upgrade is refused: the level stays 1 and m_FormPakageYouMeng
            // opens.
            Assert.Equal(1, TowerLevel);
            Assert.True(IsActive("m_FormPakageYouMeng"));
            Db.tbUser.HandleGameMoney(true, 350);
            Press("TowerUpgrade/bt_Check");
            Assert.Equal(2, TowerLevel);
            // 350 gold minus the 300 price leaves 50.
            Assert.Equal(50, Gold);
            // 56 is the slot point cap at tower level 2, the same value checked as iMaxSlotPoint
            // after the restart.
            Assert.Equal("10p/56p", Text("TotalCost/lb_TotalCost"));

            // The slot, the tower level and the point cap must survive a restart, so they are
            // stored and not only shown.
            RestartInMain();
            Assert.Equal(sword.ID, Slot("SWORD").iUnitID);
            Assert.Equal(2, TowerLevel);
            Assert.Equal(56, GameDataManager.Instance.UserInfo.iMaxSlotPoint);
        }

        [Fact]
        public void SlotUpgradeSpendsGoldAndMaterialAndRaisesTheSlotToMax_AFailedTryKeepsTheLevel_RefusedWithoutGold()
        {
            StartSquad();
            // One IMTL0101 meets the material need, shown as 1/1, so only gold is missing. The
            // refusal leaves the slot at level 0 and keeps the stone.
            Db.tbInventory.HandleItemInfo("IMTL0101", true, 1);
            OpenSwordList();
            Press("Form_UnitListView/bt_Type");
            // TB_SlotEnchantTable level 1: 200 gold and one IMTL0101, always succeeds.
            Assert.Equal("1/1", Text("MaterialItem_0/lb_Count"));
            Assert.Equal("200", Text("Form_SlotUpgrade/bt_Upgrade/Label"));
            Press("Form_SlotUpgrade/bt_Upgrade");
            Assert.True(IsActive("m_FormPakageYouMeng"));
            Assert.Equal(0, Slot("SWORD").iSlotLevel);
            Assert.Equal(1, Items("IMTL0101"));

            // Exactly the 200 gold needed, plus 1000 stones: after the upgrade, gold is 0 and
            // stones are 1001 − 1 = 1000.
            Db.tbUser.HandleGameMoney(true, 200);
            Db.tbInventory.HandleItemInfo("IMTL0101", true, 1000);
            Press("Form_SlotUpgrade/bt_Upgrade");
            WaitUntil(() => !IsActive("UpgradeResult/Waiting/Slider"), 5, "the upgrade result");
            Assert.Equal(1, Slot("SWORD").iSlotLevel);
            Assert.Equal(0, Gold);
            Assert.Equal(1000, Items("IMTL0101"));
            Assert.Equal("+1", Text("Form_SlotUpgrade/SlotInfo/lb_Level"));
            Assert.StartsWith("[eeaa00]LV1[-]", Text("Form_UnitListView/TypeInfo/lb_Type"));

            // On to +10, each try costing level x 200 gold and level x IMTL0101; a failed try (chances fall by 10 a level) keeps the level.
            Press("UpgradeResult/Result/MessageBox/bt_Check");
            Db.tbUser.HandleGameMoney(true, 500000);
            // A fixed seed makes the sequence of successes and failures repeat on every run. The
            // test needs at least one failure so that the kept level is exercised.
            UnityEngine.Random.seed = 19;
            int fails = 0;
            // level advances only on success, so the loop runs until the slot reaches +10, however
            // many tries fail.
            for (int level = 1; level < 10; )
            {
                int gold = Gold, stones = Items("IMTL0101");
                // The price is formatted with "#,##". At level 4 the next try shows "1,000" and
                // costs 1000 gold and 5 stones.
                Assert.Equal(((level + 1) * 200).ToString("#,##"), Text("Form_SlotUpgrade/bt_Upgrade/Label"));
                Press("Form_SlotUpgrade/bt_Upgrade");
                WaitUntil(() => !IsActive("UpgradeResult/Waiting/Slider"), 5, "the upgrade result");
                Assert.Equal(gold - (level + 1) * 200, Gold);
                Assert.Equal(stones - (level + 1), Items("IMTL0101"));
                if (IsActive("Result/Title/lb_Title_Fail"))
                {
                    fails++;
                    Assert.Equal(level, Slot("SWORD").iSlotLevel);
                }
                else
                    Assert.Equal(++level, Slot("SWORD").iSlotLevel);
                Assert.Equal("+" + level, Text("Form_SlotUpgrade/SlotInfo/lb_Level"));
                Press("UpgradeResult/Result/MessageBox/bt_Check");
            }
            Assert.True(fails > 0);
            // At +10 the percent and the button both show MAX, and the button's collider is off so
            // clicks no longer reach it.
            Assert.Equal("MAX", Text("Form_SlotUpgrade/MaterialInfo/lb_Percent"));
            Assert.Equal("MAX", Text("Form_SlotUpgrade/bt_Upgrade/Label"));
            Assert.False(Find("Form_SlotUpgrade/bt_Upgrade").collider.enabled);
        }

        [Fact]
        public void UnitInfoShowsStats_ElixirEnchantsAStat_ConsumeAbsorbsAUnitIntoExp()
        {
            StartSquad();
            // One elixir to enchant with and a second U0000001 to consume.
            Db.tbInventory.HandleItemInfo("IMTL0201", true, 1);
            Db.tbUnit.AddUnitInfo("U0000001");
            OpenSwordList();
            Press("ScrollView/0");
            gStruct.HaveUnitInfo main = GameDataManager.Instance.HaveUnitInfoList[0];
            Assert.Equal("LV1", Text("Form_UnitInfo/UnitImage/lb_Level"));
            // A fresh unit: attack 30 with no enchant bonus.
            Assert.Equal("30 [eeff00](+0)[-]", Text("Form_UnitInfo/UnitStatus/Values/lb_AttackDamage"));
            // Closing and reopening checks that the unit info form can be shown again.
            Press("Form_UnitInfo/bt_Close");
            Assert.False(IsActive("Form_UnitInfo"));
            Press("ScrollView/0");

            Press("UnitInfo/bt_Upgrade");
            Press("BottomView/bt_ElixirList");
            Assert.False(IsActive("UseElixir"));   // the prompt waits for a pick
            Press("Elixir_Button_0");
            Press("UseElixir/Message/bt_Use");
            // Using the elixir writes one enchant entry for the main unit, spends the only
            // IMTL0201 and shows +1.
            Assert.Single(Db.tbUnitEnchant.GetUnitEnchant(main.ID));
            Assert.Equal(0, Items("IMTL0201"));
            Assert.Equal("+1", Text("Form_UnitInfo/UnitImage/Elixir/lb_Count"));

            Press("BottomView/bt_ConsumeList");
            Press("ConsumeList/ScrollView/0");
            Assert.False(IsActive("ConsumeList/ScrollView/0/sp_Equip"));   // only the unit list marks a slotted unit
            Press("ConsumeList/bt_Consume");
            Assert.False(IsActive("Form_Consume/Panel_Bottom/m_pf_Grid_Unit(Clone)/sp_Equip"));
            Press("Form_Consume/bt_Check");
            WaitUntil(() => IsActive("Form_Consume/Result"), 5, "the absorb result");
            // Absorbing removes the consumed unit, leaving one, and its experience lifts the
            // remaining unit past level 1.
            Assert.Single(GameDataManager.Instance.HaveUnitInfoList);
            Assert.True(GameDataManager.Instance.HaveUnitInfoList[0].iUnitLevel > 1);
        }

        [Fact]
        public void DisassembleGrantsMaterials_EvolutionNamesItsStone_MixCombinesTwoUnitsForGold()
        {
            StartSquad();
            // 1000 gold pays the two 500 mix costs, so gold ends at 0.
            Db.tbUser.HandleGameMoney(true, 1000);
            for (int i = 0; i < 3; i++)
                Db.tbUnit.AddUnitInfo("U0000001");
            // The starting unit plus three added makes four owned units, and the last two get
            // 100000 experience each, which makes them the LV5 units found below. ToList fixes the
            // IDs first. Each unit is then looked up and passed by ref because UnitExpUp takes it
            // by reference.
            foreach (int id in GameDataManager.Instance.HaveUnitInfoList.Skip(2).Select(u => u.ID).ToList())
            {
                gStruct.HaveUnitInfo unit = GameDataManager.Instance.HaveUnitInfoList.Find(u => u.ID == id);
                Db.tbUnit.UnitExpUp(ref unit, 100000);
            }
            OpenSwordList();

            // Disassemble a level-1 unit.
            Press(Cell("LV1"));
            Press("UnitInfo/bt_Disassemble");
            Press("m_Prefab_MessageBox/bt_OK");
            WaitUntil(() => !IsActive("Disassemble/Waiting"), 5, "the disassemble result");
            // Disassembly removes one of the four units.
            Assert.Equal(3, GameDataManager.Instance.HaveUnitInfoList.Count);
            // The materials shown (TB_UnitMaterial*, each by its drop chance) are the ones now in the bag.
            foreach (string code in new[] { "IGB00001", "IMTL0101", "IMTL0201" })
                Assert.Equal(Enumerable.Range(0, 3).Where(i => IsActive("Disassemble/Result/Item_" + i + "/lb_Count")
                    && Find("Disassemble/Result/Item_" + i + "/sp_Item").GetComponent<UISprite>().spriteName == code)
                    .Sum(i => int.Parse(Text("Disassemble/Result/Item_" + i + "/lb_Count"))), Items(code));
            Press("Disassemble/Result/MessageBox/bt_Check");

            // Evolution of a level-5 unit names the stone of its slot type and the count its grade needs (TB_GradeTable).
            Press(Cell("LV5"));
            Press("UnitInfo/bt_Evolution");
            Assert.Equal("Sword Evolution Stone", Text("Form_Evolution/Elemental/lb_Name"));
            Assert.Equal("10", Text("Form_Evolution/Elemental/lb_Count"));
            Press("Form_Evolution/bt_Close");

            // Mix two level-5 units: 500 + 500 gold (TB_GradeTable); success gives a new unit, failure keeps the first.
            Press("UnitInfo/bt_Mix");
            Press("Unit_2/Empty");
            // The mix list is the unit list opened last: the other level-5 unit, not in a slot.
            GameObject mixList = Engine.AllObjects().Last(go => go.activeInHierarchy && go.GetComponents<Form_UnitListView>().Length > 0);
            Assert.False(mixList.transform.FindChild("ScrollView/0/sp_Equip").gameObject.activeSelf);
            // The cell is found under mixList's own transform, so the click cannot land on cell 0
            // of the sword list behind it. A plain Wait replaces Press's settle check here.
            Engine.Click(mixList.transform.FindChild("ScrollView/0").gameObject);
            Wait(1.1f);
            Press("Form_Mix/bt_Mix");
            Wait(3);
            // 1000 gold minus 500 + 500 leaves 0. Three units become two, since the two mixed
            // units yield either one new unit or the kept first one.
            Assert.Equal(0, Gold);
            Assert.Equal(2, GameDataManager.Instance.HaveUnitInfoList.Count);
        }

        [Fact]
        public void HeroShopBuysForCash_LevelsUpForGold_Equips_EachRefusedWithoutMoney()
        {
            StartSquad();
            Press("bt_Unit");
            Press("Form_Unit/bt_Character");
            WaitUntil(() => IsActive("Form_Character"), 5, "the hero shop");
            Press("Form_Character/ScrollView/1");
            // The second hero costs 100 cash. With no cash the buy is refused and CHAR0002 is not
            // owned.
            Assert.Equal("100", Text("CharacterInfo/bt_Buy/Label"));
            Press("CharacterInfo/bt_Buy");
            Assert.DoesNotContain(GameDataManager.Instance.CharacterList, c => c.sCharacterNo == "CHAR0002");

            Db.tbUser.HandleGameCash(true, 100);
            // The refusal opened m_FormPakageYouMeng, which is closed before retrying with exactly
            // 100 cash.
            Press("m_FormPakageYouMeng/bt_Close");
            Press("CharacterInfo/bt_Buy");
            Assert.Contains(GameDataManager.Instance.CharacterList, c => c.sCharacterNo == "CHAR0002");
            Assert.Equal(0, Cash);
            Press("m_Prefab_MessageBox/bt_Check");

            Press("Form_Character/ScrollView/1");
            Press("CharacterInfo/bt_Use");
            Assert.Equal("CHAR0002", GameDataManager.Instance.EquipCharacter.sCharacterNo);
            Press("Form_Character/ScrollView/1");
            // Without gold the level-up is refused and the level stays 1. 500 gold then pays for
            // level 2 exactly, leaving 0.
            Press("CharacterInfo/bt_LevelUp");
            Assert.Equal(1, GameDataManager.Instance.EquipCharacter.iCharacterLevel);
            Db.tbUser.HandleGameMoney(true, 500);
            Press("CharacterInfo/bt_LevelUp");
            Assert.Equal(2, GameDataManager.Instance.EquipCharacter.iCharacterLevel);
            Assert.Equal(0, Gold);
        }

        [Fact]
        public void BookListsBaseUnitsWithCollectedOnesMarked_ATabListsItsGrade_AUnitOpensItsInfo()
        {
            StartSquad();
            // The guide's reward unit, which a player past the tutorial holds.
            Db.tbUnit.AddUnitInfo("U0000101");
            Press("InfoBox/bt_Book");
            WaitUntil(() => IsActive("Form_Book"), 5, "the book");
            // A tab lists its grade under its title.
            Press("Form_Book/Tabs/tg_2");
            // Tab tg_2 shows its own line, Line_2, and hides Line_1.
            Assert.True(IsActive("Form_Book/Lines/Line_2"));
            Assert.False(IsActive("Form_Book/Lines/Line_1"));
            var grade2 = Engine.AllObjects().Where(go => go.activeInHierarchy && go.GetComponents<Grid_Book>().Length > 0).ToList();
            // Five active book cells belong to grade 2. Each cell's sprite name is a unit code
            // whose info gives grade 2.
            Assert.Equal(5, grade2.Count);
            Assert.All(grade2, c => Assert.Equal(2, gFunction.SearchUnitInfo(c.transform.FindChild("sp_Unit").GetComponent<UISprite>().spriteName).sGrade));
            Press("Form_Book/Tabs/tg_1");
            var cells = Engine.AllObjects().Where(go => go.activeInHierarchy && go.GetComponents<Grid_Book>().Length > 0).ToList();
            Assert.NotEmpty(cells);
            // Exactly one cell shows U0000101, and its not-owned mark is hidden while at least one
            // other cell still shows that mark.
            GameObject owned = cells.Single(c => c.transform.FindChild("sp_Unit").GetComponent<UISprite>().spriteName == "U0000101");
            Assert.False(owned.transform.FindChild("sp_NotHave").gameObject.activeSelf);
            Assert.Contains(cells, c => c.transform.FindChild("sp_NotHave").gameObject.activeSelf);
            Engine.Click(owned);
            Wait(1);
            // Clicking the owned cell opens Form_UnitInfo with that unit's name as given by
            // SearchUnitInfo.
            Assert.Equal(gFunction.SearchUnitInfo("U0000101").sUnitName, Text("Form_UnitInfo/UnitImage/lb_Unit"));
        }
    }
}
