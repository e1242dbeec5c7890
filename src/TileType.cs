public enum TileType
{
    Empty,
    RockBig,
    RockSmall,
    Bottle,
    Shoal
}
