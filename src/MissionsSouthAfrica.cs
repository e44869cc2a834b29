/*
 * Three missions for MissionsSouthAfrica from UnlockManager: playedSA above 0, wonSA above 0, and
 * the wonHCModeSA flag. Text switches each label between two keys through Done.
 */
using Localization;

public class MissionsSouthAfrica : IMissions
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
                return u.playedSA > 0;
            case 1:
                return u.wonSA > 0;
            case 2:
                return u.wonHCModeSA;
            // Indices outside 0 to 2 count as not done, and Text returns an empty string for them.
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
                return Done(2) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
