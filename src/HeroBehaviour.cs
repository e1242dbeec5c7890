/*
 * Moves the player boat forward every frame at a speed built from the tile size and three
 * multipliers: input boost, shoal slowdown and thirst slowdown. The boat also turns toward a
 * target rotation that input changes in fixed steps. Control, thirst and revive events arrive
 * through EventAggregator subscriptions made in Awake and released in OnDestroy. Trigger contacts
 * cause death, shoal slowdown or bottle pickups. On death the object deactivates itself; a later
 * revive request finds a clear spot, reactivates it and runs a blinking invincibility period. Each
 * frame the score is published as the number of whole tiles travelled vertically from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroBehaviour : MonoBehaviour
{
    //FIELDS
    [SerializeField] private Collider2D mainCollider;
    [SerializeField] private List<SpriteRenderer> renderersList;
    [SerializeField] private Animator mainAnimator;
    [SerializeField] private GameObject meshParent;

    /// <summary>
    /// Hides the inherited transform property with a cached reference, which is assigned first
    /// thing in Awake.
    /// </summary>
    private new Transform transform;
    private Quaternion targetRotation = Quaternion.identity;

    private float currentSpeedCoeff = 1f;
    private float shoalCoeff = 1f;
    private float thirstCoeff = 1f;

    private float defaultSpeedCoeff = 1f;
    private float rotationAdder = 5f;        // Adding rotation smoothness, but controling full rotation
    private float turnCoeff = 1.5f;
    private float speedUpCoeff = 1.8f;
    private float shoalSpeedCoeff = .5f;
    private float thirstDecreaseTime = 1;
    private float thirstDecreaseRate = .1f;

    /// <summary>
    /// Seconds left before Update starts easing currentSpeedCoeff back to defaultSpeedCoeff;
    /// Accelerate sets it.
    /// </summary>
    private float timeToDecelerate = 0f;
    private bool isThirstActivated = false;
    private IEnumerator thirstRoutine;
    private Vector3 startPosition;
    private Vector2 boatColliderSize;

    private List<Subscription> subscriptionList = new List<Subscription>();

    //CONSTS
    private const float ROTATION_LERP_COEFF = 5f;
    private const float DECELERATE_SPEED_COEFF = 5f;
    private const float ROTATION_LIMIT = 89f;
    private const float REVIVE_Y_STEP = 1f;
    private const float INVINCIBILITY_TIME = 2f;
    private const float BLINKING_TIME = .2f;
    private const float ANIMATION_SPEED_COEFF = .8f;
    private const float TIME_BEFORE_DECELERATE = .5f;

    //EVENTS
    public static BaseEvent<Vector3> heroPositonChanged = new BaseEvent<Vector3>();

    //PROPERTIES
    private float speed { get { return GameController.tileSize * currentSpeedCoeff * shoalCoeff * thirstCoeff; } }
    /// <summary>
    /// Animator playback uses the same multipliers as movement, scaled by .8, so the paddling slows
    /// in shoals and under thirst.
    /// </summary>
    private float animationSpeed { get { return currentSpeedCoeff * shoalCoeff * thirstCoeff * ANIMATION_SPEED_COEFF; } }

    //METHODS
    private void Awake()
    {
        // Globals

        transform = base.transform;
        startPosition = transform.position;
        // Measured once at start; HandleReviveRequest sizes its clearance box from it.
        boatColliderSize = mainCollider.bounds.size;

        // Local subscriptions

        subscriptionList.Add(EventAggregator.ControlInput.Subscribe(HandleControlInput));
        subscriptionList.Add(EventAggregator.PlayerThirstChanged.Subscribe(HandleThirstChange));
        subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(HandleReviveRequest));


        LoadConfigValues();
        SetAnimationSpeed(0f);
    }

    private void LoadConfigValues()
    {
        defaultSpeedCoeff = DataController.GetFloatValue("BoatSpeedBase");
        turnCoeff = DataController.GetFloatValue("BoatSpeedTurning");
        speedUpCoeff = DataController.GetFloatValue("BoatSpeedDoubleTap");
        shoalSpeedCoeff = DataController.GetFloatValue("BoatShoalSpeedCoeff");
        rotationAdder = DataController.GetFloatValue("BoatRotationAngle");
        // The configured angle is doubled, so each turn input rotates the target by twice the
        // config value.
        rotationAdder *= 2f;
        thirstDecreaseTime = DataController.GetFloatValue("ThirstHeroSpeedDecreaseTime");
        thirstDecreaseRate = DataController.GetFloatValue("ThirstHeroSpeedDecreaseValue");
    }

    private void Update()
    {
        ScoreUpdate();

        // Moves along the boat's local up axis; speed already includes tileSize, so a coefficient
        // product of 1 covers one tile per unit of GameController.deltaTime.
        transform.position += transform.up * speed * GameController.deltaTime;
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, GameController.deltaTime * ROTATION_LERP_COEFF);

        if (timeToDecelerate <= 0f)
        {
            // Exponential ease that closes a fraction deltaTime*5 of the gap each frame. Example:
            // with a frame of 0.02 s a boost of 1.8 heading toward 1 becomes 1.8 + (1 - 1.8) * 0.1
            // = 1.72.
            currentSpeedCoeff = Mathf.Lerp(currentSpeedCoeff, defaultSpeedCoeff, GameController.deltaTime * DECELERATE_SPEED_COEFF);
        }
        else
        {
            timeToDecelerate -= Time.deltaTime;
        }

        // A zero GameController.deltaTime is treated as paused, so the animator is frozen and no
        // position event is sent.
        if (GameController.deltaTime > 0f)
        {
            // The event is static, so listeners get positions from every hero instance through one
            // event.
            heroPositonChanged.Publish(transform.position);
            mainAnimator.speed = animationSpeed;
        }
        else
        {
            mainAnimator.speed = 0f;
        }
    }

    private void SetAnimationSpeed(float value)
    {
        mainAnimator.speed = value;
    }

    private void ScoreUpdate()
    {
        // Example: with tileSize 2 and the boat 7.5 units from its start height, 3.75 floors to a
        // score of 3.
        float deltaY = Mathf.Abs(startPosition.y - transform.position.y);
        float stepsAmount = deltaY / GameController.tileSize;
        EventAggregator.ScoreUpdated.Publish(Mathf.FloorToInt(stepsAmount));
    }

    private void Accelerate(float targetAcceleration)
    {
        // The coefficient is overwritten rather than added, so repeated taps do not stack; each
        // call restarts the half-second hold before easing back.
        currentSpeedCoeff = targetAcceleration;
        //0.5f is the time that will decelerate
        timeToDecelerate = TIME_BEFORE_DECELERATE;
    }

    private void TurnLeft()
    {
        // Euler z is read in 0 to 360, so a left tilt is 0 to 89 and a right tilt is 271 to 360.
        // With a step of 10, a left turn from 80 is refused because 90 > 89 and 80 < 271. A left
        // turn from 350 is allowed because the boat is tilted right and is turning back.
        if (targetRotation.eulerAngles.z + rotationAdder > ROTATION_LIMIT)
        {
            if (targetRotation.eulerAngles.z < 360 - ROTATION_LIMIT)
            {
                return;
            }
        }
        targetRotation = targetRotation * Quaternion.Euler(0, 0, rotationAdder);
        Accelerate(turnCoeff);
    }

    private void TurnRight()
    {
        // Mirror of TurnLeft: a right turn from 0 gives 350, but one from 280 is refused because
        // 270 would pass the 271 limit.
        if (targetRotation.eulerAngles.z > ROTATION_LIMIT)
        {
            if (targetRotation.eulerAngles.z - rotationAdder < 360 - ROTATION_LIMIT)
            {
                return;
            }
        }
        targetRotation = targetRotation * Quaternion.Euler(0, 0, -rotationAdder);
        Accelerate(turnCoeff);
    }

    private void HandleControlInput(ControlType controlType)
    {
        switch (controlType)
        {
            case ControlType.Accelerate:
                Accelerate(speedUpCoeff);
                break;
            case ControlType.TurnLeft:
                TurnLeft();
                break;
            case ControlType.TurnRight:
                TurnRight();
                break;
        }

        // The paddle sound plays for every control input, including values the switch does not
        // handle.
        EventAggregator.SoundRequested.Publish(SoundType.PaddleSwing);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The whole boat is deactivated; HandleReviveRequest reactivates it.
        if (IsDeadlyObject(collision))
        {
            EventAggregator.PlayerHasDied.Publish();
            gameObject.SetActive(false);
            EventAggregator.SoundRequested.Publish(SoundType.BoatCrash);

            if (collision.CompareTag("Arrow"))
            {
                collision.gameObject.SetActive(false);
            }
        }

        if (collision.CompareTag("Shoal"))
        {
            // The multiplier is a single value that OnTriggerExit2D resets to 1, so with
            // overlapping shoals, leaving either one restores full speed.
            shoalCoeff = shoalSpeedCoeff;
        }

        if (collision.CompareTag("Bottle"))
        {
            EventAggregator.BottlePickedUp.Publish();
        }
    }

    private bool IsDeadlyObject(Collider2D collision)
    {
        return (collision.CompareTag("Rock") || collision.CompareTag("Coast") || collision.CompareTag("EnemyShip") || collision.CompareTag("Arrow"));
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Shoal")
        {
            shoalCoeff = 1f;
        }
    }

    IEnumerator ThirstHandleRoutine()
    {
        // With rate .1 the multiplier steps 1, .9, .8 and so on, once every thirstDecreaseTime
        // seconds. The Max clamp stops a rate that does not divide 1 evenly from going negative,
        // and the loop ends once the multiplier reaches 0.
        while (thirstCoeff > 0)
        {
            thirstCoeff -= thirstDecreaseRate;
            thirstCoeff = Mathf.Max(0f, thirstCoeff);
            yield return new WaitForSeconds(thirstDecreaseTime);
        }
    }

    private void HandleThirstChange(float value)
    {
        // A positive value cancels the slowdown and restores full speed; zero or below starts it.
        // isThirstActivated keeps repeated events of the same kind from restarting or stacking
        // coroutines.
        if (value > 0)
        {
            if (isThirstActivated)
            {
                if (thirstRoutine != null)
                {
                    StopCoroutine(thirstRoutine);
                    thirstRoutine = null;
                }
                thirstCoeff = 1f;
                isThirstActivated = false;
            }
        }
        else
        {
            if (!isThirstActivated)
            {
                thirstRoutine = ThirstHandleRoutine();
                StartCoroutine(thirstRoutine);
                isThirstActivated = true;
            }
        }
    }
    
    private void HandleReviveRequest()
    {
        // The revive spot keeps the current height but is moved to x = 0.
        Vector2 currentPosition = transform.position;
        currentPosition.x = 0;

        // The clearance box is twice the size of the collider bounds measured in Awake.
        Vector2 clearBoxSize = boatColliderSize * 2f;
        Collider2D[] colliders = Physics2D.OverlapBoxAll(currentPosition, clearBoxSize, 0f);
        bool isFirstStepCorrection = true;

        // Moves up one unit at a time and re-queries the box until no EnemyShip overlaps it.
        while (isFirstStepCorrection)
        {
            isFirstStepCorrection = false;

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].CompareTag("EnemyShip"))
                {
                    isFirstStepCorrection = true;
                    currentPosition.y += 1f;
                    colliders = Physics2D.OverlapBoxAll(currentPosition, clearBoxSize, 0f);
                    break;
                }
            }
        }
        // The box is shifted up by half its height to clear the area ahead. Every overlapping
        // object except the player and enemy ships is deactivated, and then the position is
        // shifted back.
        currentPosition.y += clearBoxSize.y / 2f;
        colliders = Physics2D.OverlapBoxAll(currentPosition, clearBoxSize, 0f);
        for (int i = 0; i < colliders.Length; i++)
        {
            if (!(colliders[i].CompareTag("Player") || colliders[i].CompareTag("EnemyShip")))
            {
                colliders[i].gameObject.SetActive(false);
            }
        }
        currentPosition.y -= clearBoxSize.y / 2f;

        currentSpeedCoeff = 1f;
        transform.position = currentPosition;
        transform.rotation = Quaternion.identity;
        targetRotation = Quaternion.identity;
        // The object is reactivated before StartCoroutine because Unity cannot start a coroutine
        // on an inactive GameObject.
        gameObject.SetActive(true);
        StartCoroutine(InvincibleRoutine());
    }

    private IEnumerator InvincibleRoutine()
    {
        // The collider stays off for the whole blinking period, so no deadly, shoal or bottle
        // contact registers.
        mainCollider.enabled = false;

        float time = INVINCIBILITY_TIME;
        float blinkingTime = BLINKING_TIME;
        float blinkingDecreaseCoeff = .95f;
        bool isEnabled = meshParent.activeInHierarchy;

        // Each blink is 5% shorter than the previous one (.2, .19, .1805 s and so on) until the
        // total wait reaches 2 s. Afterwards the mesh, renderers and collider are restored,
        // whatever state the last toggle left.
        while (time > 0)
        {
            isEnabled = !isEnabled;
            EnableRenderers(isEnabled);
            meshParent.SetActive(isEnabled);

            yield return new WaitForSeconds(blinkingTime);
            time -= blinkingTime;
            blinkingTime *= blinkingDecreaseCoeff;
        }

        meshParent.SetActive(true);
        EnableRenderers(true);
        mainCollider.enabled = true;
    }    

    private void EnableRenderers(bool enable)
    {
        for (int i = 0; i < renderersList.Count; i++)
        {
            renderersList[i].enabled = enable;
        }
    }

    private void OnDestroy()
    {
        foreach (Subscription subscription in subscriptionList)
        {
            subscription.Unsubscribe();
        }
    }
}
