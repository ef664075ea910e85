// The project script that each unit, hero, tower and tutorial prefab path of the shipped data (Resources/Xml) carries.
using UnityEngine.StandIn;

namespace Player
{
    static class PrefabTable
    {
        public static void Register()
        {
            var p = Engine.PrefabScripts;
            // FormName.SoulShotListView names the prefab of class Form_SoulshotListView.
            p["Form/Form_SoulShotListView"] = typeof(Form_SoulshotListView);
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
            // The projectile prefab that each ranged unit's m_OriProjecttleObject refers to.
            p["Unit/U0000301/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow);
            p["Unit/U0000307/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow2);
            p["Unit/U0000306/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow3);
            p["Unit/U0000401/m_OriProjecttleObject"] = typeof(Unit_Skill_FireMagician_1);
            p["Unit/UE000002/m_OriProjecttleObject"] = typeof(Mon_Projectle_GoblinBA_Arrow);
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
            // The event stage boss, which Form_EventStage shows.
            p["Unit/US000001"] = typeof(Mon_Boss_Magpie);
        }
    }
}
