/// <summary>
/// Read-only mission list that is queried by index for each mission's completion and text.
/// </summary>
public interface IMissions {
    int Size { get; }

    bool Done (int nr);

    string Text (int nr);
}
