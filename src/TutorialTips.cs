/// <summary>
/// Tips of the tutorial's last step, shown in this order.
/// </summary>
public enum TutorialTips
{
    Begginning,
    Thirst,
    EnemyShip,
    End
}
