/*
 * Wraps the anti-cheat ObscuredPrefs store in typed getters and setters, and builds every
 * game-specific preference on top of them. Each getter returns the caller's default when the key
 * is absent, so an unset value reads the same as its default. Per-item state uses key templates
 * filled with the item's ID through string.Format. The monthly expense counter also reads server
 * time. The news checks read their ID lists from the WebModelData singleton.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// ClientPrefs 管理wrapper
/// </summary>
public static class PlayerPrefsHelper
{
    // Key Name Format
    const string KEY_USER_VIEW_ID = "key_user_viewid";
    const string KEY_TUTORIAL_STEP = "key_tutorial_step";
    const string KEY_TUTORIAL_LOCAL_STEP = "key_local_tutorial_step";
    const string KEY_CUTIN_DISPLAY = "key_cutin_display";

    const string KEY_QUALITY_LEVEL = "key_quality_lvl";

    const string KEY_SETTINGS_VOLUME_BGM = "key_settings_volume_bgm";
    const string KEY_SETTINGS_VOLUME_SE = "key_settings_volume_se";
    const string KEY_SETTINGS_VOLUME_VOICE = "key_settings_volume_voice";
    const string KEY_BATTLE_INPUT_MODE = "key_battle_input_mode";

    const string KEY_POSTMIGRATION_KEY = "key_postmigration";
    const string KEY_BIRTHDAY = "key_birthday";

    /// <summary>
    /// Templates ending in {0} take an ID, so KEY_CARD_FAVORITE with ID 12 becomes
    /// key_favorite_card_12. Changing any of these strings leaves values already saved under the
    /// old key unreachable.
    /// </summary>
    const string KEY_CARD_FAVORITE = "key_favorite_card_{0}";
    const string KEY_GADGET_FAVORITE = "key_favorite_gadget_{0}";

    const string KEY_CARD_HISTORY = "key_card_history_{0}";
    const string KEY_CARD_NEW = "key_card_new_{0}";
    const string KEY_GADGET_HISTORY = "key_gadget_history_{0}";
    const string KEY_GADGET_NEW = "key_gadget_new_{0}";

    const string KEY_CHALLENGE_COMPLETED = "key_clg_cmpl_{0}";
    const string KEY_WEEKLY_CHALLENGE_COMPLETED = "key_weekly_clg_cmpl_{0}";
    /// <summary>
    /// This is a single key holding one timestamp, unlike the per-challenge templates around it.
    /// </summary>
    const string KEY_WEEKLY_CHALLENGE_RESET_TS = "key_weekly_clg_resetts";

    const string KEY_LIMIT_EXCHANGE = "key_limit_exchange_shop_{0}";

    const string KEY_ADV_READ = "adv_read_status_{0}";

    const string KEY_READ_NEWS = "key_read_news_{0}";

    const string KEY_EVENTID = "key_eventid_{0}";

    /// <summary>
    /// These three keys hold the running expense total and the month and year it belongs to.
    /// GetMonthlyExpenses keeps the three consistent.
    /// </summary>
    static string KEY_BALANCE_CURR_MONTH = "key_balance_curr_month";
    static string KEY_BALANCE_CURR_YEAR = "key_balance_curr_year";
    static string KEY_BALANCE_CURR_VALUE = "key_balance_curr_value";

    /// <summary>
    /// 整数型の保存
    /// </summary>
    public static void SetIntValue(string key, int value)
    {
        ObscuredPrefs.SetInt(key, value);
    }

    /// <summary>
    /// 整数型の取得
    /// </summary>
    public static int GetIntValue(string key, int defaultValue)
    {
        // The stored value is read only after HasKey confirms it, so a missing key yields
        // defaultValue rather than the store's own fallback. The long, string, float and bool
        // getters below follow the same pattern.
        int value = defaultValue;

        if (ObscuredPrefs.HasKey(key))
        {
            value = ObscuredPrefs.GetInt(key);
        }
        return value;
    }

    /// <summary>
    /// 整数型(long)の保存
    /// </summary>
    public static void SetLongValue(string key, long value)
    {
        ObscuredPrefs.SetLong(key, value);
    }

    /// <summary>
    /// 整数型(long)の取得
    /// </summary>
    public static long GetLongValue(string key, long defaultValue)
    {
        long value = defaultValue;

        if (ObscuredPrefs.HasKey(key))
        {
            value = ObscuredPrefs.GetLong(key);
        }
        return value;
    }

    /// <summary>
    /// 文字列の保存
    /// </summary>
    public static void SetStringValue(string key, string value)
    {
        ObscuredPrefs.SetString(key, value);
    }

    /// <summary>
    /// 文字列の取得
    /// </summary>
    public static string GetStringValue(string key, string defaultValue)
    {
        string value = defaultValue;

        if (ObscuredPrefs.HasKey(key))
        {
            value = ObscuredPrefs.GetString(key);
        }
        return value;
    }

    /// <summary>
    /// 浮動十小数点型の保存
    /// </summary>
    public static void SetFloatValue(string key, float value)
    {
        ObscuredPrefs.SetFloat(key, value);
    }

    /// <summary>
    /// 浮動小数点型の取得
    /// </summary>
    public static float GetFloatValue(string key, float defaultValue)
    {
        float value = defaultValue;

        if (ObscuredPrefs.HasKey(key))
        {
            value = ObscuredPrefs.GetFloat(key);
        }
        return value;
    }

    /// <summary>
    /// 解除キー
    /// </summary>
    public static void RemoveKey(string key)
    {
        // Checking HasKey first makes removing an absent key a no-op.
        if (ObscuredPrefs.HasKey(key))
        {
            ObscuredPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// Bool型の保存
    /// </summary>
    public static void SetBoolValue(string key, bool value)
    {
        ObscuredPrefs.SetBool(key, value);
    }

    /// <summary>
    /// Bool型の取得
    /// </summary>
    public static bool GetBoolValue(string key, bool defaultValue)
    {
        bool value = defaultValue;

        if (ObscuredPrefs.HasKey(key))
        {
            value = ObscuredPrefs.GetBool(key);
        }

        return value;
    }

    /// <summary>
    /// Remove Prefs
    /// </summary>
    public static void ClearAll()
    {
        // Wipes every saved preference through the store, so each getter in this class falls back
        // to its default afterwards.
        ObscuredPrefs.DeleteAll();
    }

    /// <summary>
    /// Viewの保存
    /// </summary>
    public static void SetViewID(string viewID)
    {
        SetStringValue(KEY_USER_VIEW_ID, viewID);
    }

    /// <summary>
    /// Viewの取得
    /// </summary>
    public static string GetUserViewID()
    {
        // Returns an empty string when no view ID has been saved.
        return GetStringValue(KEY_USER_VIEW_ID, string.Empty);
    }

    #region Tutorial

    /// <summary>
    /// 現在のローカルチュートリアルステップの取得
    /// </summary>
    public static int GetLocalTutorialStep()
    {
        // The local and regular tutorial steps are kept under separate keys, and both read 0 when
        // unset.
        return GetIntValue(KEY_TUTORIAL_LOCAL_STEP, 0);
    }

    /// <summary>
    /// ローカルチュートリアルステップの保存
    /// </summary>
    public static void SetLocalTutorialStep(int tutorialStep)
    {
        SetIntValue(KEY_TUTORIAL_LOCAL_STEP, tutorialStep);
    }

    /// <summary>
    /// 現在のチュートリアルステップの取得
    /// </summary>
    public static int GetTutorialStep()
    {
        return GetIntValue(KEY_TUTORIAL_STEP, 0);
    }

    /// <summary>
    /// チュートリアルステップの保存
    /// </summary>
    public static void SetTutorialStep(int tutorialStep)
    {
        SetIntValue(KEY_TUTORIAL_STEP, tutorialStep);
    }

    #endregion

    #region Quality / Audio / Cutin setting

    /// <summary>
    /// クオリティーレベルの取得
    /// </summary>
    public static int GetQualitySettingLevel()
    {
        // Defaults to level 1 when no level has been saved.
        return GetIntValue(KEY_QUALITY_LEVEL, 1);
    }

    /// <summary>
    /// クオリティーレベルの保存
    /// </summary>
    public static void SetQualitySettingLevel(int level)
    {
        SetIntValue(KEY_QUALITY_LEVEL, level);
    }

    /// <summary>
    /// BGMのボリュームの取得
    /// </summary>
    public static float GetBGMVolume()
    {
        // Each volume defaults to 1.0 when unset. The setters store whatever value is passed, with
        // no clamping.
        return GetFloatValue(KEY_SETTINGS_VOLUME_BGM, 1.0f);
    }

    /// <summary>
    /// BGMのボリュームの保存
    /// </summary>
    public static void SetBGMVolume(float value)
    {
        SetFloatValue(KEY_SETTINGS_VOLUME_BGM, value);
    }

    /// <summary>
    /// SEのボリュームの取得
    /// </summary>
    public static float GetSEVolume()
    {
        return GetFloatValue(KEY_SETTINGS_VOLUME_SE, 1.0f);
    }

    /// <summary>
    /// SEのボリュームの保存
    /// </summary>
    public static void SetSEVolume(float value)
    {
        SetFloatValue(KEY_SETTINGS_VOLUME_SE, value);
    }

    /// <summary>
    /// ボイスのボリュームの取得
    /// </summary>
    public static float GetVoiceVolume()
    {
        return GetFloatValue(KEY_SETTINGS_VOLUME_VOICE, 1.0f);
    }

    /// <summary>
    /// ボイスのボリュームの保存
    /// </summary>
    public static void SetVoiceVolume(float value)
    {
        SetFloatValue(KEY_SETTINGS_VOLUME_VOICE, value);
    }

    /// <summary>
    /// カットイン演出ON/OFFの保存
    /// </summary>
    public static void SetCutInDisplay(bool value)
    {
        SetBoolValue(KEY_CUTIN_DISPLAY, value);
    }

    /// <summary>
    /// カットイン演出ON/OFFの取得
    /// </summary>
    public static bool GetCutInDisplay()
    {
        // Cut-ins default to on, so only an explicitly stored false turns them off.
        return GetBoolValue(KEY_CUTIN_DISPLAY, true);
    }

    /// <summary>
    /// カードのお気に入り情報のセット
    /// </summary>
    public static void SetCardFavorite(Models.UserCard card, bool favorite)
    {
        // The key uses the UserCard's id field, while the obtained and NEW keys further down use
        // card_id. The card must not be null here.
        string key = string.Format(KEY_CARD_FAVORITE, card.id);
        // Un-favoriting deletes the key instead of writing false. IsCardFavorite reads a missing
        // key as false, so both states mean "not a favorite".
        if (favorite)
        {
            SetBoolValue(key, true);
        }
        else
        {
            RemoveKey(key);
        }
    }

    /// <summary>
    /// カードのお気に入りかの取得
    /// </summary>
    public static bool IsCardFavorite(Models.UserCard card)
    {
        bool favorite = false;
        // A null card counts as not a favorite.
        if (card != null)
        {
            string key = string.Format(KEY_CARD_FAVORITE, card.id);
            favorite = GetBoolValue(key, false);
        }
        return favorite;
    }

    /// <summary>
    /// ガジェットのお気に入り情報のセット
    /// </summary>
    public static void SetGadgetFavorite(Models.UserGadget gadget, bool favorite)
    {
        // Uses the same scheme as cards, keyed by the UserGadget's id: true is stored, and false
        // removes the key.
        string key = string.Format(KEY_GADGET_FAVORITE, gadget.id);
        if (favorite)
        {
            SetBoolValue(key, true);
        }
        else
        {
            RemoveKey(key);
        }
    }

    /// <summary>
    /// ガジェットのお気に入りかの取得
    /// </summary>
    public static bool IsGadgetFavorite(Models.UserGadget gadget)
    {
        bool favorite = false;
        if (gadget != null)
        {
            string key = string.Format(KEY_GADGET_FAVORITE, gadget.id);
            favorite = GetBoolValue(key, false);
        }
        return favorite;
    }

    #endregion

    #region チャレンジ

    /// <summary>
    /// 週間チャレンジのリセットタイムスタンプの取得
    /// </summary>
    public static long GetWeeklyChallengeResetTS()
    {
        return GetLongValue(KEY_WEEKLY_CHALLENGE_RESET_TS, 0L);
    }

    /// <summary>
    /// 週間チャレンジのリセットタイムスタンプを保存する
    /// </summary>
    public static void SetWeeklyChallengeResetTS(long ts)
    {
        SetLongValue(KEY_WEEKLY_CHALLENGE_RESET_TS, ts);
    }

    /// <summary>
    /// チャレンジのクリア状態を保存する
    /// </summary>
    public static void SetChallengeCompleted(Models.MasterData_Challenge challenge, bool completed)
    {
        // A null challenge is ignored.
        if (challenge != null)
        {
            // Periodic challenges use the weekly template and all others use the plain one. The
            // same challenge_id therefore has two independent flags, and IsChallengeCompleted must
            // branch on IsPeriodic in the same way.
            if (challenge.IsPeriodic)
            {
                string key = string.Format(KEY_WEEKLY_CHALLENGE_COMPLETED, challenge.challenge_id);
                SetBoolValue(key, completed);
            }
            else
            {
                string key = string.Format(KEY_CHALLENGE_COMPLETED, challenge.challenge_id);
                SetBoolValue(key, completed);
            }
        }
    }

    /// <summary>
    /// チャレンジのクリア状態を取得する
    /// </summary>
    public static bool IsChallengeCompleted(Models.MasterData_Challenge challenge)
    {
        bool completed = false;
        if (challenge != null)
        {
            if (challenge.IsPeriodic)
            {
                string key = string.Format(KEY_WEEKLY_CHALLENGE_COMPLETED, challenge.challenge_id);
                completed = GetBoolValue(key, false);
            }
            else
            {
                string key = string.Format(KEY_CHALLENGE_COMPLETED, challenge.challenge_id);
                completed = GetBoolValue(key, false);
            }
        }
        return completed;
    }

    #endregion

    #region カードのNEW情報

    /// <summary>
    /// カードを取得した記録の保存
    /// </summary>
    public static void SetCardObtained(Models.MasterData_Card card)
    {
        if (card != null)
        {
            // The obtained record and the NEW mark live under separate keys per card_id, so
            // marking a card obtained leaves its NEW state untouched.
            string key = string.Format(KEY_CARD_HISTORY, card.card_id);
            SetBoolValue(key, true);
        }
    }

    /// <summary>
    /// カードが取得済みかの取得
    /// </summary>
    public static bool IsCardObtained(Models.MasterData_Card card)
    {
        bool obtained = false;
        if (card != null)
        {
            string key = string.Format(KEY_CARD_HISTORY, card.card_id);
            obtained = GetBoolValue(key, false);
        }
        return obtained;
    }

    /// <summary>
    /// カードのNEW情報を削除する
    /// </summary>
    public static void SetCardNotNew(Models.MasterData_Card card)
    {
        if (card != null)
        {
            string key = string.Format(KEY_CARD_NEW, card.card_id);
            // This writes false instead of deleting the key, because a deleted key would make
            // IsCardNew fall back to true again.
            SetBoolValue(key, false);
        }
    }

    /// <summary>
    /// カードがNEW状態かの取得
    /// </summary>
    public static bool IsCardNew(Models.MasterData_Card card)
    {
        bool isNew = false;
        if (card != null)
        {
            string key = string.Format(KEY_CARD_NEW, card.card_id);
            // The default is true, so each card counts as NEW until SetCardNotNew stores false.
            // For card_id 7 with no key_card_new_7 saved, the result is true; a null card returns
            // false.
            isNew = GetBoolValue(key, true);
        }
        return isNew;
    }

    /// <summary>
    /// ガジェットを取得した記録の保存
    /// </summary>
    public static void SetGadgetObtained(Models.MasterData_Gadget gadget)
    {
        if (gadget != null)
        {
            string key = string.Format(KEY_GADGET_HISTORY, gadget.gadget_id);
            SetBoolValue(key, true);
        }
    }

    /// <summary>
    /// ガジェットが取得済みかの取得
    /// </summary>
    public static bool IsGadgetObtained(Models.MasterData_Gadget gadget)
    {
        bool obtained = false;
        if (gadget != null)
        {
            string key = string.Format(KEY_GADGET_HISTORY, gadget.gadget_id);
            obtained = GetBoolValue(key, false);
        }
        return obtained;
    }

    /// <summary>
    /// ガジェットのNEW情報を削除する
    /// </summary>
    public static void SetGadgetNotNew(Models.MasterData_Gadget gadget)
    {
        if (gadget != null)
        {
            string key = string.Format(KEY_GADGET_NEW, gadget.gadget_id);
            // False must be stored here as well, since a missing key reads as NEW.
            SetBoolValue(key, false);
        }
    }

    /// <summary>
    /// ガジェットがNEW状態かの取得
    /// </summary>
    public static bool IsGadgetNew(Models.MasterData_Gadget gadget)
    {
        bool isNew = false;
        if (gadget != null)
        {
            string key = string.Format(KEY_GADGET_NEW, gadget.gadget_id);
            // Like IsCardNew, this defaults to true for an unsaved gadget_id, while a null gadget
            // returns false.
            isNew = GetBoolValue(key, true);
        }
        return isNew;
    }

    #endregion

    #region バトル操作関連

    /// <summary>
    /// バトル操作方式の保存
    /// </summary>
    public static void SetBattleInputMode(int battleInputMode)
    {
        SetIntValue(KEY_BATTLE_INPUT_MODE, battleInputMode);
    }

    /// <summary>
    /// バトル操作方式の取得
    /// </summary>
    public static int GetBattleInputMode()
    {
        // Input mode 0 is used when none has been saved.
        return GetIntValue(KEY_BATTLE_INPUT_MODE, 0);
    }

    #endregion

    #region 交換所

    /// <summary>
    /// 購入制限アイテムのカウントセット
    /// </summary>
    public static void SetLimitExchangeItem(int shopID, int count)
    {
        // Each shopID has one counter. Saving replaces the previous count, and a shopID that was
        // never saved reads 0.
        string key = string.Format(KEY_LIMIT_EXCHANGE, shopID);

        SetIntValue(key, count);
    }

    /// <summary>
    /// 購入制限アイテムのカウント取得
    /// </summary>
    public static int GetLimitExchangeItem(int shopID)
    {
        string key = string.Format(KEY_LIMIT_EXCHANGE, shopID);

        return GetIntValue(key, 0);
    }

    #endregion

    #region 会話シーン

    /// <summary>
    /// 会話シーンを既読しているか
    /// </summary>
    public static bool IsADVRead(Models.MasterData_Adv adv)
    {
        // Returns false both for a null scene and for one never marked as read.
        if (adv != null)
        {
            string key = string.Format(KEY_ADV_READ, adv.adv_id);

            return GetBoolValue(key, false);
        }

        return false;
    }

    /// <summary>
    /// 会話シーンを既読状態にする
    /// </summary>
    public static void SetADVRead(Models.MasterData_Adv adv)
    {
        if (adv != null)
        {
            string key = string.Format(KEY_ADV_READ, adv.adv_id);

            SetBoolValue(key, true);
        }
    }

    #endregion

    #region 永続データ

    /// <summary>
    /// 永続データのフラグをつける
    /// </summary>
    public static void SetPostMigrationFlag()
    {
        // Both directions store an explicit value. ClearPostMigrationFlag writes false instead of
        // deleting, and IsPostMigrationFlagSet reads that the same as a missing key.
        SetBoolValue(KEY_POSTMIGRATION_KEY, true);
    }

    /// <summary>
    /// 永続データのフラグを削除する
    /// </summary>
    public static void ClearPostMigrationFlag()
    {
        SetBoolValue(KEY_POSTMIGRATION_KEY, false);
    }

    /// <summary>
    /// 永続データのフラグが存在するか
    /// </summary>
    public static bool IsPostMigrationFlagSet()
    {
        return GetBoolValue(KEY_POSTMIGRATION_KEY, false);
    }

    /// <summary>
    /// 誕生日入力をクリアする
    /// </summary>
    public static void ClearBirthday()
    {
        // This stores an empty string instead of removing the key. GetBirthday returns an empty
        // string in either case.
        SetBirthday(string.Empty);
    }

    /// <summary>
    /// 誕生日入力のセット
    /// yyyy-MM-dd形式で指定する
    /// </summary>
    public static void SetBirthday(string birthday)
    {
        SetStringValue(KEY_BIRTHDAY, birthday);
    }

    /// <summary>
    /// 誕生日入力の取得
    /// </summary>
    public static string GetBirthday()
    {
        return GetStringValue(KEY_BIRTHDAY, string.Empty);
    }

    #endregion

    #region 家計簿

    /// <summary>
    /// 当月で起こしたMPの消費
    /// </summary>
    public static int GetMonthlyExpenses()
    {
        // The month comparison uses the time from ApiManager, not the device clock.
        System.DateTime serverTime = ApiManager.GetCurrentServerTime();

        int currMonth = GetIntValue(KEY_BALANCE_CURR_MONTH, 0);
        int currYear = GetIntValue(KEY_BALANCE_CURR_YEAR, 0);

        // A change of month or year starts a new period: the new month and year are stored and the
        // total is reset to 0. The stored defaults of 0 never match a real month (1 to 12), so the
        // very first call always initializes. Example: stored month 4, server month 5 of the same
        // year, saved total 300; the keys become 5 and 0, and 0 is returned.
        if (serverTime.Month != currMonth || serverTime.Year != currYear)
        {
            SetIntValue(KEY_BALANCE_CURR_MONTH, serverTime.Month);
            SetIntValue(KEY_BALANCE_CURR_YEAR, serverTime.Year);
            SetIntValue(KEY_BALANCE_CURR_VALUE, 0);

            return 0;
        }

        return GetIntValue(KEY_BALANCE_CURR_VALUE, 0);
    }

    /// <summary>
    /// 消費したMPの加算
    /// </summary>
    public static void AddMonthlyExpenses(int valueToAdd)
    {
        // Reading through GetMonthlyExpenses applies any month rollover before the addition. With
        // 300 saved from the previous month and valueToAdd 50, the new total is 50, not 350.
        int balance = GetMonthlyExpenses();

        SetIntValue(KEY_BALANCE_CURR_VALUE, (balance + valueToAdd));
    }

    #endregion

    #region お知らせ

    public static int CheckForceNews()
    {
        // The forced-news ID list comes from the WebModelData singleton. Only the list itself is
        // checked for null, not the objects leading to it.
        var forceList = MonoSingleton<WebModelData>.GetInstance.UserInfos.news.force;
        if (forceList != null)
        {
            // Returns the first forced news ID, in list order, that has no read mark, or 0 when
            // all are read or the list is null. Example: with the force list [5, 8] and only 5
            // read, the result is 8.
            for (int i = 0; i < forceList.Count; i++)
            {
                bool isRead = GetBoolValue(string.Format(KEY_READ_NEWS, forceList[i]), false);
                if (!isRead)
                {
                    return forceList[i];
                }
            }
        }
        return 0;
    }

    public static bool CheckNoReadNews()
    {
        var newsList = MonoSingleton<WebModelData>.GetInstance.UserInfos.news.list;
        if (newsList != null)
        {
            for (int i = 0; i < newsList.Count; i++)
            {
                // Returns true at the first unread entry. An empty or null list reports nothing
                // unread.
                bool isRead = GetBoolValue(string.Format(KEY_READ_NEWS, newsList[i]), false);
                if (!isRead)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static void SetReadNewsDate()
    {
        var newsList = MonoSingleton<WebModelData>.GetInstance.UserInfos.news.list;
        if (newsList != null)
        {
            // Marks every entry of the regular news list as read. IDs that appear only in the
            // force list are not marked by this loop.
            for (int i = 0; i < newsList.Count; i++)
            {
                SetBoolValue(string.Format(KEY_READ_NEWS, newsList[i]), true);
            }
        }
    }

    #endregion

    #region ライブルール確認

    public static bool IsEventRuleRead(int eventID)
    {
        // Each event ID has its own read flag, which reads false until SetEventRuleRead stores
        // true.
        string key = string.Format(KEY_EVENTID, eventID);

        return GetBoolValue(key, false);
    }

    public static void SetEventRuleRead(int eventID)
    {
        string key = string.Format(KEY_EVENTID, eventID);

        SetBoolValue(key, true);
    }

    #endregion
}
