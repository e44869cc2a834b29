using System;

/// <summary>
/// Names the alliance that UnlockManager.UnlockEvent has just made playable.
/// </summary>
public class UnlockArgs : EventArgs
{
	public Models.UsedAlliances.AllianceName AllianceName { get; set; }
}
