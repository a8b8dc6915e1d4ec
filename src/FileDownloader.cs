/*
 * Downloads a URL or a cached asset bundle in a coroutine and passes the result to a callback
 * supplied in an object[] argument. Unlike ContentsUpdator, it keeps its game object across scene
 * loads, requests the URL with its original host, returns only level objects from bundles and
 * saves nothing to Storage.
 */
using UnityEngine;
using System.Collections;

public class FileDownloader : MonoBehaviour 
{
	public enum DownloadFileResultTraits
	{
		Ok = 0,
		LoadedFromCache,
		FailedWithNoNetworkConnection = -2,
		FailedWithError = -3,
		FailedWithTimeOut = -4,
	};

	public AppPreference CurrentAppPreference;

	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// args must be [url, Action&lt;object[]&gt;]; the callback receives [Ok, assetBundle, text],
	/// [FailedWithError, error] or [FailedWithNoNetworkConnection] alone.
	/// </summary>
	public void Do(object[] args)
	{
		StartCoroutine("DownloadFile", args);
	}

	/// <summary>
	/// args must be an object[] of [url, int version, Action&lt;object[]&gt;], since the coroutine
	/// casts it to that.
	/// </summary>
	public void DoWithCaching(object args)
	{
		StartCoroutine("DownloadFileWithCaching", args);
	}
	
	IEnumerator DownloadFile(object[] args)
	{
		string downloadURL = (string) args[0];
		System.Action<object[]> afterAction = (System.Action<object[]>) args[1];

		bool wait = true;
		bool hasNetworkConnection = false;

		CheckInternetConnectivity.GetInstance().BeginCheck(
			CurrentAppPreference.CICRESLink,
			() => 
			{
				hasNetworkConnection = true; 
				wait = false;
			}, 
			() => 
			{
				hasNetworkConnection = false;
				wait = false;
			},
			7f
		);

		while(wait)
		{
			yield return new WaitForEndOfFrame();
		}

		if(hasNetworkConnection == false)
		{
			afterAction(new object[]{ DownloadFileResultTraits.FailedWithNoNetworkConnection });
			yield break;
		}

		using(WWW www = new WWW(downloadURL))
		{
			yield return www;
			
			if(www.error == null && www.isDone)
			{
				afterAction(new object[]{ DownloadFileResultTraits.Ok, www.assetBundle, www.text });
			}
			else
			{
				afterAction(new object[]{ DownloadFileResultTraits.FailedWithError, www.error });
			}
		}
		
	}
	
	IEnumerator DownloadFileWithCaching(object[] args)
	{
		string downloadURL = (string) args[0];
		int version = (int) args[1];
		System.Action<object[]> afterAction = (System.Action<object[]>) args[2];
		
		using(WWW www = WWW.LoadFromCacheOrDownload(downloadURL, version))
		{
			yield return www;
			
			if(www.error == null && www.isDone)
			{
				// Only LevelScriptableObject assets are passed on, as [Ok, levels], and the
				// callback runs before the bundle is unloaded.
				Object[] levels = LoadFromAssetBundle<LevelScriptableObject>(www.assetBundle);
				
				afterAction(new object[]{DownloadFileResultTraits.Ok, levels});
				
				// release memory
				www.assetBundle.Unload(false);
			}
			else
			{
				afterAction(new object[]{DownloadFileResultTraits.FailedWithError, www.error});
			}
		}
	}
	
	private Object[] LoadFromAssetBundle<T>(AssetBundle bundle)
	{
		Object[] objects = bundle.LoadAllAssets(typeof(T));
		return objects;
	}
	
}
