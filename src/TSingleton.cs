using UnityEngine;

/// <summary>
/// Keeps the first instance that wakes up; later ones only log and are not stored.
/// </summary>
public class TSingleton<T> : MonoBehaviour where T : class
{
	private static T ms_Singleton;
	
	public static T singleton
	{
		get
		{
			return ms_Singleton;
		}
	}
	
	public virtual void Awake()
	{
		if (ms_Singleton == null)
		{
			ms_Singleton = this as T;
		}
		else
		{
			print("Istnieje juz singleton typu " + ms_Singleton.GetType().Name);
		}
	}
	
	public virtual void OnDestroy()
	{
		// Cleared only by the stored instance; a rejected duplicate leaves the first in place.
		if (ms_Singleton == this as T)
			ms_Singleton = null;
	}
}
