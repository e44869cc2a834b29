/*
 * Four missions for Russia from UnlockManager: playedRussia above 0, wonRussia above 0, wonRussia
 * above 1, and wonHCModeRussia. Text asks Done for the same index to choose its key.
 */
using Localization;

public class MissionsRussia : IMissions
{
    public int Size
    {
        get
        {
            return 4;
        }
    }

    public bool Done(int nr)
    {
        UnlockManager u = UnlockManager.Instance;
        switch (nr)
        {
            case 0:
                return u.playedRussia > 0;
            case 1:
                return u.wonRussia > 0;
            case 2:
                // This case shares wonRussia with case 1. One win completes mission 1 only; a
                // second win completes mission 2 as well.
                return u.wonRussia > 1;
            case 3:
                return u.wonHCModeRussia;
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
                // Case 2 has its own completed key but uses the shared 04_M_winx2 pending key.
                return Done(2) ? LocalizationManager.getLocalizedString("04_M_RU_china", "---") : LocalizationManager.getLocalizedString("04_M_winx2", "---");
            case 3:
                return Done(3) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
