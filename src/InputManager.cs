using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : SimpleSingleton<InputManager>
{
    public const int DefaultButton = 0;

    //The fingerID is not valid if it is not touching the screen
    public const int InvalidFingerID = -1;

    public const float BaseDPI = 160f;
    public const float INCHES_TO_CENTIMETERS = 2.54f;

    public InputPanel ActionPanel = new InputPanel();

    /// <summary>
    /// Indicates if the KeyBoard "Back" event should be eaten or not.
    /// Ideally use this for when there is a small river of sub-pararameters on when to eat or not eat
    /// </summary>
    private static bool isBackButtonEventEaten = false;

    private void setPanelPressed(InputPanel panel, Vector2 inputPosition)
    {
        panel.IsPressed = true;
        panel.OriginPoint = inputPosition;
        panel.CurrentPoint = panel.OriginPoint;
        panel.TimeAtPress = Time.time;

        if (panel.OnPress != null)
        {
            panel.OnPress();
        }
    }

    private void setPanelReleased(InputPanel panel)
    {
        bool wasPressed = panel.IsPressed;
        panel.IsPressed = false;
        // OnRelease runs before the points are reset, so listeners can still read the final drag,
        // and only for a panel that was pressed.
        if (wasPressed && panel.OnRelease != null) { panel.OnRelease(); }
        panel.OriginPoint = Vector3.zero;
        panel.CurrentPoint = Vector3.zero;
        panel.InputDirection = Vector3.zero;
        panel.FingerID = InvalidFingerID;
    }

    private void updatePanel(InputPanel panel, Vector2 inputPosition)
    {
        panel.CurrentPoint = inputPosition;
        // The z component is cleared, so the direction is always a 2D screen offset.
        panel.InputDirection = panel.CurrentPoint - panel.OriginPoint;
        panel.InputDirection = new Vector3(panel.InputDirection.x, panel.InputDirection.y, 0f);
    }

    //For android - Input.Touch only keeps track of changes on the previous frame.
    //We need to make sure that we are tracking the same input
    private void checkRelease(InputPanel panel)
    {
        if (panel.IsPressed)
        {
            // A finger missing from this frame's touches counts as released, so a dropped Ended
            // event cannot leave the panel stuck pressed.
            bool hasTouch = GetTouchForFingerID(panel.FingerID, out localTouch);

            if (!hasTouch || localTouch.phase == TouchPhase.Ended || localTouch.phase == TouchPhase.Canceled)
            {
                onReleaseMovePanel(panel);
            }
        }
    }

    /// <summary>
    /// Ensure that if an input press happened, and its released. Cancel that input
    /// </summary>
    public void ForceRelease()
    {
        if (ActionPanel.IsPressed)
        {
            onReleaseMovePanel(ActionPanel);
        }
    }

    private static bool GetTouchForFingerID(int fingerID, out Touch result)
    {
        Touch touch = new Touch();
        result = touch;

        for(int i = 0; i < Input.touchCount; ++i)
        {
            touch = Input.GetTouch(i);
            if(touch.fingerId == fingerID)
            {
                // Reads Input.touches, which builds a new array on each call; only reached once
                // per match.
                result = Input.touches[i];
                return true;
            }
        }

        return false;
    }

    private Touch localTouch = new Touch();
    private void updateInput(InputPanel panel)
    {
        if (panel.IsPressed)
        {
            bool hasTouch = GetTouchForFingerID(panel.FingerID, out localTouch);
            if (hasTouch)
            {
                updatePanel(panel, localTouch.position);
            }
        }
    }
    
    private void onPress(InputPanel panel)
    {
        if (!panel.IsPressed)
        {
            bool hasTouch = GetTouchForFingerID(panel.FingerID, out localTouch);
            if(hasTouch)
            {
                setPanelPressed(panel, localTouch.position);
            }
        }
    }

    private void onReleaseMovePanel(InputPanel panel)
    {
        if (panel.IsPressed)
        {
            setPanelReleased(panel);
        }
    }

    public static bool IsPointerOverUI(float x, float y)
    {
        return IsPointerOverUI(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
    }

    public static bool IsPointerOverUI(int x, int y)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2((float)x, (float)y);

        //This returned the UI elements that are being hit by the "ray" being cast
        tempRaycastResults.Clear();

        //Shouldn't be null in the first place...
        if(EventSystem.current != null)
            EventSystem.current.RaycastAll(eventData, tempRaycastResults);

        // Any raycast hit at all counts as being over UI, whichever element it is.
        bool isPointerOverUI = tempRaycastResults.Count > 0;

        tempRaycastResults.Clear();

        return isPointerOverUI;
    }

    /// <summary>
    /// Shared static buffer so raycasts allocate no new list; it is cleared before and after use.
    /// </summary>
    private static List<RaycastResult> tempRaycastResults = new List<RaycastResult>();
    private void checkPress(InputPanel panel, bool shouldBeInMovePanel)
    {
        if (!panel.IsPressed)
        {
            {
                //Below is the handling for android/any other touch device

                //Technically, as long as we handle over touch in sequence
                //We don't need to worry about any other inputs

                //We keep track of multiple inputs, if they are touching a certain panel                
                bool hasHit = false;

                for (int i = 0; i < Input.touchCount; ++i)
                {
                    Touch touch = Input.GetTouch(i);

                    //We check if the event is beginning
                    if (touch.phase == TouchPhase.Began)
                    {
                        Vector3 touchPos = touch.position;

                        //We check first if the position is on the UI or not.
                        bool isOnUI = IsPointerOverUI(Mathf.RoundToInt(touchPos.x), Mathf.RoundToInt(touch.position.y));
                        // A new touch on the UI stops the whole scan, so later touches starting in
                        // the same frame are not checked either.
                        if (isOnUI)
                        {
                            return;
                        }

                        //Depending on which panel is calling this function.
                        //We only check input either on the following
                        // - Touch that is in the left panel
                        // - Touch that is in the right panel
                        
                        if(IsPositionInPanel(touch.position) == shouldBeInMovePanel)
                        {
                            panel.FingerID = touch.fingerId;
                            onPress(panel);
                            hasHit = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    public static bool IsPositionInPanel(Vector2 inputPos)
    {
        if (Camera.main != null)
        {
            // With no main camera every position counts as inside the panel.
            Vector3 pos = Camera.main.ScreenToViewportPoint((Vector3)inputPos);

            if (pos.x < 0 || pos.x > 1)
                return false;

            if (pos.y < 0 || pos.y > 1)
                return false;
        }
        
        return true;
    }
    
    private void UpdatePanel(InputPanel panel, bool shouldBeInMovePanel)
    {
        // Press, then update, then release, so a touch that starts and ends within a single frame
        // can still fire both OnPress and OnRelease.
        checkPress(panel, shouldBeInMovePanel);
        updateInput(panel);
        checkRelease(panel);
    }

    public bool IgnoreInput { get; private set; }

    public void SetIgnoreInput(bool ignoreInput)
    {
        IgnoreInput = ignoreInput;
    }

    private void Update()
    {
        UpdatePanel(ActionPanel, true);
    }

    private void LateUpdate() {
        // The eaten flag lasts one frame: handlers in Update can eat the back press, and it is
        // reset after them.
        isBackButtonEventEaten = false;
    }

    //Utility functions
    public static Vector3 PixelToCentimeters(Vector3 pixel)
    {
        // A Screen.dpi below 10 is treated as unreported and replaced by 160; for example 320
        // pixels at 160 dpi is 2 inches, or 5.08 cm.
        float dpi = (Screen.dpi < 10) ? BaseDPI : Screen.dpi;

        Vector3 cmPixel = pixel;
        cmPixel.x = (cmPixel.x / dpi) * INCHES_TO_CENTIMETERS;
        cmPixel.y = (cmPixel.y / dpi) * INCHES_TO_CENTIMETERS;

        return cmPixel;
    }

    /// <summary>
    /// Makes it so that all game controls for back buttons will be handled.
    /// </summary>
    public static void EatBackButtonEvent() {
        isBackButtonEventEaten = true;
    }
    
    public static bool PressedBackButton()
    {
        // The back press is refused while input is ignored, after it was eaten this frame, or
        // before the tutorial finishes.
        if (Input.GetKeyDown(KeyCode.Escape) && !SimpleSingleton<InputManager>.GetInstance.IgnoreInput
            && !isBackButtonEventEaten && SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            return true;
        }

        return false;
    }

    public static void AllowMultiTouch(bool allow)
    {
        Input.multiTouchEnabled = allow;
    }

    public class InputPanel
    {
        public bool IsPressed;
        public int FingerID = InvalidFingerID;
        public float TimeAtPress;
        public Action OnPress;
        public Action OnRelease;

        public Vector3 OriginPoint = Vector3.zero;
        public Vector3 CurrentPoint = Vector3.zero;

        public Vector3 InputDirection = Vector3.zero;

        public Vector3 InputDirectionInCentimeters
        {
            get
            {
                return InputManager.PixelToCentimeters(InputDirection);
            }
        }

        public float PressedDuration
        {
            get
            {
                return Time.time - TimeAtPress;
            }
        }
    }

    public static void ForceReset()
    {
        if (HasInstance())
        {
            GetInstance.ForceRelease();
            // The release is forced a second time even when the panel is not pressed, so the
            // finger ID and points are always reset; OnRelease has already run if it was pressed.
            GetInstance.setPanelReleased(GetInstance.ActionPanel);
        }
    }
}
