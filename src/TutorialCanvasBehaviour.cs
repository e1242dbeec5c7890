/*
 * Runs the tutorial overlay as a sequence of steps. A gameplay request turns on the raycast
 * blocker and shows step 1; steps 1 and 2 each send a turn input and move on after a short pause,
 * and step 3 waits for a left and a right tap close together (or A and D) to send accelerate and
 * end the first part. After a delay the second part shows step 4, whose button walks through the
 * TutorialTips values until End closes the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TutorialCanvasBehaviour : MonoBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private GameObject raycastBlocker;
    [SerializeField] private GameObject step1;
    [SerializeField] private Button step1Btn;
    [SerializeField] private GameObject step2;
    [SerializeField] private Button step2Btn;
    [SerializeField] private GameObject step3;
    [SerializeField] private Button step3LeftBtn;
    [SerializeField] private Button step3RightBtn;
    [SerializeField] private GameObject step4;
    [SerializeField] private Button step4Btn;
    [SerializeField] private CanvasGroup step4Group;
    #endregion

    /// <summary>
    /// Counts down once after the first part ends and is never reset, so the second part starts at
    /// most once.
    /// </summary>
    private float timeBeforeSecondPart = 1.5f;
    /// <summary>
    /// Window in seconds for the other tap of the left and right pair in step 3.
    /// </summary>
    private float timeForDoubleTap = 0.1f;

    private List<Subscription> subscriptionList = new List<Subscription>();

    /// <summary>
    /// Index of the step shown; 0 hides steps 1 to 3.
    /// </summary>
    private int stepCount;
    private bool isFirstPartFinished;
    private int tipIndex;
    private float currentTimeForBoubleTap;
    private bool isLeftTapped;
    private bool isRightTapped;

    private const float FADE_LERP_SPEED = 3;
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        raycastBlocker.SetActive(false);

        subscriptionList.Add(EventAggregator.GameplayRequested.Subscribe(GameStarted));

        ActivateStep(0);

        SetUpButtons();
    }

    void Update()
    {
        if (currentTimeForBoubleTap > 0)
        {
            currentTimeForBoubleTap -= Time.deltaTime;

            // Both flags set while the window is open counts as a pair tap; Accelerate is
            // published on each frame this stays true until the window ends.
            if (isRightTapped && isLeftTapped)
            {
                EventAggregator.ControlInput.Publish(ControlType.Accelerate);

                FirstPartFinished();
            }
        }
        else
        {
            // Once the window expires, one-sided taps are dropped, so a left tap followed by a
            // right tap 0.2 s later does not count.
            isLeftTapped = false;
            isRightTapped = false;
        }

        // Keyboard path: needs A and D pressed down in the same frame while step 3 shows; no button
        // tap is needed.
        if (step3.activeSelf && Input.GetKeyDown(KeyCode.A) && Input.GetKeyDown(KeyCode.D))
        {
            EventAggregator.ControlInput.Publish(ControlType.Accelerate);

            FirstPartFinished();
        }

        if (isFirstPartFinished && timeBeforeSecondPart > 0)
        {
            timeBeforeSecondPart -= Time.deltaTime;

            if (timeBeforeSecondPart <= 0)
            {
                StartSecondPart();
            }
            else
            {
                // Until the countdown hits zero, Accelerate is published every frame, keeping the
                // player moving between the parts.
                EventAggregator.ControlInput.Publish(ControlType.Accelerate);
            }
        }
    }

    void OnDestroy()
    {
        foreach (Subscription eventSubscription in subscriptionList)
        {
            eventSubscription.Unsubscribe();
        }
    }
    #endregion

    #region DefaultMethods
    private void SetUpButtons()
    {
        step1Btn.onClick.AddListener(()=> {
            // The step is hidden at once and the next one appears after 0.2 s of scaled time,
            // while the turn input goes out immediately.
            StartCoroutine(SwitchRoutine(ShowNextStep, 0.2f));
            EventAggregator.ControlInput.Publish(ControlType.TurnLeft);
        });

        step2Btn.onClick.AddListener(() => {
            StartCoroutine(SwitchRoutine(ShowNextStep, 0.2f));
            EventAggregator.ControlInput.Publish(ControlType.TurnRight);
        });

        step3LeftBtn.onClick.AddListener(() => {
            DoubleTapDetectionHandler(ControlType.TurnLeft);
        });

        step3RightBtn.onClick.AddListener(() => {
            DoubleTapDetectionHandler(ControlType.TurnRight);
        });

        step4Btn.onClick.AddListener(Step4BtnPressed);
    }

    private void DoubleTapDetectionHandler(ControlType inputType)
    {
        // Each tap restarts the window, so the other side only has to follow within 0.1 s of the
        // latest tap.
        currentTimeForBoubleTap = timeForDoubleTap;

        if (inputType==ControlType.TurnLeft)
        {
            isLeftTapped = true;
        }
        else if(inputType == ControlType.TurnRight)
        {
            isRightTapped = true;
        }
    }

    private void FirstPartFinished()
    {
        // Guards against double calls, since the tap path fires again on each later frame of the
        // window.
        if (isFirstPartFinished)
        {
            return;
        }

        isFirstPartFinished = true;
        step3.SetActive(false);

        EventAggregator.TutorialFirstPartFinished.Publish();
    }

    private void StartSecondPart()
    {
        EventAggregator.TutorialSecondPartStarted.Publish();
        step4.SetActive(true);
        // Called directly so the first tip shows without a press.
        Step4BtnPressed();
    }

    private void Step4BtnPressed()
    {
        // The End value is still published below, which hides tip objects whose type does not
        // match it.
        if (tipIndex == (int)TutorialTips.End)
        {
            TutorialFinished();
        }
        else
        {
            // The first tip skips the fade-out and only fades in from 0.
            StartCoroutine(BlinkStep4(tipIndex == (int)TutorialTips.Begginning));
        }


        EventAggregator.TutorialTipRequested.Publish((TutorialTips)tipIndex);

        tipIndex++;
    }

    private System.Collections.IEnumerator BlinkStep4(bool skipFadeOut = false)
    {
        // Not interactable during the fade, so a press cannot move on mid-blink.
        step4Group.interactable = false;

        if (skipFadeOut)
        {
            step4Group.alpha = 0;
        }
        else
        {
            while (step4Group.alpha > 0)
            {
                // At speed 3 in unscaled time, each fade takes about a third of a second and keeps
                // running when time scale is zero.
                step4Group.alpha -= Time.unscaledDeltaTime * FADE_LERP_SPEED;
                yield return null;
            }
        }

        while (step4Group.alpha < 1)
        {
            step4Group.alpha += Time.unscaledDeltaTime * FADE_LERP_SPEED;
            yield return null;
        }

        step4Group.alpha = 1;
        step4Group.interactable = true;
    }

    private void TutorialFinished()
    {
        EventAggregator.TutorialFinished.Publish();
        AnalyticsController.SendTutorialFinished();
        gameObject.SetActive(false);
    }

    private System.Collections.IEnumerator SwitchRoutine(Action callMethod, float waitTime)
    {
        ActivateStep(0);
        yield return new WaitForSeconds(waitTime);
        callMethod();
    }

    private void ShowNextStep()
    {
        stepCount++;
        ActivateStep(stepCount);
    }

    private void GameStarted()
    {
        raycastBlocker.SetActive(true);
        ShowNextStep();
    }

    private void ActivateStep(int stepCount)
    {
        step1.SetActive(stepCount == 1);
        step2.SetActive(stepCount == 2);
        step3.SetActive(stepCount == 3);
    }
    #endregion
}
