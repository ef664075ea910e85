// The scenes that are not in the repository: each builder makes the scene's root objects as placeholders with the scripts the scene holds.
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public static class Scenes
    {
        public const string LanguageAsset = "Language";

        /// <summary>Registers the scene builders and the prefab table with the engine.</summary>
        public static void Register()
        {
            Engine.RegisterScene("Login", BuildLogin);
            Engine.RegisterScene("Loading", () => { MainCamera(); Root<Loading>("Loading"); });
            Engine.RegisterScene("Lobby", BuildLobby);
            Engine.RegisterScene("Game", BuildGame);
            Engine.RegisterScene("MultiGame", BuildGame);
            PrefabTable.Register();
            // A form or popup that a prefab holds on its own child stays hidden until the code shows it; list cells (Grid_*) show with their list.
            Engine.StartsHidden = t => typeof(Form_Base).IsAssignableFrom(t) && !t.Name.StartsWith("Grid_");
        }

        static void BuildLogin()
        {
            MainCamera();
            Root<SoundControl>("SoundControl");
            // LanguageManager has its text before LoginSceneControl asks for any: it is made first, so its Start runs first.
            Root<LanguageManager>("LanguageManager").m_tAsset = Resources.Load(LanguageAsset) as TextAsset;
            Root<SDKManager>("SDKManager");
            Root<EffectControl>("EffectControl");
            LoginSceneControl login = Root<LoginSceneControl>("LoginSceneControl");
            // The login buttons and the download bar, saved hidden: the code shows them when the loading starts, the SDK signs in or the terms are agreed.
            foreach (Component c in new Component[] { login.bt_KakaoLogin, login.bt_GameLogin, login.sl_DownloadBar, login.lb_Download })
                c.gameObject.SetActive(false);
        }

        static void BuildLobby()
        {
            MainCamera();
            // The heart and gold package offer: a scene object saved hidden, holding its Form_PakageYouMeng.
            GameObject offer = Root<LobbySceneControl>("LobbySceneControl").m_FormPakageYouMeng;
            offer.SetActive(false);
            offer.AddComponent<Form_PakageYouMeng>();
        }

        static void BuildGame()
        {
            MainCamera();
            // NGUI's UI Root scale, which the code relies on when it turns world positions into UI units (* 640).
            Engine.CreatePlaceholder("UI Root").transform.localScale = Vector3.one / 640f;
            GameManager game = Root<GameManager>("GameManager");
            DefenceGameControl defence = Root<DefenceGameControl>("DefenceGameControl");
            PrefabTable.ItemButtonPrefab(game.OriIngameUiControl.transform.Find("Form_StageItem").GetComponent<Form_StageItem>());
            foreach (MonoBehaviour root in new MonoBehaviour[] { game, defence, Root<ItemControl>("ItemControl"), Root<UnitEffectControl>("UnitEffectControl") })
                root.transform.localScale = Vector3.one / 640f;
            // The condition effects the scene's inspector list holds, by the names the code looks them up by.
            foreach (string name in new[] { "Icing", "Poison", "Sturn", "Bleeding", "Flame", "Slow" })
            {
                GameObject effect = Engine.CreatePlaceholder(name);
                effect.SetActive(false);
                defence.OriConditionState.Add(effect);
            }
            // The in-game UI's overlays, banners and result marks, saved hidden: the code shows them on an event.
            GameObject ui = game.OriIngameUiControl.gameObject;
            PrefabTable.Hide(ui, "GuideResult", "Tutorial_0", "Pause", "Gift", "GiftTips", "StartFever", "HurryUp", "LoadingBox", "Combo", "Combo/sp_Effect",
                "Wave", "m_tInfomation/Wave", "m_tInfomation/Boss", "ItemButtons/ShortageTips", "Form_StageItem/GetItemInfo");
            for (int i = 0; i < 3; i++)
                PrefabTable.Hide(ui, "Result/Stars/Star_" + i + "/Star");
            for (int i = 0; i < 5; i++)
                foreach (string mark in new[] { "lb_Empty", "lb_LvUp", "lb_Best" })
                    PrefabTable.Hide(ui, "Result/ResultInfo_Bottom/UnitInfos/UnitInfo_" + i + "/" + mark);
        }

        static void MainCamera()
        {
            GameObject camera = Engine.CreatePlaceholder("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
        }

        static T Root<T>(string name) where T : MonoBehaviour
        {
            return Engine.CreatePlaceholder(name).AddComponent<T>();
        }
    }
}
