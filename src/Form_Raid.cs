/*
 * Shows a raid screen made of two parts: a boss panel with a countdown, an HP bar and a spawned
 * boss model, and an info panel with entry counts, rank, damage and three buttons. On Start the
 * form builds one RaidInfo with the parameterless SetRaidInfo and hands that same struct to both
 * serialized sub-panels. A sub-panel whose labels are not wired in the inspector logs an error and
 * skips its setup. Update forwards to the boss panel every frame so its countdown label can
 * refresh. Closing the form switches the background music and, once the close completes, shows the
 * lobby's main buttons again.
 */
using UnityEngine;
using System;
using PritaDor;
public class Form_Raid : Form_Base
{
    [SerializeField]
    private RaidBossPanel       m_BossPanel;
    [SerializeField]
    private RaidInfoPanel       m_InfoPanel;
    /// <summary>
    /// Only hooked to the base CloseButtonClicked in SetButton; when it is left unassigned, no
    /// handler is attached.
    /// </summary>
    public MIButton bt_Menu;

    #region UnityEvent
    void Start()
    {
        Init();
    }
    /// <summary>
    /// Start runs before the first Update, so endTime is already set when the countdown first
    /// ticks.
    /// </summary>
    void Update()
    {
        m_BossPanel.OnUpdate();
    }
    #endregion

    #region FormEvent
    public override void Close()
    {
        base.Close();
        // The music switches right after base.Close(), without waiting for FormClosed to be
        // raised.
        GameDataManager.Instance.m_cSoundControl.StartBGAudio(SoundControl.PlayAudioName.BGM_4);
        // The handler is attached after base.Close() and runs when FormClosed is raised, not
        // during this call.
        FormClosed += delegate(string str, object obj)
        {
            // Reads the active scene control as a LobbySceneControl to reach its main form.
            LobbySceneControl lobby = GameDataManager.Instance.m_cNowOpenSceneControl as LobbySceneControl;
            lobby.MainFormInstance.SetMainButtons(true, true);
        };
    }
    #endregion

    #region Private Method
    // 최초 초기화
    private void Init()
    {
        // info comes from the parameterless SetRaidInfo, so its values are fixed: max count 10,
        // boss HP 1, counts, rank and damage 0.
        gStruct.RaidInfo info;
        SetRaidInfo(out info);
        SetPortrait();
        // Both panels get the struct by value; the boss panel also gets this form so it can set
        // the spawned model's animation depth.
        m_BossPanel.SetInfo(info, this);
        m_InfoPanel.SetInfo(info);   
        
        // Attaches the menu button's close handler after both panels are filled.
        SetButton();
    }
    /// <summary>
    /// 레이드 초상화 셋팅
    /// </summary>
    private void SetPortrait()
    {
        // The portrait is found by a child path under this form; if the path or the UITexture is
        // missing, nothing is loaded and nothing is logged.
        Transform portraitTex = transform.FindChild("RaidInfoPanel/InfoPanel/Portrait/Texture_Portrait");
        if (portraitTex != null)
        {
            UITexture tex = portraitTex.GetComponent<UITexture>();
            if (tex != null)
            {
                // Runs as a coroutine owned by this form, so it stops if the form's GameObject is
                // destroyed or deactivated before the image arrives.
                StartCoroutine(gFunction.GetProfileImage(GameDataManager.Instance.UserInfo.sPlatformURL, tex));
            }
        }
    }
    /// <summary>
    /// 버튼 생성
    /// </summary>
    private void SetButton()
    {
        if (bt_Menu != null)
        {
            bt_Menu.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.CloseButtonClicked);
        }
    }
    #endregion

    #region Public Method
    /// <summary>
    /// Fills info with fixed values; new RaidInfo() first gives every field its default, so the out
    /// parameter is fully assigned before the listed fields are set.
    /// </summary>
    public void SetRaidInfo(out gStruct.RaidInfo info)
    {
        info = new gStruct.RaidInfo();
        info.sResourceCode = "Unit/UR000001";
        info.sRemainingTime = string.Empty;
        info.iRank = 0;
        info.iMaxCount = 10;
        info.iRemainingCount = 0;
        info.iCurrentCount = 0;
        info.iBossHP = 1;
        info.iDamage = 0;        
    }
    public void SetRaidInfo(JSONObject json, out gStruct.RaidInfo info)
    {
        info.sResourceCode = json.GetField(string.Empty).str;
        info.sRemainingTime = json.GetField(string.Empty).str;
        info.iRank = (int)json.GetField(string.Empty).n;
        info.iMaxCount = (int)json.GetField(string.Empty).n;
        info.iRemainingCount = (int)json.GetField(string.Empty).n;
        info.iCurrentCount = (int)json.GetField(string.Empty).n;
        info.iBossHP = (int)json.GetField(string.Empty).n;
        info.iDamage = (int)json.GetField(string.Empty).n;
    }
    #endregion

    /// <summary>
    /// Owns the countdown, HP display and boss slot; SetInfo runs once from Init and OnUpdate every
    /// frame, and the two share endTime and serverTime.
    /// </summary>
    [Serializable]
    private class RaidBossPanel
    {
        public UILabel lb_TimeLimitValue;
        // 레이드 보스 끝나는 시간 - 현재 시간 = 남은 시간
        TimeSpan endTime;        
        /// <summary>
        /// Last computed remaining time; UpdateServerTime compares its Seconds part with the fresh
        /// value to decide whether to redraw. It starts at zero.
        /// </summary>
        TimeSpan serverTime;

        public UILabel lb_Hp;         
        public UISlider lb_HpSlider;
        // 출현할 보스 캐릭터
        public Transform bossSlot;

        #region Public Method
        /// <summary>
        /// 레이드 보스 정보 셋팅
        /// </summary>
        public void SetInfo(gStruct.RaidInfo info, Form_Base baseForm)
        {
           // bossSlot is not part of this check; CreateRaidBoss tests it on its own. On failure
           // the time, HP and boss setup are all skipped.
           if (!CheckComponent())
           {
               Debug.LogError("Component Check Error");
               return ;
           }

           // The end time must be set before OnUpdate first subtracts from it; Start running
           // before Update keeps this order.
           SetServerTime();
           SetHp(info.iBossHP);
           CreateRaidBoss(info.sResourceCode, baseForm);
        }
        public void OnUpdate()
        {
            UpdateServerTime();
        }
        #endregion

        #region Private Method
        private bool CheckComponent()
        {
            return lb_TimeLimitValue != null && lb_Hp != null && lb_HpSlider != null;
        }
        /// <summary>
        /// Finds the title label as a sibling of the time value label, by name under their shared
        /// parent.
        /// </summary>
        private void ReplaceLabel()
        {
            Transform parent = lb_TimeLimitValue.transform.parent;
            UILabel lb = parent.FindChild("Label_TimeLimitTitle").GetComponent<UILabel>();
            if (lb != null)
            {
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }          
        }
        private void SetHp(int value)
        {
            // value is a percent: iBossHP 1 shows "1%" and moves the slider to 0.01, while 100
            // fills it at 1.0. Dividing by 100.0f keeps the fraction instead of truncating it to
            // 0.
            lb_Hp.text = string.Format("{0}%", value);
            lb_HpSlider.value = value/100.0f;
        }
        
        private void SetServerTime()
        {
            // endTime holds the ticks of a fixed local date and time as a TimeSpan, so subtracting
            // a TimeSpan built from DateTime.Now.Ticks gives the time left until that moment.
            endTime = new TimeSpan(
                new DateTime(2015, 4, 18, 17, 54, 0).Ticks);

        }

        // 리소스를 로드하여 보스 생성
        private void CreateRaidBoss(string resourcePath, Form_Base baseForm)
        {
            // Resources.Load finds the asset by its path under a Resources folder and returns null
            // when there is none, which leads to the second error log.
            UnityEngine.Object obj = Resources.Load(resourcePath);
            if (obj != null)
            {
                GameObject createObj = UnityEngine.Object.Instantiate(obj) as GameObject;
                if (createObj != null)
                {
                    if (bossSlot != null)
                    {
                        // The depth is set before reparenting; the clone is then scaled to 30 and
                        // centered in bossSlot's local space. When bossSlot is unassigned, none of
                        // this placement happens.
                        baseForm.SetAnimationDepth(createObj, 1);
                        Transform bossTr = createObj.transform;
                        bossTr.parent = bossSlot;
                        bossTr.localScale = new Vector3(30, 30, 30);
                        bossTr.localPosition = Vector3.zero;
                    }
                }
                else
                {
                    Debug.LogError("게임 오브젝트 생성 실패.");
                }
            }
            else
            {
                Debug.LogError("리소스 로드 실패");
            }
        }
        private void UpdateServerTime()
        {
            // Keep the previous seconds component so it can be compared after recomputing.
            int second = serverTime.Seconds;

            // 현재 시간을 잡고 남은 시간을 구함
            serverTime = endTime.Subtract(new TimeSpan(DateTime.Now.Ticks));

            // 초가 업데이트 될 때마다 시간 갱신 1초 마다
            if (second != serverTime.Seconds)
            {
                // These are TimeSpan components: with 3,930 seconds left, Hours is 1, Minutes 5
                // and Seconds 30, so the label shows 1시간 5분 30초.
                lb_TimeLimitValue.text = string.Format("{0}시간 {1}분 {2}초", serverTime.Hours, serverTime.Minutes, serverTime.Seconds);
            }
            else
            {
            }
        }
        #endregion
    }
    /// <summary>
    /// Shows the player's entry limit, participation count, rank and damage, and hooks its three
    /// buttons; Form_Raid.Init calls SetInfo once.
    /// </summary>
    [Serializable]
    private class RaidInfoPanel
    {
        // ##########
        // 참여 횟수 제한
        // ##########
        public UILabel lb_LimitCountValue;
        
        // ##########
        // 참여율 순위
        // ##########
        public UILabel lb_RankValue;     

        // ##########
        // 참여한 수
        // ##########
        public UILabel lb_CountValue;
        
        // ##########
        // 가한 대미지
        // ##########
        public UILabel lb_DamageValue;

        // ##########
        // 버튼
        // ##########
        // 레이드 시작
        public MIButton bt_RaidStart;
        // 상위 랭킹
        public MIButton bt_TopRanking;
        public MIButton bt_Reward;

        #region Public Method
        public void SetInfo(gStruct.RaidInfo info)
        {
            // If any value label is missing, nothing is shown and no button handlers are attached,
            // because SetButton comes after this return.
            if (!CheckComponent())
            {
                Debug.LogError("Component Check Error");
                return;
            }

            SetCountLimit(info.iRemainingCount, info.iMaxCount);
            SetCount(info.iCurrentCount);
            SetRank(info.iRank);
            SetDamage(info.iDamage);
            
            SetButton();
        }
        #endregion
       
        #region Private Deletegate
        private void SetButton()
        {
            // Handlers are attached only when all three buttons are assigned; one missing button
            // leaves all three without handlers.
            if (bt_RaidStart != null && bt_Reward != null && bt_TopRanking != null)
            {
                bt_RaidStart.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.bt_RaidStart_ButtonClicked);
                bt_Reward.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.bt_Reward_ButtonClicked);
                bt_TopRanking.ButtonClicked += new MIEventHandler<ButtonClickEventArgs>(this.bt_TopRanking_ButtonClicked);
            }

        }

        private void bt_TopRanking_ButtonClicked(ButtonClickEventArgs e, object addArg)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Attendance, false, true, null);
            // Each handler here ends with ClickFinish on the button that raised the click.
            e.Button.ClickFinish();
        }

        private void bt_Reward_ButtonClicked(ButtonClickEventArgs e, object addArg)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.Attendance, false, true, null);
            e.Button.ClickFinish();
        }

        private void bt_RaidStart_ButtonClicked(ButtonClickEventArgs e, object addArg)
        {
            e.Button.ClickFinish();
        }

        private bool CheckComponent()
        {
            return lb_LimitCountValue != null && lb_RankValue != null
                && lb_CountValue != null && lb_DamageValue != null;
        }
        /// <summary>
        /// Looks up title and description labels by name next to each value label, and the start
        /// label inside the raid start button.
        /// </summary>
        private void ReplaceLabel()
        {
            // 참여 횟수 제한
            Transform parent = lb_LimitCountValue.transform.parent;
            UILabel lb = parent.FindChild("Label_LimitCountTitle").GetComponent<UILabel>();
            if (lb != null)
            {   
                
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }

            // 실시간 순위
            parent = lb_RankValue.transform.parent;
            lb = parent.FindChild("Label_RankTitle").GetComponent<UILabel>();
            if (lb != null)
            {
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }

            UILabel lb1 = parent.FindChild("Label_RankDescription").GetComponent<UILabel>();
            if (lb1 != null)
            {
                lb1.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }

            // 참여한 수
            parent = lb_CountValue.transform.parent;
            lb = parent.FindChild("Label_CountTitle").GetComponent<UILabel>();
            if (lb != null)
            {
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }

            lb = parent.FindChild("Label_Count").GetComponent<UILabel>();
            if (lb != null)
            {
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }

            // 가한 대미지
            parent = lb_DamageValue.transform.parent;
            lb = parent.FindChild("Label_DamageTitle").GetComponent<UILabel>();
            if (lb != null)
            {
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }

            parent = bt_RaidStart.transform;
            // 레이드 시작
            lb = parent.FindChild("Label_RaidStart").GetComponent<UILabel>();
            if (lb != null)
            {
                lb.text = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
            }
            
        }
        // 레이드 진입 제한 횟수 셋팅
        private void SetCountLimit(int remainingValue, int maxValue)
        {
            // Remaining over maximum, e.g. remaining 3 and max 10 shows "3/10"; the parameterless
            // SetRaidInfo gives "0/10".
            lb_LimitCountValue.text = string.Format("{0}/{1}", remainingValue, maxValue);
        }
        // 레이드 참여 횟수 셋팅
        private void SetCount(int value)
        {
            lb_CountValue.text = string.Format("{0}", value);
        }
        // 레이드 참여율 순위 셋팅
        private void SetRank(int value)
        {
            // Rank and damage both get a percent sign, e.g. 25 shows "25%".
            lb_RankValue.text = string.Format("{0}%", value);
        }
        // 레이드 대미지 누적 셋팅
        private void SetDamage(int value)
        {
            lb_DamageValue.text = string.Format("{0}%", value);
        }
        #endregion
    }
}
