/// <summary>The lesson a training zone teaches; TutorialUI shows the text for each.</summary>
public enum TutorialType
{
    BASICS,
    SHOOTING,
    CROUCH,
    JUMP,
    PRONE,
    RESPAWN,
    GRENADE,
    HEALTHCRATE,
    TANK,
    SPECIALABILITY,
    ENEMYPOINT,
    NEUTRALPOINT,
    SNIPING
}
