/*
 * Maps an alliance name to a new mission-list object on each call. Callers read Size, then query
 * Done and Text with indices 0 up to Size minus 1; each class reads its own fields from
 * UnlockManager.
 */
using Models;
using UsedAlliances = Models.UsedAlliances;
using UnityEngine;

public class Missions
{
    public static IMissions For(UsedAlliances.AllianceName alliance)
    {
        switch (alliance)
        {
            case UsedAlliances.AllianceName.USA:
                return new MissionsUSA();
            case UsedAlliances.AllianceName.WesternEurope:
                return new MissionsWesternEurope();
            case UsedAlliances.AllianceName.NorthKorea:
                return new MissionsNorthKorea();
            case UsedAlliances.AllianceName.Russia:
                return new MissionsRussia();
            case UsedAlliances.AllianceName.IndiaPakistan:
                return new MissionsIndiaPakistan();
            case UsedAlliances.AllianceName.Israel:
                return new MissionsIsrael();
            case UsedAlliances.AllianceName.Brasil:
                return new MissionsBrasil();
            case UsedAlliances.AllianceName.SouthAfrica:
                return new MissionsSouthAfrica();
            case UsedAlliances.AllianceName.Australia:
                return new MissionsAustralia();
            case UsedAlliances.AllianceName.China:
                return new MissionsChina();
            case UsedAlliances.AllianceName.Iran:
                return new MissionsIran();
            case UsedAlliances.AllianceName.Kazakhstan:
                return new MissionsKazakhstan();
            // Any enum value without a case gets MissionsNoMission. Its Size of 0 yields an empty
            // list rather than an error.
            default:
                return new MissionsNoMission();
        }
    }
}
