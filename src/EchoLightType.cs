/// <summary>
/// Light setups, with OFF at zero and the other values numbered upward from one.
/// </summary>
public enum EchoLightType {
    OFF = 0,
    MAIN_DIRECTIONAL,
    MAIN_POINT,
    FOUR_POINT,
}
