/*
 * Enemy archer that fires pooled arrows at a moving target. Each frame outside the tutorial it
 * estimates the target's velocity, counts down a shot timer and turns toward a lead point; when
 * the timer runs out, a coroutine plays the draw animation, waits, computes where arrow and target
 * meet and launches an arrow there. Fire interval and arrow speed come from config in Awake, and a
 * revive request pushes the next shot back.
 */
using UnityEngine;
using MarchingBytes;
using System.Collections.Generic;

public class ShootingBehaviour : MonoBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private Transform targetTransform;
    [SerializeField] private Transform arrowSpawnTransform;
    [SerializeField] private Transform archerTransform;
    [SerializeField] private Animator mainAnimator;
    #endregion

    /// <summary>
    /// Defaults that LoadConfigValues overwrites in Awake; the shot timer is seeded from the
    /// default 1 before that happens.
    /// </summary>
    private float timeBetweenShot = 1;
    private float bulletSpeed = 2;

    private Quaternion archerTargetRotation;
    private Vector3 calculatedTargetPosition;
    private Vector3 targetSpeedVector;
    private Vector3 targetPreviousPosition;
    private bool haveTarget;
    private float currentTimeShot;
    private Transform thisTransform;
    private System.Collections.IEnumerator shootRoutine;

    private const float ARCHER_ROTATION_COEFF = 3;
    private const float REVIVE_SHOOTING_TIME = 5;

    private List<Subscription> subscriptionList = new List<Subscription>();
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        currentTimeShot = timeBetweenShot;
        thisTransform = transform;

        subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(HandleReviveRequest));

        LoadConfigValues();
    }

    private void LoadConfigValues()
    {
        timeBetweenShot = DataController.GetFloatValue("EnemyShipFireTime");
        bulletSpeed = DataController.GetFloatValue("ArrowSpeed");
    }

    void Update()
    {
        if (GameController.isTutorial)
        {
            return;
        }

        CalculateTargetSpeed();

        // The timer ticks with GameController.deltaTime; once it reaches zero or below it is
        // refilled and a fresh Shoot starts, stopping any shot still waiting.
        if (currentTimeShot>0)
        {
            currentTimeShot -= GameController.deltaTime;
        }
        else
        {
            currentTimeShot = timeBetweenShot;

            if (shootRoutine != null)
            {
                StopCoroutine(shootRoutine);
                shootRoutine = null;
            }
            shootRoutine = Shoot();
            StartCoroutine(shootRoutine);
        }

        ArcherRotationUpdate();
    }

    void OnDestroy()
    {
        foreach (var eventSubscription in subscriptionList)
        {
            eventSubscription.Unsubscribe();
        }
    }
    #endregion

    #region DefaultMethods

    System.Collections.IEnumerator Shoot()
    {
        mainAnimator.Play("Bowman");
        yield return new WaitForSecondsRealtime(0.3f);

        // Aims from a stationary shooter at arrow speed scaled by tile size; a NaN component is
        // treated as no intercept, and the shot is skipped after the animation.
        Vector3 shootPosition = InterceptCalculator.FirstOrderIntercept(thisTransform.position, Vector3.zero, bulletSpeed * GameController.tileSize, targetTransform.position, targetSpeedVector);
        if (float.IsNaN(shootPosition.x) || float.IsNaN(shootPosition.y) || float.IsNaN(shootPosition.z))
        {
            yield break;
        }

        GameObject arrowObj = EasyObjectPool.instance.GetObjectFromPool("Arrow", arrowSpawnTransform.position, Quaternion.identity);

        EventAggregator.SoundRequested.Publish(SoundType.ArrowShoot);
        arrowObj.GetComponent<ArrowBehaviour>().SetUp(shootPosition, bulletSpeed * GameController.tileSize);
    }

    private void ArcherRotationUpdate()
    {
        Vector3 shootPosition = InterceptCalculator.FirstOrderIntercept(thisTransform.position, Vector3.zero, bulletSpeed * GameController.tileSize, targetTransform.position, targetSpeedVector);
        Vector3 targetPosition = shootPosition - thisTransform.position;

        float angle = Mathf.Atan2(targetPosition.y, targetPosition.x) * Mathf.Rad2Deg;
        // Atan2 measures from the +x axis; subtracting 90 turns the archer's local up axis toward
        // the aim point, e.g. a target straight right gives 0 - 90 = -90.
        angle -= 90;

        if (float.IsNaN(angle))
        {
            return;
        }

        archerTargetRotation = Quaternion.Euler(0, 0, angle);
        // Slerp covers a fraction deltaTime * 3 of the remaining turn each frame, so the archer
        // eases toward the aim rather than snapping.
        archerTransform.rotation = Quaternion.Slerp(archerTransform.rotation, archerTargetRotation, GameController.deltaTime * ARCHER_ROTATION_COEFF);
    }

    private void CalculateTargetSpeed()
    {
        if (targetTransform == null)
        {
            targetSpeedVector = Vector3.zero;
            haveTarget = false;
        }
        else
        {
            if (!haveTarget)
            {
                haveTarget = true;
                // On the first frame with a target, the previous position is set to the current
                // one, so the speed starts at zero instead of jumping from a stale position.
                targetPreviousPosition = targetTransform.position;
            }

            targetSpeedVector = (targetTransform.position - targetPreviousPosition) / Time.deltaTime;

            targetPreviousPosition = targetTransform.position;
        }
    }
    #endregion

    #region EventHandling
    private void HandleReviveRequest()
    {
        // Sets the countdown to 5 seconds, giving a revived player that long before the next shot.
        currentTimeShot = REVIVE_SHOOTING_TIME;
    }
    #endregion
}
