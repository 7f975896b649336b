/// <summary>How often a bot thinks: ConquestGameMode lowers it for bots far from the player.</summary>
public enum AI_TICK_RATE
{
    LOW,
    STANDARD,
    HIGH
}
