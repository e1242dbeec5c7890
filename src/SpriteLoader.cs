/*
 * Sets a renderer's sprite for its tile type from GameResourcesController each time the object is
 * enabled; if that controller has no instance yet, the existing sprite stays.
 */
using UnityEngine;

public class SpriteLoader : MonoBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private TileType tileType;
    [SerializeField] private SpriteRenderer mainRenderer;
    #endregion
    #endregion

    #region BuiltInMethods
    void OnEnable()
    {
        if (GameResourcesController.instance == null)
        {
            return;
        }

        mainRenderer.sprite = GameResourcesController.instance.GetTileSprite(tileType);
    }
    #endregion
}
