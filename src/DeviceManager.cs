using UnityEngine;

/// <summary>
/// 게다가 실제 디바이스 스트립트는 인에이블 상태가 아니다. (게임을 시작하기 전까지는 Activity가 준비 안되어 있음)
/// </summary>
public class DeviceManager : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>   게임 디바이스 정보  </summary>
    public static AndroidDevice Instance
    {
        get
        {
            return AndroidDevice.Instance;
        }
    }

    public static void ClearInstance()
    {
        // Going through Instance creates an AndroidDevice if none exists, just to clear it.
        AndroidDevice.Instance.ClearInstance();
    }
}
