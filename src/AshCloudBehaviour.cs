/*
 * Sweeps a cloud sideways at a configured number of tiles per second and bounces it between
 * -xBound and +xBound, picking a random starting direction each time it is enabled. The bound
 * marker transforms serve both as its edges for bouncing and, through GetHeight, as its vertical
 * size for the spawner.
 */
using UnityEngine;

public class AshCloudBehaviour : MonoBehaviour
{
    [SerializeField] private Transform leftBottomBound;
    [SerializeField] private Transform rightUpBound;

    private bool isMovingToLeft;
    private float speedCoeff = 1.0f;
    /// <summary>
    /// Hides Component.transform with a copy cached in Awake, so every use below reads this field.
    /// </summary>
    private new Transform transform;
    private float xBound = 1.0f;

    private void Awake()
    {
        transform = base.transform;
        LoadConfigData();
    }

    private void OnEnable()
    {
        RandromizeDirection();
    }

    private void Start()
    {
        CalculateXBound();
    }

    private void CalculateXBound()
    {
        int upperWallOffset = 5;
        // Five and a half tiles from the centre line; with a tile size of 1 the cloud turns around
        // when an edge marker passes x = ±5.5.
        xBound = upperWallOffset * GameController.tileSize + GameController.tileSize / 2.0f;
    }

    private void LoadConfigData()
    {
        speedCoeff = DataController.GetFloatValue("AshCloudSpeedBase");
    }

    private void RandromizeDirection()
    {
        isMovingToLeft = UnityEngine.Random.Range(0, 2) == 1;
    }

    private void Update()
    {
        if (isMovingToLeft)
        {
            transform.Translate(-GameController.tileSize * speedCoeff * GameController.deltaTime, 0, 0);

            // The left marker, not the cloud centre, decides the turn, so the whole cloud stays
            // inside the bound apart from one frame's overshoot.
            if (leftBottomBound.position.x < -xBound)
                isMovingToLeft = false;
        }
        else
        {
            transform.Translate(GameController.tileSize * speedCoeff * GameController.deltaTime, 0, 0);

            if (rightUpBound.position.x > xBound)
                isMovingToLeft = true;
        }
    }

    public float GetHeight()
    {
        return Mathf.Abs(leftBottomBound.position.y - rightUpBound.position.y);
    }
}
