/*
 * Turns screen touches into steering commands published on EventAggregator.ControlInput, splitting
 * the screen at the horizontal midpoint of the assigned camera's viewport. Update runs only
 * MobileInputUpdate_Var4. It records a tap, waits a short window in which a tap on the other side
 * turns it into acceleration, and then publishes one command. The other update methods hold
 * alternative schemes (keyboard keys, held touches, randomised correction, repeat while held) that
 * use the same pressed flag, timer and input type fields. Touches on UI elements are ignored in
 * every touch scheme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour
{
    [SerializeField] new Camera camera;

    /// <summary>
    /// Length in seconds of the window between a press starting and its command being published.
    /// </summary>
    private float TIME_DUMP = .08f;

    private bool _isBtnPressed;
    /// <summary>
    /// The setter restarts the timer only on a false-to-true change, so setting true again while
    /// already pressed does not extend the wait.
    /// </summary>
    private bool isBtnPressed { get { return _isBtnPressed; }
                                set { if(value && !_isBtnPressed)
                                         currentTime = TIME_DUMP;

                                       _isBtnPressed = value; } }

    /// <summary>
    /// Kept after publishing; Var4 checks it together with isBtnPressed to spot a second tap on the
    /// opposite side.
    /// </summary>
    private ControlType currentInputType;
    private float currentTime = 0f;
    private bool isLeftPressed = false, isRightPressed = false, isDoubleTap = false;

    private void Update()
    {
        MobileInputUpdate_Var4();
    }

    /// <summary>
    /// Keyboard scheme: A turns left, D turns right and both together accelerate. It only sets
    /// state and publishes nothing itself.
    /// </summary>
    void EditorInputUpdate_Var1()
    {
        if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.D))
        {
            isBtnPressed = true;
            currentInputType = ControlType.Accelerate;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            isBtnPressed = true;
            currentInputType = ControlType.TurnLeft;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            isBtnPressed = true;
            currentInputType = ControlType.TurnRight;
        }
        else
        {
            isBtnPressed = false;
        }
    }

    /// <summary>
    /// Held-touch scheme: each touch that has not ended or been cancelled and is not over UI marks
    /// its half of the screen. Touches on both halves mean Accelerate, and no qualifying touch
    /// releases the press.
    /// </summary>
    void MobileInputUpdate_Var1()
    {
        isLeftPressed = false;
        isRightPressed = false;

        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    continue;

                if (IsPointerOverUIObject(touch.position))
                    continue;

                float xViewportTouchPosition = camera.ScreenToViewportPoint(touch.position).x;
                if (xViewportTouchPosition < 0.5)
                {
                    isLeftPressed = true;
                }
                else if (xViewportTouchPosition >= 0.5)
                {
                    isRightPressed = true;
                }
            }

            if (isLeftPressed && isRightPressed)
            {
                isBtnPressed = true;
                currentInputType = ControlType.Accelerate;
            }
            else if (isLeftPressed)
            {
                isBtnPressed = true;
                currentInputType = ControlType.TurnLeft;
            }
            else if (isRightPressed)
            {
                isBtnPressed = true;
                currentInputType = ControlType.TurnRight;
            }
            else
            {
                isBtnPressed = false;
            }
        }
        else
        {
            isBtnPressed = false;
        }
    }

    /// <summary>
    /// Runs a tap pass like Var4 and then a held-touch pass like Var1; the held sides pick the
    /// command when the window ends without a double tap.
    /// </summary>
    void MobileInputUpdate_Var2()
    {        
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase != TouchPhase.Began)
                    continue;

                if (IsPointerOverUIObject(touch.position))
                    continue;

                float xViewportTouchPosition = camera.ScreenToViewportPoint(touch.position).x;
                if (xViewportTouchPosition < .5)
                {
                    if (currentInputType == ControlType.TurnRight && isBtnPressed)
                    {
                        currentInputType = ControlType.Accelerate;
                        isDoubleTap = true;
                    }
                    else if (!isDoubleTap) //исключаем корректировку при двойном нажатии
                    {
                        currentInputType = ControlType.TurnLeft;
                        isBtnPressed = true;
                    }
                }
                else
                {
                    if (currentInputType == ControlType.TurnLeft && isBtnPressed)
                    {
                        currentInputType = ControlType.Accelerate;
                        isDoubleTap = true;
                    }
                    else if (!isDoubleTap) //исключаем корректировку при двойном нажатии
                    {
                        currentInputType = ControlType.TurnRight;
                        isBtnPressed = true;
                    }
                }
            }
        }

        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    continue;

                if (IsPointerOverUIObject(touch.position))
                    continue;

                float xViewportTouchPosition = camera.ScreenToViewportPoint(touch.position).x;
                if (xViewportTouchPosition < 0.5)
                {
                    isLeftPressed = true;
                    isBtnPressed = true; //только для коррекции в этом методе
                }
                else if (xViewportTouchPosition >= 0.5)
                {
                    isRightPressed = true;
                    isBtnPressed = true;  //только для коррекции в этом методе
                }
            }
        }

        //Часть нестабильного кода для рандомной коррекции хода лодки при одновременном нажатии влево-вправо
        if (isBtnPressed)
        {
            if (currentTime > 0f)
            {
                currentTime -= Time.deltaTime;
            }
            else
            {
                // A double tap publishes Accelerate. Otherwise a 50/50 roll picks left or right
                // when both sides are held, and the held side is used when only one is.
                if (isDoubleTap)
                {
                    EventAggregator.ControlInput.Publish(ControlType.Accelerate);
                }
                else
                {
                    float randomValue = UnityEngine.Random.Range(0f, 1f);
                    if (randomValue < .5f)
                    {
                        if (isLeftPressed)
                        {
                            EventAggregator.ControlInput.Publish(ControlType.TurnLeft);
                        }
                        else
                        {
                            EventAggregator.ControlInput.Publish(ControlType.TurnRight);
                        }
                    }
                    else
                    {
                        if (isRightPressed)
                        {
                            EventAggregator.ControlInput.Publish(ControlType.TurnRight);
                        }
                        else
                        {
                            EventAggregator.ControlInput.Publish(ControlType.TurnLeft);
                        }
                    }
                }

                currentInputType = ControlType.TurnLeft;
                // All flags are cleared after each publish. A touch still held sets isBtnPressed
                // again on the next frame, which restarts the timer, so holding repeats the
                // command about every 0.08 s.
                isLeftPressed = isRightPressed = isBtnPressed = isDoubleTap = false;
                currentTime = TIME_DUMP;
            }
        }
    }

    /// <summary>
    /// Main scheme. Only touches in their first frame count, so holding a finger sends a single
    /// command.
    /// </summary>
    void MobileInputUpdate_Var4()
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase != TouchPhase.Began)
                    continue;

                if (IsPointerOverUIObject(touch.position))
                    continue;

                float xViewportTouchPosition = camera.ScreenToViewportPoint(touch.position).x;
                if (xViewportTouchPosition < .5)
                {
                    // A left tap while a right tap is still pending becomes Accelerate. Example: a
                    // right tap at 0 s and a left tap at 0.03 s both fall inside the 0.08 s
                    // window, so one Accelerate is sent instead of two turns.
                    if (currentInputType == ControlType.TurnRight && isBtnPressed)
                    {
                        currentInputType = ControlType.Accelerate;
                        isDoubleTap = true;
                    }
                    else if (!isDoubleTap) //исключаем корректировку при двойном нажатии
                    {
                        currentInputType = ControlType.TurnLeft;
                        isBtnPressed = true;
                    }
                }
                else
                {
                    if (currentInputType == ControlType.TurnLeft && isBtnPressed)
                    {
                        currentInputType = ControlType.Accelerate;
                        isDoubleTap = true;
                    }
                    else if (!isDoubleTap) //исключаем корректировку при двойном нажатии
                    {
                        currentInputType = ControlType.TurnRight;
                        isBtnPressed = true;
                    }
                }
            }
        }

        // The timer counts down by frame time. When it runs out, the pending command is published
        // once and the press flag, double-tap flag and timer are reset for the next tap.
        if (isBtnPressed)
        {
            if (currentTime > 0)
            {
                currentTime -= Time.deltaTime;
            }
            else
            {
                EventAggregator.ControlInput.Publish(currentInputType);
                isBtnPressed = false;
                isDoubleTap = false;
                currentTime = TIME_DUMP;
            }
        }
    }

    /// <summary>
    /// Repeats the current command every TIME_DUMP seconds while the press flag stays true; the
    /// setter's timer reset delays the first command by the same amount.
    /// </summary>
    void PressButtonUpdate()
    {
        if (isBtnPressed)
        {
            currentTime -= Time.deltaTime;
            if (currentTime <= 0)
            {
                currentTime = TIME_DUMP;
                EventAggregator.ControlInput.Publish(currentInputType);
            }
        }
    }

    /// <summary>
    /// Raycasts the screen point through the current EventSystem. Any hit at all counts as UI.
    /// </summary>
    private bool IsPointerOverUIObject(Vector2 positionOfTouch)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(positionOfTouch.x, positionOfTouch.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
