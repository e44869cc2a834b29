/*
 * Empty mission list: Size is 0, nothing is done, and Text is empty for every index.
 */
using UnityEngine;

public class MissionsNoMission : IMissions
{
    public int Size
    {
        get
        {
            return 0;
        }
    }

    public bool Done(int nr)
    {
        return false;
    }

    public string Text(int nr)
    {
        return string.Empty;
    }
}
