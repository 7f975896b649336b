/// <summary>
/// Who a team, a capture point or a spawner belongs to. ALLIED is team 0 and AXIS team 1; a point
/// that nobody holds is NONE, which BasicObjective names NEUTRAL, so both names are one value.
/// ALL marks a point that belongs to everybody.
/// </summary>
public class OwnerEnum
{
    public enum Owner
    {
        NONE = 0,
        NEUTRAL = NONE,
        ALLIED = 1,
        AXIS = 2,
        ALL = 3
    }
}
