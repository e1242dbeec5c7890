/*
 * Turns the archer toward the hero and fires one pooled dart at a predicted interception point
 * each time it is enabled. Each hero position event runs CalculateTargetSpeed, which estimates the
 * hero's velocity from the previous reported position and rotates the archer to face it. Update
 * runs a two-second countdown; when it crosses zero it starts the Shoot coroutine, which plays the
 * animation, waits a quarter second of real time, then aims with whatever position and velocity
 * are current. The countdown is refilled only in OnEnable, so after one shot nothing more fires
 * until the object is re-enabled.
 */
using MarchingBytes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArcherBehaviour : MonoBehaviour
{
    [SerializeField] private Transform arrowSpawnTransform;
    [SerializeField] private Animator mainAnimator;

    /// <summary>
    /// Counts down only while positive, so once it reaches zero the shot branch never runs again
    /// until OnEnable refills it.
    /// </summary>
    private float timeBeforeShot = 2.0f;
    /// <summary>
    /// Configured in tiles per second; every use multiplies it by GameController.tileSize to get
    /// world units.
    /// </summary>
    private float bulletSpeed = 1.0f;
    private Vector3 targetSpeedVector = Vector3.zero;
    private bool haveTarget = false;
    private Vector3 targetPreviousPosition;
    private Transform thisTransform;
    private List<Subscription> subscriptionList = new List<Subscription>();
    System.Collections.IEnumerator shootRoutine;

    private void Awake()
    {
        thisTransform = this.transform;
        LoadConfigData();
        // Kept in the list so OnDestroy can unsubscribe and the event stops calling a destroyed
        // archer.
        subscriptionList.Add(HeroBehaviour.heroPositonChanged.Subscribe(CalculateTargetSpeed));
    }

    private void OnEnable()
    {
        timeBeforeShot = 2.0f;
    }

    private void Update()
    {
        // In the tutorial the countdown is frozen rather than skipped, so it resumes from the same
        // value afterwards.
        if (GameController.isTutorial)
            return;

        CountdownToShoot();
    }

    private void LoadConfigData()
    {
        bulletSpeed = DataController.GetFloatValue("DartSpeed");
    }

    System.Collections.IEnumerator Shoot()
    {
        mainAnimator.Play("Tubeman");

        // A realtime wait is not affected by Time.timeScale, so the delay between animation and
        // dart stays a quarter second even when game time is scaled.
        yield return new WaitForSecondsRealtime(0.25f);

        Vector3 shootPosition = InterceptCalculator.FirstOrderIntercept(
            thisTransform.position, Vector3.zero, bulletSpeed * GameController.tileSize, targetPreviousPosition, targetSpeedVector);

        // A NaN component means there is no usable aim point, so the coroutine ends without
        // spending a dart or playing the sound.
        if (float.IsNaN(shootPosition.x) || float.IsNaN(shootPosition.y) || float.IsNaN(shootPosition.z))
            yield break;

        GameObject arrowObj = EasyObjectPool.instance.GetObjectFromPool("Dart", arrowSpawnTransform.position, Quaternion.identity);

        EventAggregator.SoundRequested.Publish(SoundType.WindTubeShoot);

        arrowObj.GetComponent<ArrowBehaviour>().SetUp(shootPosition, bulletSpeed * GameController.tileSize);
    }

    private void CountdownToShoot()
    {
        if (timeBeforeShot > 0.0f)
        {
            timeBeforeShot -= GameController.deltaTime;

            if (timeBeforeShot <= 0.0f)
            {
                // Stops any earlier run before starting a new one, so two Shoot coroutines never
                // fire for the same countdown.
                if (shootRoutine != null)
                {
                    StopCoroutine(shootRoutine);
                    shootRoutine = null;
                }

                shootRoutine = Shoot();
                StartCoroutine(shootRoutine);
            }
        }
    }

    void CalculateTargetSpeed(Vector3 newPosition)
    {
        if (!haveTarget)
        {
            // On the first event the previous position is set to the new one, so the first
            // velocity is zero instead of being measured from an unset position.
            haveTarget = true;
            targetPreviousPosition = newPosition;
        }

        // Displacement divided by the frame time: moving 0.1 units over a 0.02 s frame gives 5
        // units per second along that direction.
        targetSpeedVector = (newPosition - targetPreviousPosition) / Time.deltaTime;
        targetPreviousPosition = newPosition;

        Vector3 lookHere = newPosition - thisTransform.position;

        float angle = Mathf.Atan2(lookHere.y, lookHere.x) * Mathf.Rad2Deg;
        // Atan2 measures from the +x axis, and subtracting 90 degrees makes the local up axis
        // point at the target; a target straight to the right gives 0 - 90 = -90, which turns up
        // to face right.
        angle -= 90.0f;

        thisTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward); //RotationZ
    }

    private void OnDestroy()
    {
        foreach (var sub in subscriptionList)
            sub.Unsubscribe();
    }
}
