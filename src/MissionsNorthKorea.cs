/*
 * Five missions for North Korea from UnlockManager: playedNK above 0, wonNK above 0, wonNK above
 * 1, the conqueredOzeania flag, and wonHCModeNK. Text reuses Done, so each label flips from its
 * pending key to its completed key.
 */
using Localization;

public class MissionsNorthKorea : IMissions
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
                return u.playedNK > 0;
            case 1:
                return u.wonNK > 0;
            case 2:
                // Missions 1 and 2 read the same counter at different thresholds. With wonNK at 1,
                // Done(1) is true and Done(2) is false, so Text(2) still returns the 04_M_winx2
                // key.
                return u.wonNK > 1;
            case 3:
                return u.conqueredOzeania;
            case 4:
                return u.wonHCModeNK;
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
                return Done(2) ? LocalizationManager.getLocalizedString("04_M_NK_israel", "---") : LocalizationManager.getLocalizedString("04_M_winx2", "---");
            case 3:
                // Case 3 has its own pending key instead of a shared one.
                return Done(3) ? LocalizationManager.getLocalizedString("04_M_NK_australia", "---") : LocalizationManager.getLocalizedString("04_M_NK_ConOze", "---");
            case 4:
                return Done(4) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
