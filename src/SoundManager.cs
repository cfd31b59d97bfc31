/*
 * Plays background music, sound effects and voices through Unity AudioSources on one manager
 * object. Music uses one dedicated source; effects and voices each draw from a pool built with 5
 * as its size. Effects and voices are loaded by folder and name under Sounds/, given the stored
 * volume, and have their AutoDisable timer set to the clip's length. Music loads asynchronously,
 * one request at a time, and reads optional loop points from a companion text asset; Update
 * restarts a non-looping "top" track from its loop point. Volumes persist through
 * PlayerPrefsHelper, and an app pause pauses the music and every active pooled source until
 * resume.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoSingleton<SoundManager>
{
	/// <summary>
	/// Default length in real seconds for the public fade methods.
	/// </summary>
	public const float DefaultFadeDuration = 0.3f;
	public const float DefaultSettingTime = 0f;
	private AudioSource _BGMAudioSource;
	/// <summary>
	/// Backing values for the volume properties; they hold 1 only until Awake loads the saved
	/// settings.
	/// </summary>
	private float _BGMVolume = 1f;
	private float _SEVolume = 1f;
	private float _VoiceVolume = 1f;

	public BgmDefine bgmSetting;
	/// <summary>
	/// When true, Update restarts a stopped music source from bgmSetting.loopTime;
	/// LoadAndPlayBGM_IE sets it and turns looping off, and FadeOutBGM_IE clears it.
	/// </summary>
	bool isTopBGM = false;

	PoolSystem<AudioSource> SEPool = new PoolSystem<AudioSource>();
	PoolSystem<AudioSource> VoicePool = new PoolSystem<AudioSource>();

	/// <summary>
	/// Remembers across a pause whether music was playing, so resuming does not restart a track
	/// that had stopped or finished.
	/// </summary>
	bool wasPlayingBGM = false;
	/// <summary>
	/// Unity calls this with true when the app is paused and with false when it resumes; only
	/// pooled sources with an active GameObject are touched, because idle pool members sit
	/// deactivated.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			if (_BGMAudioSource != null && wasPlayingBGM)
			{
				_BGMAudioSource.UnPause();
			}

			var seInstances = instance.SEPool.Pool;
			for (var i = 0; i < seInstances.Count; i++)
			{
				if (seInstances[i] != null && seInstances[i].gameObject.activeSelf)
				{
					seInstances[i].UnPause();
				}
			}

			var voiceInstances = instance.VoicePool.Pool;
			for (var i = 0; i < voiceInstances.Count; i++)
			{
				if (voiceInstances[i] != null && voiceInstances[i].gameObject.activeSelf)
				{
					voiceInstances[i].UnPause();
				}
			}
		}
		else
		{
			if (_BGMAudioSource != null && _BGMAudioSource.clip != null)
			{
				// Refreshed only when a clip is assigned; with no clip, the value from the
				// previous pause is kept.
				wasPlayingBGM = _BGMAudioSource.isPlaying;
				if (wasPlayingBGM)
					_BGMAudioSource.Pause();
			}

			var seInstances = instance.SEPool.Pool;
			for (var i = 0; i < seInstances.Count; i++)
			{
				if (seInstances[i] != null && seInstances[i].gameObject.activeSelf)
				{
					seInstances[i].Pause();
				}
			}

			var voiceInstances = instance.VoicePool.Pool;
			for (var i = 0; i < voiceInstances.Count; i++)
			{
				if (voiceInstances[i] != null && voiceInstances[i].gameObject.activeSelf)
				{
					voiceInstances[i].Pause();
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Returns when the base class has marked this copy for destruction, so that copy builds no
		// sources or pools.
		if (IsMarkedForDestroy)
		{
			return;
		}

		bgmSetting = new BgmDefine();
		// The music source must exist before BGMVolume is assigned below, because that setter
		// writes straight to it.
		_BGMAudioSource = this.gameObject.AddMissingComponent<AudioSource>();
		this.BGMVolume = PlayerPrefsHelper.GetBGMVolume();
		this.SEVolume = PlayerPrefsHelper.GetSEVolume();
		this.VoiceVolume = PlayerPrefsHelper.GetVoiceVolume();

		//最初にAudioSourceを生成して持たせておく
		GenerateSourcePool();
	}

	/// <summary>
	/// Applies to the music source at once and saves the value.
	/// </summary>
	public float BGMVolume
	{
		set
		{
			_BGMVolume = value;
			_BGMAudioSource.volume = _BGMVolume;
			PlayerPrefsHelper.SetBGMVolume(_BGMVolume);
		}
		get
		{
			return _BGMVolume;
		}
	}
	/// <summary>
	/// Unlike BGMVolume, this only stores and saves the value: effects already playing keep their
	/// volume, and the new value reaches a source through SetData on the next PlaySE.
	/// </summary>
	public float SEVolume
	{
		set
		{
			_SEVolume = value;
			PlayerPrefsHelper.SetSEVolume(_SEVolume);
		}
		get
		{
			return _SEVolume;
		}
	}

	/// <summary>
	/// Like SEVolume, a change takes effect on the next PlayVoice.
	/// </summary>
	public float VoiceVolume
	{
		set
		{
			_VoiceVolume = value;
			PlayerPrefsHelper.SetVoiceVolume(_VoiceVolume);
		}
		get
		{
			return _VoiceVolume;
		}
	}

	//BGMで鳴らしているAudioSourceの参照を返す
	public AudioSource BGMAudioSource
	{
		get
		{
			return _BGMAudioSource;
		}
	}

	/// <summary>
	/// For a top track, looping is off, so the source stops at the clip's end; it is then rewound
	/// to bgmSetting.loopTime, e.g. 12.5 seconds, and played again.
	/// </summary>
	void Update()
	{
		if (isTopBGM)
		{
			if (!_BGMAudioSource.isPlaying)
			{
				_BGMAudioSource.time = this.bgmSetting.loopTime;
				_BGMAudioSource.Play();
			}
		}
	}

	//生成するプレハブを指定して、プーリングするAudioSourceを生成
	void GenerateSourcePool()
	{
		//SE用
		GameObject seObject = new GameObject("SEAudioSource");
		// Each template is parented under the manager and carries an AutoDisable, which PlaySE and
		// PlayVoice set to the clip's length; 5 is passed as the pool size.
		seObject.transform.parent = this.transform;
		AudioSource seSource = seObject.AddComponent<AudioSource>();
		seObject.AddComponent<AutoDisable>();
		this.SEPool.GeneratePoolFromPrefab(seSource, 5, this.transform);
		//Voice用
		GameObject voiceObject = new GameObject("VoiceAudioSource");
		voiceObject.transform.parent = this.transform;
		AudioSource voiceSource = voiceObject.AddComponent<AudioSource>();
		voiceObject.AddComponent<AutoDisable>();
		this.VoicePool.GeneratePoolFromPrefab(voiceSource, 5, this.transform);
	}

	public static void PlayBattleSE(Constants.BattleSE se)
	{
		// Maps the enum value to a clip name: value 12 plays Sounds/SE/BATTLE/se12, and None plays
		// nothing.
		if (se != Constants.BattleSE.None)
		{
			PlayBattleSE((int)se, Vector3.zero);
		}
	}

	public static void PlayBattleSE(int seID, Vector3 position)
	{
		// IDs of zero or below play nothing.
		if (seID <= 0)
		{
			return;
		}
		PlaySE("SE/BATTLE", string.Format("{0}{1}", "se", seID));
	}

    public static void PlayCommonSE(Constants.UISEType se)
    {
        if (se != Constants.UISEType.None)
        {
            // Value 3, for example, loads Sounds/SE/COMMON/se3.
            PlaySE("SE/COMMON", string.Format("{0}{1}", "se", (int)se));
        }
    }

    public static void PlayJingle(Constants.JingleType jingle)
    {
        // Jingles have no None check and use the jin_ prefix: value 2 loads
        // Sounds/SE/JINGLE/jin_2.
        PlaySE("SE/JINGLE", string.Format("{0}{1}", "jin_", (int)jingle));
    }

    /// <summary>
    /// SE再生
    /// </summary>
    /// <param name = "playclip" ></ param >
    /// < returns ></ returns >
    public static void PlaySE(string folderName, string seID)
    {
        PlaySE(folderName, seID, Vector3.zero);
    }

    public static void PlaySE(string folderName, string seID, Vector3 position)
    {
        // folderName SE/COMMON and seID se3 give Sounds/SE/COMMON/se3; the load is synchronous,
        // and an empty folder name or a missing clip plays nothing.
        var path = string.Format("{0}{1}/{2}",
            "Sounds/", folderName, seID);

        var clip = AssetLoader.LoadAsset<AudioClip>(path);

        if (string.IsNullOrEmpty(folderName))
        {
            return;
        }

        if (clip == null)
        {
            return;
        }

        PlaySE(clip, position);
    }

    /// <summary>
    /// SE再生
    /// </summary>
    /// <param name = "playclip" ></ param >
    /// < returns ></ returns >
    public static void PlaySE(AudioClip playclip)
    {
        PlaySE(playclip, Vector3.zero);
    }

    public static void PlaySE(AudioClip playclip, Vector3 position)
    {
        if (playclip == null) return;
        // Takes a source from the SE pool; spatialBlend 0 makes it fully 2D, and its AutoDisable
        // timer is set to the clip's length.
        AudioSource source = instance.SEPool.Get();
        source.spatialBlend = 0;
        instance.SetData(source, playclip, instance.SEVolume);

        source.GetComponent<AutoDisable>().SetTimedDisable(playclip.length);
    }

    /// <summary>
    /// フォルダ名とファイル名でVoice再生
    /// </summary>
    /// <param name = "folderName" ></ param >
    /// < param name="cueID"></param>
    /// < returns ></ returns >
    private static IEnumerator PlayVoice_IE(string folderName, string voiceID, bool fromAssetBundle)
    {
        if (string.IsNullOrEmpty(folderName))
        {
            yield break;
        }

        AudioClip clip = null;

        {
            var path = string.Format("{0}{1}/{2}",
                "Sounds/", folderName, voiceID);

            if (fromAssetBundle)
            {
                AssetBundleLoadAssetOperation<AudioClip> operation = AssetLoader.LoadAssetAsync<AudioClip>(path);
                yield return operation;
                clip = operation.GetAsset<AudioClip>();
            }
            else
            {
                ResourceRequest res = ResourceLoader.LoadAssetAsync<AudioClip>(path);
                yield return res;
                clip = res.asset as AudioClip;
            }
        }

        PlayVoice(clip);
    }

    /// <summary>
    /// フォルダ名とファイル名でVoice再生
    /// </summary>
    /// <param name = "folderName" ></ param >
    /// < param name="cueID"></param>
    /// < returns ></ returns >
    public static void PlayVoice(string folderName, string voiceID)
    {
        PlayVoice(folderName, voiceID, true);
    }

    /// <summary>
    /// フォルダ名とファイル名でVoice再生
    /// </summary>
    /// <param name = "folderName" ></ param >
    /// < param name="cueID"></param>
    /// < returns ></ returns >
    public static void PlayVoice(string folderName, string voiceID, bool fromAssetBundle)
    {
        // Each call starts its own coroutine, so several loads can run at once; each voice plays
        // when its load completes and cuts off the voice playing at that moment.
        MonoSingleton<SoundManager>.GetInstance.StartCoroutine(PlayVoice_IE(folderName, voiceID, fromAssetBundle));
    }

    /// <summary>
    /// Voice再生
    /// </summary>
    /// <param name = "playclip" ></ param >
    /// < returns ></ returns >
    public static AudioSource PlayVoice(AudioClip playclip)
    {
        if (playclip == null)
            return null;

        AudioSource source = instance.VoicePool.Get();

        // This also stops and deactivates the source just taken from the pool; SetData then
        // reactivates and plays it, so only the new voice is heard.
        StopAllVoice();

        instance.SetData(source, playclip, instance.VoiceVolume);

        if (source != null)
            source.GetComponent<AutoDisable>().SetTimedDisable(playclip.length);

        return source;
    }

    /// <summary>
    /// BGM再生
    /// </summary>
    /// <param name = "filename" ></ param >
    public static void PlayBGM(string filename, bool isTop = false)
    {
        // Returns when the name is empty, is the current clip's name, or is already loading;
        // otherwise any unfinished earlier load is stopped, so only the latest request plays.
        if (string.IsNullOrEmpty(filename)) return;

        if (PlayingBGMNameCheck(filename)) return;

        if (filename == MonoSingleton<SoundManager>.GetInstance.loadingBGM) return;

        if (MonoSingleton<SoundManager>.GetInstance.loadAndPlayBGMCoroutine != null)
            MonoSingleton<SoundManager>.GetInstance.StopCoroutine(MonoSingleton<SoundManager>.GetInstance.loadAndPlayBGMCoroutine);

        MonoSingleton<SoundManager>.GetInstance.loadAndPlayBGMCoroutine = MonoSingleton<SoundManager>.GetInstance.StartCoroutine(
            MonoSingleton<SoundManager>.GetInstance.LoadAndPlayBGM_IE(filename, isTop));
    }

    Coroutine loadAndPlayBGMCoroutine;
    /// <summary>
    /// Holds the name of the track being loaded and is empty when no load is running; PlayBGM
    /// compares against it to skip repeat requests.
    /// </summary>
    string loadingBGM = string.Empty;
    IEnumerator LoadAndPlayBGM_IE(string filename, bool isTop)
    {
        loadingBGM = filename;

        // Each track sits in a folder of its own name: town loads Sounds/BGM/town/town.
        var path = string.Format("{0}{1}/{1}",
            "Sounds/BGM/", filename);

        AssetBundleLoadAssetOperation<AudioClip> op = AssetLoader.LoadAssetAsync<AudioClip>(path);
        yield return op;

        AudioClip clip = op.GetAsset<AudioClip>();

        // Cleared whether or not a clip was found, so a name that failed to load can be requested
        // again.
        loadingBGM = string.Empty;

        if (clip != null)
        {
            instance.isTopBGM = isTop;

            instance.SetBGMData(clip);
            instance.SetData(instance._BGMAudioSource, clip, instance.BGMVolume);
            // A top track plays once and Update restarts it from its loop point; other tracks loop
            // over the whole clip.
            instance._BGMAudioSource.loop = !isTop;//loop
        }

        yield break;
    }

    /// <summary>
    /// Resets the loop points and reads them from a text asset named after the clip, e.g.
    /// Sounds/BGM/town_data. With no asset, loopTime is 0 and endTime is the clip's length. An
    /// asset holding 12.5,98.0 gives loopTime 12.5 and endTime 98.0; with fewer than two values,
    /// both stay 0.
    /// </summary>
    void SetBGMData(AudioClip clip)
    {
        bgmSetting = new BgmDefine();

        var path = string.Format("{0}{1}{2}",
            "Sounds/BGM/", clip.name, "_data");

        var data = AssetLoader.LoadAsset<TextAsset>(path);
        if (data == null || string.IsNullOrEmpty(data.name))
        {
            bgmSetting.loopTime = 0;
            bgmSetting.endTime = clip.length;
            return;
        }

        var loopValues = LoadCSV(data);

        if (loopValues != null && loopValues.Count >= 2)
        {
            // Invariant culture parses a decimal point the same way on every device locale;
            // non-numeric text throws FormatException.
            bgmSetting.loopTime = float.Parse(loopValues[0], System.Globalization.CultureInfo.InvariantCulture);
            bgmSetting.endTime = float.Parse(loopValues[1], System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Shared start step for music, effect and voice sources: it rewinds to 0 and activates the
    /// GameObject before Play, because pooled sources are inactive while idle.
    /// </summary>
    void SetData(AudioSource source, AudioClip clip, float volume)
    {
        source.volume = volume;
        source.clip = clip;
        source.time = 0;
        source.gameObject.SetActive(true);
        source.Play();
    }

    /// <summary>
    /// 再生中のSE停止
    /// </summary>
    /// <param name = "name" ></ param >
    public static void StopSE(string name)
    {
        // Only active sources are matched, so idle pool members are skipped; every active source
        // whose clip has this name is stopped and deactivated.
        var playingSources = instance.SEPool.Pool.FindAll(x => x.isActiveAndEnabled && x.clip.name == name);
        for (int i = 0; i < playingSources.Count; ++i)
        {
            playingSources[i].Stop();
            playingSources[i].gameObject.SetActive(false);
        }
    }

    public static void StopAllSE()
    {
        // Goes through every pool member, active or not.
        for (int i = 0; i < instance.SEPool.Pool.Count; i++)
        {
            instance.SEPool.Pool[i].Stop();
            instance.SEPool.Pool[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 再生中のVoice停止
    /// </summary>
    /// <param name = "name" ></ param >
    public static void StopVoice(string name)
    {
        var playingSources = instance.VoicePool.Pool.FindAll(x => x.isActiveAndEnabled && x.clip.name == name);
        for (int i = 0; i < playingSources.Count; ++i)
        {
            playingSources[i].Stop();
            playingSources[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 再生中のボイス停止
    /// </summary>
    public static void StopAllVoice()
    {
        for (int i = 0; i < instance.VoicePool.Pool.Count; i++)
        {
            instance.VoicePool.Pool[i].Stop();
            instance.VoicePool.Pool[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 再生中のBGM停止
    /// </summary>
    public static void StopBGM()
    {
        // Does nothing when there is no manager or music source; the stopped clip is replaced, so
        // a later PlayBGM of the same track is not skipped as already playing.
        if (instance != null && instance._BGMAudioSource != null)
        {
            instance._BGMAudioSource.Stop();
            instance._BGMAudioSource.clip = new AudioClip();
        }
    }

    /// <summary>
    /// Lowers the volume linearly over real time, so the fade speed ignores Time.timeScale: from
    /// 0.8 over 0.3 s, the volume is 0.4 after 0.15 s. isTopBGM is cleared first so Update cannot
    /// restart the track mid-fade.
    /// </summary>
    IEnumerator FadeOutBGM_IE(float fadeDuration)
    {
        isTopBGM = false;

        float currentTime = Time.realtimeSinceStartup;
        float baseVolume = _BGMAudioSource.volume;
        while (Time.realtimeSinceStartup - currentTime < fadeDuration)
        {
            float elapsedTime = Time.realtimeSinceStartup - currentTime;
            _BGMAudioSource.volume = Mathf.Lerp(baseVolume, 0.0f, elapsedTime / fadeDuration);
            yield return null;
        }

        // The volume stays at its last faded value; the next fade-in or SetData sets it again.
        _BGMAudioSource.clip = new AudioClip();
        _BGMAudioSource.time = 0;
        yield return null;
    }

    /// <summary>
    /// Loads the track from the same path as LoadAndPlayBGM_IE and always loops it; the volume
    /// ramps from 0 to BGMVolume over real time. A fadeTime of 0 or less starts at full volume with
    /// no ramp, and a failed load leaves the source with no clip.
    /// </summary>
    IEnumerator FadeInBGM_IE(string cue, float fadeTime)
    {
        var path = string.Format("{0}{1}/{1}",
            "Sounds/BGM/", cue);

        {
            AssetBundleLoadAssetOperation<AudioClip> op = AssetLoader.LoadAssetAsync<AudioClip>(path);
            yield return op;
            _BGMAudioSource.clip = op.GetAsset<AudioClip>();
            if (_BGMAudioSource.clip == null) yield break;
        }

        if (fadeTime > 0.0f)
        {
            _BGMAudioSource.volume = 0;
        }
        else
        {
            _BGMAudioSource.volume = BGMVolume;
        }

        // Reads the loop points again so bgmSetting matches the new clip.
        SetBGMData(_BGMAudioSource.clip);

        _BGMAudioSource.loop = true; // 常にループ
        _BGMAudioSource.Play();

        float currentTime = Time.realtimeSinceStartup;
        // The target is captured once, and each frame of the ramp overwrites the source volume
        // until the ramp ends.
        float baseVolume = BGMVolume;
        while (Time.realtimeSinceStartup - currentTime < fadeTime)
        {
            float elapsedTime = Time.realtimeSinceStartup - currentTime;
            _BGMAudioSource.volume = Mathf.Lerp(0.0f, baseVolume, elapsedTime / fadeTime);
            yield return null;
        }
        yield return null;
    }

    void fadeOutFadeInBGM(string cue, float fadeTime = DefaultFadeDuration)
    {
        // if new = current
        if (!PlayingBGMNameCheck(cue))
        {
            // Skips both stages when the cue already matches the playing clip's name, so asking
            // for the current track does not fade it out.
            StartCoroutine(FadeOutFadeInBGM_IE(cue, fadeTime));
        }
    }
    void fadeOutBGM(float fadeTime)
    {
        StartCoroutine(FadeOutBGM_IE(fadeTime));
    }
    void fadeInBGM(string cue, float fadeTime)
    {
        StartCoroutine(FadeInBGM_IE(cue, fadeTime));
    }

    /// <summary>
    /// Each stage finishes before the next starts, so the new track loads only after the old one
    /// has faded; with 0.3, that is 0.3 s out, then the load time, then 0.3 s in.
    /// </summary>
    IEnumerator FadeOutFadeInBGM_IE(string cue, float fadeTime)
    {
        // fade out
        yield return StartCoroutine(FadeOutBGM_IE(fadeTime));
        yield return StartCoroutine(FadeInBGM_IE(cue, fadeTime));
    }

    /// <summary>
    /// These static entry points run the fades on the singleton's coroutines.
    /// </summary>
    public static void FadeOutBGM(float fadeTime = DefaultFadeDuration)
    {
        MonoSingleton<SoundManager>.GetInstance.fadeOutBGM(fadeTime);
    }
    public static void FadeInBGM(string cue, float fadeTime = DefaultFadeDuration)
    {
        MonoSingleton<SoundManager>.GetInstance.fadeInBGM(cue, fadeTime);
    }
    public static void FadeOutFadeInBGM(string cue, float fadeTime = DefaultFadeDuration)
    {
        MonoSingleton<SoundManager>.GetInstance.fadeOutFadeInBGM(cue, fadeTime);
    }

    public static bool VoicePlayingCheck()
    {
        // True while any source the voice pool reports as in use is still playing.
        var list = MonoSingleton<SoundManager>.GetInstance.VoicePool.GetAllCurrentlyUsed();
        return list.Exists(x => (x != null && x.isPlaying));
    }

    /// <summary>
    /// False when no clip is set; otherwise it compares the clip's asset name, which PlayBGM and
    /// the fades treat as the track name.
    /// </summary>
    public static bool PlayingBGMNameCheck(string name)
    {
        if (MonoSingleton<SoundManager>.GetInstance.BGMAudioSource.clip == null)
            return false;

        return MonoSingleton<SoundManager>.GetInstance.BGMAudioSource.clip.name == name;
    }

    /// <summary>
    /// Splits on tabs, commas and line breaks, drops empty pieces and trims each one, so 12.5,98.0
    /// plus a newline gives two values; a null asset returns an empty list, not null.
    /// </summary>
    List<string> LoadCSV(TextAsset csv)
    {
        List<string> strList = new List<string>();
        if (csv != null)
        {
            string[] stringSeparators = new string[] { "\t", ",", "\r", "\n", "\r\n" };

            // 「StringSplitOptions.RemoveEmptyEntries」＝「指定した値が空の文字列("")の場合、返却値の配列に格納しない」
            string[] values = csv.text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i].Trim();
                strList.Add(values[i]);
            }
        }
        return strList;
    }


    /// <summary>
    /// Loop points of the current music, in seconds; Update reads loopTime when restarting a top
    /// track.
    /// </summary>
    public class BgmDefine
    {
        /// <summary>
        /// ループ始めの時間(秒)
        /// </summary>
        public float loopTime;

        /// <summary>
        /// 終わりの時間(秒)
        /// </summary>
        public float endTime;
    }
}
