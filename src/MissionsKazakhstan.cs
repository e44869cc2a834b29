/*
 * A single mission for Kazakhstan, done once UnlockManager's wonHCModeKazakhstan flag is set.
 * There are no played or won counter missions here, so Size is 1.
 */
using UnityEngine;
using Localization;

public class MissionsKazakhstan : IMissions
{
    public int Size
    {
        get
        {
            return 1;
        }
    }

    public bool Done(int nr)
    {
        UnlockManager u = UnlockManager.Instance;

        switch (nr)
        {
            case 0:
                return u.wonHCModeKazakhstan;
            default:
                return false;
        }
    }

    public string Text(int nr)
    {
        switch (nr)
        {
            case 0:
                return Done(0) ? LocalizationManager.getLocalizedString("v13_04_HC_won", "---") : LocalizationManager.getLocalizedString("v13_04_HC_win", "---");
            default:
                return string.Empty;
        }
    }
}
