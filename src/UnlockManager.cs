/*
 * Keeps the player's progress in one process-wide object: per-alliance played and won counters,
 * achievement flags, and unlock flags derived from them. LoadState merges values stored through
 * PlayerPrefsCommon into memory without lowering anything, and SaveState writes them back, raising
 * UnlockEvent when certain win counts step from one to two. Both then call
 * CheckDependenciesUnlocks to recompute the derived unlocks, recalculate a completion percentage,
 * and, when enabled, push stats and achievements to Steam. The other methods answer queries from
 * the rest of the game and detect continent conquests from the scene hierarchy. Every unlocked*
 * flag except unlockedKazakhstan is assigned only in CheckDependenciesUnlocks, so those flags stay
 * false until LoadState or SaveState has run.
 */
using System;
using UnityEngine;
using CydaNix;

public sealed class UnlockManager
{
    /// <summary>
    /// Created eagerly by the static initializer. The private constructor leaves Instance as the
    /// only way in, so every caller reads and writes the same counters.
    /// </summary>
    private static readonly UnlockManager _instance = new UnlockManager();
    private UnlockManager()
    {
    }

    /// <summary>
    /// Raised synchronously by SaveState and CheckContinentConquer with the alliance that has just
    /// become playable. Each raise site checks for subscribers first, so with no handlers nothing
    /// is raised.
    /// </summary>
    public event EventHandler<UnlockArgs> UnlockEvent;

    public static UnlockManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public int played = 0;
    public int won = 0;
	public int lost = 0;

    /// <summary>
    /// Each counter is persisted by LoadState and SaveState under a key spelled exactly like the
    /// field name, and NrOfGames sums all twelve.
    /// </summary>
    public int playedUSA = 0;
    public int playedWE = 0;
    public int playedNK = 0;
    public int playedRussia = 0;
    public int playedIP = 0;
    public int playedIsrael = 0;
    public int playedBrazil = 0;
    public int playedSA = 0;
    public int playedAustralia = 0;
    public int playedChina = 0;
    public int playedIran = 0;
    public int playedKasachstan = 0;

    /// <summary>
    /// Besides being persisted, the USA, WE, NK, Russia and IP counters gate unlocks: two or more
    /// wins unlock a follow-up alliance in CheckDependenciesUnlocks.
    /// </summary>
    public int wonUSA = 0;
    public int wonWE = 0;
    public int wonNK = 0;
    public int wonRussia = 0;
    public int wonIP = 0;
    public int wonIsrael = 0;
    public int wonBrazil = 0;
    public int wonSA = 0;
    public int wonAustralia = 0;
    public int wonChina = 0;
    public int wonIran = 0;
    public int wonKasachstan = 0;

    /// <summary>
    /// Set once by CheckContinentConquer and persisted. They are copied straight into
    /// unlockedBrazil, unlockedSA and unlockedAustralia.
    /// </summary>
    public bool conqueredSouthAmerica = false;
    public bool conqueredAfrica = false;
    public bool conqueredOzeania = false;

    /// <summary>
    /// Only unlockedKazakhstan is saved and loaded. The rest are recomputed from counters and
    /// conquest flags on every load and save, so assigning them directly lasts only until the next
    /// recompute.
    /// </summary>
    public bool unlockedUSA = false;
    public bool unlockedWesternEurope = false;
    public bool unlockedNorthKorea = false;
    public bool unlockedRussia = false;
    public bool unlockedBrazil = false;
    public bool unlockedSA = false;
    public bool unlockedIndia = false;
    public bool unlockedIsrael = false;
    public bool unlockedAustralia = false;
    public bool unlockedChina = false;
    public bool unlockedIran = false;
    public bool unlockedKazakhstan = false;

    /// <summary>
    /// unlockedAllCountries, wonAllCountries, the played*games flags and wonHCModeAllAlliances are
    /// derived in CheckDependenciesUnlocks. The other flags in this group are persisted as stored
    /// booleans.
    /// </summary>
    public bool unlockedAllCountries = false;
    public bool wonAllCountries = false;
    public bool foundTrueEnding = false;
	public bool wonAgainstEight = false;
	public bool wonAgainstNine = false;
	public bool wonAgainstTen = false;
	public bool decipheredMessage = false;
	public bool played10games = false;
	public bool played20games = false;
	public bool played50games = false;

	/// <summary>
	/// LoadState assigns these straight from storage instead of OR-ing them with memory, so a true
	/// value that was never saved becomes false on load.
	/// </summary>
	public bool wonHCModeUSA = false;
	public bool wonHCModeWE = false;
	public bool wonHCModeNK = false;
	public bool wonHCModeRussia = false;
	public bool wonHCModeIP = false;
	public bool wonHCModeIsrael = false;
	public bool wonHCModeBrazil = false;
	public bool wonHCModeSA = false;
	public bool wonHCModeAustralia = false;
	public bool wonHCModeChina = false;
	public bool wonHCModeIran = false;
	public bool wonHCModeKazakhstan = false;

	public bool wonHCModeAllAlliances = false;
	public bool usedTwitter = false;
	public bool usedFacebook = false;
	public bool lookedAtCredits = false;
	/// <summary>
	/// Completion percentage rounded to one decimal, rebuilt from scratch by
	/// calculateTotalPercentage after every load and save.
	/// </summary>
	public float totalpercentage = 0;
	/// <summary>
	/// Master switch for the Steam calls in SyncWithSteam and CheckContinentConquer. While it is
	/// false, neither makes any platform call.
	/// </summary>
	public bool SyncWithSteamAchievements = false;

	/// <summary>
	/// calculateTotalPercentage adds this step once per condition met, and it has 53 conditions, so
	/// 53 × 1.8867924 ≈ 100 when everything is met.
	/// </summary>
	float incrementPrecentage = 1.8867924f;
		
	public bool[] unlockarray = new bool[11];
	/// <summary>
	/// Persisted text. LoadState replaces the in-memory value only with a longer stored one, so the
	/// string never gets shorter on load.
	/// </summary>
	public string decryptedChars = string.Empty;

	/// <summary>
	/// Any stored value above zero reads as true. A missing key returns the default 0, which reads
	/// as false.
	/// </summary>
	public bool GetBool(string key)
	{
		return PlayerPrefsCommon.GetInt(key, 0) > 0;
	}

	/// <summary>
	/// Writes 1 or 0, matching the &gt; 0 test in GetBool.
	/// </summary>
	public void SetBool(string key, bool val)
	{
		PlayerPrefsCommon.SetInt(key, val ? 1 : 0);
	}

    /// <summary>
    /// Merges storage into memory instead of replacing it, then derives unlocks, syncs Steam and
    /// recomputes the percentage. It can be called repeatedly, and counters in memory never
    /// decrease.
    /// </summary>
    public void LoadState(){
		// Mathf.Max keeps whichever value is larger. Example: stored 3 and memory 5 leaves 5;
		// stored 7 and memory 5 gives 7.
		this.playedUSA = Mathf.Max(PlayerPrefsCommon.GetInt("playedUSA", 0), this.playedUSA);
		this.playedWE = Mathf.Max(PlayerPrefsCommon.GetInt("playedWE", 0), this.playedWE);
		this.playedNK = Mathf.Max(PlayerPrefsCommon.GetInt("playedNK", 0), this.playedNK);
		this.playedRussia = Mathf.Max(PlayerPrefsCommon.GetInt("playedRussia", 0), this.playedRussia);
		this.playedIP = Mathf.Max(PlayerPrefsCommon.GetInt("playedIP", 0), this.playedIP);
		this.playedIsrael = Mathf.Max(PlayerPrefsCommon.GetInt("playedIsrael", 0), this.playedIsrael);
		this.playedBrazil = Mathf.Max(PlayerPrefsCommon.GetInt("playedBrazil", 0), this.playedBrazil);
		this.playedSA = Mathf.Max(PlayerPrefsCommon.GetInt("playedSA", 0), this.playedSA);
		this.playedAustralia = Mathf.Max(PlayerPrefsCommon.GetInt("playedAustralia", 0), this.playedAustralia);
		this.playedChina = Mathf.Max(PlayerPrefsCommon.GetInt("playedChina", 0), this.playedChina);
		this.playedIran = Mathf.Max(PlayerPrefsCommon.GetInt("playedIran", 0), this.playedIran);
		this.playedKasachstan = Mathf.Max(PlayerPrefsCommon.GetInt("playedKasachstan", 0), this.playedKasachstan);
        this.wonUSA = Mathf.Max(PlayerPrefsCommon.GetInt("wonUSA", 0), this.wonUSA);
		this.wonWE = Mathf.Max(PlayerPrefsCommon.GetInt("wonWE", 0), this.wonWE);
		this.wonNK = Mathf.Max(PlayerPrefsCommon.GetInt("wonNK", 0), this.wonNK);
		this.wonRussia = Mathf.Max(PlayerPrefsCommon.GetInt("wonRussia", 0), this.wonRussia);
		this.wonIP = Mathf.Max(PlayerPrefsCommon.GetInt("wonIP", 0), this.wonIP);
		this.wonIsrael = Mathf.Max(PlayerPrefsCommon.GetInt("wonIsrael", 0), this.wonIsrael);
		this.wonBrazil = Mathf.Max(PlayerPrefsCommon.GetInt("wonBrazil", 0), this.wonBrazil);
		this.wonSA = Mathf.Max(PlayerPrefsCommon.GetInt("wonSA", 0), this.wonSA);
		this.wonAustralia = Mathf.Max(PlayerPrefsCommon.GetInt("wonAustralia", 0), this.wonAustralia);
		this.wonChina = Mathf.Max(PlayerPrefsCommon.GetInt("wonChina", 0), this.wonChina);
		this.wonIran = Mathf.Max(PlayerPrefsCommon.GetInt("wonIran", 0), this.wonIran);
		this.wonKasachstan = Mathf.Max(PlayerPrefsCommon.GetInt("wonKasachstan", 0), this.wonKasachstan);
		
		// OR-merge: a flag already true in memory stays true even when storage holds 0 or lacks
		// the key.
		conqueredSouthAmerica = GetBool("conqueredSouthAmerica") || conqueredSouthAmerica;
		conqueredAfrica = GetBool("conqueredAfrica") || conqueredAfrica;
		conqueredOzeania = GetBool("conqueredOzeania") || conqueredOzeania;
		// Loaded because CheckDependenciesUnlocks does not derive it; it is only ever granted
		// through GrantAccessToKazahstan.
		unlockedKazakhstan = GetBool("unlockedKazakhstan") || unlockedKazakhstan;
        foundTrueEnding = GetBool("foundTrueEnding") || foundTrueEnding;
		wonAgainstEight = GetBool("wonAgainstEight") || wonAgainstEight;
		wonAgainstNine = GetBool("wonAgainstNine") || wonAgainstNine;
		wonAgainstTen = GetBool("wonAgainstTen") || wonAgainstTen;
		decipheredMessage = GetBool("decipheredMessage") || decipheredMessage;
		lookedAtCredits = GetBool("lookedAtCredits") || lookedAtCredits;

		// Runs only while no "decryptedChars" key exists. It reads the older "decode" entry and
		// logs it; nothing from it is copied into decryptedChars.
		if(!PlayerPrefsCommon.HasKey("decryptedChars")) {
			Debug.Log("one time crypto migration");
			var legacyDecode = PlayerPrefsCommon.GetString("decode", string.Empty);
			Debug.Log("legacyDecode: " + legacyDecode);
		}
		// The current value is the default, so a missing key yields a string of equal length and
		// the test below leaves memory alone. Example: stored "abc" and memory "ab" gives "abc";
		// stored "a" keeps "ab".
		var loadedDecryptedChars = PlayerPrefsCommon.GetString("decryptedChars", decryptedChars);
		if(loadedDecryptedChars.Length > decryptedChars.Length) {
			decryptedChars = loadedDecryptedChars;
		}


		// Direct assignment, not the OR-merge used above: storage wins for the hardcore flags.
		wonHCModeUSA = GetBool("wonHCModeUSA");
		wonHCModeWE = GetBool("wonHCModeWE");
		wonHCModeNK = GetBool("wonHCModeNK");
		wonHCModeRussia = GetBool("wonHCModeRussia");
		wonHCModeIP = GetBool("wonHCModeIP");
		wonHCModeIsrael = GetBool("wonHCModeIsrael");
		wonHCModeBrazil = GetBool("wonHCModeBrazil");
		wonHCModeSA = GetBool("wonHCModeSA");
		wonHCModeAustralia = GetBool("wonHCModeAustralia");
		wonHCModeChina = GetBool("wonHCModeChina");
		wonHCModeIran = GetBool("wonHCModeIran");
		wonHCModeKazakhstan = GetBool("wonHCModeKazakhstan");
		// Must come before SyncWithSteam and calculateTotalPercentage, because both read the
		// derived unlock and threshold flags it sets.
		CheckDependenciesUnlocks();

		SyncWithSteam();
		calculateTotalPercentage();

    }

    /// <summary>
    /// Recomputes every derived flag from counters and stored flags. It is cheap and has no side
    /// effects beyond these fields, so calling it again is harmless.
    /// </summary>
    private void CheckDependenciesUnlocks()
	{	
		// The three starting alliances are playable unconditionally.
		unlockedUSA = true;
		unlockedWesternEurope = true;
		unlockedNorthKorea = true;

		// Strictly greater than one means two wins are needed. Example: wonUSA 1 leaves Russia
		// locked; wonUSA 2 unlocks it.
		unlockedRussia = wonUSA > 1;
        unlockedIndia = wonWE > 1;
		unlockedIsrael = wonNK > 1;

		// Continent conquests unlock directly, with no win count involved.
		unlockedBrazil = conqueredSouthAmerica;
		unlockedSA = conqueredAfrica;
		unlockedAustralia = conqueredOzeania;

        unlockedChina = wonRussia > 1;
		unlockedIran= wonIP > 1;

		// Also requires unlockedKazakhstan, which only GrantAccessToKazahstan or a stored true
		// value can supply.
		unlockedAllCountries = unlockedRussia && unlockedIndia && unlockedIsrael && unlockedBrazil && unlockedSA && unlockedAustralia && unlockedChina && unlockedIran && unlockedKazakhstan;
		// Needs at least one win with each of the twelve alliances, Kazakhstan included.
		wonAllCountries = wonUSA > 0 && wonWE > 0 && wonNK > 0 && wonRussia > 0 && wonIP > 0 && wonIsrael > 0 && wonBrazil > 0 && wonSA > 0 && wonAustralia > 0 && wonChina > 0 && wonIran > 0 && wonKasachstan > 0;

		var nrOfGames = NrOfGames();
		// Strict comparison: 10 games leaves played10games false, and the 11th game sets it.
		played10games = nrOfGames > 10;
		played20games = nrOfGames > 20;
		played50games = nrOfGames > 50;

		wonHCModeAllAlliances = 
			wonHCModeUSA &&
			wonHCModeWE &&
			wonHCModeNK &&
			wonHCModeRussia &&
			wonHCModeIP &&
			wonHCModeIsrael &&
			wonHCModeBrazil &&
			wonHCModeSA &&
			wonHCModeAustralia &&
			wonHCModeChina &&
			wonHCModeIran &&
			wonHCModeKazakhstan;
	}

	/// <summary>
	/// Pushes counters and derived flags to Steam only when SyncWithSteamAchievements is set,
	/// SteamManager is initialised and the GameID string is not "480". Otherwise it does nothing.
	/// </summary>
	void SyncWithSteam(){
		if(SyncWithSteamAchievements)
		{
			if(SteamManager.Initialized && SteamStatsAndAchievements.Instance.GameID != "480")
			{
				SteamStatsAndAchievements CheckStats = SteamStatsAndAchievements.Instance;
				
				// Uses the same sum as the played*games thresholds, so the stat and the local
				// flags agree.
				CheckStats.m_play_total = NrOfGames();
				
				
				// Eleven alliances have per-alliance stat fields here; USA wins reach Steam only
				// through m_win_total below.
				CheckStats.m_win_australia = wonAustralia;
				CheckStats.m_win_brazil = wonBrazil;
				CheckStats.m_win_china = wonChina;
				CheckStats.m_win_europe = wonWE;
				CheckStats.m_win_india = wonIP;
				CheckStats.m_win_iran = wonIran;
				CheckStats.m_win_israel = wonIsrael;
				CheckStats.m_win_kasachstan = wonKasachstan;
				CheckStats.m_win_north_korea = wonNK;
				CheckStats.m_win_russia = wonRussia;
				CheckStats.m_win_south_africa = wonSA;
				
				CheckStats.m_played_australia = playedAustralia;
				CheckStats.m_played_brazil = playedBrazil;
				CheckStats.m_played_china = playedChina;
				CheckStats.m_played_europe = playedWE;
				CheckStats.m_played_india = playedIP;
				CheckStats.m_played_iran = playedIran;
				CheckStats.m_played_israel = playedIsrael;
				CheckStats.m_played_kasachstan = playedKasachstan;
				CheckStats.m_played_north_korea = playedNK;
				CheckStats.m_played_russia = playedRussia;
				CheckStats.m_played_south_africa = playedSA;

				// Starts at 12 and subtracts one for each of the eight conditional alliances still
				// locked. Example: a fresh profile with all eight locked gives 12 − 8 = 4;
				// unlocking Russia and Brazil gives 6.
				int num = 12;
				if(!unlockedRussia){
					num--;
				}
				if(!unlockedIndia){
					num--;
				}
				if(!unlockedIsrael){
					num--;
				}
				if(!unlockedBrazil){
					num--;
				}
				if(!unlockedSA){
					num--;
				}
				if(!unlockedAustralia){
					num--;
				}
				if(!unlockedChina){
					num--;
				}
				if(!unlockedIran){
					num--;
				}

				CheckStats.m_unlocked_sw = num;
				CheckStats.m_win_total = wonAustralia+wonBrazil+wonChina+wonWE+wonIP+wonNK+wonUSA+wonIran+wonIsrael+wonKasachstan+wonRussia+wonSA;
				// Stats are stored before the achievement checks below run.
				CheckStats.StoreStats();
				                

				// Each set flag triggers a check on every sync, so already-earned achievements are
				// passed to CheckForUnlockAchievement again on later syncs.
				if(played10games){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_14_PLAYED_MORE_THAN_10);}
				if(played20games){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_15_PLAYED_MORE_THAN_20);}
				if(played50games){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_16_PLAYED_MORE_THAN_50);}

				if(decipheredMessage){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_13_DCIPHER_END_MSG);}
				
				if(wonAgainstEight){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_10_WIN_AGAINST_8);}
				if(wonAgainstNine){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_11_WIN_AGAINST_9);}
				if(wonAgainstTen){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_12_WIN_AGAINST_10);}
				
				if(foundTrueEnding){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_17_WORLD_PEACE);}
				
				if(wonAllCountries){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_09_WIN_AS_ALL);}
				if(unlockedAllCountries){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_08_UNLOCK_ALL_SW);}

				if(wonHCModeAustralia){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_50_HARDCORE_AUSTRALIA);}
				if(wonHCModeBrazil){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_48_HARDCORE_BRAZIL);}
				if(wonHCModeChina){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_46_HARDCORE_CHINA);}
				if(wonHCModeIP){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_44_HARDCORE_INDIA);}
				if(wonHCModeIran){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_47_HARDCORE_IRAN);}
				if(wonHCModeIsrael){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_45_HARDCORE_ISRAEL);}
				if(wonHCModeKazakhstan){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_51_HARDCORE_KASACHSTAN);}
				if(wonHCModeNK){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_42_HARDCORE_NK);}
				if(wonHCModeRussia){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_43_HARDCORE_RUSSIA);}
				if(wonHCModeSA){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_49_HARDCORE_SA);}
				if(wonHCModeUSA){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_40_HARDCORE_USA);}
				if(wonHCModeWE){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_41_HARDCORE_EUROPE);}

				if(wonHCModeAllAlliances){CheckStats.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_52_HARDCORE_ALL);}

				// Runs after the individual checks, so any stat-based achievements see the stats
				// stored above.
				CheckStats.CheckAllAchievements();
			}
		}
	}
	
	/// <summary>
	/// Writes every persisted value, raises UnlockEvent for win counts that just crossed an unlock
	/// threshold, recomputes derived flags, flushes storage, then recalculates the percentage and
	/// syncs Steam.
	/// </summary>
	public void SaveState(){

		// Played counters are written as-is, with none of the Max merge that LoadState uses.
		PlayerPrefsCommon.SetInt("playedUSA", this.playedUSA);
		PlayerPrefsCommon.SetInt("playedWE", this.playedWE);
		PlayerPrefsCommon.SetInt("playedNK", this.playedNK);
		PlayerPrefsCommon.SetInt("playedRussia", this.playedRussia);
		PlayerPrefsCommon.SetInt("playedIP", this.playedIP);
		PlayerPrefsCommon.SetInt("playedIsrael", this.playedIsrael);
		PlayerPrefsCommon.SetInt("playedBrazil", this.playedBrazil);
		PlayerPrefsCommon.SetInt("playedSA", this.playedSA);
		PlayerPrefsCommon.SetInt("playedAustralia", this.playedAustralia);
		PlayerPrefsCommon.SetInt("playedChina", this.playedChina);
		PlayerPrefsCommon.SetInt("playedIran", this.playedIran);
		PlayerPrefsCommon.SetInt("playedKasachstan", this.playedKasachstan);
		
       	// The old value must be read before the SetInt below overwrites it. The event fires only
       	// for an exact step from stored 1 to memory 2, matching the > 1 unlock rule. A jump from 0
       	// to 2 or from 1 to 3 between saves raises nothing.
       	var prevWonUSA = PlayerPrefsCommon.GetInt("wonUSA", 0);
	   	if(this.wonUSA == 2 && prevWonUSA == 1 && this.UnlockEvent != null) {
	   		var args = new UnlockArgs();
            args.AllianceName = Models.UsedAlliances.AllianceName.Russia;
			this.UnlockEvent(this, args);
		}
        PlayerPrefsCommon.SetInt("wonUSA", this.wonUSA);

		var prevWonWE = PlayerPrefsCommon.GetInt("wonWE", 0);
	   	if(this.wonWE == 2 && prevWonWE == 1 && this.UnlockEvent != null) {
	   		var args = new UnlockArgs();
            args.AllianceName = Models.UsedAlliances.AllianceName.IndiaPakistan;
			this.UnlockEvent(this, args);
		}
        PlayerPrefsCommon.SetInt("wonWE", this.wonWE);

        var prevWonNK = PlayerPrefsCommon.GetInt("wonNK", 0);
	   	if(this.wonNK == 2 && prevWonNK == 1 && this.UnlockEvent != null) {
	   		var args = new UnlockArgs();
            args.AllianceName = Models.UsedAlliances.AllianceName.Israel;
			this.UnlockEvent(this, args);
		}
        PlayerPrefsCommon.SetInt("wonNK", this.wonNK);

        // Same pattern: Russia's second win announces China.
        var prevWonRussia = PlayerPrefsCommon.GetInt("wonRussia", 0);
		if(this.wonRussia == 2 && prevWonRussia == 1 && this.UnlockEvent != null) {
	   		var args = new UnlockArgs();
            args.AllianceName = Models.UsedAlliances.AllianceName.China;
			this.UnlockEvent(this, args);
		} PlayerPrefsCommon.SetInt("wonRussia", this.wonRussia);

        // Same pattern: the IP alliance's second win announces Iran.
        var prevWonIP = PlayerPrefsCommon.GetInt("wonIP", 0);
		if(this.wonIP == 2 && prevWonIP == 1 && this.UnlockEvent != null) {
	   		var args = new UnlockArgs();
            args.AllianceName = Models.UsedAlliances.AllianceName.Iran;
			this.UnlockEvent(this, args);
		}

        PlayerPrefsCommon.SetInt("wonIP", this.wonIP);
		// The remaining win counters unlock nothing, so they are written without a previous-value
		// check.
		PlayerPrefsCommon.SetInt("wonIsrael", this.wonIsrael);
		PlayerPrefsCommon.SetInt("wonBrazil", this.wonBrazil);
		PlayerPrefsCommon.SetInt("wonSA", this.wonSA);
		PlayerPrefsCommon.SetInt("wonAustralia", this.wonAustralia);
		PlayerPrefsCommon.SetInt("wonChina", this.wonChina);
		PlayerPrefsCommon.SetInt("wonIran", this.wonIran);
		PlayerPrefsCommon.SetInt("wonKasachstan", this.wonKasachstan);
        
		// Booleans are stored as 1 or 0 through SetBool. unlockedKazakhstan is included because it
		// cannot be derived.
		SetBool("conqueredSouthAmerica", conqueredSouthAmerica);
        SetBool("conqueredAfrica", conqueredAfrica);
        SetBool("conqueredOzeania", conqueredOzeania);
        SetBool("foundTrueEnding", foundTrueEnding);
		SetBool("wonAgainstEight", wonAgainstEight);
		SetBool("wonAgainstNine", wonAgainstNine);
		SetBool("wonAgainstTen", wonAgainstTen);
		SetBool("decipheredMessage", decipheredMessage);
		SetBool("lookedAtCredits", lookedAtCredits);
		SetBool("unlockedKazakhstan", unlockedKazakhstan);

		SetBool("wonHCModeUSA", wonHCModeUSA);
		SetBool("wonHCModeWE", wonHCModeWE);
		SetBool("wonHCModeNK", wonHCModeNK);
		SetBool("wonHCModeRussia", wonHCModeRussia);
		SetBool("wonHCModeIP", wonHCModeIP);
		SetBool("wonHCModeIsrael", wonHCModeIsrael);
		SetBool("wonHCModeBrazil", wonHCModeBrazil);
		SetBool("wonHCModeSA", wonHCModeSA);
		SetBool("wonHCModeAustralia", wonHCModeAustralia);
		SetBool("wonHCModeChina", wonHCModeChina);
		SetBool("wonHCModeIran", wonHCModeIran);
		SetBool("wonHCModeKazakhstan", wonHCModeKazakhstan);

     	PlayerPrefsCommon.SetString("decryptedChars", decryptedChars);	

        // Recomputed from the values just written, so a caller that set a conquest flag sees the
        // matching unlocked flag once SaveState returns.
        CheckDependenciesUnlocks();

		// Flushes the writes above to persistent storage before the Steam sync.
		PlayerPrefsCommon.Save();

		calculateTotalPercentage();
		SyncWithSteam();

    }

	/// <summary>
	/// Rebuilds the percentage from zero each time, so calling it twice gives the same result.
	/// Example: three conditions met gives 3 × 1.8867924 = 5.6603772, which rounds to 5.7.
	/// </summary>
	void calculateTotalPercentage()
	{
		totalpercentage=0;
		if(playedUSA>0)totalpercentage+=incrementPrecentage;
		if(wonUSA>0)totalpercentage+=incrementPrecentage;

		if(unlockedRussia)totalpercentage+=incrementPrecentage;
		if(unlockedBrazil)totalpercentage+=incrementPrecentage;

		if(playedWE>0)totalpercentage+=incrementPrecentage;
		if(wonWE>0)totalpercentage+=incrementPrecentage;
		if(unlockedSA)totalpercentage+=incrementPrecentage;
		if(unlockedIndia)totalpercentage+=incrementPrecentage;

		if(playedNK>0)totalpercentage+=incrementPrecentage;
		if(wonNK>0)totalpercentage+=incrementPrecentage;
		if(unlockedIsrael)totalpercentage+=incrementPrecentage;
		if(unlockedAustralia)totalpercentage+=incrementPrecentage;

		if(playedRussia>0)totalpercentage+=incrementPrecentage;
		if(wonRussia>0)totalpercentage+=incrementPrecentage;
		if(unlockedChina)totalpercentage+=incrementPrecentage;

		if(playedIP>0)totalpercentage+=incrementPrecentage;
		if(wonIP>0)totalpercentage+=incrementPrecentage;
		if(unlockedIran)totalpercentage+=incrementPrecentage;

		if(playedIsrael>0)totalpercentage+=incrementPrecentage;
		if(wonIsrael>0)totalpercentage+=incrementPrecentage;

		if(playedBrazil>0)totalpercentage+=incrementPrecentage;
		if(wonBrazil>0)totalpercentage+=incrementPrecentage;

		if(playedSA>0)totalpercentage+=incrementPrecentage;
		if(wonSA>0)totalpercentage+=incrementPrecentage;

		if(playedAustralia>0)totalpercentage+=incrementPrecentage;
		if(wonAustralia>0)totalpercentage+=incrementPrecentage;

		if(playedChina>0)totalpercentage+=incrementPrecentage;
		if(wonChina>0)totalpercentage+=incrementPrecentage;

		if(playedIran>0)totalpercentage+=incrementPrecentage;
		if(wonIran>0)totalpercentage+=incrementPrecentage;

		if(unlockedAllCountries)totalpercentage+=incrementPrecentage;
		if(wonAllCountries)totalpercentage+=incrementPrecentage;

		if(foundTrueEnding)totalpercentage+=incrementPrecentage;

		if(wonAgainstEight)totalpercentage+=incrementPrecentage;
		if(wonAgainstNine)totalpercentage+=incrementPrecentage;
		if(wonAgainstTen)totalpercentage+=incrementPrecentage;

		if(decipheredMessage)totalpercentage+=incrementPrecentage;

		if(played10games)totalpercentage+=incrementPrecentage;
		if(played20games)totalpercentage+=incrementPrecentage;
		if(played50games)totalpercentage+=incrementPrecentage;

		if(wonHCModeUSA)totalpercentage+=incrementPrecentage;
		if(wonHCModeWE)totalpercentage+=incrementPrecentage;
		if(wonHCModeNK)totalpercentage+=incrementPrecentage;
		if(wonHCModeRussia)totalpercentage+=incrementPrecentage;
		if(wonHCModeIP)totalpercentage+=incrementPrecentage;
		if(wonHCModeIsrael)totalpercentage+=incrementPrecentage;
		if(wonHCModeBrazil)totalpercentage+=incrementPrecentage;
		if(wonHCModeSA)totalpercentage+=incrementPrecentage;
		if(wonHCModeAustralia)totalpercentage+=incrementPrecentage;
		if(wonHCModeChina)totalpercentage+=incrementPrecentage;
		if(wonHCModeIran)totalpercentage+=incrementPrecentage;
		if(wonHCModeKazakhstan)totalpercentage+=incrementPrecentage;
		if(wonHCModeAllAlliances)totalpercentage+=incrementPrecentage;


		// Scale by 10, round, and scale back to keep one decimal. Example: 56.603772 → 57 → 5.7.
		totalpercentage = totalpercentage *10;
		totalpercentage = Mathf.Round (totalpercentage);
		totalpercentage = totalpercentage/10;



	}


    /// <summary>
    /// True when nr is below the Size that Missions reports for the alliance. Valid lines are
    /// therefore 0 to Size−1, and any negative nr also passes.
    /// </summary>
    public bool CheckLineAvailability(int nr, Models.UsedAlliances.AllianceName alliance)
    {
        return nr < Missions.For(alliance).Size;
    }

    public int CheckNrOfLineAvailability(Models.UsedAlliances.AllianceName alliance)
    {
        return Missions.For(alliance).Size;
    }

    /// <summary>
    /// Idempotent: SaveState runs only on the first grant, and later calls change nothing.
    /// </summary>
    public void GrantAccessToKazahstan()
    {
        if (!unlockedKazakhstan)
        {
            unlockedKazakhstan = true;
            SaveState();
        }
    }

    /// <summary>
    /// Compares the raw int against each GoalMissions value cast to int and returns the flag or
    /// counter test for that goal. Any unmatched number returns false.
    /// </summary>
    public bool CheckGoalFinish(int mission)
    {
        switch (mission)
        {
            case (int)GoalMissions.RUSSIA:
                return unlockedRussia;
            case (int)GoalMissions.BRAZIL:
                return unlockedBrazil;
            case (int)GoalMissions.INDIA:
                return unlockedIndia;
            case (int)GoalMissions.SA:
                return unlockedSA;
            case (int)GoalMissions.ISRAEL:
                return unlockedIsrael;
            case (int)GoalMissions.AUSTRALIA:
                return unlockedAustralia;
            case (int)GoalMissions.CHINA:
                return unlockedChina;
            case (int)GoalMissions.IRAN:
                return unlockedIran;
            case (int)GoalMissions.ALL:
                return unlockedAllCountries;
		case (int)GoalMissions.WONALL:
				return wonAllCountries;
            case (int)GoalMissions.NINECOMP:
                return wonAgainstEight;
            case (int)GoalMissions.TENCOMP:
                return wonAgainstNine;
            case (int)GoalMissions.ELEVENCOMP:
                return wonAgainstTen;
            case (int)GoalMissions.DECIPHER:
                return decipheredMessage;
            case (int)GoalMissions.GAMES10:
                return played10games;
            case (int)GoalMissions.GAMES20:
                return played20games;
            case (int)GoalMissions.GAMES50:
                return played50games;
		case (int)GoalMissions.end:
				return foundTrueEnding;

		case (int)GoalMissions.PLAYEDUSA:
				return playedUSA > 0;
		case (int)GoalMissions.WONUSA:
				return wonUSA > 0;
		case (int)GoalMissions.PLAYEDWE:
				return playedWE > 0;
		case (int)GoalMissions.WONWE:
				return wonWE > 0;
		case (int)GoalMissions.PLAYEDNK:
				return playedNK > 0;
		case (int)GoalMissions.WONNK:
				return wonNK > 0;
		case (int)GoalMissions.PLAYEDRUSSIA:
				return playedRussia > 0;
		case (int)GoalMissions.WONRUSSIA:
				return wonRussia > 0;
		case (int)GoalMissions.PLAYEDIP:
				return playedIP > 0;
		case (int)GoalMissions.WONIP:
				return wonIP > 0;
		case (int)GoalMissions.PLAYEDISRAEL:
				return playedIsrael > 0;
		case (int)GoalMissions.WONISRAEL:
				return wonIsrael > 0;
		case (int)GoalMissions.PLAYEDCHINA:
				return playedChina > 0;
		case (int)GoalMissions.WONCHINA:
				return wonChina > 0;
		case (int)GoalMissions.PLAYEDIRAN:
				return playedIran > 0;
		case (int)GoalMissions.WONIRAN:
				return wonIran > 0;
		case (int)GoalMissions.PLAYEDBRAZIL:
				return playedBrazil > 0;
		case (int)GoalMissions.WONBRAZIL:
				return wonBrazil > 0;
		case (int)GoalMissions.PLAYEDSA:
				return playedSA > 0;
		case (int)GoalMissions.WONSA:
				return wonSA > 0;
		case (int)GoalMissions.PLAYEDAUSTRALIA:
				return playedAustralia > 0;
		case (int)GoalMissions.WONAUSTRALIA:
				return wonAustralia > 0;
		case (int)GoalMissions.WONHCUSA:
				return wonHCModeUSA;
		case (int)GoalMissions.WONHCWE:
				return wonHCModeWE;
		case (int)GoalMissions.WONHCNK:
				return wonHCModeNK;
		case (int)GoalMissions.WONHCRUSSIA:
				return wonHCModeRussia;
		case (int)GoalMissions.WONHCIP:
				return wonHCModeIP;
		case (int)GoalMissions.WONHCISRAEL:
				return wonHCModeIsrael;
		case (int)GoalMissions.WONHCBRAZIL:
				return wonHCModeBrazil;
		case (int)GoalMissions.WONHCSA:
				return wonHCModeSA;
		case (int)GoalMissions.WONHCAUSTRALIA:
				return wonHCModeAustralia;
		case (int)GoalMissions.WONHCCHINA:
				return wonHCModeChina;
		case (int)GoalMissions.WONHCIRAN:
				return wonHCModeIran;
		case (int)GoalMissions.WONHCKAZAKHSTAN:
				return wonHCModeKazakhstan;
		case (int)GoalMissions.WONHCALL:
				return wonHCModeAllAlliances;

        default:
            return false;
        }
    }

    /// <summary>
    /// Delegates to the alliance's mission set; nr is passed through unchecked.
    /// </summary>
    public bool CheckLineDone(int nr, Models.UsedAlliances.AllianceName alliance)
    {
        return Missions.For(alliance).Done(nr);
    }

    public string CheckLineMessage(int nr, Models.UsedAlliances.AllianceName alliance)
    {
        return Missions.For(alliance).Text(nr);
    }

    /// <summary>
    /// Only the three starting alliances can trigger a continent unlock. Any other alliance falls
    /// through the switch without effect.
    /// </summary>
    public void CheckContinentConquer(Models.NationModel targetNation)
    {
        switch (targetNation.Alliance.Name)
        {   
            case Models.UsedAlliances.AllianceName.USA:
                // The flag is tested first, so a continent already taken skips the scene scan, the
                // save and the event.
                if (!conqueredSouthAmerica && HasConqueredAllNationsOf(targetNation, "02_Continent_SA"))
                {
                    conqueredSouthAmerica = true;
                    // Saving first runs CheckDependenciesUnlocks, so unlockedBrazil is already
                    // true when UnlockEvent handlers run.
                    SaveState();

                    if (this.UnlockEvent != null)
                    {   
                        var args = new UnlockArgs();
                        args.AllianceName = Models.UsedAlliances.AllianceName.Brasil;
                        this.UnlockEvent(this, args);
                    }
					// Unlocks the conquest achievement directly, separate from the stats pushed by
					// SyncWithSteam inside SaveState.
					if(SyncWithSteamAchievements)
					{
						if(SteamManager.Initialized)
						{
							SteamStatsAndAchievements.Instance.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_01_OCCUPY_SA_AS_USA);
						}
					}
                }
                break;
            case Models.UsedAlliances.AllianceName.WesternEurope:
                if (!conqueredAfrica && HasConqueredAllNationsOf(targetNation, "04_Continent_AF"))
                {
                    conqueredAfrica = true;
                    SaveState();

                    if (this.UnlockEvent != null)
                    {
                        var args = new UnlockArgs();
                        args.AllianceName = Models.UsedAlliances.AllianceName.SouthAfrica;
                        this.UnlockEvent(this, args);
                    }
					if(SyncWithSteamAchievements)
					{
						if(SteamManager.Initialized)
						{
							SteamStatsAndAchievements.Instance.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_03_OCCUPY_A_AS_EUROPE);
						}
					}
                }
                break;
            case Models.UsedAlliances.AllianceName.NorthKorea:
                if (!conqueredOzeania && HasConqueredAllNationsOf(targetNation, "07_Continent_OZ"))
                {
                    conqueredOzeania = true;
                    SaveState();

                    if (this.UnlockEvent != null)
                    {
                        var args = new UnlockArgs();
                        args.AllianceName = Models.UsedAlliances.AllianceName.Australia;
                        this.UnlockEvent(this, args);
                    }
					if(SyncWithSteamAchievements)
					{
						if(SteamManager.Initialized)
						{
							SteamStatsAndAchievements.Instance.CheckForUnlockAchievement(SteamStatsAndAchievements.Achievement.FS_05_OCCUPY_OCEANIA_NK);
						}
					}
                }
                break;
        } 
    }

    /// <summary>
    /// Checks whether the target nation sits directly under the named continent object and whether
    /// every NationView beneath that object belongs to the target's alliance.
    /// </summary>
    private bool HasConqueredAllNationsOf(Models.NationModel targetNation, string gameObjectName)
    {
        // If the nation's parent object has a different name, this is not the continent being
        // tested, and the result is false.
        if (targetNation.Transform.parent.name == gameObjectName)
        {
            var nations = targetNation.Transform.parent.GetComponentsInChildren<NationView>();
			for (int i = 0; i < nations.Length; i++)
			{
				// Any single nation held by another alliance fails the whole continent. If no
				// NationView is found, the loop never runs and the result is true.
				if (nations[i].GetModel().Alliance != targetNation.Alliance)
				{
					return false;
				}    
			}
            return true;
        }

        return false;
    }

	/// <summary>
	/// Maps each alliance to its unlock flag. Values outside the listed cases return false.
	/// </summary>
	public bool IsAllianceUnlocked(Models.UsedAlliances.AllianceName allianceName){
		switch (allianceName) {
		case Models.UsedAlliances.AllianceName.USA:
			return unlockedUSA;
		case Models.UsedAlliances.AllianceName.WesternEurope:
			return unlockedWesternEurope;
		case Models.UsedAlliances.AllianceName.NorthKorea:
			return unlockedNorthKorea;
		case Models.UsedAlliances.AllianceName.Russia:
			return unlockedRussia;
		case Models.UsedAlliances.AllianceName.IndiaPakistan:
			return unlockedIndia;
		case Models.UsedAlliances.AllianceName.Israel:
			return unlockedIsrael;
		case Models.UsedAlliances.AllianceName.Brasil:
			return unlockedBrazil;
		case Models.UsedAlliances.AllianceName.SouthAfrica:
			return unlockedSA;
		case Models.UsedAlliances.AllianceName.Australia:
			return unlockedAustralia;
		case Models.UsedAlliances.AllianceName.China:
			return unlockedChina;
		case Models.UsedAlliances.AllianceName.Iran:
			return unlockedIran;
		case Models.UsedAlliances.AllianceName.Kazakhstan:
			return unlockedKazakhstan;
		default:
			return false;
		}
	}

	/// <summary>
	/// Each weapon is gated by one alliance's unlock flag. TRIDENT, STEALTHBOMBER and DIRTYROCKET
	/// use the three starting alliances, so they are available once CheckDependenciesUnlocks has
	/// run.
	/// </summary>
	public bool IsSuperWeaponUnlocked(SuperWeaponTypes weaponType)
	{
		switch (weaponType) {
		case SuperWeaponTypes.TSAR:
			return unlockedRussia;
		case SuperWeaponTypes.STEALTHBOMBER:
			return unlockedWesternEurope;
		case SuperWeaponTypes.COBALT:
			return unlockedIran;
		case SuperWeaponTypes.IRONDOME:
			return unlockedIsrael;
		case SuperWeaponTypes.INFILTRATORS:
			return unlockedBrazil;
		case SuperWeaponTypes.SATELLITE:
			return unlockedSA;
		case SuperWeaponTypes.HYPERSONIC:
			return unlockedChina;
		case SuperWeaponTypes.TRIDENT:
			return unlockedUSA;
		case SuperWeaponTypes.DIRTYROCKET:
			return unlockedNorthKorea;
		case SuperWeaponTypes.EMP:
			return unlockedIndia;
		case SuperWeaponTypes.ARSENALTHROWER:
			return unlockedKazakhstan;
		case SuperWeaponTypes.SILOROCKET:
			return unlockedAustralia;
		default:
			return false;
		}
	}

	/// <summary>
	/// Counts eleven flags and leaves out unlockedKazakhstan. After CheckDependenciesUnlocks has
	/// run, the first three are true, so the result lies between 3 and 11.
	/// </summary>
	public int GetNumOfUnlockedAlliances(){
		int count = 0;

		if (unlockedUSA)
			count++;
		if (unlockedWesternEurope)
			count++;
		if (unlockedNorthKorea)
			count++;
		if (unlockedRussia)
			count++;
		if (unlockedIndia)
			count++;
		if (unlockedIsrael)
			count++;
		if (unlockedBrazil)
			count++;
		if (unlockedSA)
			count++;
		if (unlockedAustralia)
			count++;
		if (unlockedChina)
			count++;
		if (unlockedIran)
			count++;

		return count;
	}

	/// <summary>
	/// Sums every played* counter. The played*games thresholds and the platform's
	/// total-games stat both come from this sum.
	/// </summary>
	public int NrOfGames()
	{
		// Includes playedKasachstan, which calculateTotalPercentage does not test on its own.
		int numOfGames = 0;
		numOfGames+=playedUSA;
		numOfGames+=playedWE;
		numOfGames+=playedNK;
		numOfGames+=playedRussia;
		numOfGames+=playedIP;
		numOfGames+=playedIsrael;
		numOfGames+=playedBrazil;
		numOfGames+=playedSA;
		numOfGames+=playedAustralia;
		numOfGames+=playedChina;
		numOfGames+=playedIran;
		numOfGames+=playedKasachstan;


		return numOfGames;
	}
}
