/*
 * Four missions for MissionsIndiaPakistan, read from UnlockManager: playedIP and wonIP above 0,
 * the unlockedIran flag, and wonHCModeIP. Text pairs each mission with a pending and a completed
 * key, chosen through Done.
 */
using Localization;

public class MissionsIndiaPakistan : IMissions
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
                return u.playedIP > 0;
            case 1:
                return u.wonIP > 0;
            case 2:
                // Mission 2 tests unlockedIran rather than a win count. Its pending text still
                // uses 04_M_winx2, the key other classes pair with a win count above 1.
                return u.unlockedIran;
            case 3:
                return u.wonHCModeIP;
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
                return Done(2) ? LocalizationManager.getLocalizedString("04_M_IP_iran", "---") : LocalizationManager.getLocalizedString("04_M_winx2", "---");
            case 3:
                return Done(3) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
