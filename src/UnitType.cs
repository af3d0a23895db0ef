/// <summary>
/// Which side a unit fights on.
/// </summary>
public enum UnitType
{
    Ally,
    Enemy
}
