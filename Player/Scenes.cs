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
            Engine.RegisterScene("Lobby", () => { MainCamera(); MainButtonTween(); Root<LobbySceneControl>("LobbySceneControl"); });
            Engine.RegisterScene("Game", BuildGame);
            Engine.RegisterScene("MultiGame", BuildGame);
            PrefabTable.Register();
        }

        static void BuildLogin()
        {
            MainCamera();
            Root<SoundControl>("SoundControl");
            // LanguageManager has its text before LoginSceneControl asks for any: it is made first, so its Start runs first.
            Root<LanguageManager>("LanguageManager").m_tAsset = Resources.Load(LanguageAsset) as TextAsset;
            Root<SDKManager>("SDKManager");
            Root<EffectControl>("EffectControl");
            Root<LoginSceneControl>("LoginSceneControl");
        }

        static void BuildGame()
        {
            MainCamera();
            Engine.CreatePlaceholder("UI Root");
            Root<GameManager>("GameManager");
            DefenceGameControl defence = Root<DefenceGameControl>("DefenceGameControl");
            // The battlefield is laid out in NGUI pixels under a 1280-high UI root: units move in world units, placed in pixels.
            defence.transform.localScale = Vector3.one * (2f / 1280f);
            // The condition effects the scene's inspector list holds, by the names the code looks them up by.
            foreach (string name in new[] { "Icing", "Poison", "Sturn", "Bleeding", "Flame", "Slow" })
            {
                GameObject effect = Engine.CreatePlaceholder(name);
                effect.SetActive(false);
                defence.OriConditionState.Add(effect);
            }
            Root<ItemControl>("ItemControl");
            Root<UnitEffectControl>("UnitEffectControl");
            StageItemHidden();
        }

        // The in-game stage item form and the infinity revive panel are saved hidden: restart and a lost wave show them.
        static void StageItemHidden()
        {
            InGameUIControl ui = ((GameManager)Object.FindObjectOfType(typeof(GameManager))).OriIngameUiControl;
            Object.DestroyImmediate(ui.m_StageItem.gameObject);
            ui.m_StageItem = ui.transform.Find("Form_StageItem").GetComponent<Form_StageItem>();
            ui.m_StageItem.gameObject.SetActive(false);
            ui.transform.Find("Recovery").gameObject.SetActive(false);
        }

        // The one inspector list the lobby cannot open without: Form_Main's main-button tweens, whose first end releases the lobby's buttons.
        static void MainButtonTween()
        {
            GameObject main = Resources.Load<GameObject>("Form/Form_Main");
            var ani = main.GetComponent<MainFormAnimationControl>();
            if (ani.m_MainBtn.Count == 0)
                ani.m_MainBtn.Add(main.transform.Find("Btns_Main").gameObject.AddComponent<TweenPosition>());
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
