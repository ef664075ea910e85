// What the missing prefabs held that the code cannot run without: the project script each prefab path carries, and the inspector content its callers rely on.
using UnityEngine;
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
            // The first premium box's units (ShopTable.FirstPremiumBoxArray, grade 3).
            p["Unit/U000A009"] = typeof(ShotDistanceUnit);
            p["Unit/U000A111"] = typeof(ShotDistanceUnit);
            p["Unit/U000A210"] = typeof(ShotDistanceUnit);
            p["Unit/U000A308"] = typeof(LongDistanceUnit);
            p["Unit/U000A405"] = typeof(Unit_GreenHeler_2);
            // The projectile prefab that each ranged unit's m_OriProjecttleObject refers to.
            p["Unit/U0000301/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow);
            p["Unit/U0000307/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow2);
            p["Unit/U0000306/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow3);
            p["Unit/U000A308/m_OriProjecttleObject"] = typeof(Unit_Projectle_Archer_Arrow3);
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
            // Forms whose callers act once the close tween ends (Close(); FormClosed += ...) have one.
            foreach (string form in new[] { "Form_Notice", "Form_BoxInfo", "Form_Nickname", "Form_Stage", "Form_UnitListView", "Form_ShopListView", "Form_Shop", "Form_Inventory", "Form_Message", "Form_Quest", "Form_SettingChina" })
                Setup("Form/" + form, go => go.GetComponent<Form_Base>().CloseAnimation = Form_Base.FormAnimation.Scale);
            // Forms that listen for their own FormOpened in Start open with a tween, so it comes after Start;
            // their toggles call the form's handler with the toggle, as wired in the inspector.
            Setup("Form/Form_SettingChina", go => Toggles<Form_SettingChina>(go, "CheckList/tg_", (f, t) => f.Check(t), "Bgm", "EffectSound"));
            Setup("Form/Form_Quest", go => Toggles<Form_Quest>(go, "Toggle_", (f, t) => f.CheckButton(t), "CONTINUE", "DAILY", "WEEKLY"));
            Setup("Form/Form_Book", go => Toggles<Form_Book>(go, "Tabs/tg_", (f, t) => f.ResetGrid(t), "1", "2", "3", "4", "5", "E"));
            // The notice list's cell prefab is kept inactive; the list shows the cells it fills.
            Engine.PrefabSetup["Form/Form_NoticeList"] = go => go.GetComponent<Form_NoticeList>().m_pf_Grid_NoticeList.SetActive(false);
            // A guide carries TutorialControl and its pages, Pages/Page_0 on, one for each Tutorial{n}_{page} text; the guide shows them in turn.
            for (int n = 0; n <= 203; n++)
            {
                int pages = n == 0 ? 7 : 3;
                if (n <= 14 || (n >= 100 && n <= 102) || n >= 200)
                {
                    p["Tutorial/Tutorial_" + n] = typeof(TutorialControl);
                    Engine.PrefabSetup["Tutorial/Tutorial_" + n] = go => Pages(go, pages);
                }
            }
            // Form_UserInfo's comment label is the label of the UIInput on it, where the player types the comment.
            Setup("Form/Form_UserInfo", go => InputOn(go.transform.Find("BaseInfo/Comment/lb_Comment").gameObject));
            // The stage item form's item button holds its UIToggle before ItemButton, whose OnClick reads the value the click flipped.
            Setup("Form/Form_StageItem", go => ItemButtonPrefab(go.GetComponent<Form_StageItem>()));
            // Form_Main's inspector list of main-button tweens: the first one's end starts the notice and attendance check.
            Engine.PrefabSetup["Form/Form_Main"] = go => go.AddComponent<MainFormAnimationControl>().m_MainBtn.Add(go.transform.Find("bt_Stage").gameObject.AddComponent<TweenPosition>());
            Setup("Form/Form_Stage", StageMap);
            Engine.PrefabSetup["Form/Bolt"] = BoltTweens;
            // The board's block, saved with its fall tween disabled: MoveBlock starts it.
            Engine.PrefabSetup["Form/Block"] = go => go.AddComponent<TweenPosition>().enabled = false;
            // Overlays and panels saved hidden: the code shows them on an event, some after testing activeSelf (a Close refuses while one is shown).
            Hidden("Form/Form_UnitInfo", "Disassemble", "Disassemble/Result", "Disassemble/sp_Effect", "Information", "MaterialTab");
            Hidden("Form/Form_SlotUpgrade", "UpgradeResult", "UpgradeResult/Result", "UpgradeResult/sp_Effect", "Information", "MaterialTab");
            Hidden("Form/Form_Unit", "TowerUpgrade", "TowerBuyUpgrade_China", "BuySpecial_China", "TowerLevel/UnitCost");
            Hidden("Form/Form_UnitListView", "ScrollView/NotHave");
            Hidden("Form/Form_UnitUpgrade", "Information", "ResultElixir", "UseElixir");
            Hidden("Form/Form_Consume", "Result", "Panel_Top/UnitImage/After/lb_UpMark");
            Hidden("Form/Form_Mix", "Result_Success", "Result_Fail", "Unit_2/Grid_Unit");
            Hidden("Form/Form_Evolution", "Result_Success");
            Hidden("Form/Form_OpenBox", "Result", "UnitCard", "ItemBox", "Gold", "Heart", "Box/sp_Effect");
            Hidden("Form/Form_BoxInfo", "Infomation/lb_First");
            Hidden("Form/Form_Message", "Message");
            Hidden("Form/Form_Attendance", "Information");
            Hidden("Form/Form_StageItem", "GetItemInfo");
            Hidden("Form/Form_Infinity", "Comment", "KeyInfo/Keys/Add_Count");
            Hidden("Form/Form_Main", "Btns_Side/HotTimeInfo", "Btns_Side/SpecialInfo", "InfoBox/CostInfo/HeartGen");
            // The lists' cell prefab (Grid_Unit) is saved with its equip mark hidden: only the unit list shows it.
            Setup("Form/Form_UnitListView", go => Hide(go.GetComponent<Form_UnitListView>().m_pf_Grid_Unit, "sp_Equip"));
            Setup("Form/Form_UnitUpgrade", go => Hide(go.GetComponent<Form_UnitUpgrade>().m_pf_Grid_Unit, "sp_Equip"));
            Setup("Form/Form_Consume", go => Hide(go.GetComponent<Form_Consume>().m_pf_Grid_Unit, "sp_Equip"));
        }

        // Adds to what the table already gives the prefab.
        static void Setup(string prefab, System.Action<GameObject> setup)
        {
            System.Action<GameObject> before;
            Engine.PrefabSetup.TryGetValue(prefab, out before);
            Engine.PrefabSetup[prefab] = before + setup;
        }

        static void Hidden(string prefab, params string[] children)
        {
            Setup(prefab, go => Hide(go, children));
        }

        public static void Hide(GameObject go, params string[] children)
        {
            foreach (string child in children)
                go.transform.Find(child).gameObject.SetActive(false);
        }

        static void Pages(GameObject prefab, int count)
        {
            for (int i = 0; i < count; i++)
                prefab.transform.Find("Pages/Page_" + i).gameObject.SetActive(false);
        }

        static void Toggles<T>(GameObject prefab, string prefix, System.Action<T, UIToggle> handler, params string[] names) where T : Form_Base
        {
            prefab.GetComponent<T>().ShowAnimation = Form_Base.FormAnimation.Scale;
            // the open form (a clone) is looked up when a toggle changes
            foreach (string name in names)
                prefab.transform.Find(prefix + name).gameObject.AddComponent<UIToggle>().onChange.Add(new EventDelegate(() =>
                {
                    T form = (T)Object.FindObjectOfType(typeof(T));
                    handler(form, form.transform.Find(prefix + name).GetComponent<UIToggle>());
                }));
        }

        // A UIInput whose label is the UILabel on its own object (not a child of its own).
        static void InputOn(GameObject go)
        {
            UIInput input = go.AddComponent<UIInput>();
            Object.DestroyImmediate(input.label.gameObject);
            input.label = go.GetComponent<UILabel>();
        }

        // A stage item form's item button prefab, the lobby's and the in-game UI's (Scenes): its UIToggle first, then ItemButton.
        public static void ItemButtonPrefab(Form_StageItem form)
        {
            form.m_pfItemButton.AddComponent<UIToggle>();
            form.m_pfItemButton.AddComponent<ItemButton>();
        }

        // Form_Stage: its 18 maps are saved hidden (ScrollCheck shows them), no stage item form is set (SetStageNumber sets it), and its stage buttons take no touch until Init opens them, their unlock effect hidden.
        static void StageMap(GameObject go)
        {
            Form_Stage stage = go.GetComponent<Form_Stage>();
            Object.DestroyImmediate(stage.m_NowOpenStageForm.gameObject);
            stage.m_NowOpenStageForm = null;
            stage.m_pfStageButton.AddComponent<BoxCollider>().enabled = false;
            Hide(stage.m_pfStageButton, "sp_Unlock");
            for (int i = 0; i < 18; i++)
                go.transform.Find("StageScroll/StageMap_" + i).gameObject.SetActive(false);
        }

        // The bolt's five flight tweens, one per element (sword, fist, spear, arrow, magic), saved disabled, and its five trail textures;
        // the bolt is saved inactive, as the pool hands out only inactive bolts.
        static void BoltTweens(GameObject go)
        {
            for (int i = 0; i < 5; i++)
            {
                TweenPosition tp = go.AddComponent<TweenPosition>();
                tp.enabled = false;
                go.GetComponent<Bolt>().m_TPList.Add(tp);
                go.GetComponent<Bolt>().TrailTextureList.Add(new Texture2D(2, 2));
            }
            go.SetActive(false);
        }
    }
}
