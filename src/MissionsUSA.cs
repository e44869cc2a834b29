/*
 * Five missions for the USA from UnlockManager: playedUSA above 0, wonUSA above 0, wonUSA above 1,
 * the conqueredSouthAmerica flag, and wonHCModeUSA. Text reuses Done, so each label flips from its
 * pending key to its completed key.
 */
using Localization;

public class MissionsUSA : IMissions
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
                return u.playedUSA > 0;
            case 1:
                return u.wonUSA > 0;
            case 2:
                // Cases 1 and 2 read the same counter. With wonUSA at 1, Done(1) is true and
                // Done(2) is false, so Text(2) still returns the 04_M_winx2 key.
                return u.wonUSA > 1;
            case 3:
                return u.conqueredSouthAmerica;
            case 4:
                return u.wonHCModeUSA;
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
                return Done(2) ? LocalizationManager.getLocalizedString("04_M_USA_russia", "---") : LocalizationManager.getLocalizedString("04_M_winx2", "---");
            case 3:
                // Case 3 uses its own pending key instead of a shared one.
                return Done(3) ? LocalizationManager.getLocalizedString("04_M_USA_brazil", "---") : LocalizationManager.getLocalizedString("04_M_USA_SAmerica", "---");
            case 4:
                return Done(4) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
