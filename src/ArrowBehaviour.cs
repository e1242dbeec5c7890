/*
 * Moves a pooled dart in a straight line along its up axis toward a fixed point, growing and then
 * shrinking it on the way. SetUp aims the dart and records the squared starting distance; Update
 * advances it, returns it to the pool once it comes within the arrival radius, and sets the scale
 * from how much of the distance remains. A player revive event also returns every active dart to
 * the pool.
 */
using MarchingBytes;
using System.Collections.Generic;
using UnityEngine;

public class ArrowBehaviour : MonoBehaviour
{
    private Vector3 targetPosition;
    private float speed;
    private Transform thisTransform;
    private Vector3 initialScale;
    private Vector3 bigScale;
    private float sqrDistance;
    /// <summary>
    /// Squared arrival radius; 0.5 means the dart is pooled once it is within about 0.71 world
    /// units of the target.
    /// </summary>
    private float sqrDump = 0.5f;
    private const float BIG_SCALE_COEFF = 1.5f;
    private List<Subscription> subscriptionList = new List<Subscription>();

    private void Awake()
    {
        thisTransform = this.transform;
        initialScale = thisTransform.localScale;
        bigScale = initialScale * BIG_SCALE_COEFF;
        subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(HandlePlayerRevive));
    }

    public void SetUp(Vector3 targetPosition, float speed)
    {
        this.targetPosition = targetPosition;
        this.speed = speed;

        Vector3 lookHere = targetPosition - thisTransform.position;

        float angle = Mathf.Atan2(lookHere.y, lookHere.x) * Mathf.Rad2Deg;
        angle -= 90.0f;

        thisTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward); //RotationZ

        // Stored squared so Update can compare squared distances without square roots; it is the
        // denominator of the progress ratio.
        sqrDistance = (targetPosition - thisTransform.position).sqrMagnitude;
    }

    void Update()
    {
        thisTransform.position += thisTransform.up * speed * GameController.deltaTime;

        if ((thisTransform.position - targetPosition).sqrMagnitude < sqrDump)
            EasyObjectPool.instance.ReturnObjectToPool(gameObject);

        // Remaining squared distance over starting squared distance, so it falls from 1 toward 0;
        // with half the distance left it is 0.25.
        float progress = (thisTransform.position - targetPosition).sqrMagnitude / sqrDistance;

        // Scale peaks at progress 0.5 and is back to the initial size at both ends: at 1 the
        // smoothstep argument is 1, which gives initialScale, at 0.5 both branches give bigScale,
        // and at 0 the lower branch gives initialScale.
        if (progress > 0.5f)
            thisTransform.localScale = Vector3.Lerp(bigScale, initialScale,
                Mathf.SmoothStep(0.0f, 1.0f, progress * 2.0f - 1.0f));
        else
            thisTransform.localScale = Vector3.Lerp(initialScale, bigScale,
                Mathf.SmoothStep(0.0f, 1.0f, progress * 2.0f));
    }

    /// <summary>
    /// Clears darts still in flight when the player is revived.
    /// </summary>
    private void HandlePlayerRevive()
    {
        EasyObjectPool.instance.ReturnObjectToPool(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
        }
    }

    private void OnDestroy()
    {
        foreach (var sub in subscriptionList)
            sub.Unsubscribe();
    }
}
