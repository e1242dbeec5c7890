public enum ControlType
{
    Accelerate,
    TurnLeft,
    TurnRight
}
