/*
 * Keeps the camera on the followed object's x and y, keeps its own z, and clamps x so the view
 * never shows past ±20.4. Start works out the view's half width and half height once, and other
 * components read them to place and cull objects relative to the screen edges.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{
    [SerializeField] private Transform objectToFollow;

    public float cameraHalfWidth { get; set; }
    public float cameraHalfHeight { get; set; }
    private int verticalLinesInView;
    private const float X_MAX_POINT = 20.4f;
    private Vector3 cameraPosition;

    void Start()
    {
        CalculateCameraHalfWidth();
    }

    void CalculateCameraHalfWidth()
    {
        Vector3 center = transform.position;
        // The viewport's top-right corner, so the offsets from the centre are the half width and
        // half height.
        Vector3 topRight = GetComponent<Camera>().ViewportToWorldPoint(new Vector2(1.0f, 1.0f));

        cameraHalfWidth = Mathf.Abs(center.x - topRight.x);
        cameraHalfHeight = Mathf.Abs(center.y - topRight.y);
    }
    
    /// <summary>
    /// LateUpdate runs after all Update calls, so the target's movement this frame is already
    /// applied when the camera copies it.
    /// </summary>
    void LateUpdate()
    {
        cameraPosition = this.transform.position;

        cameraPosition.x = objectToFollow.position.x;
        cameraPosition.y = objectToFollow.position.y;

        ClampXPosition();

        this.transform.position = cameraPosition;
    }

    private void ClampXPosition()
    {
        // The edge of the view, not its centre, is held inside ±20.4; with a half width of 3 the
        // camera x stays between -17.4 and 17.4.
        cameraPosition.x = Mathf.Clamp(cameraPosition.x, -X_MAX_POINT + cameraHalfWidth, X_MAX_POINT - cameraHalfWidth);
    }
}
