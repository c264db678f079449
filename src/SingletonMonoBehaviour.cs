using UnityEngine;
 
/// <summary>
/// Instance is the one live component of type T: the latest to wake. On first use with none awake,
/// a GameObject is created to hold it.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
 
	public static T Instance
	{
		get
		{
			if (_instance == null)
				new GameObject(typeof(T).Name).AddComponent<T>();
			return _instance;
		}
	}
 
	void Awake()
	{
		_instance = this as T;
	}
}
