/*
 * Builds the one-line texts that the menu switcher queues as alerts. Each subclass passes the base
 * constructor a localization key, an English fallback format and its arguments, and the text is
 * formatted once, at construction. Alliance names are localized under their lowercased name, with
 * the name itself as fallback.
 */
using System;
using Localization;
using Models;

namespace FirstStrike.Alerts {
    /// <summary>
    /// A message the menu switcher shows for a few seconds. Text is localized when the alert is
    /// built; the fallbacks are format strings whose {0} and {1} take the constructor arguments.
    /// </summary>
    public class MenuSwitcherAlert {
        public string Text { get; protected set; }

        protected MenuSwitcherAlert(string key, string fallback, params object[] args) {
            // String.Format throws if the localized text uses a placeholder index beyond the
            // arguments given, so a translation must use no more placeholders than its fallback;
            // ProspectiveImpactAlert, for one, passes none.
            Text = String.Format(LocalizationManager.getLocalizedString(key, fallback), args);
        }
    }

    public class SurrenderAlert : MenuSwitcherAlert {
        /// <summary>
        /// For example, USA with isDestroyed true looks up "ALERT_AllianceDestroyed" and fills {0}
        /// with the text under "usa".
        /// </summary>
        public SurrenderAlert(UsedAlliances.AllianceName name, bool isDestroyed)
            : base(isDestroyed ? "ALERT_AllianceDestroyed" : "ALERT_AllianceSurrendered", isDestroyed ? "{0} was destroyed" : "{0} surrendered",
                LocalizationManager.getLocalizedString(name.ToString().ToLower(), name.ToString())) { }
    }

    public class FirstStrikeAlert : MenuSwitcherAlert {
        public FirstStrikeAlert(string allianceLocName) : base("ALERT_FirstStrike", "{0} launched a first strike", allianceLocName) { }
    }

    public class ProspectiveImpactAlert : MenuSwitcherAlert {
        public ProspectiveImpactAlert() : base("ALERT_ProspectiveImpact", "Missile impact expected") { }
    }

    public class ArsenalReductionAlert : MenuSwitcherAlert {
        public ArsenalReductionAlert(string allianceName)
            : base("ALERT_ArsenalReduction", "{0} reduced its arsenal", LocalizationManager.getLocalizedString(allianceName.ToLower(), allianceName)) { }
    }

    public class CityDestroyedAlert : MenuSwitcherAlert {
        /// <summary>
        /// Population arrives already formatted, so its number style is the caller's.
        /// </summary>
        public CityDestroyedAlert(string localizedCity, string population)
            : base("ALERT_CityDestroyed", "{0} was destroyed, {1} inhabitants", localizedCity, population) { }
    }

    public class SuperWeaponResearchInProgressAlert : MenuSwitcherAlert {
        public SuperWeaponResearchInProgressAlert(string allianceLocName, string weaponShortName)
            : base("ALERT_SuperWeaponResearch", "{0} is researching {1}", allianceLocName, weaponShortName) { }
    }
}
