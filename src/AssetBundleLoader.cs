/*
 * Loads asset bundles through WWW coroutines, keeps them in a static name-keyed dictionary and
 * writes downloaded bytes to a Documents folder next to the app's data folder.
 * OpenBundleOrDownloadThanSave tries the dictionary, then the saved file, then the URL, and saves
 * whatever it downloads. LoadScene relies on Unity's versioned cache instead. Both report through
 * callbacks rather than return values, so callers run them as coroutines. Bundles stay open until
 * UnloadBundle or UnloadAll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// Static cache of opened bundles keyed by name; entries live until UnloadBundle or UnloadAll, and
/// two loads of one name at once both end without an error.
/// </summary>
public class AssetBundleLoader
{
	private static Dictionary<string , AssetBundle> m_vLoadedBundles = new Dictionary<string, AssetBundle>();
	
	/// <summary>
	/// The bundle goes to the callback but is not added to the dictionary, so GetBundle will not
	/// find it afterwards.
	/// </summary>
	private static IEnumerator LoadBundle( WWW download,string url, System.Action<AssetBundle> EventBundleDidLoad)
	{
	    download = new WWW (url);	
		yield return download;
		    var assetBundles = download.assetBundle;
			if(assetBundles != null)
			{
				Debug.Log("zaladowalem + " +assetBundles.name);
				SaveAssetBundle(download,"TestBundle");
		        if(EventBundleDidLoad != null)
				{
					EventBundleDidLoad(assetBundles);
				}
		    }
	}
	
	public static AssetBundle GetBundle(string strName)
	{
		// Returns null for names never loaded or already unloaded, and starts no loading itself.
		if(m_vLoadedBundles.ContainsKey(strName))
		{
		    return m_vLoadedBundles[strName];
		}
		return null;
	}
	public static void UnloadBundle(string strName)
	{
		if(m_vLoadedBundles.ContainsKey(strName))
		{
		    // Unload(true) also unloads every asset already loaded from the bundle, so objects
		    // still using those assets lose them.
		    m_vLoadedBundles[strName].Unload(true);
			m_vLoadedBundles.Remove(strName);
		}
	}
	public static void UnloadAll()
	{
		var Enumerator = m_vLoadedBundles.GetEnumerator();
		while(Enumerator.MoveNext())
		{
		   Enumerator.Current.Value.Unload(true);	
		}
		// Clear runs after the loop because removing entries while enumerating would make MoveNext
		// throw.
		m_vLoadedBundles.Clear();
	}
	
	public static IEnumerator OpenBundleOrDownloadThanSave(WWW download,string strName,string url,System.Action<AssetBundle,string> EventBundleDidLoad,System.Action<string> EventBundleFailLoad)	{
		
		// Sources are tried in order: dictionary, then the saved file, then the URL; a cached name
		// gets its callback in the same frame with no I/O.
		if(!m_vLoadedBundles.ContainsKey(strName))
		{
		   	if(IsBundleExist(strName))
			{
				download = new WWW("file:///"+ GetiPhoneDocumentsPath() + "/"+strName+".assetbundle");
				yield return download;
			    var assetBundles = download.assetBundle;
			    // A saved file that exists but yields no bundle falls through to a fresh download,
			    // which overwrites that file.
			    if(assetBundles != null)
			    {
					m_vLoadedBundles[strName] = assetBundles;
					if(EventBundleDidLoad != null)
				    {
					   EventBundleDidLoad(assetBundles,strName);
				    }
			   }
			   else
			   {
					download = new WWW(url);
					yield return download;
			        var assetBundle = download.assetBundle;
			        if(assetBundle != null)
			        {
						UnityEngine.Debug.Log("zaladowalem bundle "+ strName);
						SaveAssetBundle(download,strName);
						m_vLoadedBundles[strName] = assetBundle;
						if(EventBundleDidLoad != null)
					    {
						   EventBundleDidLoad(assetBundle,strName);
						}
			        }
				    else
					{
						if(EventBundleFailLoad != null)
					    {
						   // On failure nothing is saved or cached, and the callback gets the WWW
						   // error text.
						   EventBundleFailLoad(download.error);
						}
					}
			   }
		    }
			else
			{
				download = new WWW(url);
				yield return download;
			    var assetBundle = download.assetBundle;
				if(assetBundle != null)
					{
					Debug.Log("zaladowalem + " + strName);
					SaveAssetBundle(download,strName);
					// Another call for the same name may have added it during the yield, and Add
					// would throw on a duplicate key; the other branches use indexer assignment,
					// which just replaces the entry.
					if(!m_vLoadedBundles.ContainsKey(strName))
					{
						m_vLoadedBundles.Add(strName,assetBundle);
					}
					if(EventBundleDidLoad != null)
				    {
						EventBundleDidLoad(assetBundle,strName);
				    }
					
				    }
				    else
					{
						if(EventBundleFailLoad != null)
					    {
						   EventBundleFailLoad(download.error);
						}
					}		
			}
		}
		else
		{
			if(EventBundleDidLoad != null)
			{
	           EventBundleDidLoad(m_vLoadedBundles[strName],strName);  
			} 
		}
	}
	
	public static void SaveAssetBundle(WWW coWWW,string strName)
	{
		var strPath = GetiPhoneDocumentsPath() + "/"+strName+".assetbundle";
		// FileMode.Create truncates an existing file, so a new download fully replaces the old
		// copy.
		var coFileStream = new FileStream( strPath, FileMode.Create );	
		coFileStream.Write(coWWW.bytes, 0, coWWW.bytes.Length );	
		coFileStream.Close(); 
	    UnityEngine.Debug.Log("Cache saved: " + strPath); 	
	}
	
	public static string GetiPhoneDocumentsPath()     
	{ 
		// Drops the last five characters, then everything from the last slash:
		// "/a/b/Game.app/Data" becomes "/a/b/Game.app", then "/a/b", giving "/a/b/Documents".
		var strPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        strPath = strPath.Substring(0, strPath.LastIndexOf('/'));
	    return strPath + "/Documents";
	} 
	public static bool IsBundleExist(string strName)
	{
		return File.Exists( GetiPhoneDocumentsPath() + "/"+strName+".assetbundle");
	}
	
	public static IEnumerator LoadScene(string strName,WWW coDownload,string strUrl,int nVersion, System.Action<AssetBundle,string> EventBundleSceneDidLoad,System.Action<string> EventBundleSceneFailLoad)
	{
		
		
		if(!m_vLoadedBundles.ContainsKey(strName))
		{
			// Unity caches the bundle under its URL and nVersion, so the same version reuses the
			// stored copy and a higher one downloads again.
			coDownload = WWW.LoadFromCacheOrDownload ( strUrl, nVersion );
		    yield return coDownload;
			
			// Only error is checked, so a null error is treated as success.
			if(coDownload.error != null)
			{
				UnityEngine.Debug.Log("Error Loading Scene " + strUrl + " because " + coDownload.error);
				if(EventBundleSceneFailLoad != null)
				{
				   EventBundleSceneFailLoad(coDownload.error);
				}
			}
			else
			{
				m_vLoadedBundles[strName] = coDownload.assetBundle;
				if(EventBundleSceneDidLoad != null)
				{
				   EventBundleSceneDidLoad(coDownload.assetBundle,strName);
			    }
			}
		}
		else
		{
			if(EventBundleSceneDidLoad != null)
			{
			   EventBundleSceneDidLoad(m_vLoadedBundles[strName],strName);
		    }	
		}
	    
	}
	
	
	
}
