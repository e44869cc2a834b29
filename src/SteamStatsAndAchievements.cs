using System.Reflection;
using Steamworks;
using UnityEngine;

/// <summary>
/// Hands the game's play, win and unlock counters (the m_ fields, set by UnlockManager) and its
/// achievements to Steam. Changes are uploaded from Update once Steam is up.
/// </summary>
public class SteamStatsAndAchievements : MonoBehaviour
{
	public enum Achievement
	{
		FS_01_OCCUPY_SA_AS_USA, FS_03_OCCUPY_A_AS_EUROPE, FS_05_OCCUPY_OCEANIA_NK,
		FS_08_UNLOCK_ALL_SW, FS_09_WIN_AS_ALL, FS_10_WIN_AGAINST_8, FS_11_WIN_AGAINST_9, FS_12_WIN_AGAINST_10,
		FS_13_DCIPHER_END_MSG, FS_14_PLAYED_MORE_THAN_10, FS_15_PLAYED_MORE_THAN_20, FS_16_PLAYED_MORE_THAN_50,
		FS_17_WORLD_PEACE, FS_40_HARDCORE_USA, FS_41_HARDCORE_EUROPE, FS_42_HARDCORE_NK, FS_43_HARDCORE_RUSSIA,
		FS_44_HARDCORE_INDIA, FS_45_HARDCORE_ISRAEL, FS_46_HARDCORE_CHINA, FS_47_HARDCORE_IRAN, FS_48_HARDCORE_BRAZIL,
		FS_49_HARDCORE_SA, FS_50_HARDCORE_AUSTRALIA, FS_51_HARDCORE_KASACHSTAN, FS_52_HARDCORE_ALL
	}

	public static SteamStatsAndAchievements Instance { get; private set; }

	public int m_play_total, m_win_total, m_unlocked_sw;
	public int m_played_australia, m_played_brazil, m_played_china, m_played_europe, m_played_india, m_played_iran,
		m_played_israel, m_played_kasachstan, m_played_north_korea, m_played_russia, m_played_south_africa;
	public int m_win_australia, m_win_brazil, m_win_china, m_win_europe, m_win_india, m_win_iran,
		m_win_israel, m_win_kasachstan, m_win_north_korea, m_win_russia, m_win_south_africa;

	private bool storeStats;

	public string GameID {
		get { return SteamUtils.GetAppID().ToString(); }
	}

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (storeStats && SteamManager.Initialized)
			storeStats = !SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Each m_ field is the stat named without its "m_" prefix.
	/// </summary>
	public void StoreStats()
	{
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (field.Name.StartsWith("m_"))
				SteamUserStats.SetStat(field.Name.Substring(2), (int)field.GetValue(this));
		storeStats = true;
	}

	public void CheckForUnlockAchievement(Achievement achievement)
	{
		bool achieved;
		if (SteamUserStats.GetAchievement(achievement.ToString(), out achieved) && !achieved) {
			SteamUserStats.SetAchievement(achievement.ToString());
			storeStats = true;
		}
	}

	/// <summary>
	/// Unlocks the achievements that the stats alone decide.
	/// </summary>
	public void CheckAllAchievements()
	{
		if (m_play_total > 10) CheckForUnlockAchievement(Achievement.FS_14_PLAYED_MORE_THAN_10);
		if (m_play_total > 20) CheckForUnlockAchievement(Achievement.FS_15_PLAYED_MORE_THAN_20);
		if (m_play_total > 50) CheckForUnlockAchievement(Achievement.FS_16_PLAYED_MORE_THAN_50);
	}
}
