/*
 * Drives the loading screen. On start it resets the time scale, fixes the camera aspect, fills the
 * localized loading labels, shows either a random unit introduction or a random tip, and stops the
 * background music. After one second it starts loading, asynchronously, the scene chosen by
 * GameDataManager.ChangeSceneName. On destroy it unloads unused assets and forces a garbage
 * collection.
 */
using UnityEngine;
using PritaDor;

public class Loading : MonoBehaviour
{
    public enum LoadScene
    {
        NONE,
        LOGIN,
        LOBBY,
        GAME,
        MULTIGAME,
    }

    private UILabel lb_Information;
    private UILabel lb_Name;

    public Transform m_tUnit;
    public GameObject m_gTip;

    public void Start()
    {
        // Invoke runs on scaled time, so a time scale left at 0 by the previous scene would keep
        // the one-second scene change from ever firing.
        Time.timeScale = 1;
        // Forces a portrait aspect of 720/1280 = 0.5625.
        Camera.main.aspect = 720f / 1280f;
        lb_Name = transform.FindChild("InfoBox/lb_Name").GetComponent<UILabel>();
        lb_Information = transform.FindChild("InfoBox/lb_Information").GetComponent<UILabel>();

        transform.FindChild("LoadingBox/lb_Loading").GetComponent<UILabel>().text =
            GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading14");
        transform.FindChild("LoadingBox/lb_Loading_0").GetComponent<UILabel>().text =
            GameDataManager.Instance.m_LanguageControl.XMLGetText("Loading15");

        RandomChoice();

        Invoke("SceneChange", 1.0f);

        GameDataManager.Instance.m_cSoundControl.StopBGAudio();
    }
    
    private void RandomChoice()
    {        
        // The integer Range excludes its upper bound, so nKind is 0 or 1 with even odds.
        int nKind = Random.Range(0, 2);

        //유닛 소개
        if (nKind == 0)
        {
            // Picks a random unit list, then a random unit inside it.
            int nRandom = Random.Range(0, GameDataManager.Instance.BaseUnitInfoList.Length);
            int nUnitNum = Random.Range(0, GameDataManager.Instance.BaseUnitInfoList[nRandom].Count);

            lb_Name.text = GameDataManager.Instance.BaseUnitInfoList[nRandom][nUnitNum].sUnitName;
            lb_Information.text = GameDataManager.Instance.BaseUnitInfoList[nRandom][nUnitNum].sDescription;

            UnityEngine.Object loadObject = gFunction.LoadUnitAnimation(GameDataManager.Instance.BaseUnitInfoList[nRandom][nUnitNum].sUnitNo);

            if (loadObject != null)
            {
                Transform trUnit = ((GameObject)Instantiate(loadObject)).transform;
                trUnit.parent = m_tUnit;
                trUnit.localScale = new Vector3(18, 18, 18);
                trUnit.localPosition = new Vector3(20.0f, 20.0f);
                trUnit.localEulerAngles = new Vector3(0f, 0f, 0f);

                BaseUnit unit = trUnit.GetComponent<BaseUnit>();
                // Marks the shown unit as a lobby unit and disables its BaseUnit behaviour; the
                // child Animator gets UnitTargetState set to true.
                unit.m_bLobby = true;
                unit.enabled = false;                

                Transform trSubUnit = trUnit.GetChild(0);
                trSubUnit.GetComponent<Animator>().SetBool("UnitTargetState", true);
            }
            else
            {
                // When no animation asset loads for the unit, the choice is made again, which may
                // pick another unit or a tip.
                RandomChoice();
            }
        }
        else
        {
            // Picks tip keys Tip0 to Tip17.
            int nRandom = Random.Range(0, 18);
            lb_Name.text = "Tip";
            lb_Information.text = GameDataManager.Instance.m_LanguageControl.XMLGetText("Tip" + nRandom);
        }
    }

    /// <summary>
    /// 씬 전환
    /// </summary>
    void SceneChange()
    {
        // The load operation is started but not kept, so nothing here tracks its progress.
        AsyncOperation async = Application.LoadLevelAsync(GetSelectStageName());
    }

    private string GetSelectStageName()
    {
        switch (GameDataManager.Instance.ChangeSceneName)
        {
            case LoadScene.LOGIN:
                {
                    return "Login";
                }
            case LoadScene.LOBBY:
                {
                    return "Lobby";
                }
            case LoadScene.GAME:
                {
                    return "Game";
                }
            case LoadScene.MULTIGAME:
                {
                    return "MultiGame";
                }
        }
        // NONE, or any value without a case, falls through to string.Empty.
        return string.Empty;
    }

    public void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
