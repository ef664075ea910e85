/*
 * Base behaviour for NGUI forms. Enabling a form plays its show animation, then raises FormOpened.
 * Close raises FormClosing and plays a close tween or an alpha fade, then DisposeThis removes the
 * form from MIPopup, destroys it and its modal box, and raises FormClosed. The shared flag
 * GameDataManager.Instance.m_bFormAniState is set to true while a form animates and back to false
 * when it settles. Helpers also find children by name and set sorting depth for child panels and
 * sprite renderers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using PritaDor;

public abstract class Form_Base : MonoBehaviour
{
    #region [property]

    /// <summary>
    /// 이 폼을 닫고 있는 중인지, Form_Manager가 보유한 폼 리스트에서 지우기 위해 사용한다.
    /// </summary>
    [DefaultValueAttribute(false)]
    public bool IsClosing { get; private set; }

    /// <summary>
    /// 컴포넌트 tranform
    /// </summary>
    public Transform transform
    {
        get
        {
            // The Transform is looked up once on first access and cached in m_transform for later
            // calls.
            if (m_transform == null)
                m_transform = this.gameObject.GetComponent<Transform>();
            
            return m_transform;
        }        
    }      

    #endregion

    #region [Animation type define]

    /// <summary>
    /// 등장, 퇴장 애니 타입
    /// </summary>
    public enum FormAnimation
    {
        None = 0,
        Scale,
        FadeOut,
        Slide,
        Spin,
    }

    public enum ObjectEventType
    {
        None = 0,
        Scale,
        Position,
    }

    public enum SlideDirection
    {
        None = 0,
        Up,
        Down,
        Left,
        Right,
    }

    #region [Form 등장/퇴장 이벤트]

    /// <summary>
    /// Scale, Slide and Spin build a tween. On show, None and FadeOut raise FormOpened at once; on
    /// close, FadeOut runs the alpha fade and None disposes at once.
    /// </summary>
    public FormAnimation ShowAnimation;
    public FormAnimation CloseAnimation;
    /// <summary>
    /// Sets both the off-screen side used by slides and the spin axis: Up or Down spins around z,
    /// any other value spins around y.
    /// </summary>
    public SlideDirection m_SlideDirection;

    #endregion

    public GameObject gModalBox
    {
        get { return m_gModalBox; }
        set { m_gModalBox = value; }
    }

    public UIPanel Panel
    {
        get{ return m_Panel; }
    }
    #endregion

    #region [private field]

    private GameObject m_gModalBox;
    private Transform m_transform;
    
    #endregion

    #region [protected field]

    /// <summary>
    /// Filled in Awake from this object's UIPanel; it stays null when the object has none, and the
    /// depth helpers need it.
    /// </summary>
    protected UIPanel m_Panel;
    
    #endregion

    #region [list]
    /// <summary>
    /// 자식 폼의 리스트
    /// </summary>
    private List<UIPanel> m_ChildPanel = new List<UIPanel>();
    #endregion

    #region [event]

    /// <summary>폼이 닫히고 있을 때 발생하는 이벤트, 이 때 모든 애니메이션이 멈춘상태이며, 연관된 이벤트 정리 시점으로 적합하다</summary>
    public event MIFormEvent FormClosing;
    /// <summary>폼이 닫힌 상태일 때 발생하는 이벤트, 사용하지 않는 폼 강제개체 유도, 리소스 정리에 적합하다.</summary>
    public event MIFormEvent FormClosed;
    /// <summary>폼이 등장을 완료했을 때 발생하는, 폼 로딩화면이나 스플래쉬 화면 제거 시점으로 적합하다</summary>
    public event MIFormEvent FormOpened;



    #endregion

    public void Awake()
    {
        // Awake runs before OnEnable, so m_Panel is already set when the first show animation
        // starts.
        m_Panel = GetComponent<UIPanel>();
    }

    /// <summary>
    /// Unity Mono Event, 오브젝트가 활성화될 때 발생
    /// </summary>
    public void OnEnable()
    {
        // With enable set to true, this path does not itself set the shared animation flag to
        // true; the finish callback still clears it.
        StartShowAnimation(true);
    }

    /// <summary>
    /// 폼 등장 코드
    /// </summary>
    /// <param name="enable"></param>
    /// <param name="duration"></param>
    /// <param name="delay"></param>
    /// <param name="type"></param>
    protected void StartShowAnimation(bool enable = false, float duration = 0.6f, float delay = 0f, UITweener.Method type = UITweener.Method.BounceIn)
    {
        //정해진 값인 이벤트만 등장되도록 조건을 준다.
        if (ShowAnimation == FormAnimation.Slide)
        {
            // Only slide-in forms play the SFX_3 effect when they appear.
            GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_3, false);
        }

        // These types have no show tween, so the form counts as opened at once and the shared
        // animation flag is cleared.
        if (ShowAnimation == FormAnimation.None || ShowAnimation == FormAnimation.FadeOut)
        {
            if (this.FormOpened != null)
                this.FormOpened(this.name, null);

            GameDataManager.Instance.m_bFormAniState = false;
            return;
        }

        // The default show duration is 0.6 seconds, but a Scale show ignores it and uses the fixed
        // 0.3 seconds set in SetAnimation.
        UITweener ani = SetAnimation(ShowAnimation, false, duration, delay, type);

        if(ani != null)
        {
            // The finish callback is the only place where FormOpened fires for an animated show.
            ani.SetOnFinished(new EventDelegate(delegate()
            {
                if (this.FormOpened != null)
                    this.FormOpened(this.name, null);
                //공의 치유 이펙트가 무한으로 회전, Spin 삭제
                if (gameObject.GetComponent<Spin>() != null)
                {
                    // Spin keeps rotating until its component is removed, so it is destroyed here
                    // and the rotation is reset to identity.
                    Destroy(gameObject.GetComponent<Spin>());
                }
                //초기 회전 값을 초기화한다.
                transform.localRotation = Quaternion.Euler(Vector3.zero);

                GameDataManager.Instance.m_bFormAniState = false;
                // The tween component is destroyed so the next SetAnimation call creates a fresh
                // one instead of reusing old settings.
                Destroy(ani);
            }));
        }

        if (!enable)
        {
            // Callers that pass false mark the form as animating; if no tween was created, the
            // flag is cleared again right away and FormOpened is raised.
            GameDataManager.Instance.m_bFormAniState = true;
            if (ani == null)
            {
                if (this.FormOpened != null)
                    this.FormOpened(this.name, null);

                GameDataManager.Instance.m_bFormAniState = false;
            }
        }
    }

    #region Child Form Method

    /// <summary>
    /// 본부모가 가지고 있는 캐릭터는 본부모가 없어지면 같이 사라진다.
    /// </summary>
    public virtual void SetCharacterShadow(bool state)
    {
        // With state true, the shadow moves under MainCharacter at its origin with unit scale and
        // is shown. With false, it goes back under the form root and is hidden.
        Transform tsChShadow = transform.FindChild("sp_ChShadow");

        if(tsChShadow != null)
        {
            tsChShadow.parent = state ? transform.FindChild("MainCharacter") : transform;
            tsChShadow.localPosition = Vector3.zero;
            tsChShadow.localScale = Vector3.one;

            tsChShadow.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// 폼 종료 애니 발동
    /// </summary>
    public virtual void Close()
    {
        // IsClosing makes repeated Close calls no-ops, so each form closes and disposes at most
        // once.
        if (IsClosing)
            return;

        IsClosing = true;

        // The shared animation flag stays true until DisposeThis clears it at the end of the
        // close.
        GameDataManager.Instance.m_bFormAniState = true;

        // FormClosing fires before any close animation starts.
        if (this.FormClosing != null)
            this.FormClosing(this.name, null);

        if (CloseAnimation == FormAnimation.FadeOut)
        {
            StartCoroutine(FadeMode());
        }
        else if (CloseAnimation != FormAnimation.None)
        {
            // No duration is passed, so the default of 1.0 applies; a slide close then takes 1.0 ×
            // 0.3 = 0.3 seconds, and a Scale close takes its fixed 0.3 seconds.
            UITweener ani = SetAnimation(CloseAnimation, true);

            ani.SetOnFinished(new EventDelegate(delegate()
            {
                DisposeThis();
            }));
        }
        else
            DisposeThis();
    }

    /// <summary>
    /// 폼 종료 시 실행
    /// </summary>
    protected virtual void DisposeThis()
    {
        // Removes the form from MIPopup first, then clears the shared animation flag before
        // destroying anything.
        MIPopup.Instance.DisableForm();
        MIPopup.Instance.Remove(this.gameObject);
        GameDataManager.Instance.m_bFormAniState = false;
        // Unity's Destroy takes effect at the end of the frame, so FormClosed handlers run while
        // this object still exists.
        Destroy(this.gameObject);
        Destroy(this.gModalBox);

        System.GC.Collect();

        if (this.FormClosed != null)
            this.FormClosed(this.name, null);
    }

    protected virtual void CloseButtonClicked(ButtonClickEventArgs arg, object obj)
    {
        // ClickFinish is called only after Close has started, which releases the button's click
        // state.
        Close();
        arg.Button.ClickFinish();
    }

    #endregion

    #region [Functions]

    /// <summary>
    /// Form 사라지는 이벤트를 없앨 때 사용하는 Method
    /// 자식 폼 FormClosedEvent가 호출될 때 OpenForm Method가 호출된다
    /// 계속 FormClose 되기 때문에 무한루프를 돌게 된다
    /// FormClose Event가 AddEvent되는 곳에서 호출한다
    /// </summary>
    public void DeleteClosedEvent()
    {
        FormClosed = null;
    }

    /// <summary>
    /// 형태별 애니 세팅
    /// </summary>
    public UITweener SetAnimation(FormAnimation ani, bool close = false, float duration = 1.0f, float delay = 0f, UITweener.Method type = UITweener.Method.BounceIn)
    {
        switch (ani)
        {
            // Scale reuses or adds a TweenScale and restarts it from 0.9 to 1 over 0.3 seconds,
            // whatever duration was passed.
            case FormAnimation.Scale:
                TweenScale TweenScaleAni = this.gameObject.GetComponent<TweenScale>();

                if (TweenScaleAni == null)
                    TweenScaleAni = this.gameObject.AddComponent<TweenScale>();

                TweenScaleAni.duration = 0.3f;
                TweenScaleAni.from = new Vector3(0.9f, 0.9f, 0.9f);
                TweenScaleAni.to = new Vector3(1, 1, 1);
                TweenScaleAni.ResetToBeginning();
                TweenScaleAni.enabled = true;
                //애니메이션 커브 설정.
                Keyframe[] kf = SetAnimationCurve(2.0f, -2.03276f);
                TweenScaleAni.animationCurve = new AnimationCurve(kf);
                return TweenScaleAni;
            case FormAnimation.Slide:
                // Slide is the only type that uses the duration, delay and method arguments.
                return SetSlideMove(close, duration, delay, type);
            case FormAnimation.Spin:                
                // Vertical slide directions spin around z and all others around y.
                if (m_SlideDirection == SlideDirection.Up || m_SlideDirection == SlideDirection.Down)
                    return SetSpinMove(close, true);
                else
                    return SetSpinMove(close, false);                
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// FormType이 SetActive(false)시킬 경우 타입 세팅
    /// </summary>
    private IEnumerator FadeMode()
    {
        UIPanel uiPanel = this.GetComponent<UIPanel>();
        // Each step lowers the panel alpha by 0.1, so a fully opaque panel fades out in about ten
        // steps before DisposeThis runs.
        while (true)
        {
            //0.1f씩 투명도를 낮춰서 투명하게 만든다.
            uiPanel.alpha -= 0.1f;
            //0 이하가 되면 종료
            if (uiPanel.alpha <= 0)
            {
                DisposeThis();
                break;
            }
            // Waits on the unscaled wait below, so the fade also progresses while the game's time
            // scale is 0.
            yield return StartCoroutine(WaitSecond(0.01f));
        }
    }

    //Time이 Stop일 때
    private IEnumerator WaitSecond(float time)
    {
        // Uses realtimeSinceStartup rather than scaled time, and yields one frame per check until
        // the interval has passed.
        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            if (startTime + time < Time.realtimeSinceStartup)
                break;
            else
                yield return null;
        }
    }

    /// <summary>
    /// 슬라이드 이동
    /// </summary>
    private UITweener SetSlideMove(bool close, float duration, float delay, UITweener.Method type)
    {
        // The form's current position is always the on-screen end of the slide: a show ends there
        // and a close starts there.
        Vector3 nowPos = transform.localPosition;

        TweenPosition TweenPositionAni = this.gameObject.GetComponent<TweenPosition>();

        if (TweenPositionAni == null)
        {
            TweenPositionAni = this.gameObject.AddComponent<TweenPosition>();
        }
        TweenPositionAni.duration = duration;

        if (close)
        {
            // A close runs in 30 percent of the given duration; for example 1.0 becomes 0.3
            // seconds.
            TweenPositionAni.duration = duration * 0.3f;
        }
        TweenPositionAni.delay = delay;

        if (close)
        {
            TweenPositionAni.from = nowPos;
            // A close moves from the current spot to the off-screen point and does not set an
            // easing method.
            TweenPositionAni.to = GetTweenTargetPosition(nowPos);
        }
        else
        {
            // A show starts off-screen and ends at the current position, using the given easing
            // method, BounceIn by default.
            TweenPositionAni.from = GetTweenTargetPosition(nowPos);
            TweenPositionAni.to = nowPos;
            TweenPositionAni.method = type;
        }

        // When a delay is given, the form is moved to the start point at once so it does not sit
        // at its final spot while waiting.
        if (delay != 0f)
        {
            TweenPositionAni.transform.localPosition = TweenPositionAni.from;
        }

        // A show gets a springy curve, with start slope 2.2 and end slope 0.1. A close is
        // restarted from its beginning and enabled right away.
        if (!close)
        {
            //애니메이션 커브 설정.
            Keyframe[] kf = SetAnimationCurve(2.2f, 0.1f);

            TweenPositionAni.animationCurve = new AnimationCurve(kf);
        }
        else
        {
            TweenPositionAni.ResetToBeginning();
            TweenPositionAni.enabled = true;
        }

        return TweenPositionAni;
    }

    /// <summary>
    /// 공전/자전 형식으로 나타나는 이벤트, FormSpin 이벤트에서만 발동
    /// </summary>
    private UITweener SetSpinMove(bool close, bool zSpin, float duration = 0f, float delay = 0)
    {
        // The spin effect combines a TweenScale and a Spin component; any existing ones are reused
        // and reconfigured.
        TweenScale TweenScaleAni = this.gameObject.GetComponent<TweenScale>();

        if (TweenScaleAni == null)
            TweenScaleAni = this.gameObject.AddComponent<TweenScale>();

        // A close shrinks from 1 to 0.1 and a show grows from 0.1 to 1, each over a fixed 0.5
        // seconds.
        if (close)
        {
            TweenScaleAni.from = new Vector3(1f, 1f, 1f);
            TweenScaleAni.to = new Vector3(0.1f, 0.1f, 0.1f);
        }
        else
        {
            TweenScaleAni.from = new Vector3(0.1f, 0.1f, 0.1f);
            TweenScaleAni.to = new Vector3(1f, 1f, 1f);
        }

        TweenScaleAni.duration = 0.5f;

        Spin Spin;

        if (gameObject.GetComponent<Spin>() != null)
            Spin = gameObject.GetComponent<Spin>();
        else
            Spin = gameObject.AddComponent<Spin>();

        // The speeds are 5 rotations per second around z for vertical directions and 4 around y
        // otherwise.
        if (zSpin)
            Spin.rotationsPerSecond = new Vector3(0f, 0f, 5f);
        else
            Spin.rotationsPerSecond = new Vector3(0f, 4f, 0f);
                
        return TweenScaleAni;
    }

    /// <summary>
    /// 등장 UIType 별 UI객체에 탄성을 부여할 수 있는 코드
    /// </summary>
    private Keyframe[] SetAnimationCurve(float key1, float key2)
    {
        // Builds a two-key curve from (0,0) to (1,1). key1 is the start slope and key2 the end
        // slope; a higher key1 makes the motion faster at the start.
        Keyframe[] kf = new Keyframe[2];
        kf[0] = new Keyframe(0, 0);
        kf[0].inTangent = key1;
        kf[0].outTangent = key1;
        kf[0].tangentMode = 0;

        kf[1] = new Keyframe(1, 1);
        kf[1].inTangent = key2;
        kf[1].outTangent = key2;
        kf[1].tangentMode = 0;

        return kf;
    }

    private Vector3 GetTweenTargetPosition(Vector3 oriPos)
    {
        // Off-screen points lie 1.5 screen sizes away. For example, with a 1280-pixel screen
        // height, Up gives y = -1920, so the form rises from below; Left starts at +1.5 widths, so
        // it moves left.
        switch (m_SlideDirection)
        {
            case SlideDirection.Up:
                return new Vector3(oriPos.x, -Screen.height * 1.5f, oriPos.z);
            case SlideDirection.Down:
                return new Vector3(oriPos.x, Screen.height * 1.5f, oriPos.z);
            case SlideDirection.Left:
                return new Vector3(Screen.width * 1.5f, oriPos.y, oriPos.z);
            case SlideDirection.Right:
                return new Vector3(-Screen.width * 1.5f, oriPos.y, oriPos.z);
            default:
                // With no direction set, the target is the zero vector.
                return new Vector3();
        }
    }

    /// <summary>
    /// 화면 진입 시 순차적으로 화면에 나타나도록 하는 이벤트
    /// </summary>
    protected void SetObjectsAnimation(ref List<GameObject> objList, ObjectEventType objEventType, SlideDirection direction = Form_Base.SlideDirection.None, float startDelay = 0.5f, float delay = 0.3f, bool springMode = true, float speed = 1.2f)
    {
        switch (objEventType)
        {
            case ObjectEventType.Position:
                // Each object's current local position is kept as the tween's end point, so the
                // objects must already be laid out before this call.
                for (int i = 0; i < objList.Count; i++)
                {
                    TweenPosition TweenPositionAni;

                    if (objList[i].GetComponent<TweenPosition>() == null)
                    {
                        TweenPositionAni = objList[i].gameObject.AddComponent<TweenPosition>();
                    }
                    else
                    {
                        TweenPositionAni = objList[i].gameObject.GetComponent<TweenPosition>();
                    }

                    Vector3 oriPos = objList[i].transform.localPosition;

                    TweenPositionAni.duration = speed;
                    TweenPositionAni.to = oriPos;

                    if (springMode)
                    {
                        TweenPositionAni.method = UITweener.Method.BounceIn;

                        //애니메이션 커브 설정.
                        Keyframe[] kf = SetAnimationCurve(2.2f, 0.2f);

                        TweenPositionAni.animationCurve = new AnimationCurve(kf);
                    }

                    // Starts are staggered per list index. With the defaults, startDelay 0.5 and
                    // delay 0.3, objects 0, 1 and 2 start at 0.5, 0.8 and 1.1 seconds.
                    TweenPositionAni.delay = (i * delay) + startDelay;

                    // Offsets here are one full screen size, unlike the 1.5 used for whole forms;
                    // a direction of None starts from the zero vector.
                    switch (direction)
                    {
                        case SlideDirection.Up:
                            TweenPositionAni.from = new Vector3(oriPos.x, -Screen.height, oriPos.z);
                            break;
                        case SlideDirection.Down:
                            TweenPositionAni.from = new Vector3(oriPos.x, Screen.height, oriPos.z);
                            break;
                        case SlideDirection.Left:
                            TweenPositionAni.from = new Vector3(Screen.width, oriPos.y, oriPos.z);
                            break;
                        case SlideDirection.Right:
                            TweenPositionAni.from = new Vector3(-Screen.width, oriPos.y, oriPos.z);
                            break;
                        default:
                            TweenPositionAni.from = new Vector3();
                            break;
                    }

                    // Each object is moved to its start point right away, so it stays off-screen
                    // until its delayed tween starts.
                    objList[i].transform.localPosition = TweenPositionAni.from;
                }
                break;            
            case ObjectEventType.Scale:
                for (int i = 0; i < objList.Count; i++)
                {
                    TweenScale TweenScaleAni;

                    if (objList[i].GetComponent<TweenScale>() == null)
                    {
                        TweenScaleAni = objList[i].gameObject.AddComponent<TweenScale>();
                    }
                    else
                    {
                        TweenScaleAni = objList[i].gameObject.GetComponent<TweenScale>();
                    }

                    Vector3 oriScale = objList[i].transform.localScale;

                    TweenScaleAni.duration = 1.0f;
                    TweenScaleAni.to = oriScale;
                    // Objects grow from almost zero in x and y while keeping their z scale, over 1
                    // second each, on the same staggered delays.
                    TweenScaleAni.from = new Vector3(0.001f, 0.001f, oriScale.z);
                    TweenScaleAni.delay = (i * delay) + startDelay;
                    TweenScaleAni.method = UITweener.Method.BounceIn;

                    //애니메이션 커브 설정.
                    Keyframe[] kf = SetAnimationCurve(2.2f, 0.2f);

                    TweenScaleAni.animationCurve = new AnimationCurve(kf);

                    objList[i].transform.localScale = TweenScaleAni.from;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 자식으로 이루어진 UIPanel Depth를 조정
    /// </summary>
    protected void SetSubPanelDepth(GameObject grd, int nPlus = 1)
    {
        // Does nothing unless both the child and this form have a UIPanel.
        if (grd.GetComponent<UIPanel>() != null && m_Panel != null)
        {
            UIPanel childPanel = grd.GetComponent<UIPanel>();
            // The child's sortingOrder and depth are set to this panel's values plus nPlus, 1 by
            // default, so the child draws above the form.
            childPanel.sortingOrder = m_Panel.sortingOrder + nPlus;
            childPanel.depth = m_Panel.depth + nPlus;
            childPanel.renderQueue = UIPanel.RenderQueue.Automatic;            
            // Each adjusted child panel is recorded in m_ChildPanel.
            m_ChildPanel.Add(childPanel);
        }
    }

    /// <summary>
    /// NGUI의 UIPanel Depth를 조정할 경우에 깊이 우선 적용을 위한 함수
    /// NGUI의 Depth 조정을 할 수 없는 SlotMachineDeck의 경우 레이어 조정으로 활용하고 있다.
    /// </summary>
    public void SetAnimationDepth(GameObject obj, int nPlus = 1)
    {
        List<SpriteRenderer> sSpRenderList = new List<SpriteRenderer>();

        //컴포넌트 SpriteRenderer를 가지고 있는 하위 객체를 List에 넣는다.
        FindChildSpRenderer(obj.transform, ref sSpRenderList);

        List<SpriteRenderer> sSpRenderListSort = new List<SpriteRenderer>();

        #region [Z축을 조절하여 깊이 조정]
        // Insertion sort by world z: each renderer goes before the first entry whose z is equal or
        // greater, or at the end. For example, z values 5, 2, 8 give [5], then [2,5], then
        // [2,5,8].
        for (int i = 0; i < sSpRenderList.Count; i++)
        {
            if (sSpRenderListSort.Count == 0)
                sSpRenderListSort.Add(sSpRenderList[i]);
            else
            {
                for (int j = 0; j < sSpRenderListSort.Count; j++)
                {
                    if (sSpRenderListSort[j].transform.position.z >= sSpRenderList[i].transform.position.z)
                    {
                        sSpRenderListSort.Insert(j, sSpRenderList[i]);
                        break;
                    }
                    else
                    {
                        if (j == sSpRenderListSort.Count - 1)
                            sSpRenderListSort.Add(sSpRenderList[i]);
                    }
                }
            }
        }
        #endregion

        // Every collected renderer gets the same sortingOrder, this form's panel sortingOrder plus
        // nPlus; this needs m_Panel to be set.
        for (int i = 0; i < sSpRenderListSort.Count; i++)
        {
            sSpRenderListSort[i].sortingOrder = m_Panel.sortingOrder + nPlus;
        }
    }


    private void FindChildSpRenderer(Transform ts, ref List<SpriteRenderer> list)
    {
        // Walks all descendants depth first but leaves out the starting transform itself.
        for (int i = 0; i < ts.childCount; i++)
        {
            if (ts.GetChild(i).GetComponent<SpriteRenderer>() != null)
            {
                list.Add(ts.GetChild(i).GetComponent<SpriteRenderer>());
            }

            if (ts.GetChild(i).childCount != 0)
            {
                FindChildSpRenderer(ts.GetChild(i), ref list);
            }
        }
    }

    /// <summary>
    /// 버튼 얻어오기
    /// </summary>
    protected MIButton GetButton(string btnName)
    {
        // First tries the name as a direct child path; if that fails, it scans all MIButton
        // components under this form for an exact name match.
        Transform targetTs = transform.FindChild(btnName);

        if (targetTs != null)
        {
            return targetTs.GetComponent<MIButton>();
        }
        else
        {
            // This fallback only runs when the path lookup finds nothing; a found child that has
            // no MIButton returns null without logging.
            MIButton[] statusButton = this.GetComponentsInChildren<MIButton>();

            for (int i = 0; i < statusButton.Length; i++)
            {
                if (statusButton[i].name.Equals(btnName))
                    return statusButton[i];
            }
            // An error is logged and null is returned when neither lookup matches.
            Debug.LogError("Couldn't find any component<MIButton> in child named : " + btnName);
            return null;
        }
    }

    /// <summary>
    /// 게임 오브젝트 얻어오기
    /// </summary>
    protected GameObject GetGameObject(string objName)
    {
        // Uses the direct path lookup only, with no search by name through all descendants.
        Transform targetTs = transform.FindChild(objName);

        if (targetTs != null)
            return targetTs.gameObject;
        else
        {
            Debug.LogError("Couldn't find Component<GameObject> : " + objName);
            return null;
        }
    }
    
    /// <summary>
    /// 써있는 글씨를 얻어오고 바꿀 수 있게 해주는 LabelView 함수
    /// </summary>
    protected UILabel GetLabel(string labelName)
    {
        // Same two-step lookup as GetButton: the child path first, then an exact name match among
        // all UILabel components below.
        Transform targetTs = transform.FindChild(labelName);

        if (targetTs != null)
            return targetTs.GetComponent<UILabel>();
        else
        {
            UILabel[] label = this.GetComponentsInChildren<UILabel>();

            for (int i = 0; i < label.Length; i++)
            {
                if (label[i].name.Equals(labelName))
                    return label[i];
            }
            Debug.LogError("Couldn't find any component<UILabel> in child named : " + labelName);
            return null;
        }
    }

    /// <summary>
    /// 스프라이트를 얻어와서 컨트롤 하는 함수
    /// </summary>
    protected UISprite GetSprite(string sprName)
    {
        // Same two-step lookup for UISprite; the fallback search over all child sprites runs only
        // when the path fails.
        Transform targetTs = transform.FindChild(sprName);

        if (targetTs != null)
            return targetTs.GetComponent<UISprite>();
        else
        {
            //비효율적이지만 하위에 모든 스프라이트를 뒤진다.
            UISprite[] spr = this.GetComponentsInChildren<UISprite>();

            for (int i = 0; i < spr.Length; i++)
            {
                if (spr[i].name.Equals(sprName))
                    return spr[i];
            }
            Debug.LogError("Couldn't find any component<UISprite> in child named : " + sprName);
            return null;
        }
    }

    /// <summary>
    /// 체크 박스를 얻어와서 컨트롤하는 함수
    /// </summary>
    protected UIToggle GetCheckBox(string checkBoxName)
    {
        // Same two-step lookup for UIToggle components.
        Transform targetTs = transform.FindChild(checkBoxName);

        if (targetTs != null)
            return targetTs.GetComponent<UIToggle>();
        else
        {
            UIToggle[] cBox = this.GetComponentsInChildren<UIToggle>();

            for (int i = 0; i < cBox.Length; i++)
            {
                if (cBox[i].name.Equals(checkBoxName))
                    return cBox[i];
            }
            Debug.LogError("Couldn't find Component<MICheckBox> : " + checkBoxName);
            return null;
        }
    }
    #endregion
}
