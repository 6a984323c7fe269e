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
		// Cleared by whichever instance is destroyed, including a rejected duplicate, which leaves
		// singleton null while the first still exists.
		ms_Singleton = null;
	}
}
