/*
 * Battle tests that start the game in its main scene, change the save through SLDatabase's tables
 * (owned units, slots, heroes, last cleared stage, cash), and enter stage 1 or infinity mode
 * through the buttons a player uses. They then drive the fight by filling elemental gauges, firing
 * animation events by hand and stepping or waiting frames. The static helpers query the live scene
 * on every call: Alive and Troops find units, Shows finds effect objects and Cash reads the
 * decoded cash. Each test makes its save changes after StartInMain and before entering the stage,
 * and it records HP, keys, drops or cash before the action whose effect it checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class CombatTests : GameTest
    {
        /// <summary>
        /// Scans every BaseUnit in the scene and keeps the living ones that carry the tag ("Ally"
        /// or "Enemy" here). The result is a snapshot array, so the helper must be called again to
        /// see units that spawn or die later.
        /// </summary>
        static BaseUnit[] Alive(string tag)
        {
            return Object.FindObjectsOfType(typeof(BaseUnit)).Cast<BaseUnit>().Where(u => u.GetAliveState && u.CompareTag(tag)).ToArray();
        }

        /// <summary>
        /// Passes the stored sCashMoney string through gFunction.DescriptionMD5 and parses the
        /// result as an int. int.Parse throws if that result is not a plain number, which fails the
        /// test.
        /// </summary>
        static int Cash()
        {
            return int.Parse(gFunction.DescriptionMD5(GameDataManager.Instance.UserInfo.sCashMoney));
        }

        /// <summary>
        /// The search includes inactive children, but the effect counts only when it is active in
        /// the hierarchy. The object must bear Unity's clone name, for example "Sturn(Clone)", so a
        /// hidden or destroyed effect gives false.
        /// </summary>
        static bool Shows(BaseUnit unit, string effect)
        {
            return unit.GetComponentsInChildren<Transform>(true).Any(t => t.name == effect + "(Clone)" && t.gameObject.activeInHierarchy);
        }

        /// <summary>Form_Main -> Form_Stage -> Form_StageItem of stage 1 -> start, as a player would (the stage map's buttons are the stage job's).</summary>
        void StartStage1()
        {
            Click("bt_Stage");
            WaitUntil(() => Form<Form_Stage>() != null, 5, "the stage map");
            // The stage item form is opened directly through the scene control and given stage 1.
            // The one-second wait lets it set up before its start button is clicked.
            Form_StageItem item = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.StageItem, false, true) as Form_StageItem;
            item.SetStageNumber(1);
            Wait(1);
            Click("Form_StageItem/bt_StartGame");
            // The null check comes first because the game manager may not exist yet while the
            // stage scene loads, which can take up to 15 seconds.
            WaitUntil(() => GameDataManager.Instance.m_cGameManager != null && GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY, 15, "the stage to play");
        }

        [Fact]
        public void FieldedUnitsFindMoveAndAttack_AnAttackEventDealsDamage_ADeadUnitLeavesTheField()
        {
            StartInMain();
            // First throws if the save owns no U0000001, so this test needs that unit among the
            // owned units from the start.
            int id = GameDataManager.Instance.HaveUnitInfoList.First(u => u.sUnitNo == "U0000001").ID;
            // The slot is set before StartStage1, so the stage begins with the swordsman in its
            // SWORD slot. A false return fails here rather than later in the battle.
            Assert.True(MonoSingleton<SLDatabase>.Instance.tbSlot.SetSlot("SWORD", id));
            StartStage1();

            // The puzzle fills the sword gauge; the game fields a swordsman when it covers the cost.
            GameDataManager.Instance.m_cGameManager.AddElementalValue(GameManager.Elemental.SWORD, 30);
            // The test takes the animator flag UnitTargetState on a ShotDistanceUnit ally to mean
            // that the swordsman has found a target, and it allows 20 seconds for this.
            WaitUntil(() => Alive("Ally").Any(u => u is ShotDistanceUnit && u.GetAnimationScripts.GetComponent<Animator>().GetBool("UnitTargetState")), 20, "a swordsman attacking");
            BaseUnit sword = Alive("Ally").First(u => u is ShotDistanceUnit);
            // The x position must be above -320, meaning the unit has moved right past that mark
            // since it entered.
            Assert.True(sword.transform.localPosition.x > -320, "the swordsman moved");
            // The enemy nearest in x is taken as the swordsman's target and must stand within its
            // GetDistance. If it does not, the failure message lists the swordsman's x and range
            // and every enemy's name and x.
            BaseUnit goblin = Alive("Enemy").OrderBy(u => Mathf.Abs(u.transform.localPosition.x - sword.transform.localPosition.x)).First();
            Assert.True(Mathf.Abs(goblin.transform.localPosition.x - sword.transform.localPosition.x) < sword.GetDistance, sword.transform.localPosition.x + " " + goblin.transform.localPosition.x + " " + sword.GetDistance + " " + string.Join(",", Alive("Enemy").Select(u => u.name + u.transform.localPosition.x)));

            float hp = goblin.GetHp;
            GameObject clip = sword.GetAnimationScripts.gameObject;
            // The attack event is fired on the object that holds the animation scripts. One frame
            // is stepped before the goblin's HP is compared with the value recorded just above.
            Engine.FireEvent(clip, "AttackActionEvent");
            Engine.Step();
            Assert.True(goblin.GetHp < hp, "the attack event hurt the goblin");

            // The swordsman fights on until its target falls; a unit at 0 HP plays its death clip and leaves the field, its buff effects hidden.
            foreach (var effect in new[] { UnitEffectControl.BuffEffectType.DEFENCE_DOWN, UnitEffectControl.BuffEffectType.SPEED_DOWN })
                GameDataManager.Instance.m_cUnitEffectControl.SetBuffEffect(effect, 30f, goblin);
            // Each frame fires SetAttackDelayEvent, then AttackActionEvent, until the goblin's HP
            // reaches 0. The cap of 400 frames stops a goblin that takes no damage from looping
            // forever, and the assertion that follows reports its name and HP.
            for (int i = 0; i < 400 && goblin.GetHp > 0; i++)
            {
                Engine.FireEvent(clip, "SetAttackDelayEvent");
                Engine.FireEvent(clip, "AttackActionEvent");
                Engine.Step();
            }
            Assert.True(goblin.GetHp <= 0, goblin.name + " " + goblin.GetHp);
            // Reaching 0 HP is not enough to leave the field. The death clip's UnitDeathEvent is
            // fired by hand, and half a second passes before the test checks that the goblin is
            // dead, gone from the enemy list and free of the DEFENCE_DOWN and SPEED_DOWN objects
            // added above.
            Engine.FireEvent(goblin.GetAnimationScripts.gameObject, "UnitDeathEvent");
            Wait(0.5f);
            Assert.False(goblin.GetAliveState);
            Assert.DoesNotContain(goblin, Alive("Enemy"));
            Assert.DoesNotContain(goblin.GetComponentsInChildren<Transform>(), t => t.name == "DEFENCE_DOWN" || t.name == "SPEED_DOWN");
            // The nearest enemy can be the boss, and in that case its death must also end the
            // stage.
            if (goblin is Mon_Boss_GoblinShaman)
                Assert.Equal(GameManager.StageState.END, GameDataManager.Instance.m_cGameManager.GetStageState);
        }

        [Fact]
        public void ConditionsTakeEffectAndWearOff_DamageFollowsStatsAndBuffs_AnArcherShootsAndHits_TheFallenTowerLosesTheStage()
        {
            StartInMain();
            SLDatabase db = MonoSingleton<SLDatabase>.Instance;
            // The archer unit U0000301 is added to the owned units first, so that it can be
            // slotted. Its ID is then looked up by its unit number, as the swordsman's is.
            db.tbUnit.AddUnitInfo("U0000301");
            Assert.True(db.tbSlot.SetSlot("SWORD", GameDataManager.Instance.HaveUnitInfoList.First(u => u.sUnitNo == "U0000001").ID));
            Assert.True(db.tbSlot.SetSlot("BOW", GameDataManager.Instance.HaveUnitInfoList.First(u => u.sUnitNo == "U0000301").ID));
            StartStage1();
            GameManager game = GameDataManager.Instance.m_cGameManager;
            // Both gauges get 30, as in the first test, so that both a swordsman and an archer can
            // enter.
            game.AddElementalValue(GameManager.Elemental.SWORD, 30);
            game.AddElementalValue(GameManager.Elemental.ARROW, 30);
            WaitUntil(() => Alive("Ally").Any(u => u is LongDistanceUnit && u.GetAnimator.GetBool("UnitTargetState")), 20, "an archer aiming");
            BaseUnit archer = Alive("Ally").First(u => u is LongDistanceUnit);

            // The archer throws its arrow at its target, the boss; the arrow lands and hurts it (25 attack - 10 defence).
            BaseUnit boss = Alive("Enemy").Single(u => u is Mon_Boss_GoblinShaman);
            float hp = boss.GetHp;
            Engine.FireEvent(archer.GetAnimationScripts.gameObject, "AttackActionEvent");
            // Single fails if the attack event created no arrow or more than one. The boss's HP is
            // then watched for up to 3 seconds for the hit.
            UnitProjectlleBase arrow = Object.FindObjectsOfType(typeof(Unit_Projectle_Archer_Arrow)).Cast<UnitProjectlleBase>().Single();
            Assert.True(arrow.gameObject.activeSelf, "the arrow flies");
            WaitUntil(() => boss.GetHp < hp, 3, "the arrow to hit");
            Assert.Equal(hp - 15, boss.GetHp);

            // A damage buff on the attacker and a defence buff on the target change the blow: 25 * 1.5 - 10 * 2 = 17.5.
            hp = boss.GetHp;
            // The values 50 and 100 match the factors 1.5 and 2 in the comment above: 25 × 1.5 =
            // 37.5, minus 10 × 2 = 20, gives the 17.5 that the exact equality below expects.
            archer.SetBuffState(BaseUnit.CreateBuffState(gClass.Unit_Buff_Type.DAMAGEUP, 30, 50, gClass.Unit_Buff_Code.UNIT_BARD, 1));
            boss.SetBuffState(BaseUnit.CreateBuffState(gClass.Unit_Buff_Type.DEFENCEUP, 30, 100, gClass.Unit_Buff_Code.UNIT_BARD, 1));
            Engine.FireEvent(archer.GetAnimationScripts.gameObject, "AttackActionEvent");
            WaitUntil(() => boss.GetHp < hp, 3, "the second arrow to hit");
            Assert.Equal(hp - 17.5f, boss.GetHp);

            // The conditions are tested on a Mon_Goblin rather than on the boss, so the test waits
            // up to 20 seconds for one to spawn.
            WaitUntil(() => Alive("Enemy").Any(u => u is Mon_Goblin), 20, "a goblin");
            BaseUnit goblin = Alive("Enemy").First(u => u is Mon_Goblin);
            // Stun and freezing stop a unit and slow halves it, each for its time; the effect shows while it lasts.
            float speed = goblin.GetUnitSpeed;
            foreach (var state in new[] { gConstant.ConditionState.Sturn, gConstant.ConditionState.Freezing, gConstant.ConditionState.Slow })
            {
                // The test waits 0.1 s to check the effect, then 1 s more to check that the
                // original speed is back. This way no state is still running when the next pass
                // begins.
                goblin.SetConditionState(BaseUnit.CreateConditionState(state, 1f, state.ToString(), 100));
                Wait(0.1f);
                Assert.Equal(state == gConstant.ConditionState.Slow ? speed / 2 : 0, goblin.GetUnitSpeed);
                // Freezing's effect object is named Icing, while the other two are named after
                // their state.
                Assert.True(Shows(goblin, state == gConstant.ConditionState.Freezing ? "Icing" : state.ToString()), state + " shows");
                Wait(1f);
                Assert.Equal(speed, goblin.GetUnitSpeed);
            }
            // Bleeding, flame and poison hurt every tick past defence, then wear off.
            foreach (var state in new[] { gConstant.ConditionState.Bleeding, gConstant.ConditionState.Flame, gConstant.ConditionState.Poison })
            {
                hp = goblin.GetHp;
                // The test expects 2 HP lost after 0.3 s and 8 after 1.8 s in all, which is four
                // times the first loss. By then no effect object of the state may still show.
                goblin.SetConditionState(BaseUnit.CreateConditionState(state, 0.9f, state.ToString(), 100, 0.25f, 2));
                Wait(0.3f);
                Assert.Equal(hp - 2, goblin.GetHp);
                Wait(1.5f);
                Assert.Equal(hp - 8, goblin.GetHp);
                Assert.False(Shows(goblin, state.ToString()), state + " wore off");
            }

            // The ally tower falls and plays its death clip: the stage is lost.
            BaseUnit tower = GameDataManager.Instance.m_cDefenceControl.GetAllyBoss;
            // SetHp is given ten times the tower's max HP, with the goblin as the second argument.
            // The animator's last trigger must then be UnitDeathState, and only after that is the
            // death event fired by hand.
            tower.SetHp(tower.GetMaxHp * 10, goblin);
            Assert.Equal("UnitDeathState", Engine.Triggers(tower.GetAnimator).Last());
            Engine.FireEvent(tower.GetAnimationScripts.gameObject, "UnitDeathEvent");
            WaitUntil(() => game.GetStageState == GameManager.StageState.END, 3, "the stage to end");
            Assert.False(tower.GetAliveState);
            Assert.True(game.GameFinished);
        }

        /// <summary>Each hero the data can equip, bought, raised to level 2 and equipped through the game's own table, goes into battle with its level's values, its aura and its skill.</summary>
        [Theory]
        [InlineData("CHAR0001", 70)]
        [InlineData("CHAR0002", 12)]
        [InlineData("CHAR0003", 12)]
        public void TheEquippedHeroEntersWithItsValues_ItsAuraBuffsTheAllies_ItsSkillEventDoesItsEffect(string hero, int value1)
        {
            StartInMain();
            SLDatabase db = MonoSingleton<SLDatabase>.Instance;
            // BuyCharacter runs only when the save does not already hold the hero, so the test
            // works whether or not the hero is owned at the start. The shop entry is passed to
            // every later character call.
            gStruct.CharacterShopInfo shop = GameDataManager.Instance.CharacterShopInfoList.Find(c => c.sCharacterNo == hero);
            if (!db.tbCharacter.HasKey(hero)) db.tbCharacter.BuyCharacter(shop);
            db.tbCharacter.UpgradeCharacter(shop, 0);
            db.tbCharacter.EquipCharacter(shop);
            db.tbUnit.AddUnitInfo("U0000301");
            Assert.True(db.tbSlot.SetSlot("SWORD", GameDataManager.Instance.HaveUnitInfoList.First(u => u.sUnitNo == "U0000001").ID));
            Assert.True(db.tbSlot.SetSlot("BOW", GameDataManager.Instance.HaveUnitInfoList.First(u => u.sUnitNo == "U0000301").ID));
            StartStage1();

            MainCharacterBase main = GameDataManager.Instance.m_cDefenceControl.GetCharacter;
            // The field's character must be exactly the script type of the prefab Unit/<hero>. Its
            // m_iValue1 must equal the InlineData value: 70 for CHAR0001 and 12 for the other two.
            Assert.Equal(PlayerPrefabScript(hero), main.GetType());
            Assert.Equal(value1, main.m_iValue1);
            GameObject clip = main.m_Animator.gameObject;
            // Main_Base takes the striking branch and returns early. The other heroes go on to the
            // aura-and-summon checks below.
            if (main is Main_Base)
            {
                // The captain strikes the first enemy that comes within reach (70 - 3 defence).
                WaitUntil(() => Engine.Triggers(clip.GetComponent<Animator>()).Contains("Action"), 60, "the captain to act");
                BaseUnit[] enemies = Alive("Enemy");
                // Each enemy's HP is recorded before UsedSkill fires. Exactly one enemy must then
                // have lost 67, which is 70 minus 3.
                float[] hp = enemies.Select(u => u.GetHp).ToArray();
                Engine.FireEvent(clip, "UsedSkill");
                Assert.Single(enemies.Where((u, i) => hp[i] - u.GetHp == 67));
                return;
            }
            // The leader's aura raises its units' attack by its value; its skill event fields one more of them.
            GameManager.Elemental kind = main is Main_SwordMan ? GameManager.Elemental.SWORD : GameManager.Elemental.ARROW;
            GameDataManager.Instance.m_cGameManager.AddElementalValue(kind, 30);
            WaitUntil(() => Troops().Length == 1, 10, "a unit to enter");
            BaseUnit unit = Troops()[0];
            // Worked example: with value 12, a swordsman's 30 becomes 30 × 1.12 = 33.6 and an
            // archer's 25 becomes 28. The comparison is made to 3 decimal places.
            Assert.Equal((kind == GameManager.Elemental.SWORD ? 30 : 25) * (1 + value1 / 100f), unit.GetDamage, 3);
            Engine.FireEvent(clip, "UsedSkill");
            // The skill event must add a second troop within 5 seconds, and every troop must carry
            // the first unit's code.
            WaitUntil(() => Troops().Length == 2, 5, "the summoned unit");
            Assert.All(Troops(), u => Assert.Equal(unit.GetUnitCode, u.GetUnitCode));
        }

        /// <summary>The ally units on the field, without the tower.</summary>
        static BaseUnit[] Troops()
        {
            return Alive("Ally").Where(u => !(u is StageTargetUnit)).ToArray();
        }

        static System.Type PlayerPrefabScript(string hero)
        {
            return Engine.PrefabScripts["Unit/" + hero];
        }

        [Fact]
        public void InfinityMode_OpensAfterStage10_StartSpendsAKey_WavesGrow_ALostWaveOffersReviveThenEndsWithItsRecord()
        {
            StartInMain();
            // The last cleared stage is set to 10 and saved, and 100 cash is added. RestartInMain
            // then starts the main scene again from the changed save.
            MonoSingleton<SLDatabase>.Instance.tbAttendance.ResetLastClearStage(10);
            MonoSingleton<SLDatabase>.Instance.tbAttendance.Save();
            MonoSingleton<SLDatabase>.Instance.tbUser.HandleGameCash(true, 100);
            RestartInMain();
            Wait(3);
            int keys = GameDataManager.Instance.UserInfo.iHeart2;
            InventoryTable bag = MonoSingleton<SLDatabase>.Instance.tbInventory;
            // The keys (iHeart2), the summed counts of the two drop items and the cash are
            // recorded before the run, for the comparisons at its end.
            int drops = bag.GetInt("IGB00001") + bag.GetInt("IMTL0101"), cash = Cash();
            Click("bt_Infinite");
            WaitUntil(() => Form<Form_Infinity>() != null, 5, "the infinity form");
            Wait(1);
            Click("Form_Infinity/bt_Start");
            WaitUntil(() => GameDataManager.Instance.m_cGameManager != null && GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY, 15, "the first wave");
            Assert.True(GameDataManager.Instance.m_bInfinityStageState);
            // Starting the run must spend exactly one key.
            Assert.Equal(keys - 1, GameDataManager.Instance.UserInfo.iHeart2);

            // Wave 1 (no boss) ends when its enemies are out; wave 2 is the next row, its enemies stronger, with its boss.
            DefenceGameControl defence = GameDataManager.Instance.m_cDefenceControl;
            // The first enemy row's attack power is stored as a string, so it is parsed here and
            // again after wave 2 begins, when it must be higher.
            float attack1 = float.Parse(GameDataManager.Instance.StageEnemyInfos[0].m_sAttackPower);
            WaitUntil(() => defence.GetInfinityWave() == 2, 60, "wave 2");
            Assert.True(float.Parse(GameDataManager.Instance.StageEnemyInfos[0].m_sAttackPower) > attack1);
            WaitUntil(() => Alive("Enemy").Any(u => u is Mon_Boss_GoblinShaman), 30, "the wave 2 boss");
            BaseUnit boss = Alive("Enemy").First(u => u is Mon_Boss_GoblinShaman);
            // Here SetHp gets no second argument. After the death event, wave 3 must begin within
            // 10 seconds.
            boss.SetHp(boss.GetMaxHp * 10);
            Engine.FireEvent(boss.GetAnimationScripts.gameObject, "UnitDeathEvent");
            WaitUntil(() => defence.GetInfinityWave() == 3, 10, "wave 3");

            // The tower falls: the revive is offered for cash, and taken.
            BaseUnit tower = defence.GetAllyBoss;
            tower.SetHp(tower.GetMaxHp * 10);
            Engine.FireEvent(tower.GetAnimationScripts.gameObject, "UnitDeathEvent");
            WaitUntil(() => IsActive("Recovery/InfoBox/bt_Recovery"), 10, "the revive offer");
            Click("Recovery/InfoBox/bt_Recovery");
            // Taking the revive must bring the tower back alive with the stage playing again.
            WaitUntil(() => tower.GetAliveState && GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY, 10, "the revived tower");

            // It falls again: the run ends with its result, its drops and its record.
            tower.SetHp(tower.GetMaxHp * 10);
            Engine.FireEvent(tower.GetAnimationScripts.gameObject, "UnitDeathEvent");
            WaitUntil(() => Form<InfinityResultControl>() != null || IsActive("InfinityResult"), 10, "the infinity result");
            // The record's last level is 3, the wave in which the run ended.
            Assert.Equal(3, MonoSingleton<SLDatabase>.Instance.tbInfinity.GetInt("iLastLevel", 0));
            Assert.Equal(drops + 3 * 2, bag.GetInt("IGB00001") + bag.GetInt("IMTL0101"));
            // The revive cost exactly 10 cash.
            Assert.Equal(cash - 10, Cash());
            // The record: row 1's score, wave 1 (row 1) and wave 2 (the last row, 200, with its second-pass bonus of row 1 x 5),
            // each with its speed bonus, the game score and 100000 per pass begun.
            GameManager game = GameDataManager.Instance.m_cGameManager;
            // Worked example of the speed bonus for a score and elapsed seconds: under 30 s it is
            // the full score; 200 at 60 s gives 200 - 200 × 0.5 = 100; at 90 s or more it is 0.
            System.Func<int, int, int> fast = (score, time) => time >= 90 ? 0 : (int)(score - score * Mathf.Max(0, (time - 30) / 60f));
            int expected = 100 + 100 + fast(100, game.m_ElapsedStageList[0]) + 200 + fast(200, game.m_ElapsedStageList[1]) + 500
                + int.Parse(game.GetScore) + 2 * 100000;
            Assert.Equal(expected, MonoSingleton<SLDatabase>.Instance.tbInfinity.GetInt("iScore", 0));
        }
    }
}
