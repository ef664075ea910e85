/*
 * Scene-persistent device bridge whose billing, push, report and gallery methods all have empty
 * bodies, so calls to them do nothing. The package name and version come from string constants.
 */
using UnityEngine;

/// <summary>
/// Device bridge component kept across scene loads. Instance only returns the static field, which
/// Awake sets and ClearInstance and OnDestroy reset to null.
/// </summary>
public class IOSDevice : MonoBehaviour
{
    private static IOSDevice _instance = null;

    private bool bGetSDK_IDSuccess = false;
    
    string[] itemNames;

    public string userID;

    public bool GetSDK_IDSuccess
    {
        get { return bGetSDK_IDSuccess; }
        set { bGetSDK_IDSuccess = value; }
    }

    void Awake()
    {
        // A later Awake overwrites the static field, so Instance points at the most recently woken
        // copy.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static IOSDevice Instance
    {
        get { return _instance; }
    }

    public string GetPackegeName()
    {
        // In the editor, the identifier differs from the device one only in letter case.
        string strBundleIdentifier = "com.mi.runningfarm";

        if (Application.isEditor == true)
        {
            strBundleIdentifier = "com.mi.runningFarm"; 
        }
        return strBundleIdentifier;
    }

    public string GetVersion()
    {
        string strVersion = "2.25";

        if (Application.isEditor == true)
            return strVersion;
        return strVersion;
    }

	public void Billing_Initialize()
	{
		
	}	

    //구매진행.
    public void PurchaseItem(string itemName)
    {
        
    }

    public void OnPurchaseSuccessStep2(string data)
    {
    }

    public void OnPurchaseSuccessTest(string data)
    {
    }    

    public void OnPurchaseFailure(string data)
    { 
    }

    public void On_GCM_UpdateID(string gcmID)
    {        
    }


    public void SetUserID()
    {        
    }

    public void GameStartReport()
    {
    }
    
    public void EndStart()
    {
    }

    public void UMPayReport(string payCode)
    { 
    }

    public void ClearInstance()
    {
        _instance = null;
    }

    /// <summary>
    /// Clears the static field when this object is destroyed, so Instance returns null afterwards.
    /// </summary>
    void OnDestroy()
    {
        ClearInstance();
    }

    //갤러리 오픈 
    public void OnOpenGallery()
    {
    }
}
