using UnityEngine;

/// <summary>
/// Flags used for tk2dTileMap rendering
/// </summary>
[System.Flags]
public enum tk2dTileFlags {
    /// <summary>No flags are set</summary>
    None = 0,

    /// <summary>Flip sprite on X axis</summary>
    FlipX = 1 << 24,

    /// <summary>Flip sprite on Y axis</summary>
    FlipY = 1 << 25,

    /// <summary>Rotate sprite 90 degrees</summary>
    Rot90 = 1 << 26,
}
