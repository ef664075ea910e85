// The project script that each unit, hero, tower and tutorial prefab path of the shipped data (Resources/Xml) carries, and the inspector lists a form prefab needs.
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    static class PrefabTable
    {
        public static void Register()
        {
            var p = Engine.PrefabScripts;
            // Ally units of TB_BaseUnit (grade 1: the default unit and the tutorial rewards; grade 2: first unit box; grade 3: elite pack).
            p["Unit/U0000001"] = typeof(ShotDistanceUnit);
            p["Unit/U0000101"] = typeof(Unit_Grappler_1);
            p["Unit/U0000201"] = typeof(ShotDistanceUnit);
            p["Unit/U0000301"] = typeof(LongDistanceUnit);
            p["Unit/U0000401"] = typeof(Unit_FireMagician_1);
            p["Unit/U0000007"] = typeof(ShotDistanceUnit);
            p["Unit/U0000107"] = typeof(Unit_WerewolfH_1);
            p["Unit/U0000206"] = typeof(ShotDistanceUnit);
            p["Unit/U0000307"] = typeof(LongDistanceUnit);
            p["Unit/U0000409"] = typeof(Unit_Alchemist_1);
            p["Unit/U0000010"] = typeof(ShotDistanceUnit);
            p["Unit/U0000108"] = typeof(Unit_IronSphereMan_1);
            p["Unit/U0000211"] = typeof(ShotDistanceUnit);
            p["Unit/U0000306"] = typeof(LongDistanceUnit);
            p["Unit/U0000410"] = typeof(Unit_ShieldMagician_1);
            // The wolf that U0000107 (Plus_Werewolf_1) turns into.
            p["Unit/Unit_Werewolf_1"] = typeof(ShotDistanceUnit);
            // Enemies and the stage boss.
            p["Unit/UE000001"] = typeof(Mon_Goblin);
            p["Unit/UE000002"] = typeof(Mon_GoblinA);
            p["Unit/UE000011"] = typeof(Mon_Boss_GoblinShaman);
            // Heroes of TB_BaseCharacter.
            p["Unit/CHAR0001"] = typeof(Main_Base);
            p["Unit/CHAR0002"] = typeof(Main_SwordMan);
            p["Unit/CHAR0003"] = typeof(Main_Archery);
            // Ally towers (Tower/AllyTower{level/5}, tower levels 1..50) and the tutorial towers.
            for (int i = 0; i <= 10; i++)
                p["Tower/AllyTower" + i] = typeof(StageTargetUnit);
            p["Tutorial/T_Devil"] = typeof(Mon_Boss_Devil);
            p["Tutorial/T_Princess"] = typeof(StageTargetUnit);
            // Form_Main's inspector list of main-button tweens: the first one's end starts the notice and attendance check.
            Engine.PrefabSetup["Form/Form_Main"] = go => go.AddComponent<MainFormAnimationControl>().m_MainBtn.Add(go.transform.Find("bt_Stage").gameObject.AddComponent<TweenPosition>());
            Engine.PrefabSetup["Form/Form_Stage"] = StageMap;
            Engine.PrefabSetup["Form/Bolt"] = BoltTweens;
        }

        // Form_Stage: its 18 maps are saved hidden (ScrollCheck shows them), and no stage item form is set: SetStageNumber sets it.
        static void StageMap(GameObject go)
        {
            Form_Stage stage = go.GetComponent<Form_Stage>();
            Object.DestroyImmediate(stage.m_NowOpenStageForm.gameObject);
            stage.m_NowOpenStageForm = null;
            for (int i = 0; i < 18; i++)
                go.transform.Find("StageScroll/StageMap_" + i).gameObject.SetActive(false);
        }

        // The bolt's five flight tweens, one per element (sword, fist, spear, arrow, magic), saved disabled.
        static void BoltTweens(GameObject go)
        {
            for (int i = 0; i < 5; i++)
            {
                TweenPosition tp = go.AddComponent<TweenPosition>();
                tp.enabled = false;
                go.GetComponent<Bolt>().m_TPList.Add(tp);
            }
        }
    }
}
