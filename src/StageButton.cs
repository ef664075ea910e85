/*
 * Sets up one stage entry on the stage map. A normal stage shows its number with clear or lock art
 * and the stars earned. A stage whose number is a multiple of 50, including 0, is a boss stage
 * that also needs a star total. Start caches child widgets and Init runs it on demand. Init then
 * adds a profile button for each friend whose iArea minus one equals this stage number. Clicking
 * opens the stage item form, or shows a message box when the boss star requirement is not met.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageButton : Form_Base 
{
    int m_iMyStageNumber;
    List<ProfileButton> m_ProfileList;

    /// <summary>
    /// Set while the profile buttons are spread out. CloseProfileButtons clears it after five
    /// seconds.
    /// </summary>
    bool m_bProfileButtonsOpen;

    Form_Stage m_StageForm;

    UILabel lb_Count;
    UILabel lb_NeedStar;

    UISprite sp_Stars;
    UISprite sp_BossLock;
    UISprite sp_Lock;
    UISprite sp_Background;

    GameObject m_gChangeList;
    GameObject m_gBoss;
    GameObject m_gNeedStar;
    GameObject m_gUnlock;

    TweenScale m_TweenS;
    /// <summary>
    /// Init sets this for an open boss stage that lacks stars. OnClick then shows the requirement
    /// instead of opening the stage.
    /// </summary>
    bool m_bBossLock = false;
    /// <summary>
    /// -1 when the parent sits at x &lt;= -200, otherwise 1. It mirrors the x offsets of the
    /// profile buttons.
    /// </summary>
    int m_iRight;
    bool m_bInit = false;
    public void Start()
    {
        if (!m_bInit)
        {
            m_bInit = true;
            lb_Count = GetLabel("Label");
            lb_NeedStar = GetLabel("Boss/NeedStar/lb_NeedStar");

            sp_Stars = GetSprite("ChangeList/sp_Stars");
            sp_Lock = GetSprite("ChangeList/sp_Lock");
            sp_Background = GetSprite("ChangeList/Background");
            sp_BossLock = GetSprite("Boss/sp_BossLock");

            m_gChangeList = GetGameObject("ChangeList");
            m_gBoss = GetGameObject("Boss");
            m_gNeedStar = GetGameObject("Boss/NeedStar");
            // Found through GetSprite, so sp_Unlock must carry a UISprite.
            m_gUnlock = GetSprite("sp_Unlock").gameObject;

            m_TweenS = transform.FindChild("ChangeList").GetComponent<TweenScale>();


        }
    }
    public void Init(int number, bool open, Form_Stage stageform, int starCount = 0, bool newOpen = false)
    {
        if (!m_bInit)
        {
            Start();
        }
        m_StageForm = stageform;

        m_iMyStageNumber = number;

        // For example, stage 100 is a boss stage needing 200 stars, and stage 50 needs 100.
        if (m_iMyStageNumber % 50 == 0)
        {
            lb_Count.gameObject.SetActive(false);
            m_gChangeList.SetActive(false);
            m_gBoss.SetActive(true);

            if (open)
            {
                sp_Stars.gameObject.SetActive(true);
                sp_Stars.transform.localPosition = new Vector3(0, 110, 0);
                sp_BossLock.gameObject.SetActive(false);

                if (starCount != 0)
                {
                    for (int i = 0; i < starCount; i++)
                    {
                        // Star sprites are numbered from 0, so a starCount of 3 turns on sp_Star_0
                        // to sp_Star_2. Stars are only ever turned on here, never off.
                        GetSprite("ChangeList/sp_Stars/sp_Star_" + i).gameObject.SetActive(true);
                    }
                }

                // Moves the star group out of ChangeList, which is hidden for boss stages, so the
                // stars stay visible. It must come after the star lookups, because those use the
                // ChangeList path.
                sp_Stars.transform.parent = sp_Stars.transform.parent.parent;

                // Example: stage 100 with 150 current stars fails 150 < 200, so the label shows
                // 150/200. The collider stays enabled, but m_bBossLock redirects the click.
                if (m_StageForm.NowStarCount < (m_iMyStageNumber / 50) * 100)
                {
                    m_gNeedStar.SetActive(true);
                    sp_Lock.gameObject.SetActive(true);
                    lb_NeedStar.text = m_StageForm.NowStarCount + "/" + (m_iMyStageNumber / 50) * 100;
                    m_bBossLock = true;
                }
                else
                {
                    m_gNeedStar.SetActive(false);
                }

                this.gameObject.collider.enabled = true;
                
            }
            else
            {
                sp_Background.spriteName = "stage_lock";
                sp_Stars.gameObject.SetActive(false);
                sp_Lock.gameObject.SetActive(true);
                lb_NeedStar.text = m_StageForm.NowStarCount + "/" + (m_iMyStageNumber / 50) * 100;
                // A locked boss stage disables its collider so it receives no clicks.
                this.gameObject.collider.enabled = false;
            
            }
            
        }
        else
        {
            lb_Count.gameObject.SetActive(true);
            m_gChangeList.SetActive(true);
            m_gBoss.SetActive(false);
            lb_Count.text =  number.ToString(); 

            // A newly opened stage starts with the locked look and no collider change.
            // UnlockAnimation switches it to the clear look and enables the collider at the end.
            if (open && !newOpen)
            {
                this.gameObject.collider.enabled = true;
                sp_Background.spriteName = "stage_clear";
                sp_Stars.gameObject.SetActive(true);
                sp_Lock.gameObject.SetActive(false);

                if (starCount != 0)
                {
                    for (int i = 0; i < starCount; i++)
                    {
                        GetSprite("ChangeList/sp_Stars/sp_Star_" + i).gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                sp_Background.spriteName = "stage_lock";
                sp_Stars.gameObject.SetActive(false);
                sp_Lock.gameObject.SetActive(true);
            }

            if (newOpen)
            {
                UnlockAnimation();
            }
        }

        // Must be set before the profile buttons are added, because each button uses it for its
        // offset.
        m_iRight = transform.parent.localPosition.x <= -200 ? -1 : 1;

        // For example, a friend with iArea 12 appears on stage 11.
        List<gStruct.FriendBestStage> list = m_StageForm.FriendList.FindAll(obj => (obj.iArea - 1) == m_iMyStageNumber);

        for (int i = 0; i < list.Count; i++)
        {
            AddProfileButton(ProfileButton.ProfileState.FRIEND, m_StageForm.FriendPosition, list[i]);
        }

    }

    void UnlockAnimation()
    {
        // The steps run in order. When the unlock alpha tween finishes, the clear look, the label
        // fade, the sprite animation and the scale tween start. When the scale tween finishes, the
        // unlock object is hidden and the collider is enabled.
        m_gUnlock.SetActive(true);

        m_gUnlock.GetComponent<TweenAlpha>().SetOnFinished(new EventDelegate(()=>
        {
            sp_Lock.gameObject.SetActive(false);
            sp_Background.spriteName = "stage_clear";
            sp_Stars.gameObject.SetActive(true);
            lb_Count.GetComponent<TweenAlpha>().enabled = true;

            UISpriteAnimation usa = m_gUnlock.GetComponent<UISpriteAnimation>();
            usa.Reset();
            usa.enabled = true;

            m_TweenS.enabled = true;

            m_TweenS.SetOnFinished(new EventDelegate(()=>
            {
                m_gUnlock.SetActive(false);

                this.gameObject.collider.enabled = true;
            }));
        }));
    }

    /// <summary>
    /// friendInfo defaults to an empty struct, which suits the user's own button.
    /// </summary>
    public void AddProfileButton(ProfileButton.ProfileState state, GameObject prefab, gStruct.FriendBestStage friendInfo = new gStruct.FriendBestStage())
    {
        if (m_ProfileList == null)
        {
            m_ProfileList = new List<ProfileButton>();
        }

        // A USER button uses the prefab object itself, while each friend gets a new instance. The
        // button's index is its position in the list, so the first one added gets 0.
        ProfileButton ins = (state == ProfileButton.ProfileState.USER) ? prefab.GetComponent<ProfileButton>() : ((Object.Instantiate(prefab) as GameObject).GetComponent<ProfileButton>());
        
        m_ProfileList.Add(ins);

        ins.Init(state, this, friendInfo, m_ProfileList.Count - 1, m_iRight);
    }

    public void OpenProfileButtons()
    {
        m_bProfileButtonsOpen = true;
        for (int i = 0; i < m_ProfileList.Count; i++)
        {
            // The spread layout places buttons 80 apart vertically; for example, index 2 goes to y
            // -160.
            m_ProfileList[i].transform.localPosition = new Vector3((-85) * m_iRight, i * -80, 0);

            UIWidget[] arrWidget = m_ProfileList[i].transform.GetComponentsInChildren<UIWidget>();

            for (int j = 0; j < arrWidget.Length; j++)
            {
                // Adds (100 - i) * 5 every time, which is 500 for index 0 and 495 for index 1.
                // CloseProfileButtons adds the same again, so depths grow with each open and close
                // cycle.
                arrWidget[j].depth += (100 - i) * 5;
            }
        }

        // After five seconds this restores the closed offsets that ProfileButton.Init uses.
        StartCoroutine("CloseProfileButtons");
    }

    IEnumerator CloseProfileButtons()
    {
        yield return new WaitForSeconds(5f);

        m_bProfileButtonsOpen = false;

        for (int i = 0; i < m_ProfileList.Count; i++)
        {
            m_ProfileList[i].transform.localPosition = new Vector3((-85 - i * 8) * m_iRight, -i * 8, 0);

            UIWidget[] arrWidget = m_ProfileList[i].transform.GetComponentsInChildren<UIWidget>();

            for (int j = 0; j < arrWidget.Length; j++)
            {
                arrWidget[j].depth += (100 - i) * 5;
            }
        }
    }

    public bool ProfileButtonOpen
    {
        get
        {
            return m_bProfileButtonsOpen;
        }
    }

    public int ProfileButtonCount
    {
        get
        {
            // m_ProfileList is created only when the first button is added, so this throws if none
            // was ever added.
            return m_ProfileList.Count;
        }
    }
    public void OnClick()
    {
        if (m_bBossLock)
        {
            // The message joins text StageButton1, the required star count, text StageButton2, the
            // current count and text StageButton3. It has no cancel button.
            MIPopup.Show_MessageBox(GameDataManager.Instance.m_LanguageControl.XMLGetText("StageButton1") + (m_iMyStageNumber / 50 * 100) + GameDataManager.Instance.m_LanguageControl.XMLGetText("StageButton2") + m_StageForm.NowStarCount 
                + GameDataManager.Instance.m_LanguageControl.XMLGetText("StageButton3"), "Notice", false);
        }
        else
        {
            Form_Stage LobbyForm = GameDataManager.Instance.m_cNowOpenSceneControl.GetForm(BaseSceneControl.FormName.Stage) as Form_Stage;

            // The item form opens only while the stage form is open. It receives this stage
            // number, and the stage move buttons are hidden.
            if (LobbyForm != null)
            {
                Form_StageItem itemForm = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.StageItem, false, true) as Form_StageItem;
                itemForm.SetStageNumber(m_iMyStageNumber);
                LobbyForm.SetStageMoveButton(false);
            }
        }
    }
}
