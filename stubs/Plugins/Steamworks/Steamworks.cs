// Stand-in for Steamworks.NET (SteamManager; Steamworks: SteamFriends, SteamUtils, SteamUserStats, AppId_t): a Steam client always signed in under one fixed persona name, keeping stats and achievements in memory.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get { return true; } }
}

namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value) { m_AppId = value; }

		public override string ToString() { return m_AppId.ToString(); }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return "Player"; }
	}

	public static class SteamUtils
	{
		// No app is registered with this client, so the id is Steam's invalid id 0.
		public static AppId_t GetAppID() { return new AppId_t(0); }
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly HashSet<string> achievements = new HashSet<string>();

		public static bool SetStat(string pchName, int nData)
		{
			stats[pchName] = nData;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = achievements.Contains(pchName);
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			achievements.Add(pchName);
			return true;
		}

		// Stats live in memory here, so there is nothing to upload.
		public static bool StoreStats() { return true; }
	}
}
