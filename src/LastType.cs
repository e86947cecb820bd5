/// <summary>
/// The three LastType values are 0, 1 and 2 in declaration order, so reordering them changes any
/// stored number.
/// </summary>
public enum LastType
{
    Kick,
    Punch,
    Keke
}
