/// <summary>
/// Index into AudioController's clip list.
/// </summary>
public enum SoundType
{
    Drink,
    WindTubeShoot,
    ArrowShoot,
    PaddleSwing,
    BoatCrash
}
