/*
 * Drives the game through its UI and singletons to check a stage from start to finish: the stage
 * map and item form, the gold and heart a start costs, the battle's enemies, block chains, units,
 * fever, special blocks and items, and the saved records of a win or a loss. The helpers build on
 * one another. StartInMainWith seeds a saved player in Form_Main, OpenStage walks to a stage's
 * item form, EnterStage presses start and waits for PLAY, and PlayStage runs all three in order.
 * The static properties read GameDataManager.Instance and the SLDatabase singleton on every call,
 * so after a scene load they return the new scene's controls. A loss is forced by TowerFalls, and
 * a win by the same deadly HP value and death event aimed at the enemy boss.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>A stage from the map to its result and back.</summary>
    public class StageTests : GameTest
    {
        /// <summary>
        /// Root of the stage item form; every click on its buttons is built on this prefix.
        /// </summary>
        const string StageItem = "Form_StageItem";
        /// <summary>
        /// Path prefix of the in-game UI, used for the pause, item and result buttons in the Game
        /// scene.
        /// </summary>
        const string UI = "GameManager/OriIngameUiControl(Clone)/";

        /// <summary>
        /// These properties look the singletons up on each call and are never cached, so they stay
        /// valid across scene loads. Game is null between scenes, which the auto-play test waits
        /// on.
        /// </summary>
        static SLDatabase Db { get { return MonoSingleton<SLDatabase>.Instance; } }
        static GameManager Game { get { return GameDataManager.Instance.m_cGameManager; } }
        static DefenceGameControl Defence { get { return GameDataManager.Instance.m_cDefenceControl; } }
        static PuzzleGameControl Puzzle { get { return GameDataManager.Instance.m_cPuzzleGameControl; } }
        /// <summary>
        /// The stored sGameMoney string goes through gFunction.DescriptionMD5 before int.Parse
        /// reads it as a number, so tests compare plain ints.
        /// </summary>
        static int Gold { get { return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sGameMoney)); } }
        static int Hearts { get { return Db.tbUser.GetInt("iHeart"); } }

        /// <summary>Form_Main of a saved player with GOLD gold and the default sword unit in its slot; stage 1 cleared with STARS when given.</summary>
        void StartInMainWith(int gold, int stars = 0)
        {
            StartInMain();
            // Adds GOLD to the player's money through the user table, on top of whatever
            // StartInMain left.
            Db.tbUser.HandleGameMoney(true, gold);
            // the squad: the default unit and the four tutorial rewards, one in each element's slot
            foreach (string unit in new[] { "U0000101", "U0000201", "U0000301", "U0000401" })
                Db.tbUnit.AddUnitInfo(unit);
            // Each owned unit, the default one included, is put in the slot named by its own
            // sSlotTypeString.
            foreach (gStruct.HaveUnitInfo u in GameDataManager.Instance.HaveUnitInfoList.ToArray())
                Db.tbSlot.SetSlot(u.sSlotTypeString, u.ID);
            // With stars 0, stage 1 stays uncleared; otherwise it is saved with score 1000 and the
            // given stars.
            if (stars > 0)
                Db.tbStage.UpdateStageInfo(1, 1000, stars);
        }

        /// <summary>
        /// Map buttons sit at StageMap_0/n/n. The final one-second wait lets the form settle before
        /// the caller clicks inside it.
        /// </summary>
        void OpenStage(int n = 1)
        {
            Click("bt_Stage");
            WaitUntil(() => IsActive("StageMap_0/" + n + "/" + n), 5, "the stage map's button");
            Click("StageMap_0/" + n + "/" + n);
            WaitUntil(() => IsActive(StageItem + "/bt_StartGame"), 5, "the stage item form");
            Wait(1);
        }

        /// <summary>A saved player from Form_Main to the Game scene in PLAY.</summary>
        void PlayStage(int stage = 1, int gold = 0, int stars = 0, bool auto = false)
        {
            StartInMainWith(gold, stars);
            // AutoCheck is read from PlayerPrefs when the stage starts, so it has to be set before
            // EnterStage.
            PlayerPrefs.SetInt("AutoCheck", auto ? 1 : 0);
            EnterStage(stage);
        }

        /// <summary>The stage map to the Game scene in PLAY, past the door tweens.</summary>
        void EnterStage(int stage)
        {
            OpenStage(stage);
            Click(StageItem + "/bt_StartGame");
            // All three conditions must hold: the GameManager exists, its state is PLAY, and time
            // runs. The timeout is 20 seconds.
            WaitUntil(() => Game != null && Game.GetStageState == GameManager.StageState.PLAY && Time.timeScale > 0, 20, "the doors to open");
        }

        /// <summary>
        /// The boss tower is among the alive enemy units, so it is filtered out to leave only
        /// walking enemies.
        /// </summary>
        static BaseUnit[] Enemies { get { return Defence.GetAliveUnitList(DefenceGameControl.BaseCamp.Enemy).Where(u => u != Defence.GetEnemyBoss).ToArray(); } }

        [Fact]
        public void StageMapShowsStarsAndLocks_ALockedStageStaysClosed_StageOneOpensItsItemForm()
        {
            // Stage 1 is saved with 2 stars; stage 3 must already be shown for the lock checks
            // below.
            StartInMainWith(0, stars: 2);
            Click("bt_Stage");
            WaitUntil(() => IsActive("StageMap_0/3/3"), 5, "the stage map");
            Assert.Equal("2/3", Find("Form_Stage/Menu/StarCount/lb_Count").GetComponent<UILabel>().text);
            Assert.Equal("stage_clear", Find("StageMap_0/1/1/ChangeList/Background").GetComponent<UISprite>().spriteName);
            Assert.True(IsActive("StageMap_0/1/1/ChangeList/sp_Stars/sp_Star_1"));
            Assert.False(IsActive("StageMap_0/1/1/ChangeList/sp_Stars/sp_Star_2"));
            Assert.Equal("stage_clear", Find("StageMap_0/2/2/ChangeList/Background").GetComponent<UISprite>().spriteName);
            Assert.Equal("stage_lock", Find("StageMap_0/3/3/ChangeList/Background").GetComponent<UISprite>().spriteName);
            Assert.True(IsActive("StageMap_0/3/3/ChangeList/sp_Lock"));

            Click("StageMap_0/3/3");   // its collider stays disabled, so it takes no touch
            Wait(1);
            // The locked stage's click opened nothing, so the item form is still absent.
            Assert.False(IsActive(StageItem));
            Click("StageMap_0/1/1");
            WaitUntil(() => IsActive(StageItem + "/bt_StartGame"), 5, "the stage item form");
            Wait(1);
            // The item form's title and wanted label show stage 1's number sprite and its named
            // enemy.
            Assert.Equal("infinite_1", Find(StageItem + "/Title/StageNumber/sp_Num0").GetComponent<UISprite>().spriteName);
            Assert.Equal("[eeaa00]LV.1[-] Goblin Shaman", Find(StageItem + "/Wanted/Name/lb_Name").GetComponent<UILabel>().text);

            // Closing the map gives Form_Main its buttons back: the infinity button (open after stage 10) then opens its form.
            Click(StageItem + "/bt_Close");
            Wait(1);
            Click("Form_Stage/Menu/bt_Close");
            WaitUntil(() => !IsActive("Form_Stage"), 5, "the stage map to close");
            WaitUntil(() => !GameDataManager.Instance.m_bMoveCharacter, 5, "the hero to walk back");
            // The infinity flag is set directly rather than by clearing stage 10, so the button
            // opens its form.
            GameDataManager.Instance.m_bInfinityOepn = true;
            Click("bt_Infinite");
            WaitUntil(() => IsActive("Form_Infinity"), 5, "the infinity form");
        }

        [Fact]
        public void ATickedItemLowersThePreviewGold_StartSpendsAHeartAndTheBoughtItems_SetsTheStageAndLoadsTheGame()
        {
            // 1000 gold buys the 200-gold item with 800 left.
            StartInMainWith(1000);
            OpenStage();
            Assert.Equal("1,000", Find("Form_Stage/lb_Gold").GetComponent<UILabel>().text);
            Click(StageItem + "/Items_Buff/ItemButtons/m_pfItemButton");   // P0000021, 200 gold
            // The preview drops to 800 as soon as the item is ticked, before any gold is spent.
            Assert.Equal("800", Find("Form_Stage/lb_Gold").GetComponent<UILabel>().text);
            // Start pays at once, so the asserts that follow need no wait: 1000 - 200 = 800 gold,
            // and hearts go from 5 to 4.
            Click(StageItem + "/bt_StartGame");
            Assert.Equal(800, Gold);
            Assert.Equal(4, Hearts);
            Assert.Equal(1, GameDataManager.Instance.OpenStageInfo.iArea);
            Assert.Equal("P0000021", GameDataManager.Instance.StageItemBuyInfo);
            // The stage start leaves this PlayerPrefs key at 0.
            Assert.Equal(0, PlayerPrefs.GetInt("12345_LastStageNumber"));
            WaitUntil(() => Object.FindObjectOfType(typeof(Loading)) != null, 5, "the loading scene");
            WaitUntil(() => Game != null, 10, "the game scene");
        }

        [Fact]
        public void StartIsRefusedWithoutGoldForTheItems_AndOpensTheHeartPackageWithNoHeartLeft()
        {
            // 50 gold is below the ticked item's 200, so start must refuse.
            StartInMainWith(50);
            OpenStage();
            Click(StageItem + "/Items_Buff/ItemButtons/m_pfItemButton");
            Click(StageItem + "/bt_StartGame");
            Wait(1);
            // Nothing was spent on the refusal: gold stays 50, hearts stay 5, and no Loading
            // object appears.
            Assert.Equal(50, Gold);
            Assert.Equal(5, Hearts);
            Assert.Null(Object.FindObjectOfType(typeof(Loading)));

            // No heart left, the last spent just now; a new lobby, as the stage item guide holds the game time (and the start button's lock).
            Db.tbUser.SetValue("dtLastHeartGen", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Db.tbUser.SetUserInfo("iHeart", "0");
            // After the reload the player has no heart and no ticked item, so start can only fail
            // on the heart.
            RestartInMain();
            Wait(3);
            OpenStage();
            Click(StageItem + "/bt_StartGame");
            Wait(1);
            // With no heart, start opens the heart package form instead, identified here by its
            // title sprite.
            Assert.Equal("title_pakage_heart", Find("LobbySceneControl/m_FormPakageYouMeng/sp_Title").GetComponent<UISprite>().spriteName);
            Assert.Equal(50, Gold);
            Assert.Null(Object.FindObjectOfType(typeof(Loading)));
        }

        [Fact]
        public void EnemiesComeByTheStageScriptAtTheirLevels_TheBossTowerIsTheStageBoss()
        {
            // Stage 2 is used so that enemies come at level 2 and can be told apart from level 1.
            PlayStage(2, stars: 1);
            Assert.Equal("UE000011", Defence.GetEnemyBoss.GetUnitCode);
            // The boss tower's max HP equals the vital power that CalcEnemyLevel gives UE000011 at
            // level 2.
            Assert.Equal(float.Parse(gFunction.CalcEnemyLevel("UE000011", 2, false).m_sVitalPower), Defence.GetEnemyBoss.GetMaxHp);
            float start = Time.time;
            WaitUntil(() => Enemies.Length > 0, 5, "the first enemy");
            // The first enemy must appear between 2.5 and 4 seconds after PLAY.
            Assert.InRange(Time.time - start, 2.5f, 4f);
            start = Time.time;
            Assert.Equal("UE000001", Enemies[0].GetUnitCode);
            // TB_Stage gives stage 2's enemies level 2; the unit formulas turn it into their stats
            Assert.Equal(float.Parse(gFunction.CalcEnemyLevel("UE000001", 2, false).m_sVitalPower), Enemies[0].GetMaxHp);
            // Level 1 gives a different HP, so this check fails if the stage's level is ignored.
            Assert.NotEqual(float.Parse(gFunction.CalcEnemyLevel("UE000001", 1, false).m_sVitalPower), Enemies[0].GetMaxHp);
            WaitUntil(() => Enemies.Length > 1, 8, "the second enemy");
            // The second enemy follows the first by 6 seconds, give or take half a second.
            Assert.InRange(Time.time - start, 5.5f, 6.5f);
            Assert.Equal("UE000002", Enemies[1].GetUnitCode);
        }
    
        /// <summary>Three blocks of one element, each touching the one before, as a finger would trace them; the middle one also touches another element.</summary>
        static Block_Base[] FindPath()
        {
            // Each block is tried as the middle. near holds same-element blocks touching it; two
            // of them plus one touching block of another element make a match. near[0] and near[1]
            // both touch mid, so the three-block path never skips a step. The other-element
            // neighbour is what the chain test's broken drag ends on.
            Block_Base[] blocks = Blocks;
            foreach (Block_Base mid in blocks)
            {
                Block_Base[] near = blocks.Where(b => b != mid && b.Elemental == mid.Elemental && Touching(b, mid)).ToArray();
                if (near.Length >= 2 && blocks.Any(b => b.Elemental != mid.Elemental && Touching(b, mid)))
                    return new[] { near[0], mid, near[1] };
            }
            throw new Xunit.Sdk.XunitException("no chain on the board");
        }

        /// <summary>The board's blocks that a finger can start a chain on.</summary>
        static Block_Base[] Blocks { get { return Puzzle.BlockList.SelectMany(l => l).Where(b => b.gameObject.activeInHierarchy && !b.SpecialBlock).ToArray(); } }

        /// <summary>Neighbours on the board are one block (94 x 111 at the UI root's 1/640) apart; the next ones are twice as far.</summary>
        static bool Touching(Block_Base a, Block_Base b) { return Vector3.Distance(a.transform.position, b.transform.position) * 640f < 150f; }

        /// <summary>A finger down on the first block, drawn over the others and lifted: the Player's drag.</summary>
        static void Drag(params Block_Base[] blocks)
        {
            // Each block's scene path is joined into one drag command for the Player program, in
            // the order given.
            Player.Program.Run("drag " + string.Join(" ", blocks.Select(b => Engine.PathOf(b.gameObject))));
        }

        [Fact]
        public void ADragOverThreeNeighboursThrowsBoltsAndFillsItsGauge_AnotherElementOrAFarBlockDoesNotGrowIt_AutoPlaysItself()
        {
            // Stage 1 with one star, so AutoCheck 1 will apply later.
            PlayStage(1, stars: 1);
            Block_Base[] path = FindPath();
            GameManager.Elemental kind = path[0].Elemental;
            // A drag whose third block is another element is not a valid chain.
            Drag(path[0], path[1], Blocks.First(b => b.Elemental != kind && Touching(b, path[1])));
            // A drag ending on a far block of the same element breaks at the gap.
            Drag(path[0], path[1], Blocks.First(b => b.Elemental == kind && !Touching(b, path[1]) && b != path[0]));
            Wait(2);
            // Neither drag filled the gauge or scored.
            Assert.Equal(0, Game.GetElementalValue(kind));
            Assert.Equal("0", Game.GetScore);

            Drag(path);
            Bolt[] bolts = Object.FindObjectsOfType(typeof(Bolt)).Cast<Bolt>().ToArray();
            // One bolt per dragged block, each with its element's sprite name.
            Assert.Equal(path.Length, bolts.Length);
            Assert.All(bolts, b => Assert.Equal("Bolt_" + kind, b.transform.Find("sp_Bolt").GetComponent<UISprite>().spriteName));
            Wait(2);
            Assert.True(Game.GetElementalValue(kind) > 0);
            Assert.True(int.Parse(Game.GetScore) > 0);

            // with AutoCheck 1, on a stage already cleared, the board plays itself: pause, restart, start
            PlayerPrefs.SetInt("AutoCheck", 1);
            Click(UI + "bt_Pause");
            Click(UI + "Pause/bt_Restart");
            WaitUntil(() => IsActive(UI + "Form_StageItem/bt_StartGame"), 5, "the stage item form");
            Wait(1);
            Click(UI + "Form_StageItem/bt_StartGame");
            // Waiting for Game to turn null first keeps the next wait from matching the old game,
            // which was still in PLAY.
            WaitUntil(() => Game == null, 5, "the game to close");
            WaitUntil(() => Game != null && Game.GetStageState == GameManager.StageState.PLAY && Time.timeScale > 0, 20, "the doors to open");
            // Nothing is used right at the start; after 5 seconds some blocks have been used with
            // no drag, so the board played itself.
            Assert.Equal(0, Puzzle.UsedBlockCountList.Sum());
            Wait(5);
            Assert.True(Puzzle.UsedBlockCountList.Sum() > 0);
        }

        [Fact]
        public void AFullGaugeFieldsTheSlotsUnit_UpToTheElementsLimit_UntilTheStageIsOver()
        {
            PlayStage(2, stars: 1);
            BaseUnit sword = Defence.GetElementalUnitInfo(GameManager.Elemental.SWORD);
            Assert.Equal(0, Defence.GetCreateUnitCount((int)GameManager.Elemental.SWORD));
            // One point short of the create cost must field nothing.
            Game.AddElementalValue(GameManager.Elemental.SWORD, sword.GetCreateCost - 1);
            Wait(1);
            Assert.Equal(0, Defence.GetCreateUnitCount((int)GameManager.Elemental.SWORD));
            // The gauge now holds (cost - 1) + 1 + cost × (limit + 1) = cost × (limit + 2). For
            // example, with cost 10 and limit 3 that is 50, enough for five units, so only the
            // limit can stop it at three.
            Game.AddElementalValue(GameManager.Elemental.SWORD, 1 + sword.GetCreateCost * (DefenceGameControl.CreateMaxUnitCount + 1));
            WaitUntil(() => Defence.GetCreateUnitCount((int)GameManager.Elemental.SWORD) == 1, 1, "the sword unit");
            // The sword slot's unit is fielded under code U0000001.
            Assert.Contains(Defence.GetAliveUnitList(DefenceGameControl.BaseCamp.Ally), u => u.GetUnitCode == "U0000001");
            // The wait gives the remaining units, up to the limit, time to appear.
            Wait(2 * DefenceGameControl.CreateMaxUnitCount + 4);
            Assert.Equal(DefenceGameControl.CreateMaxUnitCount, Defence.GetCreateUnitCount((int)GameManager.Elemental.SWORD));

            // once the stage is over, a full gauge fields no more units
            TowerFalls();
            BaseUnit arrow = Defence.GetElementalUnitInfo(GameManager.Elemental.ARROW);
            Game.AddElementalValue(GameManager.Elemental.ARROW, arrow.GetCreateCost);
            // The gauge is read after a full cost is added; a second later it is unchanged, so no
            // unit took it.
            int gauge = Game.GetElementalValue(GameManager.Elemental.ARROW);
            Wait(1);
            Assert.Equal(gauge, Game.GetElementalValue(GameManager.Elemental.ARROW));
        }
    
        [Fact]
        public void ChainsAddUpTheScore_AFullFeverGaugeStartsTenSecondsOfFever()
        {
            PlayStage(1, stars: 1);
            Drag(FindPath());
            Wait(2);
            int score = int.Parse(Game.GetScore);
            Drag(FindPath());
            Wait(2);
            Assert.True(int.Parse(Game.GetScore) > score);
            // The score label shows thousands separators, which are stripped before comparing.
            Assert.Equal(Game.GetScore, Find(UI + "m_tInfomation/lb_Score").GetComponent<UILabel>().text.Replace(",", ""));

            // The fever gauge fills at 10000. Adding up to one short returns false, and the last
            // point returns true and starts fever.
            Assert.False(Game.AddFeverGage(10000 - Game.GetFeverGage - 1));
            Assert.True(Game.AddFeverGage(1));
            Assert.True(Puzzle.FeverMode);
            // Exactly one fever has been counted.
            Assert.Equal(1, Game.GetFeverCount);
            // the block crush does nothing in fever, so it takes no stock
            Db.tbShop.HandleShopItem("P0000001", true, 1);
            // bt_Item_0 uses P0000001, the block crush.
            Click(UI + "m_tItemButtons/bt_Item_0");
            Assert.Equal(1, Db.tbShop.GetShopItemCount("P0000001"));
            // Fever is still on at 9.5 seconds and off at 10.5, which brackets ten seconds.
            Wait(9.5f);
            Assert.True(Game.GetFeverMode);
            Wait(1);
            Assert.False(Game.GetFeverMode);
        }

        /// <summary>Stage 4 (specials keep their kind past stage 3), a single press on a special block made as the board makes it.</summary>
        [Theory]
        [InlineData(Block_Base.Special.MINE)]
        [InlineData(Block_Base.Special.HEAL)]
        [InlineData(Block_Base.Special.PAINT)]
        [InlineData(Block_Base.Special.SUMMON)]
        public void APressOnASpecialBlockDoesItsEffect(Block_Base.Special kind)
        {
            StartInMainWith(0, stars: 1);
            // Clearing stages 2 and 3 on top of stage 1 opens stage 4.
            for (int n = 2; n <= 3; n++)
                Db.tbStage.UpdateStageInfo(n, 1000, 1);
            // the paid multi slot, with the sword unit in it
            Db.tbUser.SetValue("bOpenMultislot", true);
            Db.tbUser.SetValue("dtMultislotExpire", System.DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"));
            Db.tbUser.SetUserInfo();
            Db.tbSlot.SetSlot("MULTI", GameDataManager.Instance.HaveUnitInfoList[0].ID);
            // AutoCheck 0 keeps the board from playing itself and moving the block under test.
            PlayerPrefs.SetInt("AutoCheck", 0);
            EnterStage(4);

            // A block away from the board's edge, so it has a full set of neighbours for PAINT.
            Block_Base block = Puzzle.BlockList[3][3];
            block.SetSpecialBlock(kind);   // as RebuildBlockLine gives a special back its kind
            Assert.Equal(kind, block.SpecialBlockState);
            // Every special kind shows the same gift sprite.
            Assert.Equal("Block_GIFT", block.transform.Find("sp_Image").GetComponent<UISprite>().spriteName);
            BaseUnit tower = Defence.GetAllyBoss;
            // The tower is set to 80% so HEAL has room. For example, max 1000 → 800, then
            // min(1000, 800 + 500) = 1000.
            tower.SetHp(tower.GetMaxHp * 0.8f, null, false);
            float hp = tower.GetHp;
            // The refill counter and ally count are taken before the press, so the effects are
            // measured as differences.
            int refills = Puzzle.n_count;
            int allies = Defence.GetAllyUnitCount;

            Click(Engine.PathOf(block.gameObject));
            Wait(3);
            switch (kind)
            {
                case Block_Base.Special.MINE:   // more than 20 blocks blow up and score
                    // The number of refilled blocks must be greater than MineBlockAddCount.
                    Assert.True(Puzzle.n_count - refills > Puzzle.MineBlockAddCount);
                    Assert.True(int.Parse(Game.GetScore) > 0);
                    break;
                case Block_Base.Special.HEAL:   // half the tower's HP back
                    Assert.Equal(System.Math.Min(tower.GetMaxHp, hp + tower.GetMaxHp * 0.5f), tower.GetHp, 1);
                    break;
                case Block_Base.Special.PAINT:  // the block and its six neighbours take one colour
                    // CheckAllBlockFamily runs before CreateChainList collects every block linked
                    // to the pressed one.
                    Puzzle.CheckAllBlockFamily();
                    List<Block_Base> chain = new List<Block_Base>();
                    block.CreateChainList(ref chain);
                    // At least 7: the block and its six neighbours.
                    Assert.True(chain.Count >= 7);
                    Assert.All(chain, b => Assert.Equal("Block_" + block.Elemental, b.transform.Find("sp_Image").GetComponent<UISprite>().spriteName));
                    // Once painted, the block is no longer special.
                    Assert.False(block.SpecialBlock);
                    break;
                case Block_Base.Special.SUMMON: // the multi slot's unit joins the fight
                    Assert.Equal(allies + 1, Defence.GetAllyUnitCount);
                    // One unit was created from the MULTI slot.
                    Assert.Equal(1, Defence.GetCreateUnitCount((int)BaseUnit.SlotType.MULTI));
                    break;
            }
        }

        [Fact]
        public void InGameItemsSpendStockElseGold_PauseStopsTheGame_ResumeAndQuit()
        {
            // With 250 gold, items cost 100 and 200, and one item has stock.
            PlayStage(1, gold: 250, stars: 1);
            Db.tbShop.HandleShopItem("P0000002", true, 1);
            Click(UI + "m_tItemButtons/bt_Item_1");   // lightning, from stock
            // Stock goes from 1 to 0 and gold is untouched.
            Assert.Equal(0, Db.tbShop.GetShopItemCount("P0000002"));
            Assert.Equal(250, Gold);
            Wait(3);
            Click(UI + "m_tItemButtons/bt_Item_0");   // block crush, 100 gold
            // 250 - 100 = 150.
            Assert.Equal(150, Gold);
            Wait(3);
            Click(UI + "m_tItemButtons/bt_Item_2");   // time stop, 200 gold: not enough, the gold package opens
            // 200 is more than 150, so no gold is spent and the gold package form opens instead.
            Assert.Equal(150, Gold);
            Assert.True(IsActive(UI + "Form_PakageYouMeng"));
            Click(UI + "Form_PakageYouMeng/bt_Close");
            Wait(1);

            Assert.False(IsActive(UI + "Pause"));
            Assert.False(IsActive(UI + "Tutorial_0"));
            Click(UI + "bt_Pause");
            Assert.Equal(GameManager.StageState.PAUSE, Game.GetStageState);
            float t = Time.time;
            Wait(2);
            // Time.time does not move during the two seconds of pause.
            Assert.Equal(t, Time.time);
            Click(UI + "Pause/bt_Resume");
            Assert.Equal(GameManager.StageState.PLAY, Game.GetStageState);
            Assert.False(IsActive(UI + "Pause"));
            Wait(1);
            // After resume, time runs again.
            Assert.True(Time.time > t);

            Click(UI + "bt_Pause");
            Click(UI + "Pause/bt_Quit");
            // Quit from the pause menu returns to the lobby scene.
            WaitUntil(() => Object.FindObjectOfType(typeof(LobbySceneControl)) != null, 10, "the lobby");
        }

        [Fact]
        public void At180SecondsTheStageIsLost_TheFailResultShows()
        {
            PlayStage(1, stars: 1);
            Defence.GetEnemyBoss.SetHp(-1000000, null, false);   // a boss no unit gets through
            // The timeout is a little over the 180-second limit.
            WaitUntil(() => Game.GameFinished, 185, "the time to run out");
            Assert.True(Game.GetGamePlayTime >= 180);
            Wait(8);
            Assert.False(GameDataManager.Instance.m_bStageClear);
            // The record reads "stars,score"; the loss leaves stage 1 as StartInMainWith saved it,
            // at 1 star and 1000.
            Assert.Equal("1,1000", Db.tbStage.GetValue("1"));
            Click(UI + "Result/bt_Close");
            WaitUntil(() => Object.FindObjectOfType(typeof(LobbySceneControl)) != null, 10, "the lobby");
        }

        [Fact]
        public void ABossKillSavesStarsScoreGoldAndDrops_ShowsTheResult_CloseReturnsToTheLobby()
        {
            // Stage 1 with no stars and no gold, so any saved record and gold come from this win.
            PlayStage(1, gold: 0);
            int items = GameDataManager.Instance.InventoryInfoList.Count;
            Drag(FindPath());
            // One chain first, so the run has a score to save.
            Wait(2);
            BaseUnit boss = Defence.GetEnemyBoss;
            // The same deadly HP value and death event as TowerFalls, aimed at the enemy boss.
            boss.SetHp(boss.GetMaxHp * 100, null, false);
            Engine.FireEvent(boss.GetAnimationScripts.gameObject, "UnitDeathEvent");
            // The record is written some time after the death event, so the test waits for it
            // instead of a fixed time.
            WaitUntil(() => Db.tbStage.HasKey("1") && Db.tbStage.GetValue("1") != "0,0", 20, "the stage record");
            string[] record = Db.tbStage.GetValue("1").Split(',');
            Assert.True(int.Parse(record[0]) >= 1);
            Assert.True(int.Parse(record[1]) > 0);
            // Gold is at least the stage's iDefaultGold, since the player started with 0.
            Assert.True(Gold >= GameDataManager.Instance.OpenStageInfo.iDefaultGold);
            // The win gave account experience, or enough of it to level up.
            Assert.True(GameDataManager.Instance.UserInfo.iAccountExp > 0 || GameDataManager.Instance.UserInfo.iAccountLevel > 1);
            Assert.True(GameDataManager.Instance.InventoryInfoList.Count >= items);   // drops are rolled: none on some runs
            Wait(3);
            Click(UI + "Result/bt_Close");
            WaitUntil(() => Object.FindObjectOfType(typeof(LobbySceneControl)) != null, 10, "the lobby");
            // Closing the result brings back the stage map, with stage 2 now shown.
            WaitUntil(() => IsActive("StageMap_0/2/2"), 10, "the stage map again");
        }

        /// <summary>The ally tower takes a deadly blow and its death clip ends: the stage is lost.</summary>
        void TowerFalls()
        {
            BaseUnit tower = Defence.GetAllyBoss;
            // SetHp with a hundred times max HP, then the death event, which ends the stage as a
            // loss.
            tower.SetHp(tower.GetMaxHp * 100, null, false);
            Engine.FireEvent(tower.GetAnimationScripts.gameObject, "UnitDeathEvent");
            // The result's close button shows within 20 seconds.
            WaitUntil(() => IsActive(UI + "Result/bt_Close"), 20, "the result");
        }

        /// <summary>The stage map to the stage's result, lost by the tower falling.</summary>
        void LoseStage(int stage)
        {
            // Starts from Form_Main, so it can be called again after a previous LoseStage.
            EnterStage(stage);
            TowerFalls();
            Wait(3);
            Assert.False(GameDataManager.Instance.m_bStageClear);
            Click(UI + "Result/bt_Close");
            // Waits for Form_Main's stage button so the next EnterStage can click it.
            WaitUntil(() => IsActive("Form_Main/bt_Stage"), 10, "the main form");
        }

        [Fact]
        public void ALostStageKeepsItsStarsWithTheBetterScore_TheNextStageStaysOpen_AndIsNoClearForInfinityMode()
        {
            StartInMainWith(0, stars: 1);
            // Stages 2 to 9 are cleared with score 10 and one star.
            for (int n = 2; n <= 9; n++)
                Db.tbStage.UpdateStageInfo(n, 10, 1);
            LoseStage(9);   // no block crushed: 9 x 50 beats the clear's 10
            // The star is kept and the better score of 450 is saved.
            Assert.Equal("1,450", Db.tbStage.GetValue("9"));
            LoseStage(10);   // it opens: a locked stage takes no touch
            // Stage 10 was never cleared, so its record is 0 stars and 10 × 50 = 500.
            Assert.Equal("0,500", Db.tbStage.GetValue("10"));
            // LastClearStage stays 9, since the loss of stage 10 is no clear.
            Assert.Equal(9, Db.tbAttendance.GetInt("LastClearStage"));
        }

        [Fact]
        public void ClearingStageTenOpensInfinityMode_WhichTheNextStartKeeps()
        {
            StartInMainWith(0, stars: 1);
            // Stages 1 to 9 cleared, so stage 10 is the next one and the infinity button shows its
            // off sprite.
            for (int n = 2; n <= 9; n++)
                Db.tbStage.UpdateStageInfo(n, 1000, 1);
            Assert.Equal("lobby_mode_2_off", Find("Form_Main/bt_Infinite/Background").GetComponent<UISprite>().spriteName);
            EnterStage(10);
            BaseUnit boss = Defence.GetEnemyBoss;
            boss.SetHp(boss.GetMaxHp * 100, null, false);
            Engine.FireEvent(boss.GetAnimationScripts.gameObject, "UnitDeathEvent");
            // Only the existence of stage 10's record is awaited here.
            WaitUntil(() => Db.tbStage.HasKey("10"), 20, "the stage record");
            Wait(3);
            Click(UI + "Result/bt_Close");
            WaitUntil(() => IsActive("Form_Main/bt_Infinite"), 10, "the main form");
            // After the clear, the infinity button shows its on sprite.
            Assert.Equal("lobby_mode_2", Find("Form_Main/bt_Infinite/Background").GetComponent<UISprite>().spriteName);

            // the last cleared stage is saved when the program quits
            RestartInMain();
            Wait(3);
            // After a restart, LastClearStage is 10 and the button keeps its on sprite.
            Assert.Equal(10, Db.tbAttendance.GetInt("LastClearStage"));
            Assert.Equal("lobby_mode_2", Find("Form_Main/bt_Infinite/Background").GetComponent<UISprite>().spriteName);
        }
    }
}
