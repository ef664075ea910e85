using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class CombatTests : GameTest
    {
        static BaseUnit[] Alive(string tag)
        {
            return Object.FindObjectsOfType(typeof(BaseUnit)).Cast<BaseUnit>().Where(u => u.GetAliveState && u.CompareTag(tag)).ToArray();
        }

        /// <summary>Form_Main -> Form_Stage -> Form_StageItem of stage 1 -> start, as a player would (the stage map's buttons are the stage job's).</summary>
        void StartStage1()
        {
            Click("bt_Stage");
            WaitUntil(() => Form<Form_Stage>() != null, 5, "the stage map");
            Form_StageItem item = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.StageItem, false, true) as Form_StageItem;
            item.SetStageNumber(1);
            Wait(1);
            Click("Form_StageItem/bt_StartGame");
            WaitUntil(() => GameDataManager.Instance.m_cGameManager != null && GameDataManager.Instance.m_cGameManager.GetStageState == GameManager.StageState.PLAY, 15, "the stage to play");
        }

        [Fact]
        public void FieldedUnitsFindMoveAndAttack_AnAttackEventDealsDamage_ADeadUnitLeavesTheField()
        {
            StartInMain();
            int id = GameDataManager.Instance.HaveUnitInfoList.First(u => u.sUnitNo == "U0000001").ID;
            Assert.True(MonoSingleton<SLDatabase>.Instance.tbSlot.SetSlot("SWORD", id));
            StartStage1();

            // The puzzle fills the sword gauge; the game fields a swordsman when it covers the cost.
            GameDataManager.Instance.m_cGameManager.AddElementalValue(GameManager.Elemental.SWORD, 30);
            WaitUntil(() => Alive("Ally").Any(u => u is ShotDistanceUnit && u.GetAnimationScripts.GetComponent<Animator>().GetBool("UnitTargetState")), 20, "a swordsman attacking");
            BaseUnit sword = Alive("Ally").First(u => u is ShotDistanceUnit);
            Assert.True(sword.transform.localPosition.x > -320, "the swordsman moved");
            BaseUnit goblin = Alive("Enemy").OrderBy(u => Mathf.Abs(u.transform.localPosition.x - sword.transform.localPosition.x)).First();
            Assert.True(Mathf.Abs(goblin.transform.localPosition.x - sword.transform.localPosition.x) < sword.GetDistance, sword.transform.localPosition.x + " " + goblin.transform.localPosition.x + " " + sword.GetDistance + " " + string.Join(",", Alive("Enemy").Select(u => u.name + u.transform.localPosition.x)));

            float hp = goblin.GetHp;
            GameObject clip = sword.GetAnimationScripts.gameObject;
            Engine.FireEvent(clip, "AttackActionEvent");
            Engine.Step();
            Assert.True(goblin.GetHp < hp, "the attack event hurt the goblin");

            // The swordsman fights on until its target falls; a unit at 0 HP plays its death clip and leaves the field.
            for (int i = 0; i < 400 && goblin.GetHp > 0; i++)
            {
                Engine.FireEvent(clip, "SetAttackDelayEvent");
                Engine.FireEvent(clip, "AttackActionEvent");
                Engine.Step();
            }
            Assert.True(goblin.GetHp <= 0, goblin.name + " " + goblin.GetHp);
            Engine.FireEvent(goblin.GetAnimationScripts.gameObject, "UnitDeathEvent");
            Wait(0.5f);
            Assert.False(goblin.GetAliveState);
            Assert.DoesNotContain(goblin, Alive("Enemy"));
            if (goblin is Mon_Boss_GoblinShaman)
                Assert.Equal(GameManager.StageState.END, GameDataManager.Instance.m_cGameManager.GetStageState);
        }
    }
}
