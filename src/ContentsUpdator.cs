/*
 * Checks a remote contents manifest against the copy saved locally and downloads the listed asset
 * bundles when newer contents are available. Init validates the candidate list and starts
 * DoUpdate. DoUpdate fetches the manifest with DownloadFile and compares binary and contents
 * versions. It then fetches each target through DownloadFileWithCaching and hands the loaded
 * assets to ObjectHolder. Coroutines are started by name and take a single object[] argument
 * holding a URL, a version and a callback; results come back as an object[] whose first element is
 * a DownloadFileResultTraits value. Outcomes are reported through the public delegates, and a
 * successful run saves the manifest through Storage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using SimpleJSON;
using CodeExtensions;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public sealed class ContentsUpdator : MonoBehaviour
{
	// for test only
	public bool TestAlwaysForceUpdate = false;

	private static readonly string kPlatform = "Android";

	/// <summary>
	/// Success codes are zero or positive and failure codes negative; every callback reads this
	/// value from args[0] of its result array.
	/// </summary>
	public enum DownloadFileResultTraits
	{
		Ok = 0,
		LoadedFromCache,
		FailedWithNoNetworkConnection = -2,
		FailedWithError = -3,
	};

	public delegate void OnUpdateProgressEvent(float fill, string text);

	/// <summary>
	/// Serializable so Storage can save and reload a whole parsed manifest as one object.
	/// </summary>
	[Serializable]
	public class UpdateInfo
	{
		/// <summary>
		/// Returns null only when JSON.Parse returns null; otherwise each field is read from the
		/// JSON key of the same name.
		/// </summary>
		public static UpdateInfo Create(string json)
		{
			JSONNode node = JSON.Parse(json);
			if(node != null)
			{
				return new UpdateInfo
				{
					ID = node["ID"].Value,
					Name = node["Name"].Value,
					ContentsVersion = node["ContentsVersion"].Value,
					CompatibleBinaryVersion = node["CompatibleBinaryVersion"].Value,
					UpdateTargets = ConvertToStringArray(node["UpdateTargets"].AsArray)
				};
			}

			return null;
		}

		/// <summary>
		/// Copies each element's Value in array order, so the output length equals array.Count.
		/// </summary>
		private static string[] ConvertToStringArray(JSONArray array)
		{
			string[] output = new string[array.Count];
			int i = 0;
			
			foreach(JSONNode temp in array)
			{
				output[i++] = temp.Value;
			}

			return output;
		}

		public void Print()
		{
			Array.ForEach(UpdateTargets, (string elem) => 
			{
			});
		}

		public void SaveToLocal()
		{
			Storage.Save(string.Format("CACHE.UPDATEINFO.{0}", Name), this);
		}

		/// <summary>
		/// Name must be set before calling, since it forms the Storage key. On a hit, every field
		/// except Name is copied from the stored object and true is returned; otherwise the fields
		/// are left as they were and false is returned.
		/// </summary>
		public bool LoadFromLocal()
		{
			var obj = Storage.Load(string.Format("CACHE.UPDATEINFO.{0}", Name));
			if(obj != null)
			{
				UpdateInfo info = obj as UpdateInfo;
				ID = info.ID;
				ContentsVersion = info.ContentsVersion;
				CompatibleBinaryVersion = info.CompatibleBinaryVersion;
				UpdateTargets = info.UpdateTargets;

				return true;
			}

			return false;
		}

		public string ID = string.Empty;
		public string Name = string.Empty;
		public string ContentsVersion = string.Empty;
		public string CompatibleBinaryVersion = string.Empty;
		public string[] UpdateTargets;
	}

	public AppPreference CurrentAppPreference;

	public UpdateInfo CurrentUpdateInfo
	{
		get;
		private set;
	}

	public int CurrentProgress
	{
		get;
		private set;
	}

	public int TotalProgress
	{
		get;
		private set;
	}

	/// <summary>
	/// Fraction of targets done, e.g. 2 of 4 gives 0.5; TotalProgress must be nonzero when this is
	/// read, since 0/0 in float gives NaN.
	/// </summary>
	public float ProgressFill
	{
		get
		{
			return (float)CurrentProgress/(float)TotalProgress;
		}
	}

	public System.Action<string> OnUpdateError;
	public System.Action OnUpdateComplete;
	/// <summary>
	/// Optional: UpdateProgress and DoUpdate both skip it when it is null.
	/// </summary>
	public OnUpdateProgressEvent OnUpdateProgress;
	/// <summary>
	/// Invoked without a null check when a newer binary is needed, and Init does not set it, so
	/// callers assign it before Init.
	/// </summary>
	public System.Action OnBinaryUpdateRequired;

	public string[] UpdateCandidates;

	void Start()
	{

	}

	/// <summary>
	/// The callbacks are stored before the argument check, so they are replaced even when
	/// ArgumentException is thrown for a null or empty list. DoUpdate is started by name, so the
	/// coroutine must keep that name.
	/// </summary>
	public void Init(string[] updateCandidates, System.Action onUpdateComplete, System.Action<string> onUpdateError)
	{
		UpdateCandidates = updateCandidates;
		OnUpdateComplete = onUpdateComplete;
		OnUpdateError = onUpdateError;

		if(UpdateCandidates == null || UpdateCandidates.Length < 1)
		{
			throw new System.ArgumentException();
		}

		// DoUpdate sets TotalProgress to 1 before its first progress report, so it never reads
		// ProgressFill while both values are zero.
		CurrentProgress = TotalProgress = 0;

		StartCoroutine("DoUpdate");
	}

	public void ManualLoadCaches(AssetBundleCacheInfo[] caches)
	{
		StartCoroutine("ManualLoadingCache", caches);
	}

	/// <summary>
	/// Loads the given caches one at a time, each finishing before the next starts. Null entries
	/// and failed loads are skipped, and OnUpdateComplete runs once at the end, so it must be set
	/// beforehand.
	/// </summary>
	IEnumerator ManualLoadingCache(AssetBundleCacheInfo[] caches)
	{
		int iter = 0;
		while(iter < caches.Length)
		{
			AssetBundleCacheInfo cache = caches[iter];
			if(cache != null)
			{
				yield return StartCoroutine("DownloadFileWithCaching", new object[]
				{
					cache.Url,
					cache.Version,
					(Action<object[]>) delegate (object[] args)
					{
						DownloadFileResultTraits result = (DownloadFileResultTraits) args[0];
						if(result == DownloadFileResultTraits.Ok)
						{
							int version = (int) args[1];
							Object[] levelsAssets = (Object[]) args[2];
							Object[] prizeCollectionAssets = (Object[]) args[3];
							Object[] jsonDataAssets = (Object[]) args[4];

							// Only non-empty arrays replace what ObjectHolder holds, so a bundle
							// lacking one asset type leaves the earlier assets of that type in
							// place.
							if(levelsAssets != null && levelsAssets.Length > 0)
							{
								ObjectHolder.GetInstance().LevelAssetBundleObjects = levelsAssets;
							}
							if(prizeCollectionAssets != null && prizeCollectionAssets.Length > 0)
							{
								ObjectHolder.GetInstance().PrizeCollectionAssetBundleObjects = prizeCollectionAssets;
							}
							if(jsonDataAssets != null && jsonDataAssets.Length > 0)
							{
								ObjectHolder.GetInstance().JsonDataAssetBundleObjects= jsonDataAssets;
							}

						}
					}
				});
			}

			iter++;
		}

		OnUpdateComplete();
		yield break;
	}
		
	/// <summary>
	/// Reads the Resources text asset named version, removes newlines and splits on dots, dropping
	/// empty parts; returns null when the asset is absent.
	/// </summary>
	private string[] GetBinaryVersion()
	{
		TextAsset text = Resources.Load("version") as TextAsset;
		
		if(text != null)
		{
			return text.text.Replace("\n", string.Empty).Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
		}
		
		return null;
	}
	
	/// <summary>
	/// Compares dot parts left to right and returns ver2 minus ver1 at the first part that differs,
	/// so a positive result means ver2 is higher. A "*" in either array, or running out of parts in
	/// the shorter one, ends the comparison with 0. Example: {"1","2","0"} against {"1","3"}
	/// matches at 1, then returns 3 - 2 = 1.
	/// </summary>
	private int CompareVersions(string[] ver1, string[] ver2)
	{
		// More than three parts in either array throws ArgumentException.
		if(ver1.Length > 3 || ver2.Length > 3)
		{
			throw new System.ArgumentException();
		}
		
		for(int i = 0; i < ver1.Length && i < ver2.Length; i ++)
		{
			if(ver1[i] != "*" && ver2[i] != "*")
			{
				int result = ver2[i].ToInt() - ver1[i].ToInt();		
				if(result != 0)
				{
					return result;
				}
			}
			else
			{
				break;
			}
		}
		
		return 0;
	}
	
	IEnumerator DoUpdate()
	{
		if(TestAlwaysForceUpdate)
		{
			Caching.CleanCache();
		}

		string downloadingText = LocalisedText.GetInstance()["ui_common_misc_downloading"];
		// Only the first candidate is used; its name keys both the saved local manifest and the
		// remote manifest file.
		string targetName = UpdateCandidates[0];
		
		// for local comparison
		UpdateInfo localUpdateInfo = new UpdateInfo {Name = targetName};
		
		// for remote comparison
		UpdateInfo remoteUpdateInfo = null;
		bool isLocalUpdateInfoLoaded = localUpdateInfo.LoadFromLocal(); // initialize localUpdateInfo first
		
		bool needUpdate = false;
		bool needBinaryUpdate = false;

		CurrentProgress = 0;
		TotalProgress = 1;
		UpdateProgress(downloadingText);

		// The manifest URL is server/Android/name.txt plus a randomness query value from 0 to
		// 32767, which makes successive request URLs differ.
		yield return StartCoroutine("DownloadFile", new object[]
		{
			
			string.Format("{0}/{3}/{1}.txt?randomness={2}", 
			              CurrentAppPreference.ContentsServerAddress, 
			              targetName, 
			              Random.Range(0, 32768),
			              kPlatform),
			(Action<object[]>)delegate(object[] args)
			{
				DownloadFileResultTraits result = (DownloadFileResultTraits) args[0];
				if(result == DownloadFileResultTraits.Ok)
				{
					remoteUpdateInfo = UpdateInfo.Create((string) args[2]);
					
					string[] remoteBinaryVersion = remoteUpdateInfo.CompatibleBinaryVersion.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
					
					// The installed binary version is ver1 and the manifest's compatible binary
					// version is ver2. A positive result therefore means the manifest needs a
					// newer binary, e.g. installed 1.2 against remote 1.3 gives 1.
					if(CompareVersions(GetBinaryVersion(), remoteBinaryVersion) > 0)
					{
						needBinaryUpdate = true;
					}
					else
					{
						// Otherwise contents are due when no local manifest was saved or when its
						// ContentsVersion is lower than the remote one.
						if(isLocalUpdateInfoLoaded == false)
						{
							needUpdate = true;
						}
						else if(localUpdateInfo.ContentsVersion.ToInt() < remoteUpdateInfo.ContentsVersion.ToInt())
						{
							needUpdate = true;
						}
					}
				}
				else if(result == DownloadFileResultTraits.FailedWithNoNetworkConnection)
				{
					// On either failure OnUpdateComplete runs here and remoteUpdateInfo stays
					// null, so DoUpdate ends at the check that follows.
					OnUpdateComplete();
				}
				else
				{
					OnUpdateComplete();
				}
			}
		});

		if(remoteUpdateInfo == null)
		{
			yield break;
		}
		
		// From here needUpdate depends only on needBinaryUpdate: it is true whenever no newer
		// binary is required.
		needUpdate = needBinaryUpdate == false;
		
		if(needUpdate || TestAlwaysForceUpdate)
		{
			// ready to update
			UpdateProgress(string.Format("{0} ({1}/{2})", downloadingText, 0, remoteUpdateInfo.UpdateTargets.Length));
			
			bool errored = false;
			for(int i = 0; i < remoteUpdateInfo.UpdateTargets.Length; i ++)
			{
				// errored is set by the previous target's callback, so no further download starts
				// once one has failed. OnUpdateError has already been called by then, and neither
				// SaveToLocal nor OnUpdateComplete runs.
				if(errored) yield break;
				
				// Each target URL is server/Android/ContentsVersion/target, and the integer
				// ContentsVersion is also the cache version, so a new ContentsVersion makes Unity
				// download the bundle rather than reuse the cached one.
				string url = string.Format("{0}/{3}/{1}/{2}", CurrentAppPreference.ContentsServerAddress, remoteUpdateInfo.ContentsVersion, remoteUpdateInfo.UpdateTargets[i], kPlatform);
				yield return StartCoroutine("DownloadFileWithCaching", new object[]
				{
					url,
					remoteUpdateInfo.ContentsVersion.ToInt(),
					(Action<object[]>)delegate (object[] args)
					{
						DownloadFileResultTraits result = (DownloadFileResultTraits) args[0];
						if(result == DownloadFileResultTraits.Ok)
						{
							int version = (int) args[1];
							Object[] levelsAssets = (Object[]) args[2];
							Object[] prizeCollectionAssets = (Object[]) args[3];
							Object[] jsonDataAssets = (Object[]) args[4];
							
							if(levelsAssets != null && levelsAssets.Length > 0)
							{
								ObjectHolder.GetInstance().LevelAssetBundleObjects = levelsAssets;
							}	
							
							if(prizeCollectionAssets != null && prizeCollectionAssets.Length > 0)
							{
								ObjectHolder.GetInstance().PrizeCollectionAssetBundleObjects = prizeCollectionAssets;
							}
							
							if(jsonDataAssets != null && jsonDataAssets.Length > 0)
							{
								ObjectHolder.GetInstance().JsonDataAssetBundleObjects= jsonDataAssets;
							}
						}
						else
						{
							// error occured
							errored = true;
							OnUpdateError((string) args[1]);
						}
					}
				});
				
				// Progress counts finished targets, e.g. after the second of four targets it is
				// 2/4.
				CurrentProgress = i + 1;
				TotalProgress = remoteUpdateInfo.UpdateTargets.Length;
				// update progress
				UpdateProgress(string.Format("{0} ({1}/{2})", downloadingText, i, remoteUpdateInfo.UpdateTargets.Length));
			}
			
			if(errored) yield break;
			
			// all assets updated successfuly
			if(OnUpdateProgress != null)
			{
				OnUpdateProgress(1.0f, string.Format("{1} ({0})", remoteUpdateInfo.ContentsVersion, LocalisedText.GetInstance()["ui_common_misc_updated"]));
			}
			
			if(errored == false)
			{
				// save remote updateInfo for new local updateInfo
				remoteUpdateInfo.SaveToLocal();
			}
			
			OnUpdateComplete();
		}
		else if(needBinaryUpdate)
		{
			OnBinaryUpdateRequired();
		}
		else
		{
			OnUpdateComplete();
		}
	}
	
	/// <summary>
	/// Waits for CheckInternetConnectivity to call one of its two callbacks, polling once per
	/// frame, then downloads the URL with its host swapped for the resolved IP address. The
	/// callback gets [Ok, assetBundle, text], [FailedWithError, error] or
	/// [FailedWithNoNetworkConnection] alone.
	/// </summary>
	IEnumerator DownloadFile(object[] args)
	{
		string downloadURL = (string) args[0];
		Action<object[]> afterAction = (Action<object[]>) args[1];
		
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

		downloadURL = GetActualDownloadUrl(downloadURL);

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
	
	/// <summary>
	/// Fetches through Unity's cache, keyed by URL and version, then loads level, prize and
	/// TextAsset objects from the bundle. An AssetBundleCacheInfo is saved under a Storage key for
	/// each type found. The callback gets [Ok, version, levels, prizes, json] or [FailedWithError,
	/// error].
	/// </summary>
	IEnumerator DownloadFileWithCaching(object[] args)
	{
		string downloadURL = (string) args[0];
		int version = (int) args[1];
		Action<object[]> afterAction = (Action<object[]>) args[2];

		using(WWW www = WWW.LoadFromCacheOrDownload(downloadURL, version))
		{
			yield return www;
			
			if(www.error == null && www.isDone)
			{
				var cacheInfo = AssetBundleCacheInfo.Create(null, downloadURL, string.Empty, version);
				
				Object[] levels = LoadFromAssetBundle<LevelScriptableObject>(www.assetBundle);
				Object[] prizeCollections = LoadFromAssetBundle<PrizesScriptableObject>(www.assetBundle);
				Object[] jsonDatabase = LoadFromAssetBundle<TextAsset>(www.assetBundle);

				if(levels != null && levels.Length > 0)
				{
					Storage.Save("CACHE.Levels", cacheInfo);
				}
				
				if(prizeCollections != null && prizeCollections.Length > 0)
				{
					Storage.Save("CACHE.Prize", cacheInfo);
				}
				
				if(jsonDatabase != null && jsonDatabase.Length > 0)
				{
					Storage.Save("CACHE.JsonDatabase", cacheInfo);
				}
				
				// The callback runs before the bundle is unloaded; Unload(false) keeps the objects
				// already loaded, so the arrays passed on stay usable.
				afterAction(new object[]{DownloadFileResultTraits.Ok, version, levels, prizeCollections, jsonDatabase});
				
				// release memory
				www.assetBundle.Unload(false);
			}
			else
			{
				afterAction(new object[]{DownloadFileResultTraits.FailedWithError, www.error});
			}
		}
	}
	
	/// <summary>
	/// Returns every asset in the bundle whose type is T, as a plain Object array.
	/// </summary>
	private Object[] LoadFromAssetBundle<T>(AssetBundle bundle)
	{
		Object[] objects = bundle.LoadAllAssets(typeof(T));
		return objects;
	}

	private void UpdateProgress(string text)
	{
		if(OnUpdateProgress != null)
		{
			OnUpdateProgress(ProgressFill, text);
		}
	}

	/// <summary>
	/// Replaces the URL's host with the IP address CheckInternetConnectivity resolved, so it must
	/// run after a check. string.Replace swaps every occurrence of the host text, including any in
	/// the path or query.
	/// </summary>
	private string GetActualDownloadUrl(string downloadURL)
	{
		Uri uri = new Uri(downloadURL);
		
		string output = downloadURL.Replace(uri.DnsSafeHost, CheckInternetConnectivity.GetInstance().ResolvedIPAddress);
		
		return output;
	}
}
