/*
 * Scene-wide holder of sprite lists that hands out a random sprite per tile type; the last
 * instance to wake becomes the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameResourcesController : MonoBehaviour
{
  public static GameResourcesController instance;
  [SerializeField]
  private List<Sprite> shoalSprites;
  [SerializeField]
  private List<Sprite> bigRockSprites;

  private void Awake()
  {
    GameResourcesController.instance = this;
  }

  public Sprite GetShoalSprite()
  {
    // Integer Random.Range excludes the upper bound, so every index is valid; an empty list
    // throws.
    return this.shoalSprites[Random.Range(0, this.shoalSprites.Count)];
  }

  public Sprite GetBigRockSprite()
  {
    return this.bigRockSprites[Random.Range(0, this.bigRockSprites.Count)];
  }

  public Sprite GetTileSprite(TileType tileType)
  {
    switch (tileType)
    {
      case TileType.RockBig:
        return this.GetBigRockSprite();
      case TileType.Shoal:
        return this.GetShoalSprite();
      default:
        Debug.LogWarning("No such category!");
        return null;
    }
  }
}
