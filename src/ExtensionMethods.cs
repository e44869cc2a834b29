using System.Collections.Generic;

/// <summary>
/// Extension methods shared by the AI and the models.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// Shuffles the list or array in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Keeps a need weight in its range 0..1, the same range the AISettings Need setters allow.
    /// </summary>
    public static float LimitToNeed(this float value)
    {
        if (value > 1f) return 1f;
        if (value < 0f) return 0f;
        return value;
    }
}
