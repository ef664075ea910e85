/*
 * Gives each subclass one shared instance. Instance reuses a scene object of that type or creates
 * a persistent one, and Awake registers whichever copy wakes first and runs its Init.
 */
using UnityEngine; 

//정의하는 MonoSingleton 클래스
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
	private static T m_Instance = null;
	//인스턴스.
	public static T Instance {
		get {
			if(m_Instance==null){
				m_Instance = FindObjectOfType(typeof(T)) as T;
				if(m_Instance == null){
					m_Instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>(); 
					DontDestroyOnLoad(m_Instance);
				} else {
					m_Instance.Init();
				}
			}
			return m_Instance; 
		}
	}


	void Awake () {
		if(m_Instance == null){
			m_Instance = this as T;
			m_Instance.Init();
		}
	}

	//초기화
	public virtual void Init() {
	
	}

	//파괴될 때 
	void OnApplicationQuit(){
		m_Instance = null;
	}
}
