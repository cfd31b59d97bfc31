/*
 * Runs asset bundle downloads as a singleton: names wait in a queue, at most five UnityWebRequests
 * run at a time, and failed requests are retried. DownloadAndLoadAssetBundle is the entry point.
 * AddDownloadFromQueue starts a request and asks for each dependency listed in the uncrypted
 * manifest, passing on the same load flag. Update polls active requests every frame, removes
 * finished ones, retries or reports failures, starts the next queued name and ticks registered
 * load operations. A bundle flagged for loading goes to DecryptAndLoadBundles_IE, which decrypts
 * one bundle at a time on a BackgroundWorker and registers the result with AssetBundleManager;
 * other finished bundles are unloaded and remain only in the cache. Most state is static and
 * shared by all callers until reset clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// Main class that will handle downloading of asset bundles

    public class AssetBundleDownloader : SimpleSingleton<AssetBundleDownloader>
    {

        /// <summary>
        /// The body is empty, so calls to Log have no effect.
        /// </summary>
        public static void Log(string message)
        {
        }

        /// <summary>
        /// Plain bundle names in first-in, first-out order, waiting for a free download slot.
        /// </summary>
        public static List<string> downloadQueue = new List<string>();
        /// <summary>
        /// Holds the name reported by each finished AssetBundle. DownloadAndLoadAssetBundle looks
        /// names up here by URL name, but only when the bundle is not meant to be loaded.
        /// </summary>
        public static List<string> downloadedBundles = new List<string>();
        /// <summary>
        /// Keyed by plain bundle name. The batch downloader waits for Count to reach 0.
        /// </summary>
        public static Dictionary<string, UnityEngine.Networking.UnityWebRequest> downloadingWWWs = new Dictionary<string, UnityEngine.Networking.UnityWebRequest>();
        /// <summary>
        /// Maps a plain bundle name to the plain names of its dependencies. The entry is replaced
        /// each time the bundle's download is started.
        /// </summary>
        public static Dictionary<string, string[]> Dependencies = new Dictionary<string, string[]>();
        private static Dictionary<string, string> Errors = new Dictionary<string, string>();
        private static List<AssetBundleLoadOperation> InProgressOperations = new List<AssetBundleLoadOperation>();
		/// <summary>
		/// Keyed by URL name. An entry stays until that bundle downloads successfully, so the load
		/// intent survives retries.
		/// </summary>
		private static Dictionary<string, bool> BundlesToLoad = new Dictionary<string, bool>(); // bundlename and boolean should load?
        private static int MaxSimultaneousDL = 5;
        /// <summary>
        /// Work lists refilled on every Update, because downloadingWWWs cannot be changed while it
        /// is being enumerated.
        /// </summary>
        private List<string> keysToRemove = new List<string>();
        private List<string> keysToRetry = new List<string>();
        /// <summary>
        /// Counts per key; they are cleared only by reset.
        /// </summary>
        private Dictionary<string, int> retryCounts = new Dictionary<string, int>();
        private Dictionary<string, int> decryptRetryCounts = new Dictionary<string, int>();
        private const int MaxDLRetry = 5;
        private const int MaxDecryptRetry = 3;

        /// <summary>
        /// Holds the bundle being decrypted. While it is non-null, IsInProcess stays true.
        /// </summary>
        private AssetBundle CurrCryptedBundle = null;
        private byte[] CurrDecryptedData = null;
        private List<AssetBundle> BundleToDecrypt = new List<AssetBundle>();
        private string CurrDecryptingBundleName = string.Empty;
        private AssetBundleCreateRequest bundleCreateRequest = null;
        private bool IsDecrypting = false;
        
        /// <summary>
        /// A single worker, so only one decryption runs at a time. RunWorkerAsync throws if the
        /// worker is still busy, which is why the coroutine waits on IsBusy before starting the
        /// next bundle.
        /// </summary>
        private System.ComponentModel.BackgroundWorker DecryptWorkerThread = new System.ComponentModel.BackgroundWorker();

		/// <summary>
		/// True while anything is queued, downloading, waiting for decryption or being decrypted.
		/// </summary>
		public bool IsInProcess
		{
			get
			{
				return downloadingWWWs.Count > 0 || downloadQueue.Count > 0 || BundleToDecrypt.Count > 0 || CurrCryptedBundle != null;
			}
		}

        /// <summary>
        /// The worker handlers are attached once here, before any decryption can start.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            DecryptWorkerThread.DoWork += new System.ComponentModel.DoWorkEventHandler(DecryptThread_Work);
            DecryptWorkerThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(DecryptThread_Complete);
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Reset();
        }

        /// <summary>
        /// Only acts when an instance exists, so calling it at shutdown does not create one.
        /// </summary>
        public static void Reset()
        {
            if (SimpleSingleton<AssetBundleDownloader>.HasInstance())
            {
                SimpleSingleton<AssetBundleDownloader>.GetInstance.reset();
            }
        }

        /// <summary>
        /// Aborts and disposes active requests and clears all shared state. Pending bundles are
        /// unloaded with true, which also destroys objects loaded from them.
        /// </summary>
        private void reset()
        {
            this.StopAllCoroutines();
            // The decrypt coroutine was stopped with the others, so the next bundle starts a new one.
            IsDecrypting = false;
            {
                foreach (KeyValuePair<string, UnityEngine.Networking.UnityWebRequest> request in downloadingWWWs)
                {
                    request.Value.Abort();
                    request.Value.Dispose();
                }
                downloadingWWWs.Clear();
            }
            downloadQueue.Clear();
            downloadedBundles.Clear();
            Dependencies.Clear();
            Errors.Clear();
            InProgressOperations.Clear();
			BundlesToLoad.Clear();
            keysToRemove.Clear();
            keysToRetry.Clear();
            retryCounts.Clear();
            decryptRetryCounts.Clear();
            if(bundleCreateRequest != null)
            {
                AssetBundle tmpBundle = bundleCreateRequest.assetBundle;
                if(tmpBundle != null)
                {
                    tmpBundle.Unload(true);
                }
                bundleCreateRequest = null;
            }
            for (int i = 0; i < BundleToDecrypt.Count; ++i)
            {
                if(BundleToDecrypt[i] != null)
                {
                    BundleToDecrypt[i].Unload(true);
                }
            }
            BundleToDecrypt.Clear();
            if(CurrCryptedBundle != null)
            {
                CurrCryptedBundle.Unload(true);
            }
        }

        /// <summary>
        /// Only '+' is escaped, because URL names use it in place of '/' and it would otherwise be
        /// read as a space.
        /// </summary>
        public static string customURLEncode(string url)
        {
            return url.Replace("+", "%2B");
        }

        // Get the URL of the bundle from the URL "Name"
        public static string GetBundleFullURLFromURLName(string assetBundleURLName)
        {
			string url = AssetBundleSettings.GetAssetBundleURL() + assetBundleURLName;
            return customURLEncode(url);
        }

        // Get the URL "Name" from the Bundle Name
        public static string GetURLBundleName(string assetBundleName)
        {
            assetBundleName = assetBundleName.Replace("/", "+");
            if (assetBundleName.EndsWith(".u3dcrypt") == false)
            {
                assetBundleName = assetBundleName + ".u3dcrypt";
            }
            return assetBundleName;
        }
        /// <summary>
        /// Same mapping, but with the ".u3d" suffix that the uncrypted manifest uses.
        /// </summary>
        static private string GetUncryptedURLName(string assetBundleName)
        {
			assetBundleName = assetBundleName.Replace("/", "+");
						if (assetBundleName.EndsWith(".u3d") == false)
						{
								assetBundleName = assetBundleName + ".u3d";
						}
						return assetBundleName;
        }

        // Get the bundle name from the URL "Name"
        public static string GetBundleNameFromURLName(string assetBundleURLName)
        {
			string bundleName = assetBundleURLName.Replace("+", "/");
			bundleName = bundleName.Replace(".u3dcrypt", string.Empty);
			bundleName = bundleName.Replace(".u3d", string.Empty);
            return bundleName;
        }
        /// <summary>
        /// Starts at most one request per call, and only when fewer than five are running. Update
        /// calls it every frame, so the queue drains at up to one name per frame.
        /// </summary>
        private void AddDownloadFromQueue()
        {
            if (downloadQueue.Count > 0
            && downloadingWWWs.Count < MaxSimultaneousDL)
            {
                string assetBundleName = downloadQueue[0];
                downloadQueue.RemoveAt(0);
                string assetBundleURLName = GetURLBundleName(assetBundleName);
                string assetBundleURL = GetBundleFullURLFromURLName(assetBundleURLName);
                // Queue entries are plain bundle names. Keys in downloadingWWWs and Dependencies
                // use that same plain name.
                Hash128 hash = AssetBundleManager.Manifest.GetAssetBundleHash(assetBundleURLName);

                if (hash.isValid == false)
                {
                    // The name is not in the manifest. OnError disables this component and shows a
                    // dialog whose button resets the game.
                    OnError(assetBundleName, string.Empty, "invalid bundle name", Localization.Get("ERROR_MSG_ASSET_BUNDLE_NOT_EXIST_ERROR"));
                    return;
                }
                // Passing the manifest hash lets Unity serve the bundle from its cache when that
                // version is stored. A CRC of 0 skips the CRC check.
                UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(assetBundleURL, hash, 0);
				www.Send();
                downloadingWWWs.Add(assetBundleName, www);
				// One gauge dialog is opened for each started request, and Update closes it when
				// that request finishes or fails.
				DialogManager.OpenDialog_DownloadGauge();

				bool needLoad = false;
				// Looked up by URL name. The flag is passed to every dependency, so the
				// dependencies of a bundle that will be loaded are loaded too.
				BundlesToLoad.TryGetValue(assetBundleURLName, out needLoad);

                {
					string uncryptedURLName = GetUncryptedURLName(assetBundleName);
					string[] dependencies = null;
					bool hasDependency = Dependencies.TryGetValue(assetBundleName, out dependencies);
					// Dependencies come from the uncrypted manifest under the ".u3d" name and are
					// converted to plain names in place. Each one goes through
					// DownloadAndLoadAssetBundle, which can queue it and start it right away. The
					// earlier TryGetValue only decides between Add and assignment.
					dependencies = AssetBundleManager.ManifestUncrypted.GetAllDependencies(uncryptedURLName);
                    if (dependencies.Length > 0)
                    {
                        for (int j = 0; j < dependencies.Length; ++j)
                        {
                            dependencies[j] = GetBundleNameFromURLName(dependencies[j]);
                            DownloadAndLoadAssetBundle(dependencies[j], needLoad);
						}
					}
					
					if (!hasDependency)
						Dependencies.Add(assetBundleName, dependencies);
					else
						Dependencies[assetBundleName] = dependencies;
				}
            }
        }

        /// <summary>
        /// Returns false only when the manifest is not ready or the name is not in it. Otherwise it
        /// returns true: the bundle is already loaded, already being handled, or newly queued.
        /// needLoad is recorded before the checks for work already in progress, so a bundle that is
        /// mid-download still gets loaded when it finishes.
        /// </summary>
        public bool DownloadAndLoadAssetBundle(string assetBundleName, bool needLoad)
        {
            string error = string.Empty;
            if (AssetBundleManager.IsAssetBundleLoaded(assetBundleName, out error, false) == true)
            {
                return true;
            }
            
            if (AssetBundleManager.IsReady == false)
            {
                return false;
            }

            string assetBundleURLName = GetURLBundleName(assetBundleName);
            Hash128 assetBundleHashToCheck = AssetBundleManager.Manifest.GetAssetBundleHash(assetBundleURLName);

            if (assetBundleHashToCheck.isValid == false)
            {
                return false;
            }

			// With needLoad set, the downloadedBundles check is skipped. A bundle that was earlier
			// only cached is then fetched again, normally from the cache, so that it can be
			// loaded.
			if (needLoad)
			{
				if (!BundlesToLoad.ContainsKey(assetBundleURLName))
				{
					BundlesToLoad.Add(assetBundleURLName, needLoad);
				}
				else
				{
					BundlesToLoad[assetBundleURLName] = needLoad;
				}
			}
			//If Bundle is already downloaded
			else if (downloadedBundles.Contains (assetBundleURLName)) 
			{
				return true;
			}
			
            if(!string.IsNullOrEmpty(CurrDecryptingBundleName) && CurrDecryptingBundleName == assetBundleName)
            {
                return true;
            }
			
            if(BundleToDecrypt.Exists(x => { return x != null && x.name == assetBundleURLName; }))
            {
                return true;
            }

            if (downloadingWWWs.ContainsKey(assetBundleName))
            {
                return true;
		}

            if (downloadQueue.Contains(assetBundleName))
            {
                return true;
			}

            //Actual DL
            downloadQueue.Add(assetBundleName);
            AddDownloadFromQueue();
            return true;
        }

        /// <summary>
        /// The gauge shows the progress of the first request in the loop that has not failed.
        /// Processing of successful completions stops at the first one in each frame, because of
        /// the break below; others are handled on later frames.
        /// </summary>
        private void Update()
        {
			keysToRemove.Clear();
			keysToRetry.Clear();

			bool firstProgress = false;
            foreach(KeyValuePair<string, UnityEngine.Networking.UnityWebRequest> pair in downloadingWWWs)
            {
				string assetBundleName = pair.Key;
				UnityEngine.Networking.UnityWebRequest www = pair.Value;

				bool isError = false;
                if(www.isError || www.error != null)
                {
                    DialogManager.CloseDialog_DownloadGauge();

                    keysToRemove.Add(assetBundleName);

                    isError = true;
                }
                else
                {
					if (!firstProgress)
					{
						firstProgress = true;
						DialogManager.GetInstance.DownloadGaugeController.SetValue(www.downloadProgress);
					}

                    //If ended
                    if (www.isDone)
                    {
						DialogManager.CloseDialog_DownloadGauge();

						keysToRemove.Add(assetBundleName);

						AssetBundle assetBundle = ((UnityEngine.Networking.DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
						// A finished request without a bundle goes down the same retry path as a
						// network error.
						if (assetBundle == null)
						{
							isError = true;
						}
						else if (assetBundle != null)
					{
						downloadedBundles.Add(assetBundle.name);

						bool needLoad = false;
						BundlesToLoad.TryGetValue(assetBundle.name, out needLoad);
                        if (needLoad)
						{
							BundlesToLoad.Remove (assetBundle.name);
							
							BundleToDecrypt.Add(assetBundle);

                            if (IsDecrypting == false)
                            {
                                StartCoroutine(DecryptAndLoadBundles_IE());
                            }
						}
						else
						{
							assetBundle.Unload(true);
						}
                        break;
                    }
                }
                }

                if (isError == true)
                {
                    // Trace: the first failure has no count yet and is retried, leaving a count of
                    // 1. The fifth retry leaves a count of 5, and the next failure calls OnError.
                    // That makes at most six attempts in total.
                    int retryCount = 0;
                    bool hasRetryCount = retryCounts.TryGetValue(assetBundleName, out retryCount);
                    if (hasRetryCount && retryCount >= MaxDLRetry)
                    {
                        OnError(assetBundleName, www.url, www.error);
                        continue;
                    }

                    keysToRetry.Add(assetBundleName);
                }
			}

            for(int i = 0; i < keysToRemove.Count; ++i)
            {
                string keyToRemove = keysToRemove[i];
                if(downloadingWWWs.ContainsKey(keyToRemove))
                {
					UnityEngine.Networking.UnityWebRequest wwwToRemove = downloadingWWWs[keyToRemove];
                    if (wwwToRemove != null)
                    {
                        wwwToRemove.Dispose();
                    }
                    downloadingWWWs.Remove(keyToRemove);
                }
            }
            for(int i = 0; i < keysToRetry.Count; ++i)
            {
                string keyToRetry = keysToRetry[i];
                if (retryCounts.ContainsKey(keyToRetry))
                {
                    retryCounts[keyToRetry] = retryCounts[keyToRetry] + 1;
                }
                else
                {
                    retryCounts.Add(keyToRetry, 1);
                }
                // Retried with needLoad false. Any earlier load flag is still in BundlesToLoad and
                // is read again when the new request starts.
                keyToRetry = GetBundleNameFromURLName(keyToRetry);
                DownloadAndLoadAssetBundle(keyToRetry, false);
            }

            if (downloadQueue.Count > 0)
            {
                AddDownloadFromQueue();
            }

            // An index loop is used so that finished operations can be removed while the list is
            // walked. An operation is dropped once its Update returns false.
            for(int i = 0; i < InProgressOperations.Count; )
            {
                if(!InProgressOperations[i].Update())
                {
                    InProgressOperations.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        public bool HasErrorForBundle(string bundleName, out string error)
        {
            return Errors.TryGetValue(bundleName, out error);
        }


        void OnError(string bundleName, string url, string error)
        {
            string userError = Localization.Get("ERROR_MSG_ASSET_BUNDLE_DL_ERROR");
            OnError(bundleName, url, error, userError);
        }
        /// <summary>
        /// Only the first message per bundle is stored. The manifests are cleared and this
        /// component is disabled, so Update stops polling; the dialog's button resets the game.
        /// </summary>
        void OnError(string bundleName, string url, string error, string userError)
        {
			string msg = String.Format ("Failed downloading bundle {0} from {1}: {2}", bundleName, url, error);

			Debug.LogError("ASSET BUNDLE error : " + msg);
            if (!Errors.ContainsKey(bundleName))
            {
                Errors.Add(bundleName, msg);
            }
            AssetBundleManager.ClearManifests();
            this.enabled = false;
            DialogManager.OpenDialog_OK(userError, ResetSceneController.ResetGame, true);
        }

        /////////////////////
        ///// DECRYPT
        ////////////////////
        private void DecryptThread_Work(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            byte[] encryptedData = (byte[])e.Argument;
            byte[] decryptedData = null;
            decryptedData = AesEncryptor.Decrypt(encryptedData);
            e.Result = decryptedData;
        }

        /// <summary>
        /// Passes the worker's result to the coroutine. The coroutine sets CurrDecryptedData to
        /// null before it starts the worker, so null afterwards means no data came back.
        /// </summary>
        private void DecryptThread_Complete(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            CurrDecryptedData = (byte[])e.Result;
        }

        /// <summary>
        /// IsDecrypting stops Update from starting a second copy. Bundles added while this runs are
        /// picked up by the while loop, and the flag is cleared only when the list is empty.
        /// </summary>
        private IEnumerator DecryptAndLoadBundles_IE()
        {
            IsDecrypting = true;
            while (BundleToDecrypt.Count > 0)
            {
                CurrCryptedBundle = BundleToDecrypt[0];
                BundleToDecrypt.RemoveAt(0);
				
				if (CurrCryptedBundle != null)
				{
				    string bundleName = GetBundleNameFromURLName(CurrCryptedBundle.name);

                    CurrDecryptingBundleName = bundleName;
					
                    AssetBundle bundle = null;
					
					if (AssetBundleSettings.UseEncryption)
					{
						// With encryption on, a downloaded bundle holds one TextAsset, the first
						// in its asset list, and its bytes are the encrypted bundle data.
						string assetName = CurrCryptedBundle.GetAllAssetNames()[0];
                        AssetBundleRequest op = CurrCryptedBundle.LoadAssetAsync<TextAsset>(assetName);

                        yield return op;

                        TextAsset encryptedTextData = op.asset as TextAsset;
                        byte[] encryptedData = encryptedTextData.bytes;
                        CurrDecryptedData = null;

                        DecryptWorkerThread.RunWorkerAsync(encryptedData);

                        // Wait while thread is executing
                        while (DecryptWorkerThread.IsBusy)
                            yield return null;

						if (CurrDecryptedData != null)
						{
                            bool useAsyncDecrypt = false;
                            if(useAsyncDecrypt)
                            {
                                bundleCreateRequest =  AssetBundle.LoadFromMemoryAsync(CurrDecryptedData);
                                yield return bundleCreateRequest;

                                bundle = bundleCreateRequest.assetBundle;
                                bundleCreateRequest = null;
                            }
                            else
                            {
                                bundle = AssetBundle.LoadFromMemory(CurrDecryptedData);
                            }
						}

                        // The downloaded bundle is no longer needed once its bytes have been
                        // decrypted.
                        CurrCryptedBundle.Unload(true);
                        CurrCryptedBundle = null;
                        CurrDecryptedData = null;
                        encryptedTextData = null;
                        encryptedData = null;
					}
					else
					{
						// Without encryption, the downloaded bundle is registered as it is.
						bundle = CurrCryptedBundle;
					}
					
                    CurrCryptedBundle = null;
                    // Cleared before a retry may be requested below, so DownloadAndLoadAssetBundle
                    // does not stop early on a matching name.
                    CurrDecryptingBundleName = string.Empty;
					
                    if (bundle != null)
                    {
                        // Renamed to the plain name before it is registered, so AssetBundleManager
                        // finds it under the name callers use.
                        bundle.name = bundleName;
                        AssetBundleManager.AddAssetBundle(bundle);
                    }
                    else
                    {
                        // Trace: failures one to three give counts 1 to 3 and request the bundle
                        // again with loading on. The fourth failure reaches a count of 4, which is
                        // above 3, and calls OnError.
                        if (decryptRetryCounts.ContainsKey(bundleName))
                        {
                            decryptRetryCounts[bundleName] = decryptRetryCounts[bundleName] + 1;
                        }
                        else
                        {
                            decryptRetryCounts.Add(bundleName, 1);
                        }
                        if (decryptRetryCounts[bundleName] > MaxDecryptRetry)
                        {
                            OnError(bundleName, "DECRYPT", "decrypted bundle is null !");
                        }
                        else
                        {
                            Log("Try re-decrypt...");
                            DownloadAndLoadAssetBundle(bundleName, true);
                        }
                    }
                }
            }
            IsDecrypting = false;
        }

        /// <summary>
        /// Called by the constructors of the load operations, so each one is ticked from Update as
        /// soon as it exists.
        /// </summary>
        public static void AddInProgressOperation(AssetBundleLoadOperation operation)
        {
            InProgressOperations.Add(operation);
        }
    }

/// <summary>
/// Implements IEnumerator so that a coroutine can yield an instance. Unity calls MoveNext each
/// frame and resumes the coroutine once IsDone is true. Update returns true while the operation
/// still needs ticking.
/// </summary>
public abstract class AssetBundleLoadOperation : System.Collections.IEnumerator
{
    protected string m_DownloadingError = string.Empty;

    public abstract bool Update();
    public object Current
    {
        get
        {
            return null;
        }
    }
    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {

    }

    /// <summary>
    /// The base version counts as done only when an error is stored, and it logs that error on
    /// every call.
    /// </summary>
    public virtual bool IsDone()
    {
        if (string.IsNullOrEmpty(m_DownloadingError) == false)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }
        return false;
    }
}



public abstract class AssetBundleLoadAsynOperation : AssetBundleLoadOperation
{
    /// <summary>
    /// Stays false until m_Request is assigned. Assigning null marks the request as invalid, and
    /// IsDone then returns true at once.
    /// </summary>
    protected bool m_InvalidRequest;
    private AsyncOperation _request;

    protected abstract string AssetName
    {
        get;
    }

    public AssetBundleLoadAsynOperation()
    {
        AssetBundleDownloader.AddInProgressOperation(this);
    }

    protected AsyncOperation m_Request
    {
        get
        {
            return _request;
        }
        set
        {
            _request = value;
            m_InvalidRequest = (_request == null);
        }
    }

    /// <summary>
    /// Checked in order: an invalid request, a stored error, a finished request, and finally the
    /// base error check.
    /// </summary>
    public override bool IsDone()
    {
        if (m_InvalidRequest)
        {
            return true;
        }
        if (string.IsNullOrEmpty(m_DownloadingError) == false)
        {
            AssetLoader.LogError("download error : " + AssetName + " : " + m_DownloadingError);
            return true;
        }

        if (m_Request != null
        && m_Request.isDone)
        {
            return true;
        }
        return base.IsDone();
    }
}

// Load AssetBundle and all its dependencies.
public class AssetBundleLoadBundleOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    bool isBundleLoaded = false;
    public AssetBundleLoadBundleOperation(string bundleName)
    {
        m_AssetBundleName = bundleName;
        AssetBundleDownloader.AddInProgressOperation(this);
    }

    public override bool Update()
    {
        // Once this is true, Update returns false, and Update in AssetBundleDownloader stops
        // ticking this operation.
        isBundleLoaded = AssetBundleManager.IsAssetBundleLoaded(m_AssetBundleName, out m_DownloadingError, true);
        return !isBundleLoaded;
    }
    public override bool IsDone()
    {
        if (isBundleLoaded)
        {
            return true;
        }
        return base.IsDone();
    }
}
