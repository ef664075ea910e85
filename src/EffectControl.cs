/*
 * Keeps pooled NGUI text popups and a slide-in object; it registers once in GameDataManager and
 * survives scene loads. InitEffect builds a depth-2 panel under "UI Root" and fills two pools of
 * 30 prefab copies each. The Set methods take the first copy whose wrapper is inactive, place and
 * fill it, and activate it. Each copy's TweenAlpha finish callback deactivates it and rewinds its
 * alpha, position and scale tweens, which returns it to the pool and makes its next activation
 * replay from the start.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EffectControl : MonoBehaviour
{
    public Transform Root;
    public GameObject Ori_LargerLabel;
    public GameObject Ori_FloatLabel;
    public GameObject Ori_FadeIn;
    private TweenPosition TweenP_FadeIn;
    /// <summary>
    /// Size of each pool; when every copy is active, further popups are dropped, not queued.
    /// </summary>
    private int m_EffectCount = 30;
    /// <summary>
    /// Both lists hold the "Label" child, while availability and placement use its parent, the
    /// instantiated wrapper.
    /// </summary>
    private List<UILabel> LargerLabelList = new List<UILabel>();
    private List<UILabel> FloatLabelList = new List<UILabel>();
    private StringBuilder StrBuilder = new StringBuilder();

    public void InitEffect() {
        // Lists are cleared first, so each call fills new pools under a new root.
        LargerLabelList.Clear();
        FloatLabelList.Clear();

        Root = new GameObject().transform;
        // Needs a scene object named "UI Root"; otherwise GameObject.Find returns null and reading
        // its transform throws.
        Root.parent = GameObject.Find("UI Root").transform;
        Root.localScale = Vector3.one;
        Root.localPosition = new Vector3(0, 0, -640);

        UIPanel uiPanel = Root.gameObject.AddComponent<UIPanel>();
        uiPanel.depth = 2;

        InItLargerLabelEffect();
        InitFloatLabelEffect();
    }

    public void InItLargerLabelEffect() {
        // Every prefab must have a child named "Label" carrying UILabel, TweenAlpha, TweenPosition
        // and TweenScale.
        for (int i = 0; i < m_EffectCount ; i++) {
            Transform tran = (Instantiate(Ori_LargerLabel) as GameObject).transform;
            LargerLabelList.Add(tran.FindChild("Label").GetComponent<UILabel>());
            tran.gameObject.SetActive(false);
            tran.gameObject.transform.parent = Root;
            tran.name = i.ToString();
            TweenAlpha ta = tran.FindChild("Label").GetComponent<TweenAlpha>();
            TweenPosition tp = tran.FindChild("Label").GetComponent<TweenPosition>();
            TweenScale ts = tran.FindChild("Label").GetComponent<TweenScale>();
            // Only the alpha tween's finish is hooked, so its length decides when the copy returns
            // to the pool; tran, ta, tp and ts are declared inside the loop, so each callback
            // resets its own copy.
            ta.SetOnFinished(
            delegate ()
            {
                tran.gameObject.SetActive(false);
                ta.ResetToBeginning();
                ta.enabled = true;
                tp.ResetToBeginning();
                tp.enabled = true;
                ts.ResetToBeginning();
                ts.enabled = true;
            });
        }
    }

    public void InitFloatLabelEffect() {
        // Same setup as the larger-label pool, built from the float-label prefab.
        for (int i = 0; i < m_EffectCount; i++) {
            Transform tran = (Instantiate(Ori_FloatLabel) as GameObject).transform;
            FloatLabelList.Add(tran.FindChild("Label").GetComponent<UILabel>());
            tran.gameObject.SetActive(false);
            tran.gameObject.transform.parent = Root;
            tran.name = i.ToString();
            TweenAlpha ta = tran.FindChild("Label").GetComponent<TweenAlpha>();
            TweenPosition tp = tran.FindChild("Label").GetComponent<TweenPosition>();
            TweenScale ts = tran.FindChild("Label").GetComponent<TweenScale>();
            ta.SetOnFinished(
            delegate ()
            {
                tran.gameObject.SetActive(false);
                ta.ResetToBeginning();
                ta.enabled = true;
                tp.ResetToBeginning();
                tp.enabled = true;
                ts.ResetToBeginning();
                ts.enabled = true;
            });
        }
    }

    public void InitFadeIn() {
        Transform tran = (Instantiate(Ori_FadeIn) as GameObject).transform;
        tran.parent = GameDataManager.Instance.m_cNowOpenSceneControl.transform;
        tran.localPosition = new Vector3(-1600.0f, 0.0f, 0.0f);
        tran.localScale = Vector3.one;
        TweenP_FadeIn = tran.GetComponent<TweenPosition>();
    }

    public void SetFadeIn() {
        // Rewinding before enabling replays the slide from its start on every call; TweenP_FadeIn
        // is null until InitFadeIn has run.
        TweenP_FadeIn.ResetToBeginning();
        TweenP_FadeIn.enabled = true;
        TweenP_FadeIn.gameObject.SetActive(true);
    }

    public void SetLabelEffect(Vector3 StartPosition, string m_Text)
    {
        // Null here means all 30 larger labels are showing, and the popup is skipped.
        UILabel Larger = LargerLabelList.Find(delegate (UILabel m) { return !m.transform.parent.gameObject.activeSelf; });
        if (Larger != null)
        {
            // StartPosition (0.5, 0.2) gives x 320 ± 50 and y between 228 and 248, at z -5.
            Larger.transform.parent.localPosition = new Vector3(StartPosition.x * 640 + Random.Range(-50f, 50f), StartPosition.y * 640 + Random.Range(100f, 120f), -5.0f);
            Larger.transform.parent.localScale = Vector3.one;
            Larger.text = m_Text;
            Larger.transform.parent.gameObject.SetActive(true);
        }
    }

    public void SetFloatLabelEffect(Vector3 StartPosition, string m_Text, int ColorValue)
    {
        UILabel Larger = FloatLabelList.Find(delegate (UILabel m) { return !m.transform.parent.gameObject.activeSelf; });
        if (Larger)
        {
            if (Larger != null)
            {
                // A fixed offset with no jitter: StartPosition (0.5, 0.2) places the wrapper at
                // (270, 78, -5).
                Larger.transform.parent.localPosition = new Vector3(StartPosition.x * 640 - 50, StartPosition.y * 640 - 50, -5.0f);
                Larger.transform.parent.localScale = Vector3.one;
                // The shared builder is emptied first, so no text from the previous popup carries
                // over; [b] is NGUI bold markup.
                StrBuilder.Remove(0, StrBuilder.Length);
                StrBuilder.Append("[b]");
                StrBuilder.Append(m_Text);
                Larger.text = StrBuilder.ToString();
                Larger.transform.parent.gameObject.SetActive(true);
            }
            // 0 and 1 pick their own gradient, effect colour and font size (35 and 40); any other
            // value gives size 45 with the red palette.
            switch (ColorValue)
            {
                case 0:
                    Larger.gradientBottom = new Color32(0, 180, 255, 255);
                    Larger.effectColor = new Color32(60, 60, 255, 255);
                    Larger.fontSize = 35;
                    break;
                case 1:
                    Larger.gradientBottom = new Color32(255, 80, 255, 255);
                    Larger.effectColor = new Color32(130, 0, 130, 255);
                    Larger.fontSize = 40;
                    break;
                default:
                    Larger.gradientBottom = new Color32(255, 113, 103, 255);
                    Larger.effectColor = new Color32(255, 0, 0, 255);
                    Larger.fontSize = 45;
                    break;
            }
        }
    }

    public void DefenceLabel(Vector3 StartPosition, string m_Text, gConstant.ConditionState state)
    {
        // Draws from the same 30 float-label copies as SetFloatLabelEffect.
        UILabel Larger = FloatLabelList.Find(delegate (UILabel m) { return !m.transform.parent.gameObject.activeSelf; });
        if (Larger)
        {
            if (Larger != null)
            {
                // StartPosition (0.5, 0.2) gives (330, 138, -5).
                Larger.transform.parent.localPosition = new Vector3(StartPosition.x*640 + 10, StartPosition.y*640 + 10, -5.0f);
                Larger.transform.parent.localScale = Vector3.one;
                StrBuilder.Remove(0, StrBuilder.Length);
                StrBuilder.Append("[b]");
                StrBuilder.Append(m_Text);
                Larger.text = StrBuilder.ToString();
                Larger.transform.parent.gameObject.SetActive(true);
            }
            // Only the colours change here; fontSize keeps whatever the last use of this pooled
            // copy set.
            switch (state)
            {
                case gConstant.ConditionState.Bleeding:
                    Larger.gradientBottom = new Color32(0, 180, 255, 255);
                    Larger.effectColor = new Color32(60, 60, 255, 255);
                    break;
                case gConstant.ConditionState.Poison:
                    Larger.gradientBottom = new Color32(255, 80, 255, 255);
                    Larger.effectColor = new Color32(130, 0, 130, 255);
                    break;
                default:
                    Larger.gradientBottom = new Color32(255, 113, 103, 255);
                    Larger.effectColor = new Color32(255, 0, 0, 255);
                    break;
            }
        }
    }

    public void Awake()
    {
        // Only the first instance registers and persists across scene loads; any later copy
        // destroys its own object, so later scenes reuse the first one.
        if (GameDataManager.Instance.m_cEffectControl != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            GameDataManager.Instance.m_cEffectControl = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
