/*
 * Holds every master data table as a public field and fills them by reflection from one decoded
 * JSON object. LoadOrDownloadMaster reads the cached file for a version, or downloads and caches
 * it, then decodes and loads it. Progress moves from 0 to 0.5 to 1, and IsLoaded becomes true only
 * when Load finishes. The static helpers check quest clears against the user's quest records and
 * check periods against the server time.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using BestHTTP;
using UnityEngine;

namespace Models
{
	/// <summary>
	/// All master data tables. The master data file is one JSON object: "version" and, for each
	/// table, the property name below with an array of rows whose keys are the row's member names.
	/// A downloaded file is kept under Application.persistentDataPath per version.
	/// </summary>
	public class MasterData
	{
		/// <summary>
		/// Load walks every public field of this class, so each field here must be a type with a
		/// LoadRows method taking an ArrayList. The field's name is its JSON key.
		/// </summary>
		public MasterData_Achievements Achievements = new MasterData_Achievements();
		public MasterData_Advs Advs = new MasterData_Advs();
		public MasterData_Areas Areas = new MasterData_Areas();
		public MasterData_Cards Cards = new MasterData_Cards();
		public MasterData_CardEvolutions CardEvolutions = new MasterData_CardEvolutions();
		public MasterData_CardLevels CardLevels = new MasterData_CardLevels();
		public MasterData_Challenges Challenges = new MasterData_Challenges();
		public MasterDataTable<MasterData_ChallengeReward> ChallengeRewards = new MasterDataTable<MasterData_ChallengeReward>();
		public MasterData_Chapters Chapters = new MasterData_Chapters();
		public MasterData_Characters Characters = new MasterData_Characters();
		public MasterDataTable<MasterData_CharacterLevel> CharacterLevels = new MasterDataTable<MasterData_CharacterLevel>();
		public MasterData_Configs Configs = new MasterData_Configs();
		public MasterData_Enemies Enemies = new MasterData_Enemies();
		public MasterData_Events Events = new MasterData_Events();
		public MasterData_Gachas Gachas = new MasterData_Gachas();
		public MasterData_GachaBonuses GachaBonuses = new MasterData_GachaBonuses();
		public MasterData_GachaEffects GachaEffects = new MasterData_GachaEffects();
		public MasterDataTable<MasterData_GachaPrice> GachaPrices = new MasterDataTable<MasterData_GachaPrice>();
		public MasterData_Gadgets Gadgets = new MasterData_Gadgets();
		public MasterData_GadgetEvolutions GadgetEvolutions = new MasterData_GadgetEvolutions();
		public MasterData_Items Items = new MasterData_Items();
		public MasterData_Lessons Lessons = new MasterData_Lessons();
		public MasterDataTable<MasterData_LessonRewardObject> LessonRewardObjects = new MasterDataTable<MasterData_LessonRewardObject>();
		public MasterData_LoginBonuses LoginBonuses = new MasterData_LoginBonuses();
		public MasterDataTable<MasterData_MapGroup> MapGroups = new MasterDataTable<MasterData_MapGroup>();
		public MasterDataTable<MasterData_PassiveSkill> PassiveSkills = new MasterDataTable<MasterData_PassiveSkill>();
		public MasterDataTable<MasterData_PassiveSkillEffect> PassiveSkillEffects = new MasterDataTable<MasterData_PassiveSkillEffect>();
		public MasterData_Periods Periods = new MasterData_Periods();
		public MasterDataTable<MasterData_Quest_Campaign> QuestCampaigns = new MasterDataTable<MasterData_Quest_Campaign>();
		public MasterData_QuestMissions QuestMissions = new MasterData_QuestMissions();
		public MasterData_Quests Quests = new MasterData_Quests();
		public MasterDataTable<MasterData_Rarity> Rarities = new MasterDataTable<MasterData_Rarity>();
		public MasterData_Shops Shops = new MasterData_Shops();
		public MasterData_ShopObjects ShopObjects = new MasterData_ShopObjects();
		public MasterData_Stones Stones = new MasterData_Stones();
		public MasterData_Tickets Tickets = new MasterData_Tickets();
		public MasterData_Tips Tips = new MasterData_Tips();
		public MasterData_UserLevels UserLevels = new MasterData_UserLevels();

		public bool IsLoaded { get; private set; }

		public float Progress { get; private set; }

		public string MasterVersion { get; private set; }

		public IEnumerator LoadOrDownloadMaster(string version)
		{
			// Both values are reset first, so anything polling them sees that a reload is in
			// progress.
			IsLoaded = false;
			Progress = 0f;
			// The version is part of the file name, so each version has its own cached file and a
			// new version forces a download.
			string path = Path.Combine(Application.persistentDataPath, "masterdata_" + version + ".json");
			// An existing cache file is used as it is, and its contents are not checked.
			string text = File.Exists(path) ? File.ReadAllText(path) : null;
			if (text == null)
			{
				// The callback sets text only for a successful response. A missing or failed
				// response leaves it null, which the check after Send treats as failure.
				HTTPRequest request = new HTTPRequest(new Uri(GameConfig.MasterDataURL), (HTTPRequest req, HTTPResponse resp) =>
				{
					if (resp != null && resp.IsSuccess)
					{
						text = resp.DataAsText;
					}
				});
				yield return request.Send();
				if (text == null)
				{
					// On failure IsLoaded stays false and Progress stays 0, and OK on the dialog
					// resets the game.
					Debug.LogError("Master data download failed : " + GameConfig.MasterDataURL);
					DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_GENERIC_NETWORK"), ResetSceneController.ResetGame);
					yield break;
				}
				// The raw download is written before decoding, so the cache holds exactly what the
				// server sent.
				File.WriteAllText(path, text);
			}
			Progress = 0.5f;
			// Yielding a frame after Progress reaches 0.5 lets that value show before the decode
			// and load run together in the next frame.
			yield return null;
			Load(HTTP.JsonSerializer.Decode<Hashtable>(text));
			Progress = 1f;
		}

		/// <summary>
		/// Fills every table from the decoded file; a table missing from it is left empty.
		/// </summary>
		public void Load(Hashtable data)
		{
			foreach (FieldInfo field in GetType().GetFields())
			{
				// Besides a missing key, the as ArrayList cast gives null for a value that is not
				// an array, and LoadRows receives that null.
				field.FieldType.GetMethod("LoadRows").Invoke(field.GetValue(this), new object[] { data[field.Name] as ArrayList });
			}
			// MasterVersion comes from the file itself, not from the version argument used for the
			// cache path.
			MasterVersion = data["version"] as string;
			IsLoaded = true;
		}

		/// <summary>
		/// True when the quest has been won; quest id 0 stands for no condition.
		/// </summary>
		public static bool IsQuestCleared(int questID)
		{
			if (questID == 0)
			{
				return true;
			}
			UserQuestModel quest = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserQuestFromQuestID(questID);
			// A quest with no user record counts as not cleared.
			return quest != null && quest.win_cnt > 0;
		}

		/// <summary>
		/// True when the server time is within [openedAt, closedAt); 0 leaves that side open.
		/// </summary>
		public static bool IsInPeriod(long openedAt, long closedAt)
		{
			long now = ApiManager.GetCurrentServerTimeStamp();
			// For example, openedAt 100 and closedAt 200 give true at 100 and 199 and false at
			// 200. With both at 0 the result is true at any time.
			return (openedAt == 0 || openedAt <= now) && (closedAt == 0 || now < closedAt);
		}
	}
}
