/*
 * Five missions for MissionsWesternEurope from UnlockManager: playedWE above 0, wonWE above 0,
 * wonWE above 1, the conqueredAfrica flag, and wonHCModeWE. Text reuses Done, so each label flips
 * from its pending key to its completed key.
 */
using Localization;

public class MissionsWesternEurope : IMissions
{
    public int Size
    {
        get
        {
            return 5;
        }
    }

    public bool Done(int nr)
    {
        UnlockManager u = UnlockManager.Instance;
        switch (nr)
        {
            case 0:
                return u.playedWE > 0;
            case 1:
                return u.wonWE > 0;
            case 2:
                // Cases 1 and 2 share wonWE. At 1 only mission 1 is done, and at 2 or more both
                // are, so Text(2) moves from 04_M_winx2 to 04_M_EU_IndPak.
                return u.wonWE > 1;
            case 3:
                return u.conqueredAfrica;
            case 4:
                return u.wonHCModeWE;
            default:
                return false;
        }
    }

    public string Text(int nr)
    {
        switch (nr)
        {
            case 0:
                return Done(0) ? LocalizationManager.getLocalizedString("04_M_played", "---") : LocalizationManager.getLocalizedString("04_M_play", "---");
            case 1:
                return Done(1) ? LocalizationManager.getLocalizedString("04_M_won", "---") : LocalizationManager.getLocalizedString("04_M_win", "---");
            case 2:
                return Done(2) ? LocalizationManager.getLocalizedString("04_M_EU_IndPak", "---") : LocalizationManager.getLocalizedString("04_M_winx2", "---");
            case 3:
                // Case 3 has its own pending key, 04_M_EU_ConAfr, instead of a shared one.
                return Done(3) ? LocalizationManager.getLocalizedString("04_M_EU_SAfrica", "---") : LocalizationManager.getLocalizedString("04_M_EU_ConAfr", "---");
            case 4:
                return Done(4) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
