using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using AI;
using FirstStrike.Player;
using Models;

/// <summary>
/// Saved objects refer to alliances and nations by name only; loading resolves each name to the
/// live model of the scene, so a null reference is written as NOTSET or null and read back as null.
/// </summary>
public static class SaveLoadUtil
{
	static bool selectionOnly;

	/// <summary>
	/// A save is loaded into a running match of its alliances, so the slot's PlayerSelection is read
	/// first (every other Load is skipped) to start that match.
	/// </summary>
	public static void ReadSelection(int slot)
	{
		selectionOnly = true;
		try {
			using (FileStream file = File.OpenRead(SaveLoad.getSaveFilePath(slot)))
				SaveLoad.getBinaryFormatter().Deserialize(file);
		} finally {
			selectionOnly = false;
		}
	}

	public static bool SkipsLoad(object obj)
	{
		return selectionOnly && !(obj is PlayerSelection);
	}

	public static void WriteAllianceName(AllianceModel alliance, SerializationInfo info, string key)
	{
		info.AddValue(key, alliance != null ? alliance.Name : UsedAlliances.AllianceName.NOTSET);
	}

	public static void WriteAllianceNamesList(List<AllianceModel> alliances, SerializationInfo info, string key)
	{
		info.AddValue(key, alliances != null ? alliances.Select(a => a.Name).ToArray() : null);
	}

	public static void WriteNationName(NationModel nation, SerializationInfo info, string key)
	{
		info.AddValue(key, nation != null ? nation.NationName : null);
	}

	public static void WriteNationNamesList(List<NationModel> nations, SerializationInfo info, string key)
	{
		info.AddValue(key, nations != null ? nations.Select(n => n != null ? n.NationName : null).ToArray() : null);
	}

	public static void WriteNationNamesList(this SerializationInfo info, List<NationModel> nations, string key)
	{
		WriteNationNamesList(nations, info, key);
	}

	public static AllianceModel GetAllianceByName(SerializationInfo info, string key)
	{
		return GetAllianceByName((UsedAlliances.AllianceName)info.GetValue(key, typeof(UsedAlliances.AllianceName)));
	}

	public static AllianceModel GetAllianceByName(UsedAlliances.AllianceName allianceName)
	{
		AllianceView view = GameModel.UnityAllianceViews.FirstOrDefault(v => v.GetModel().Name == allianceName);
		return view != null ? view.GetModel() : null;
	}

	public static List<AllianceModel> GetAllianceByNameList(SerializationInfo info, string key)
	{
		var names = (UsedAlliances.AllianceName[])info.GetValue(key, typeof(UsedAlliances.AllianceName[]));
		return names != null ? names.Select(n => GetAllianceByName(n)).ToList() : null;
	}

	public static NationModel GetNationByName(SerializationInfo info, string key)
	{
		return GetNationByName(info.GetString(key));
	}

	public static NationModel GetNationByName(string nationName)
	{
		NationView view = GameModel.UnityNationViews.FirstOrDefault(v => v.GetModel().NationName == nationName);
		return view != null ? view.GetModel() : null;
	}

	public static List<NationModel> GetNationByNameList(this SerializationInfo info, string key)
	{
		var names = (string[])info.GetValue(key, typeof(string[]));
		return names != null ? names.Select(n => GetNationByName(n)).ToList() : null;
	}

	/// <summary>
	/// The minister of the nation's alliance that resumes a timed action after loading.
	/// </summary>
	public static Agent getAgent(NationModel nation, Subcommandante.Ministers minister)
	{
		return ((FirstStrike.Player.NPlayer)nation.Alliance.GetPlayer()).AI.getMinister(minister);
	}

	/// <summary>
	/// Drops what an earlier load left in SaveLoadMetaInfo before the next save file is read.
	/// </summary>
	public static void BeforeLoadCleanUp()
	{
		SaveLoadMetaInfo.expansions.Clear();
		SaveLoadMetaInfo.swmms.Clear();
	}
}
