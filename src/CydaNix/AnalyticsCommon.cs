/*
 * Wraps a shared GoogleUniversalAnalytics tracker behind static helpers that take string-array
 * keys. startSession copies the tracker from Analytics.gua, and while that copy is null every
 * helper does nothing. Event keys are read as category, action and label, screen keys by their
 * third entry only, and social keys as network, action and target. Custom dimension and metric
 * values go out on their own screenview hits under fixed screen names.
 */
using System;
using UnityEngine;
using Evdarel.Billing;

namespace CydaNix
{
	public class AnalyticsCommon
	{

		/// <summary>
		/// Two-entry keys such as some of these have no label, and GUAEventHit pads them to three
		/// entries.
		/// </summary>
		public static string[] GUA_EV_GAME_START = new string[] { "Game", "Start" };
		public static string[] GUA_EV_GAME_RESTART = new string[] { "Game", "Restart" };
		public static string[] GUA_EV_GAME_QUIT = new string[] { "Game", "Quit" };
		public static string[] GUA_EV_GAME_OVER_LOST = new string[] { "Game", "GameOver", "Lost" };
		public static string[] GUA_EV_GAME_OVER_WON = new string[] { "Game", "GameOver", "Won" };
		public static string[] GUA_EV_GAME_OVER_TRUE_ENDING = new string[] { "Game", "GameOver", "TrueEnding" };
		public static string[] GUA_EV_GAME_PAUSE = new string[] { "Game", "Pause" };
		public static string[] GUA_EV_GAME_RESUME = new string[] { "Game", "Resume" };

		/// <summary>
		/// Every screen key starts with Screen and Show, and GUAScreenHit sends only the third
		/// entry, such as Title_1a.
		/// </summary>
		public static string[] GUA_SCREEN_TITLE = new string[] {"Screen", "Show", "Title_1a" };
		public static string[] GUA_SCREEN_START = new string[] {"Screen", "Show", "Start_1b" };
		public static string[] GUA_SCREEN_CREDITS = new string[] {"Screen", "Show", "Credits_1c" };
		public static string[] GUA_SCREEN_SELECT = new string[] {"Screen", "Show", "Select_1d" };
		public static string[] GUA_SCREEN_GAME = new string[] {"Screen", "Show", "Game_2a" };
		public static string[] GUA_SCREEN_PAUSE = new string[] {"Screen", "Show", "Pause_2b" };
		public static string[] GUA_SCREEN_RESEARCH = new string[] {"Screen", "Show", "Research_2c" };
		public static string[] GUA_SCREEN_RESULTS = new string[] {"Screen", "Show", "Results_3a" };
		public static string[] GUA_SCREEN_DIPLOMACY = new string[] {"Screen", "Show", "Diplomacy_2d" };
		public static string[] GUA_SCREEN_TWITTER = new string[] {"Screen", "Show", "Twitter" };
		public static string[] GUA_SCREEN_FB = new string[] {"Screen", "Show", "Facebook" };

		public static string[] GUA_EV_SCREEN_TUTORIAL = new string[] { "Screen", "Show", "Tutorial" };

		public static string[] GUA_ANNOUNCMENT_WEBSITE = new string[] { "Announcement", "Website" };

		public static string[] GUA_EV_IAP_SUPPORTED = new string[] {"IAP","Supported" };
		public static string[] GUA_EV_IAP_NOT_SUPPORTED = new string[] {"IAP","NotSupported" };
		/// <summary>
		/// These keep the screen key shape, so GUAScreenHit would send names such as IAP_Show as
		/// screen views.
		/// </summary>
		public static string[] GUA_PSEUDOSCREEN_IAP_SHOW = new string[] {"Screen", "Show", "IAP_Show" };
		public static string[] GUA_PSEUDOSCREEN_IAP_CANCEL = new string[] {"Screen", "Show", "IAP_Cancel" };
		public static string[] GUA_PSEUDOSCREEN_IAP_TRIGGER = new string[] {"Screen", "Show", "IAP_Trigger" };
		public static string[] GUA_EV_IAP_SUCCCESS = new string[] {"IAP","Buy","Success" };
		public static string[] GUA_EV_IAP_FAILURE = new string[] {"IAP","Buy","Failure" };
	
		public static string[] GUA_EV_ADS_SUPPORTED = new string[] {"ADS","Supported" };
		public static string[] GUA_EV_ADS_UNSUPPORTED = new string[] {"ADS","NotSupported" };
		public static string[] GUA_PSEUDOSCREEN_AD_REQUEST = new string[] {"Screen", "Show", "Ad_Request" };
		public static string[] GUA_PSEUDOSCREEN_AD_NOT_READY = new string[] {"Screen", "Show", "Ad_Not_Ready" };
		public static string[] GUA_PSEUDOSCREEN_AD_SHOW = new string[] {"Screen", "Show", "Ad_Show" };
		public static string[] GUA_PSEUDOSCREEN_AD_CB_FINISHED = new string[] {"Screen", "Show", "Ad_CB_Finished" };
		public static string[] GUA_PSEUDOSCREEN_AD_CB_SKIPPED = new string[] {"Screen", "Show", "Ad_CB_Skipped" };
		public static string[] GUA_PSEUDOSCREEN_AD_CB_FAILED = new string[] {"Screen", "Show", "Ad_CB_Failed" };

		/// <summary>
		/// GUASocialHit replaces %target% in the third entry when it is given a non-empty target.
		/// </summary>
		public static string[] GUA_SMI_TWITTER_STATUS = new string[] {"Twitter", "Tweet", "%target%" };
		public static string[] GUA_SMI_TWITTER_STATUS_OK = new string[] {"Twitter", "Tweet", "success" };
		public static string[] GUA_SMI_TWITTER_STATUS_FAIL = new string[] {"Twitter", "Tweet", "fail" };

		public static string[] GUA_SMI_FB_STATUS = new string[] {"Facebook", "Share", "%target%" };

		private static GoogleUniversalAnalytics gua;
		private Analytics gau;

		/// <summary>
		/// Both entries use index 1, one as a dimension slot and one as a metric slot.
		/// </summary>
		public static CustomDimMet GUA_CUST_DIM_PLAYER_ALLIANCE = new CustomDimMet("PlayerAlliance", 1 );
		public static CustomDimMet GUA_CUST_MET_ENEMIES = new CustomDimMet ("NumCPUEnemies", 1 );

		/// <summary>
		/// It only stores the tracker held by Analytics.gua at call time, so if that is still null,
		/// later hits stay silent.
		/// </summary>
		public static void startSession(string apiKey) {
			gua = Analytics.gua;
		}

		public static void GUAEventHit(string[] keyArray) {
			if (gua != null) {
				// Array.Resize pads with a null entry, so {"IAP","Supported"} is sent as category
				// IAP, action Supported and a null label.
				if (keyArray.Length < 3) {
					Array.Resize (ref keyArray, 3);
				}
				gua.sendEventHit (keyArray [0], keyArray [1], keyArray [2], -1);
			}
		}

		public static void GUAScreenHit(string[] keyArray) {
			if (gua != null) {
				// Only the third entry is read, so a key needs at least three entries.
				gua.sendAppScreenHit (keyArray [2]);
			}
		}


		public static void GUASocialHit(string[] keyArray, string target = "") {
			if (gua != null) {
				string socialTarget = keyArray [2];
				// With target "win", {"Facebook","Share","%target%"} is sent as network Facebook,
				// action Share and target win. Without a target, the third entry goes out
				// unchanged.
				if (target != string.Empty) {
					socialTarget = socialTarget.Replace ("%target%", target);
				}
				gua.sendSocialHit (keyArray [0], keyArray [1], socialTarget);
			}
		}

		public static void GUACustomDimPlayerAlliance(CustomDimMet dimMet, string alliance) {
			if (gua != null) {
				// The hit is built step by step: it begins a screenview, adds the value at
				// dimMet.Index, names the screen and sends. When analyticsDisabled is set, all of
				// that is skipped. Key is never sent.
				if (gua.analyticsDisabled) {
					return;
				}
				gua.beginHit(GoogleUniversalAnalytics.HitType.Screenview);
				gua.addCustomDimension (dimMet.Index, alliance);
				gua.addScreenName ("fakeScreenCustDim");
				gua.sendHit ();
			}
		}
		public static void GUACustomMetCPUEnemies(CustomDimMet dimMet, int numCPUEnemies) {
			if (gua != null) {
				if (gua.analyticsDisabled) {
					return;
				}
				gua.beginHit(GoogleUniversalAnalytics.HitType.Screenview);
				// This is the metric counterpart of the dimension hit above, carrying an integer
				// value instead of a string.
				gua.addCustomMetric (dimMet.Index, numCPUEnemies);
				gua.addScreenName ("fakeScreenCustMet");
				gua.sendHit ();
			}
		}

	}

	/// <summary>
	/// Pairs a name with a custom slot number, and the helpers send only Index.
	/// </summary>
	public struct CustomDimMet{
		public string Key;
		public int Index;

		public CustomDimMet(string k, int i){
			Key = k;
			Index = i;
		}
	}
}
