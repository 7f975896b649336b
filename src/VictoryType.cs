/// <summary>
/// How a battle was won. ConquestGameMode names a wipe-out ENEMIESKILLED and the end screen names it
/// ELIMINATION, so both names are one value.
/// </summary>
public enum VictoryType
{
    FLAGSCAPTURED,
    ENEMIESKILLED,
    ELIMINATION = ENEMIESKILLED
}
