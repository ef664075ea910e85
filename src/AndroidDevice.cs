/*
 * Bridges Unity C# code and the Android activity. Outgoing requests go through the static
 * m_Activity via AndroidJavaObject.Call. Results come back as single-string calls to the public
 * On... methods, which parse the payload and raise the matching C# event or write into
 * GameDataManager. The Instance getter finds or creates the one component and runs Init, which
 * captures the activity, so Instance must be touched before any method that uses m_Activity.
 * Outside the editor, purchase requests show the current scene's loading box, and the failure and
 * consume callbacks hide it. In the editor most getters return fixed fallback values instead of
 * calling Java.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PritaDor;

/// <summary>
/// Android와의 통신을 담당하는 컴포넌트.
/// </summary>
public class AndroidDevice : MonoBehaviour
{
    #region --------------------- Event --------------------

    // 초기화 성공 이벤트
    public event eventFunction evInitailizeSuccess;

    // 구매시도 데이터 성공 이벤트 <테스트>
    public event eventFunction evPurchaseSuccessTest;

    // 초기화 실패 이벤트
    public event eventFunction evInitailizeFailure;

    // 구매 성공 이벤트
    public event eventFunctionDictionary evPurchaseSuccess;

    // 구매 실패 이벤트
    public event eventFunction evPurchaseFailure;

    // 소비 성공 이벤트
    public event eventFunctionDictionary evConsumeSuccess;

    // 소비 실패 이벤트
    public event eventFunctionDictionary evConsumeFailure;

    // 구매항목 가져오기 실패 이벤트
    public event eventFunction evCheckHavingItemsFailure;

    // 공용 이벤트
    public event eventFunction evActivityResult;

    // 구매항목 가져오기 성공
    public event eventFunctionList evCheckHavingItems;

    #endregion


    #region --------------------- Variable --------------------

    // 안드로이드 기기 디바이스 인스턴스
    private static AndroidDevice _instance = null;

    // SDK ID 불러오기 성공
    private bool bGetSDK_IDSuccess = false;

    // 인앱 결제 초기화 되었는지 여부
    private bool bInitialized = false;

    // 안드로이드 Current Activity
    private static AndroidJavaObject m_Activity = null;

    #endregion


    #region --------------------- Function & Properties --------------------

    // 유니티 씬 내에서 존재 가능하게
    void Awake()
    {
        // Keeps the GameObject alive across scene loads so that Java callbacks still find it and
        // _instance stays valid; OnDestroy is the only place that clears it.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary> 유니티 안드로이드 프로그램 기본 초기화 함수 </summary>
    private static void Init()
    {
        // Only on a device is m_Activity set; in the editor it stays null, so the methods that
        // call it without an isEditor guard can only run on a device.
        if (!Application.isEditor == true)
        {
            // Attaches the calling thread to the Java VM before any JNI work on it.
            AndroidJNI.AttachCurrentThread();
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // Reads the static currentActivity field of UnityPlayer; every later Call in this
            // class goes to this object.
            m_Activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    /// <summary> 디바이스 정보 인스턴스 </summary>
    public static AndroidDevice Instance
    {
        get
        {
            // Lookup order: cached field, then an existing scene object, then a new GameObject.
            // Init runs on both of the last two paths.
            if (_instance == null)
            {
                // Reuses a component already placed in the scene before creating one.
                _instance = FindObjectOfType(typeof(AndroidDevice)) as AndroidDevice;
                if (_instance == null)
                {
                    // AddComponent runs Awake at once, so the new object is marked
                    // DontDestroyOnLoad as soon as it exists.
                    _instance = new GameObject("AndroidDevice").AddComponent<AndroidDevice>();
                }
                // m_Activity is static and is not cleared by ClearInstance, so after a clear this
                // call fetches the activity again and overwrites it.
                Init();
            }

            return _instance;
        }
    }

    /// <summary> More Info : http://goo.gl/apzpf </summary>
    public AndroidJavaObject Activity
    {
        get { return m_Activity; }
    }

    /// <summary> More Info : http://goo.gl/lpyzB </summary>
    public string GetPackegeName()
    {
        string packagename = "com.mi.TreasureIsland";

        // On a device the Java method's return value replaces the initial string; in the editor a
        // fixed string is returned.
        if (Application.isEditor == false)
        {
            packagename = m_Activity.Call<string>("GetPackegeName");
        }
        else
        {
            packagename = "com.mi.TreasureIsland";
        }

        return packagename;
    }

    /// <summary> 기기 버전 리턴 </summary>
    public string GetVersion()
    {
        string version = "2.25";

        // The initializer is overwritten in both branches; only the device branch asks Java.
        if (Application.isEditor == false)
        {
            version = m_Activity.Call<string>("GetVersion");
        }
        else
        {
            version = "1.12";
        }

        return version;
    }

    /// <summary> SDK 안드로이드 인앱 초기화 </summary>
    public void Billing_Initialize()
    {
        // The flag is set before the Java call, so later calls never reach Java again, even if
        // this first call throws.
        if (bInitialized) return;
        bInitialized = true;

        m_Activity.Call("Billing_Initialize");
    }

    /// <summary> 초기화 성공 : EventTest </summary>
    public void OnInitializeSuccess(string result)
    {

        // Handlers receive the raw result string as both arguments; with no subscriber the
        // callback is dropped.
        if (evInitailizeSuccess != null)
        {
            evInitailizeSuccess(result, result);
        }
    }

    /// <summary> 카카오톡 로그인 성공 </summary>
    public void OnLoginComplete(string code)
    {
        (GameDataManager.Instance.m_cNowOpenSceneControl as LoginSceneControl).Login(code, string.Empty, LoginSceneControl.LoginType.KAKAO);
    }

    /// <summary> 초기화 실패 : EventTest </summary>
    public void OnInitializeFailure(string result)
    {
        if (evInitailizeFailure != null)
        {
            // Same shape as the success path: the raw string is passed twice.
            evInitailizeFailure(result, result);
        }
    }

    /// <summary> 구매항목 가져오기 실패 : EventTest </summary>
    public void OnCheckHavingInAppItemsFailure(string result)
    {
        if (evCheckHavingItemsFailure != null)
        {
            // Raised when Java reports it could not read owned items; the payload is forwarded
            // unparsed.
            evCheckHavingItemsFailure(result, result);
        }
    }

    /// <summary> 구매 요청 </summary>
    public void PurchaseItem(string itemName)
    {
        // In the editor nothing happens at all, and no loading box is shown.
        if (Application.isEditor == false)
        {
            AndroidDebugLog(itemName);

            if (m_Activity != null)
            {
                if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
                {
                    // The loading box stays up until OnPurchaseFailure, OnPurchaseSuccessTest or
                    // one of the consume callbacks hides it; OnPurchaseSuccess does not hide it.
                    GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(true);
                }

                m_Activity.Call("PurchaseItem", itemName);
            }
        }
    }

    /// <summary> 구매 요청 </summary>
    public void PurchaseItem(string itemName, float price)
    {
        if (Application.isEditor == false)
        {
            AndroidDebugLog(itemName);

            if (m_Activity != null)
            {
                if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
                {
                    GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(true);
                }

                // Only itemName is sent to Java.
                m_Activity.Call("PurchaseItem", itemName);
            }
        }
    }
    
    /// <summary>구매 요청 </summary>
    public void ShopItemPurchaseItem(string cashID)
    {
        if (Application.isEditor == false)
        {
            if (m_Activity != null)
            {
                // 로딩중 열리게
                if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
                {
                    GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(true);
                }
                // cashID is mapped to the value sent to Java by
                // SDKControl.ShopItemPurchaseItemInAppType.
                m_Activity.Call("PurchaseItem", GameDataManager.Instance.m_SDKControl.ShopItemPurchaseItemInAppType(cashID));
            }
        }
    }
    
    /// <summary>구매 요청 </summary>
    public void SpecialItemPurchaseItem(string cashID)
    {
        if (Application.isEditor == false)
        {
            object[] obj = new object[] { GameDataManager.Instance.m_SDKControl.PurchaseItemInAppType(cashID) };

            if (m_Activity != null)
            {
                // 로딩중 열리게
                if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
                {
                    GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(true);
                }
                // This variant maps cashID through PurchaseItemInAppType rather than
                // ShopItemPurchaseItemInAppType.
                m_Activity.Call("PurchaseItem", GameDataManager.Instance.m_SDKControl.PurchaseItemInAppType(cashID));
            }
        }
    }

    /// <summary>구매 요청 </summary>
    public void SpecialItemPurchaseItem(string cashID, int price)
    {
        if (Application.isEditor == false)
        {
            object[] obj = new object[] { GameDataManager.Instance.m_SDKControl.PurchaseItemInAppType(cashID), price };

            if (m_Activity != null)
            {
                // 로딩중 열리게
                if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
                {
                    GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(true);
                }
                // Only the mapped item value is sent, the same as the one-argument overload.
                m_Activity.Call("PurchaseItem", GameDataManager.Instance.m_SDKControl.PurchaseItemInAppType(cashID));
            }
        }
    }

    /// <summary> 소비 요청 </summary>
    public void ConsumeItem(string item)
    {
        // No arguments are passed to Java, and there is no editor guard.
        m_Activity.Call("ConsumeItem");
    }

    /// <summary> 소비 요청 : 모두 </summary>
    public void ConsumeItemAll()
    {
        // Asks Java to consume all items; each result should arrive through OnConsumeSuccess or
        // OnConsumeFailure.
        m_Activity.Call("ConsumeItemAll");
    }

    /// <summary> 구매항목 가져오기 </summary>
    public void CheckHavingInAppItems()
    {
        // Results return through OnCheckHavingInAppItems or OnCheckHavingInAppItemsFailure.
        m_Activity.Call("CheckHavingInAppItems");
    }

    /// <summary> 구매항목 가져오기 성공 </summary>
    public void OnCheckHavingInAppItems(string havingItems)
    {
        // The string is parsed only when someone subscribes.
        if (evCheckHavingItems != null)
        {
            List<string> obj = new List<string>();
            // Records are separated by "|" and the text before the first ":" is kept, with empty
            // pieces dropped. For example, "a:1|b:2|" gives ["a:1","b:2"] and then the list
            // ["a","b"].
            string[] data1 = havingItems.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < data1.Length; i++)
            {
                string[] data2 = data1[i].Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
                obj.Add(data2[0]);
            }
            // Subscribers get both the parsed id list and the unparsed string.
            evCheckHavingItems(obj, havingItems);
        }
    }

    /// <summary> 어떤 Activity 요청이 실행되었다. </summary>
    public void OnActivityResult(string data)
    {
        if (evActivityResult != null)
        {
            // Unlike the other events, the second argument is empty rather than a copy of the
            // data.
            evActivityResult(data, string.Empty);
        }
    }

    /// <summary> 성공시도 구매 요청 : TEST : </summary>
    public void OnPurchaseSuccessTest(string data)
    {
        // Any exception from a handler or from hiding the loading box is logged instead of
        // propagating back into the callback.
        try
        {
            if (evPurchaseSuccessTest != null)
            {
                // 로딩 끄기
                if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
                {
                    GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(false);
                }
                evPurchaseSuccessTest(data, data);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary> 성공시도 구매 요청 </summary>
    public void OnPurchaseSuccess(string data)
    {
        try
        {
            // The payload is parsed as JSON into string pairs; if parsing throws, the event is not
            // raised and the exception is only logged.
            JSONObject jsonData = new JSONObject(data);
            Dictionary<string, string> purchaseData = jsonData.ToDictionary();
            if (evPurchaseSuccess != null)
            {
                evPurchaseSuccess(purchaseData, data);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary> 실패시도 구매 요청 </summary>
    public void OnPurchaseFailure(string data)
    {
        // The loading box is hidden first, whether or not anyone subscribes.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(false);
        }

        if (evPurchaseFailure != null)
        {
            evPurchaseFailure(data, data);
        }
    }

    /// <summary> 성공시도 소비 요청 </summary>
    public void OnConsumeSuccess(string data)
    {
        try
        {
            // The consume payload is parsed the same way as a purchase payload.
            JSONObject jsonData = new JSONObject(data);
            Dictionary<string, string> purchaseData = jsonData.ToDictionary();
            if (evConsumeSuccess != null)
            {
                evConsumeSuccess(purchaseData, data);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // This sits after the try/catch so the loading box is hidden even when parsing or a
        // handler throws.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(false);
        }
    }

    /// <summary> 실패시도 소비 요청 </summary>
    public void OnConsumeFailure(string data)
    {
        try
        {
            JSONObject jsonData = new JSONObject(data);
            Dictionary<string, string> purchaseData = jsonData.ToDictionary();
            if (evConsumeFailure != null)
            {
                evConsumeFailure(purchaseData, data);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // Hidden after the try/catch for the same reason as in OnConsumeSuccess.
        if (GameDataManager.Instance.m_cNowOpenSceneControl != null)
        {
            GameDataManager.Instance.m_cNowOpenSceneControl.ActiveLoadingBox(false);
        }
    }

    /// <summary> 유니티 갤러리를 열실 경우 </summary>
    public void OnOpenGallery()
    {
        if (m_Activity != null)
        {
            // Skipped silently when no activity is captured, including in the editor.
            m_Activity.Call("OpenGallery");
        }
    }

    /// <summary> Clear instance when scene close </summary>
    public void ClearInstance()
    {
        // Only the cached instance is reset. The next Instance access searches the scene or
        // creates a new object and runs Init again.
        _instance = null;
    }

    void OnDestroy()
    {
        // Clears the static reference so Instance does not return a destroyed component.
        this.ClearInstance();
    }

    /// <summary> SDK ID GET </summary>
    public bool GetSDK_IDSuccess
    {
        get { return this.bGetSDK_IDSuccess; }
        set { this.bGetSDK_IDSuccess = value; }
    }
    /// <summary> 구글 GCM </summary>
    public void On_GCM_UpdateID(string gcmID)
    {
        AndroidDebugLog(gcmID);
        // The id from Java is logged, then stored on GameDataManager.
        GameDataManager.Instance.m_sGCMID = gcmID;
    }
    /// <summary> GCM Init </summary>
    public void InitializeGCM()
    {
        // No editor guard; the id comes back later through On_GCM_UpdateID.
        m_Activity.Call("InitGCM");
    }

    private void AndroidDebugLog(string DebugMessage)
    {
        // Every message gets the same prefix so device logs can be filtered.
        Debug.Log("AndroidDebug ::" + DebugMessage);
    }


    //@ Android 구글 분석툴 Send Function

    /// <summary> GoogleEventTest </summary>
    public void SetUserID()
    {
        if (Application.isEditor == false)
        {
            // Sends the current user's sUserID, so UserInfo must be filled before this is called.
            m_Activity.Call("SetUserID", GameDataManager.Instance.UserInfo.sUserID);
        }
    }

    /// <summary> GoogleEventTest </summary>
    public void GameStartReport()
    {
        if (Application.isEditor == false)
        {
            m_Activity.Call("StartGame");
        }
    }

    /// <summary> GoogleEventTest </summary>
    public void EndStart()
    {
        if (Application.isEditor == false)
        {
            m_Activity.Call("EndGame");
        }
    }

    public void UMPayReport(string payCode)
    {
        if (Application.isEditor == false)
        {
            // The pay code is translated by SDKControl.UMPayReport before it is forwarded.
            string itemCode = GameDataManager.Instance.m_SDKControl.UMPayReport(payCode);
            m_Activity.Call("UMPayReport", itemCode);
        }
    }

    #region ------------- 디바이스 껍데기 -------------
    public void Login()
    {
        // No editor guard.
        m_Activity.Call("Login");
    }

    public void Logout()
    {
        m_Activity.Call("Logout");
    }

    public void MoreGame()
    {
        if (Application.isEditor == false)
        {
            // Outside the editor only; in the editor this does nothing.
            m_Activity.Call("MoreGame");
        }
    }

    public void ExitGame()
    {
        if (Application.isEditor == false)
        {
            m_Activity.Call("ExitGame");
        }
    }

    public string GetPhoneNumber()
    {
        string number = "01023456789";

        if (Application.isEditor == false)
        {
            // On a device the value from Java is logged as well as returned; in the editor a fixed
            // string is returned.
            number = m_Activity.Call<string>("PhoneNumber");
            AndroidDebugLog(number);
        }
        else
        {
            number = "0123456789";
        }

        return number;
    }

    public string GetContectData()
    {
        string contactData = "no data";
        if (Application.isEditor == false)
        {
            // In the editor, and as the initial value, the result is the literal "no data".
            contactData = m_Activity.Call<string>("GetContactData");
        }
        else
        {
            contactData = "no data";
        }
        return contactData;
    }

    public string GetIEMI()
    {
        if (Application.isEditor == false)
        {
            // The identifier is fetched only when SDKControl.GetIMEIAndMacAddress allows it;
            // otherwise, and in the editor, the result is an empty string.
            if (GameDataManager.Instance.m_SDKControl.GetIMEIAndMacAddress() == true)
            {
                return m_Activity.Call<string>("GetIMEI");
            }
        }

        return string.Empty;
    }

    public string GetMacAddress()
    {
        if (Application.isEditor == false)
        {
            // Uses the same SDKControl gate as GetIEMI.
            if (GameDataManager.Instance.m_SDKControl.GetIMEIAndMacAddress() == true)
            {
                return m_Activity.Call<string>("GetMacAddress");
            }
        }

        return string.Empty;
    }

    /// <summary>  Get Sound State </summary> 1번 : 커스텀이 꺼짐, -1번 : 에뮬레이터나 PC 사운드 꺼짐
    public int GetSoundState()
    {
        if (Application.isEditor == false)
        {
            // On a device the Java int is passed through unchanged; the editor always gets -1.
            return m_Activity.Call<int>("GetSoundState");
        }
        return -1;
    }
    public void OnCustomExitGame()
    {        
        // Called from the Java side; the exit handling is delegated to SDKControl.CustomExitGame.
        GameDataManager.Instance.m_SDKControl.CustomExitGame();
    }

    /// <summary> TRUE = 현재 더보기 창 닫혔음, FALSE = 현재 더보기창 열려있음 (활성화) </summary>
    public int GetMoreGameState()
    {
        if (Application.isEditor == false)
        {
            // Returns an int despite the true/false wording above; the editor always gets 0.
            return m_Activity.Call<int>("GetMoreGameState");
        }
        return 0;
    }
    #endregion

    #region ----------- UMENG ANALYTICS -----------
    public void UMEventReport(string eventId)
    {
        if (Application.isEditor == false)
        {
            // The event id is forwarded unchanged, outside the editor only.
            m_Activity.Call("UMEventReport", eventId);
        }
    }

    #endregion
    #endregion
}
