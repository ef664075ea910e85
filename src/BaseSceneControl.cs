using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PritaDor;

/// <summary>
/// 기본 씬 엔진
/// </summary>
public class BaseSceneControl : MonoBehaviour
{
    /// 로딩 박스
    protected GameObject m_LoadingBox;
    /// 메시지 팝업창
    protected Form_MessageBox m_MessageBox;

    /// <summary>
    /// 프리팹 컨테이너.
    /// </summary>
    protected BasePrefabContainer m_PrefabContainer;

    /// <summary>
    /// 화이트 이펙트.
    /// </summary>
    protected WhiteEffect m_WhiteEffect;

    #region 인스펙터 설정
    /// <summary>
    /// 폼 컨테이너 프리팹. 인스펙터에서 설정함.
    /// </summary>
    public GameObject m_Prefab_FormContainer;

    /// <summary>
    /// 로딩 박스 프리팹. 인스펙터에서 설정함.
    /// </summary>
    public GameObject m_Prefab_LoadingBox;

    /// <summary>
    /// 메시지 박스 프리팹. 인스펙터에서 설정함.
    /// </summary>
    public GameObject m_Prefab_MessageBox;

    /// <summary>
    /// 모달 박스 프리팹. 폼이 오픈할 때 모달을 설정했다면 이 프리팹으로 모달 연출됨.
    /// </summary>
    public GameObject m_Prefab_ModalBox;

    /// <summary>
    /// 화이트 이펙트 프리팹
    /// </summary>
    public GameObject m_Prefab_WhiteEffect;
    #endregion

	// List<Form> 컨테이너 폼
    protected Transform m_tFormContainer;
    protected List<Form_Base> m_CreateFormList = new List<Form_Base>();

    public enum FormName //@ 유닛 자릿수 : 10
    {
        Main,               //  0
        Nickname,           //  1   ::  닉네임 만들기
        Stage,              //  2   ::  전투 화면
        StageItem,
        Unit,               //  4   ::  손수레     선택, 합성, 진화
        UnitListView,
        UnitInfo,           //  6   ::  손수레 정보 (실행 시 강화 X / 합성창으로 꺼짐)
        UnitUpgrade,        //  7   ::  손수레 강화 창
        Shop,               //  8   ::
        Consume,            //  9   ::  소비 아이템 (드랍 / 구매했지만 앱초기화시 확인 작업 / )
        Inventory,          //  10  ::
        Character,          //  11  ::  
        ShopListView,       //  12
        OpenBox,            //  13  ::  
        BoxInfo,            //  14  ::
        SlotUpgrade,        //  15  ::
        Setting,            //  16  ::

        Message,            //  17  ::  메세지
        Friend,             //  18  ::  친구리스트     
        Invite,             //  19  ::
        UserInfo,           //  20  ::  유저 정보
        Infinity,           //  21  ::  강제 연동
        Attendance,         //  22  ::  출석부
        Notice,             //  23  ::  공지사항
        NoticeList,         //  24  ::
        Report,             //  25  ::  제보하기
        TotalRank,          //  26  ::  전체 랭킹
        Clause,             //  27  ::  클로즈 베타 안내
        Quest,
        Pakage,             //  29  ::  
        EventStage,         //  30  ::  이벤트 스테이지 선택
        Book,               //  31  ::  도감
        Evolution,          //  32  ::  진화
        Mix,                //  33  ::  MIX

        Login,
        SignUp,
        SettingChina,
        PasswordChange,
        Coupon,
		PakageChina,        //  39  ::  
        Raid,               //  40 :: 레이드
        RaidResult,         //  41 :: 레이드 월드 랭킹

        Recipe,             //  42 :: 조합법
        SoulShotListView,   //  43 :: LIST VIEW
        SoulItemInfo,       //  44 :: 소울아이템 정보

        WorldMap,           //  45 :: WORLD MAP
        PointShop,          //  46 :: POINT SHOP

        UserProfile,        //  47 :: USER PROFILE

        GiftDisplay,        //  48 :: GIFT DISPLAY
        GiftShop,
        GiftInfo,

        SimpleFriend,       //  51 :: 간단한 친구 목록
    }

    public enum AssetBundelType
    {
        Unit,
        UIForm
    }

	public void Awake()
	{
		// Registers this as the current scene control before anything else, so device callbacks
		// from here on target this scene.
		GameDataManager.Instance.m_cNowOpenSceneControl = this;
		
		// The form container must exist first, because the message box is parented under it.
		CreateFormContainer();
		CreateMessageBox();
        CreateWhiteEffect();
	}

    /// <summary> 메세지 박스 생성 </summary>
    private void CreateMessageBox()
    {
        if (m_Prefab_MessageBox == null)
            return;

        Transform createGo = (Instantiate(m_Prefab_MessageBox) as GameObject).transform;
        createGo.parent = m_tFormContainer;
        createGo.localScale = Vector3.one;
        // The z of -1000 places the message box in front of forms in local depth.
        createGo.localPosition = new Vector3(0, 0, -1000);
        createGo.gameObject.name = m_Prefab_MessageBox.name;

        this.m_MessageBox = createGo.GetComponent<Form_MessageBox>();
        this.m_MessageBox.gameObject.SetActive(false);
    }

    /// <summary> 폼 컨테이너 생성 </summary>
    private void CreateFormContainer()
    {
        if (this.m_Prefab_FormContainer == null)
            return;

        this.m_tFormContainer = (Instantiate(this.m_Prefab_FormContainer) as GameObject).transform;
        this.m_tFormContainer.parent = transform;
        this.m_tFormContainer.localScale = Vector3.one;
        this.m_tFormContainer.localPosition = Vector3.zero;
        this.m_tFormContainer.gameObject.name = this.m_Prefab_FormContainer.name;

        this.m_PrefabContainer = this.m_tFormContainer.GetComponent<BasePrefabContainer>();
    }

    /// <summary> 화이트 이펙트 생성 </summary>
    private void CreateWhiteEffect()
    {
        if (this.m_Prefab_FormContainer == null || this.m_Prefab_WhiteEffect == null)
            return;

        this.m_WhiteEffect = (Instantiate(this.m_Prefab_WhiteEffect) as GameObject).GetComponent<WhiteEffect>();
        Transform createGo = this.m_WhiteEffect.transform;

        createGo.parent = this.transform;
        createGo.localScale = Vector3.one;
        createGo.localPosition = Vector3.zero;
        createGo.gameObject.name = this.m_Prefab_WhiteEffect.name;

        // Repeats the assignment from CreateFormContainer; the guard above keeps m_tFormContainer
        // non-null here.
        this.m_PrefabContainer = this.m_tFormContainer.GetComponent<BasePrefabContainer>();
    }

    #region ------------------- 로딩판넬 -------------------
    /// <summary> Loading 판넬 활성화 함수 </summary>
    public void ActiveLoadingBox(bool state)
    {
        if (m_LoadingBox != null)
        {
            m_LoadingBox.SetActive(state);
        }
        else
        {
            // 로딩 박스 : 생성
            m_LoadingBox = Instantiate(m_Prefab_LoadingBox) as GameObject;
            m_LoadingBox.transform.parent = transform;
            m_LoadingBox.transform.localScale = Vector3.one;
            m_LoadingBox.transform.localPosition = Vector3.zero;
            m_LoadingBox.name = m_Prefab_LoadingBox.name;

            m_LoadingBox.SetActive(state);
        }
    }
    #endregion

    #region ------------------- 패킷 통신 이벤트 -------------------

	public void ActiveWhiteEffect(float startDelay = 0, bool changeform = false) // @ 수정사항 : 화이트 폼 띄우고, 폼 생성 / changeform = 폼 생성 되고 교체 / 안되어있으면 3.25초 기준 : 폼 창 생성되고 1.5초 true
    {
        GameDataManager.Instance.m_cSoundControl.StartEffectAudio(SoundControl.PlayAudioName.SFX_40);
        // m_WhiteEffect is null if either prefab was unset in Awake, and then this call throws.
        m_WhiteEffect.InitEffect(startDelay, changeform);
    }

    /// <summary> 씬 전환 요청 </summary>
    public void ChangeScene(string toChangeSceneName, MIEventHandler<ProgressEventArgs> eventHandler = null)
    {
        StartCoroutine(StartScene(toChangeSceneName, eventHandler));
    }

    IEnumerator StartScene(string sceneName, MIEventHandler<ProgressEventArgs> eventHandler)
    {
        AsyncOperation async = Application.LoadLevelAsync(sceneName);

        // The handler is called every frame while loading, then once more with the final state
        // after the loop.
        while (async.isDone == false)
        {
            if (eventHandler != null)
            {
                eventHandler(new ProgressEventArgs(async.progress, async.isDone), null);
            }

            yield return null;
        }

        if (eventHandler != null)
        {
            eventHandler(new ProgressEventArgs(async.progress, async.isDone), null);
        }
    }

    /// <summary>   폼 보여주기   </summary>
	protected virtual Form_Base OpenForm( FormName formName )
	{
        // 오픈 요청
		Form_Base newForm = MIPopup.ShowForm(formName, m_tFormContainer).GetForm();

        // 폼이 닫칠 때 CreateForms에서 지운다.
		newForm.FormClosing += ( o, e ) =>
		{
			// Removing the form on close keeps m_CreateFormList limited to open forms.
			m_CreateFormList.Remove( newForm );
		};

        m_CreateFormList.Add(newForm);

        return newForm;
	}

    /// <summary> 폼 보여주기 </summary>
    /// <param name="closeExistForm">closeExistForm : true 폼을 생성하면 생성되어 있던 폼창 Close</param>
    /// <param name="setModal">setModal : true 모달을 사용하게 한다</param>
    /// <param name="additionalEventOpenForm">additionalEventOpenForm : 폼창을 띄우면서 함께 실행할 이벤트. OpenForm의 리턴값으로 날라오는 형식이어야 한다.</param>
    public Form_Base OpenForm(FormName form, bool closeExistForm = false, bool setModal = true, MIFormEvent additionalEventOpenForm = null)
    {
        // Form 오픈
        Form_Base newForm = OpenForm(form);

        // 추가 이벤트
        if (additionalEventOpenForm != null)
        {
            newForm.FormOpened += additionalEventOpenForm;
        }

        // SetModal
        if (setModal == true)
        {
            // The modal box is a sibling of the form, and its panel depth and sorting order are
            // one less, so it draws just behind the form.
            Transform newModalBox = (Instantiate(m_Prefab_ModalBox) as GameObject).transform;
            newModalBox.parent = newForm.transform.parent;
            newModalBox.localPosition = new Vector3(0, 0, 10);
            newModalBox.localScale = Vector3.one;
            newModalBox.gameObject.name = m_Prefab_ModalBox.name;

            newForm.gModalBox = newModalBox.gameObject;

            UIPanel newFormPanel = newForm.GetComponent<UIPanel>();
            UIPanel modalPanel = newForm.gModalBox.GetComponent<UIPanel>();

            modalPanel.depth = newFormPanel.depth - 1;
            modalPanel.sortingOrder = newFormPanel.sortingOrder - 1;
        }

        return newForm;
    }

    /// <summary> 카툰 보여주기 : 개별로 따로 만들었다 </summary>
    public CartoonControl OpenCartoon(int num, string opening, MIFormEvent additionalEventOpenForm = null)
    {
        CartoonControl cartoon = MIPopup.ShowForm(m_PrefabContainer.GetCartoonPrefab(num, opening), m_tFormContainer).GetComponent<CartoonControl>();
        if (additionalEventOpenForm != null)
        {
            cartoon.FormOpened += additionalEventOpenForm;
        }
        cartoon.FormClosing += (o, e) =>
        {
            m_CreateFormList.Remove(cartoon);
        };
        m_CreateFormList.Add(cartoon);

        return cartoon;
    }

    public TutorialControl OpenTutorial(int num, MIFormEvent additionalEventOpenForm = null)
    {
        TutorialControl tutorial = MIPopup.ShowForm(m_PrefabContainer.GetTutorialPrefab(num), m_tFormContainer).GetComponent<TutorialControl>();
        if (additionalEventOpenForm != null)
        {
            tutorial.FormOpened += additionalEventOpenForm;
        }
        // The flag stays true until this tutorial's FormClosing runs; it is cleared only there.
        TWGiftManager.TutorialShow = true;
        tutorial.FormClosing += (o, e) =>
        {
            TWGiftManager.TutorialShow = false;
            m_CreateFormList.Remove(tutorial);
        };
        m_CreateFormList.Add(tutorial);

        return tutorial;
    }

	protected string GetFormPrefabName( FormName name )
	{
		return "Form_" + name;
	}

    /// <summary>
    /// 메시지 박스 참조.
    /// </summary>
	public Form_MessageBox MessageBox
    {
		get { return m_MessageBox; }
	}

    public Form_Base GetLastOpenForm()
    {
        // Throws when no form is open, because the index becomes -1.
        return m_CreateFormList[m_CreateFormList.Count - 1];
    }

	public Form_Base GetForm( FormName name )
    {
        // Matches by GameObject name, for example "Form_Shop", so it finds a form only if MIPopup
        // names instances after the prefab.
        return m_CreateFormList.Find(obj => obj.name == GetFormPrefabName(name));
    }

    /// <summary> Form 폼을 가져온다. </summary>
	public GameObject GetFormPrefab( FormName name )
	{
		return m_PrefabContainer.GetPrefab( GetFormPrefabName( name ) );
	}
    #endregion

    /// <summary> 로컬 번들 로딩 처리 </summary>
    public void LoadAssetBundle(AssetBundelType BundleType, MIEventHandler<ResultEventArgs> eventHandler)
    {
        StartCoroutine(LoadAssetBundleCorutine(BundleType, eventHandler));
    }

    IEnumerator LoadAssetBundleCorutine(AssetBundelType BundleType, MIEventHandler<ResultEventArgs> eventHandler)
    {
        // The cache key is the version from ResourceInfoList; a higher version makes Unity reload
        // the file instead of using the cached copy.
        WWW www = WWW.LoadFromCacheOrDownload("file:///" + Application.persistentDataPath + "/Music/" + GetAssetBundleFileName(BundleType) + ".unity3d", GetResourcesVerSion(BundleType));

        yield return www;

        if (www.isDone)
        {
            if (www.error == null)
            {
                switch (BundleType)
                {
                    case AssetBundelType.Unit:
                        GameDataManager.Instance.UnitAssetBundle = www.assetBundle;
                        break;
                    case AssetBundelType.UIForm:
                        GameDataManager.Instance.UIAssetBundle = www.assetBundle;
                        break;
                }

                if (eventHandler != null)
                {
                    eventHandler(new ResultEventArgs(true), null);
                }
            }
            else if (eventHandler != null)
            {
                eventHandler(new ResultEventArgs(false), null);
            }
        }
        else
        {
            Debug.LogError("Not Load Asset Bundle");
        }

        // Disposes the WWW after the bundle reference is stored; the stored AssetBundle is kept.
        www.Dispose();
    }

    string GetAssetBundleFileName(AssetBundelType BundleType)
    {
        switch (BundleType)
        {
            case AssetBundelType.Unit:
                return "unit";

            case AssetBundelType.UIForm:
                return "UIForm";

                default:
                return string.Empty;
        }
    }

    int GetResourcesVerSion(AssetBundelType BundleType)
    {
        string BundleName = GetAssetBundleFileName(BundleType);

        // Find returns null when no entry has that file name, and reading iVersion then throws.
        return GameDataManager.Instance.ResourceInfoList.Find(m => m.sFileName == (BundleName + ".unity3d")).iVersion;
    }
}
