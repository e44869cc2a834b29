/*
 * Three missions for Brasil, read from UnlockManager fields spelled playedBrazil, wonBrazil and
 * wonHCModeBrazil. Mission 0 is done once playedBrazil exceeds 0, and mission 1 once wonBrazil
 * does.
 */
using Localization;

public class MissionsBrasil : IMissions
{
    public int Size
    {
        get
        {
            return 3;
        }
    }

    public bool Done(int nr)
    {
        UnlockManager u = UnlockManager.Instance;
        switch (nr)
        {
            case 0:
                return u.playedBrazil > 0;
            case 1:
                return u.wonBrazil > 0;
            case 2:
                return u.wonHCModeBrazil;
            default:
                return false;
        }
    }

    public string Text(int nr)
    {
        switch (nr)
        {
            case 0:
                // Labels are looked up again on every call, so they follow the current
                // UnlockManager state. For example, wonBrazil at 0 gives the 04_M_win key for case
                // 1.
                return Done(0) ? LocalizationManager.getLocalizedString("04_M_played", "---") : LocalizationManager.getLocalizedString("04_M_play", "---");
            case 1:
                return Done(1) ? LocalizationManager.getLocalizedString("04_M_won", "---") : LocalizationManager.getLocalizedString("04_M_win", "---");
            case 2:
                return Done(2) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
