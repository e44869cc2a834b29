using System.Collections.Generic;
using Models;

/// <summary>
/// What loading collects to restore once every nation and alliance is in place: the expansions in
/// progress (NationModel.Load) and the super weapon managers (SuperWeaponManagerModel.Load).
/// </summary>
public static class SaveLoadMetaInfo
{
	public static List<ExpansionInfo> expansions = new List<ExpansionInfo>();
	public static List<SWMMInfo> swmms = new List<SWMMInfo>();

	public class ExpansionInfo
	{
		public string attacker;
		public string target;
		public float progress;

		public ExpansionInfo(string attacker, string target, float progress)
		{
			this.attacker = attacker;
			this.target = target;
			this.progress = progress;
		}
	}

	public class SWMMInfo
	{
		public UsedAlliances.AllianceName alliance;
		public bool isHuman;
		public SuperWeaponTypes[] swts;
	}
}
