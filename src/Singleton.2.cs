using System;
//일반(typeof(T) is not MonoBehavior) 클래스 한정용.

//정의하는 Singleton 클래스
public abstract class Singleton<T> where T : new(){
    private static T _instance;
	
	public static T Instance {
		get {
			if(_instance == null){
				_instance = Activator.CreateInstance<T>();
			}
			return _instance;
		}
	}
}
