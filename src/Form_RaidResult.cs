/*
 * Shows the raid result screen: the boss model, a damage total that counts up over one second, a
 * participation count and a drop item grid. Start calls Setinfo with null, which first sets the
 * scroll view's panel depth and then fills the drop item, boss and info panels in turn. Update
 * forwards every frame to the info panel, whose counter only runs after its SetInfo has set
 * updateFlag.
 */
using UnityEngine;
using System;
using PritaDor;
public class Form_RaidResult : Form_Base
{
    [SerializeField]
    private DropItemPanel       m_DropItemPanel;
    [SerializeField]
    private BossPanel           m_BosPanel;
    [SerializeField]
    private InfoPanel           m_InfoPanel;

    #region UnityEvent
    void Start()
    {
        // JSON Data 존재하지 않음
        Setinfo(null);
    }

    void Update()
    {
        m_InfoPanel.OnUpdate();
    }
    #endregion
   
    #region Public Method
    public void Setinfo(JSONObject json)
    {
        GameObject scrollView = m_DropItemPanel.GetScrollView();
        if (scrollView != null)
        {
            // Skipped when the inspector left the drop panel's scrollView unassigned.
            SetSubPanelDepth(scrollView, 1);
        }
        m_DropItemPanel.SetInfo(string.Empty);
        m_BosPanel.SetInfo(json, this);
        m_InfoPanel.SetInfo(json);
    }

    #endregion
    /// <summary>
    /// Counts the damage label up from 0 to damage over duration seconds and shows a participation
    /// count.
    /// </summary>
    [Serializable]
    private class InfoPanel
    {
        public UILabel    lb_Damage;
        public UILabel    lb_Count;

       
        // 보스 종류에 따는 대미지 [임시]
        private bool updateFlag = false;
        private int damage = 0;
        private float currentTime       = 0;
        /// <summary>
        /// Length of the count-up in seconds; OnUpdate stops adding time once currentTime reaches
        /// it.
        /// </summary>
        private float duration = 1.0f;
        #region Public Method
        public void SetInfo(JSONObject json)
        {
            ReplaceLabel();
            damage = 1234567;
            // Resetting currentTime restarts the count-up; the full value drawn next is replaced
            // on the first OnUpdate by a small fraction of it.
            currentTime = 0.0f;
            // 레이드 대미지 누적 셋팅
            SetDamage(damage);
            // 레이드 참여 횟수 셋팅
            SetCount(null);   
            // Set last, so OnUpdate only animates once damage and currentTime are ready.
            updateFlag = true;
        }
        public void OnUpdate()
        {
            if (updateFlag)
            {
                if (currentTime < duration)
                {
                    currentTime += Time.deltaTime;
                    // Linear ramp: after 0.5 s, 1234567 × 0.5 = 617283.5, which the int cast shows
                    // as 617,283.
                    float value = damage * (currentTime / duration);
                    SetDamage((int)value);
                }
            }
        }
        #endregion
        #region Private Delegate
        private void ReplaceLabel()
        {
        }
        // 레이드 대미지 누적 셋팅
        private void SetDamage(int value)
        {
            if (lb_Damage != null)
            {
                // The last step usually overshoots duration, e.g. currentTime 1.02 gives 1259258,
                // so the value is clamped and the counter ends exactly on damage.
                if (value > damage)
                {
                    value = damage;
                }
                // "#,000" pads to at least three digits and groups thousands: 5 shows 005 and
                // 1234567 shows 1,234,567, with the separator taken from the current culture.
                lb_Damage.text = value.ToString("#,000");
            }
        }
        // 레이드 참여 횟수 셋팅
        private void SetCount(JSONObject json)
        {
            if (lb_Count != null)
            {
                string sc = GameDataManager.Instance.m_LanguageControl.XMLGetText(string.Empty);
                int sum = 0;
                int max = 10;
                // sum and max are fixed here, so the label reads the localized text followed by
                // 0/10.
                lb_Count.text = string.Format("{0} {1}/{2}", sc, sum, max);
            }
        }
        #endregion
    }
    [Serializable]
    private class DropItemPanel
    {
        public GameObject gridItem;

        [SerializeField]
        private GameObject scrollView;

        #region Public Method
        public void SetInfo(string dropItem)
        {
            ReplaceLabel();
        }
        public GameObject GetScrollView()
        {
            return scrollView;
        }
        #endregion
        #region Private Delegate
        private void ReplaceLabel()
        {
        }
        private void CreateGridItems(string dropItem)
        {
            // Nothing is created when the template is missing or the string is null or empty; '/'
            // separates items and RemoveEmptyEntries drops blanks, so "a//b/" gives two items.
            if (gridItem != null && !string.IsNullOrEmpty(dropItem))
            {       
                string[] items = dropItem.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                for (int n = 0; n < items.Length; n++)
                {                    
                    Create(n, items[n]);                  
                }
            }
        }
        private void Create(int count, string item)
        {   
            // Each entry clones gridItem and is reparented under scrollView.
            GameObject obj = UnityEngine.Object.Instantiate(gridItem) as GameObject;
            Grid_ResultItem grid = obj.GetComponent<Grid_ResultItem>();
            Transform tr                = obj.transform;
            tr.parent = scrollView.transform;
            tr.localScale = Vector3.one;
            // Three per row, 150 apart starting at x = -150, with rows 160 apart going down from y
            // = 140: item 4 lands at (0, -20).
            tr.localPosition = new Vector3(-150 + (count % 3)*150, 140 - (count / 3) * 160, 0);
            if (grid != null)
            {
                grid.SetInfo(item);
            }            
        }
        #endregion
    }
    [Serializable]
    private class BossPanel
    {
        // 레이드에서 사용한 보스 캐릭터
        public Transform bossSlot;

        #region Public Method
        /// <summary>
        /// Loads the boss from a fixed resource path.
        /// </summary>
        public void SetInfo(JSONObject json, Form_Base rootFrom)
        {
            ReplaceLabel();
            // 데이터 없음
            CreateRaidBoss("Unit/UR000001", rootFrom);
        }
        #endregion
        #region Private Delegate
        private void ReplaceLabel()
        {
        }
        // 리소스를 로드하여 보스 생성
        private void CreateRaidBoss(string resourcePath, Form_Base baseForm)
        {
            UnityEngine.Object obj = Resources.Load(resourcePath);
            if (obj != null)
            {
                GameObject createObj = UnityEngine.Object.Instantiate(obj) as GameObject;
                if (createObj != null)
                {

                    if (bossSlot != null)
                    {
                        baseForm.SetAnimationDepth(createObj, 1);
                        Transform bossTr = createObj.transform;
                        bossTr.parent = bossSlot;
                        // Same load and placement as the boss panel in Form_Raid, but at scale 9.
                        bossTr.localScale = new Vector3(9, 9, 9);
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
        #endregion
       
    }
}
