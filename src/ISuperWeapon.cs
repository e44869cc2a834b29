/// <summary>
/// Marks a super weapon, so the save can hold the different kinds in one list.
/// </summary>
public interface ISuperWeapon {
}
