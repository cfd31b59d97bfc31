/*
 * Builds a list of asset bundle names and works through it one bundle at a time, so that bundles
 * are in the local cache, and some are loaded, before the game needs them. The names come from the
 * fixed packs below, the tutorial state, and the models of characters named in lesson data;
 * entries containing "*" are expanded against the manifest. DownloadAssetBundles_IE first fetches
 * two manifests, registers them with AssetBundleManager, and only then builds the list, because
 * wildcard expansion reads that manifest. Each bundle in the static pack is loaded through
 * AssetLoader; any other bundle is handed to AssetBundleManager only when it is not cached, and
 * the loop waits until AssetBundleDownloader has no active requests. Progress is read through
 * CurrentBundle, TotalBundle and IsDone, and failures are reported through the two events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class AssetBundleBatchDownloader : MonoBehaviour
{
    /// <summary>
    /// IsStaticBundle checks names against this list. A bundle that matches is loaded and kept, not
    /// just placed in the cache.
    /// </summary>
    static public readonly List<string> BundlePack_Static = new List<string>()
    {
        "sounds/se/common",
        "sounds/se/jingle"
    };
    /// <summary>
    /// Entries containing "*" are wildcards that AddBundlePackToList expands to every matching
    /// manifest entry. An entry without "*" is added as written, lowercased.
    /// </summary>
    static public readonly string[] BundlePack_Base = new string[]
    {
        "ai",
        "attacks",
		"battlescenes/_camera",
		"battlescenes/models/_common/*",
		"battlescenes/models/_mapitems*",
        "fx/_common",
        "fx/_environment",
        "fx/_texture",
        "gameplayelements",
        "sounds/bgm/*",
        "sounds/se/animation",
        "sounds/se/battle",
        "textures/areabg",
        "textures/campaignlogin",
        "textures/cardframes",
        "textures/cardportraits/*",
        "textures/chapterbanners",
        "textures/characterportraits",
        "textures/gadgetportraits/*",
        "textures/skillbgs",
    };
    /// <summary>
    /// Added only while the tutorial is not finished. It names the specific stages, character
    /// models and story assets that the tutorial uses.
    /// </summary>
    static public readonly string[] BundlePack_Tutorial = new string[]
    {
        "fx/_unit/*",
        "sounds/se/adv",
        "models_characters/1001002/*",
        "models_characters/3001002/*",
        "models_characters/6001003/*",
        "models_characters/5016001/*",
        "models_characters/7010001/*",
        "models_characters/7010002/*",
        "models_characters/7010003/*",
        "models_characters/7012001/*",
        "models_characters/5606003/*",
        "battlescenes/stages/101000101",
        "battlescenes/stages/101000102",
        "battlescenes/stages/101000103",
        "battlescenes/stages/101000201",
        "battlescenes/stages/101000202",
        "battlescenes/stages/101000301",
        "battlescenes/stages/101000302",
        "battlescenes/models/stage_0001",
        "battlescenes/models/stage_0001-02",
        "battlescenes/models/stage_0001-03",
        "battlescenes/models/stage_0002",
        "battlescenes/models/stage_0002-02",
        "battlescenes/models/stage_0003",
        "battlescenes/models/stage_0003-02",
        "textures/skillcardcutins/10010020",
        "textures/skillcardcutins/30010020",
        "adv/_bg/300X",
        "adv/_bg/900X",
        "adv/_characters/1001",
        "adv/_characters/3001",
        "adv/_characters/3002",
        "adv/_common",
        "adv/ss001",
        "adv/ss002",
        "adv/ss003",
        "adv/ss004",
		"uianimations/gacha/gachaanimation",
		"uianimations/gacha/gachamiddleanimation",
		"uianimations/spine/gachaanimation"

    };

    /// <summary>
    /// Added once the tutorial reaches PostOpenStep or has finished. The two wildcards expand to
    /// every character model bundle and every battle model bundle in the manifest.
    /// </summary>
    static public readonly string[] BundlePack_Tutorial_End = new string[]
    {
		"battlescenes/models/*",
        "models_characters/*",
    };


   

    /// <summary>
    /// Empty, so adding it to the list changes nothing.
    /// </summary>
    static public readonly string[] BundlePack_PostTutorial = new string[]
       {
    };

	/// <summary>
	/// A static entry matches either by exact string equality or, when it contains "*", through a
	/// regex built the same way as in AddBundlePackToList. That regex has no anchors, so it can
	/// match anywhere inside bundleName. Both comparisons are case-sensitive, so callers pass
	/// lowercase names. An empty static list returns false.
	/// </summary>
	static public bool IsStaticBundle(string bundleName)
	{
		bool foundMatch = false;
		
		for (int i = 0; i < BundlePack_Static.Count; i++)
		{
			if (BundlePack_Static[i].Contains("*"))
			{
				// Turn the pattern string into a regex formula
				string sMatchString = Regex.Escape(BundlePack_Static[i]);
				sMatchString = sMatchString.Replace("\\*", ".*?");
				
				if(Regex.IsMatch(bundleName, sMatchString))
				{
					foundMatch = true;
					break;
				}
			}
			else
			{
				if (BundlePack_Static[i].CompareTo(bundleName) == 0)
				{
					foundMatch = true;
					break;
				}
			}
		}
		
		return(foundMatch);
	}
	
    public int CurrentBundle
    {
        get;
        private set;
    }
    public int TotalBundle
    {
        get;
        private set;
    }
    public bool IsDone
    {
        get;
        private set;
    }
    /// <summary>
    /// Returns 1 when TotalBundle is 0, which is the case before the list is built or when it is
    /// empty. Example: 3 of 12 gives 0.25. CurrentBundle is incremented before each bundle is
    /// processed, so the value reaches 1 as soon as the last bundle starts.
    /// </summary>
    public float TotalProgress
    {
        get
        {
            if(TotalBundle > 0)
            {
                return 1.0f * CurrentBundle / TotalBundle;
            }
            return 1.0f;
        }
    }

    public WWW CurrentBundleWWWRequest
    {
        get;
        private set;
    }

    /// <summary>
    /// Because this is true, a bundle whose hash version is already in the cache is not downloaded
    /// again.
    /// </summary>
    private const bool CheckCache = true;

    public event System.Action<string> OnWWWError;
    public event System.Action<string> OnParseError;

    /// <summary>
    /// Must run on an active component, because the work is a coroutine. IsDone becomes true when
    /// DownloadAssetBundles_IE ends, including when it stops early because bundles are disabled or
    /// a manifest is missing.
    /// </summary>
    public void LaunchDownloadProcess()
    {
        StartCoroutine(LaunchDownloadProcess_IE());
    }

    private System.Collections.IEnumerator LaunchDownloadProcess_IE()
    {
        IsDone = false;
        // Called before any URL or manifest is used, because it loads values from preferences.
        AssetLoader.InitValuesFromPreferences();
        yield return StartCoroutine(DownloadAssetBundles_IE());
        IsDone = true;
    }

    private void ErrorInWWW(string errorMessage)
    {
        if (OnWWWError != null)
            OnWWWError(errorMessage);
        return;
    }

    /// <summary>
    /// Returns an empty list when the character is not found in master data. Otherwise it returns
    /// every manifest bundle under "models_characters/&lt;default_model_id&gt;/". The prefix is
    /// lowercased so that it matches the lowercase packs.
    /// </summary>
    private List<string> getBundleListForCharacterID(int characterID)
    {
        List<string> allBundles = new List<string>();
        Models.MasterData_Character chara = MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(characterID);
        if (chara != null)
        {
            string bundleName = string.Format("{0}{1}/*", "Models_Characters/", chara.default_model_id).ToLowerInvariant();
            AddBundlePackToList(allBundles, new string[] { bundleName });
        }
        return allBundles;
    }

    /// <summary>
    /// Does nothing when either argument is null, and skips null or empty entries. Names are
    /// lowercased, and a name already in bundles is not added again, so packs can overlap without
    /// creating repeats.
    /// </summary>
    private void AddBundlePackToList(List<string> bundles, string[] bundlePack)
    {
        if (bundles != null && bundlePack != null)
        {
            for(int i = 0; i < bundlePack.Length; ++i)
            {
	            if (string.IsNullOrEmpty(bundlePack[i]))
				{
					continue;
				}
				
	            string assetBundleName = bundlePack[i].ToLowerInvariant();
                // If it's wildcard trick, get the actual bundlenames from the Manifest list
                if(assetBundleName.Contains("*"))
                {
                    // Turn the bundleName into a regex formula
                    string sMatchString = AssetBundleDownloader.GetURLBundleName(assetBundleName);
                    sMatchString = Regex.Escape(sMatchString);
                    sMatchString = sMatchString.Replace("\\*", ".*?");
                    
                    // Search for all matching possibilities in the full bundlename list
                    string[] allAssetBundleNames = AssetBundleManager.Manifest.GetAllAssetBundles();
                    foreach (string fullBundleName in allAssetBundleNames)
                    {
                        if(Regex.IsMatch(fullBundleName, sMatchString))
                        {
                            // Converted back to the plain slash-separated name that the download
                            // loop and IsStaticBundle expect.
                            string bundleName = AssetBundleDownloader.GetBundleNameFromURLName(fullBundleName);
                            if (!bundles.Contains(bundleName))
                            {
                                bundles.Add(bundleName.ToLowerInvariant());
                            }
                        }
                    }
                }
                else
                {
                    if (!bundles.Contains(assetBundleName))
                    {
                        bundles.Add(bundlePack[i].ToLowerInvariant());
                    }
	            }
            }
        }
    }

    /// <summary>
    /// Order matters: static and base packs come first, so they are handled at the start of the
    /// loop; tutorial packs come next, then character models for lessons.
    /// </summary>
    private List<string> generateBundleList()
    {
        List<string> bundles = new List<string>();


        // Download common bundles right away
		AddBundlePackToList(bundles, BundlePack_Static.ToArray());
		AddBundlePackToList(bundles, BundlePack_Base);

        // Tutorial
        if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            AddBundlePackToList(bundles, BundlePack_Tutorial);

            // The enum is compared as an int, so any step declared at or after PostOpenStep counts
            // as past it.
            if((int)TutorialManager.GetInstance.CurrentStep >= (int)TutorialManager.TutorialSteps.PostOpenStep)
            {
                AddBundlePackToList(bundles, BundlePack_Tutorial_End);
            }

        }
        else
        {
            AddBundlePackToList(bundles, BundlePack_Tutorial_End);
            AddBundlePackToList(bundles, BundlePack_PostTutorial);
        }

		// Lesson teachers are read only after lesson master data is loaded. Null lesson entries
		// are skipped.
		if (MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.IsLoaded)
		{
			for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons.Count; ++i)
			{
				if (MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons[i] != null)
				{
					int teacher_id = MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons[i].teacher_id;
					List<string> bundlesForChara = getBundleListForCharacterID(teacher_id);
					if (bundlesForChara != null)
					{
						bundles.AddRange(bundlesForChara);
					}
				}
			}
		}

		for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson.Count; ++i)
		{
			int user_character_id = MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson[i].user_character_id;
			List<string> bundlesForChara = getBundleListForCharacterID(user_character_id);
			if (bundlesForChara != null)
			{
				bundles.AddRange(bundlesForChara);
			}
		}


        return bundles;
    }

	/// <summary>
	/// Set by DownloadManifests_IE. Both are reset to null at its start, so a failed run never
	/// leaves manifests from an earlier run.
	/// </summary>
	AssetBundleManifest bundleManifest = null;
	AssetBundleManifest bundleManifestUncrypted = null;
	
    /// <summary>
    /// Downloads the main manifest bundle, then the same URL with "_uncrypted" appended, one after
    /// the other. A network error goes to OnWWWError and leaves both fields null. If the second
    /// bundle cannot be read, bundleManifest is still set but bundleManifestUncrypted stays null.
    /// </summary>
    private IEnumerator DownloadManifests_IE(string assetBundleManifestURL)
    {
		bundleManifest = null;
		bundleManifestUncrypted = null;
		
        WWW manifestDL = new WWW(assetBundleManifestURL);
        yield return manifestDL;
        
        if (!string.IsNullOrEmpty(manifestDL.error))
		{
			ErrorInWWW(manifestDL.error);
			yield break;
		}

		//Get uncrypted manifest
		string uncryptedManifestURL = assetBundleManifestURL + "_uncrypted";
		WWW manifestUncryptedDL = new WWW(uncryptedManifestURL);
		yield return manifestUncryptedDL;
		if (!string.IsNullOrEmpty(manifestUncryptedDL.error))
		{
			ErrorInWWW(manifestUncryptedDL.error);
			yield break;
		}

        AssetBundle manifestBundle = manifestDL.assetBundle;
        if (manifestBundle == null)
        {
            yield break;
        }
        bundleManifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        // Unload(false) frees the bundle but keeps the AssetBundleManifest object that was loaded
        // from it.
        manifestBundle.Unload(false);

        AssetBundle manifestUncryptedBundle = manifestUncryptedDL.assetBundle;
        if (manifestUncryptedBundle == null)
        {
            yield break;
        }
        bundleManifestUncrypted = manifestUncryptedBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        manifestUncryptedBundle.Unload(false);
    }

    private IEnumerator DownloadAssetBundles_IE()
    {
        if (AssetBundleSettings.UseAssetBundles == false)
        {
            yield break;
        }

        // The manifest bundle is named after the platform folder and sits directly under the asset
        // bundle base URL.
        string bundleListFile = AssetBundleSettings.GetAssetBundleURL() + AssetBundleManager.GetCurrentPlatformFolderName();
        yield return StartCoroutine(DownloadManifests_IE(bundleListFile));
        // Only the main manifest is checked here. After a network failure, OnWWWError has already
        // fired and OnParseError fires as well.
        if (bundleManifest == null)
        {
            if (OnParseError != null)
            {   
                OnParseError("Couldn't find manifest at : " + bundleListFile);
            }
            yield break;
        }

        // Must come before generateBundleList, because wildcard expansion and the hash checks
        // below read these manifests.
        AssetBundleManager.SetAssetManifest(bundleManifest, bundleManifestUncrypted);

        {   // List all bundle to dl // Could be factorized in another function
            List<string> assetBundles = generateBundleList();
            CurrentBundle = 0;
            TotalBundle = assetBundles.Count;

            // Raised for the whole loop and restored after it, at the end of this coroutine.
            WorldManager.GetInstance.SetBGLoadingPriorityToHigh();

            for (int i = 0; i < assetBundles.Count; ++i)
            {
                string assetBundleToDL = assetBundles[i].ToLowerInvariant();
                // Counted before the checks, so bundles skipped for an invalid hash still advance
                // progress.
                CurrentBundle++;

                if(IsStaticBundle(assetBundleToDL))
                {
                    // The operation is an IEnumerator. Yielding it lets Unity call MoveNext each
                    // frame until IsDone returns true, which happens once the bundle is loaded or
                    // reports an error.
                    AssetBundleLoadBundleOperation operation = AssetLoader.LoadBundleAsync(assetBundleToDL);
                    if (operation.IsDone() == false)
                    {
                        yield return operation;
                    }

                    // Drops anything else loaded along the way, and keeps static bundles.
                    AssetBundleManager.UnloadNonStaticBundles();
                }
                else
                {
                    bool isCached = false;
                    {
                        string bundleName = AssetBundleDownloader.GetURLBundleName(assetBundleToDL);
                        string bundleURL = AssetBundleDownloader.GetBundleFullURLFromURLName(bundleName);
                        // An invalid hash means the name is not in the manifest. The bundle is
                        // then skipped with continue, which also skips the one-frame wait at the
                        // end of the loop.
                        Hash128 hash = AssetBundleManager.Manifest.GetAssetBundleHash(bundleName);

                        if(hash.isValid == false)
                        {
                            continue;
                        }

                        // Checks the cache for this exact URL and hash pair. A bundle cached under
                        // an older hash counts as not cached.
                        isCached = Caching.IsVersionCached(bundleURL, hash);
                    }

                    if (CheckCache == false || isCached == false)
                    {
                        // Waits until the downloader's request dictionary is empty. That also
                        // covers dependencies that AddDownloadFromQueue started for this bundle.
                        AssetBundleManager.DownloadAssetBundle(assetBundleToDL);
                        while (AssetBundleDownloader.downloadingWWWs.Count > 0)
                        {
                            yield return null;
                        }

                        AssetBundleManager.UnloadNonStaticBundles();
                    }

                    // A collection runs after every non-static bundle, whether or not it was
                    // downloaded.
                    System.GC.Collect();
                }

                // Yields one frame per bundle, so a long list of cached bundles does not block a
                // single frame.
                yield return null;
            }
        }

        WorldManager.GetInstance.RevertBGLoadingPriority();
    }
}
