/*
 * Turns pointer presses on a slow or fast control into static press and release events, chosen by
 * direction and shared by every instance. It also tracks whether it is held, so disabling it
 * mid-press still raises the matching release event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TimeControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public enum Direction { Slow, Fast };
    public Direction direction;

    /// <summary>
    /// True between a pointer down and its pointer up. OnDisable reads it to release a press that
    /// got no up event.
    /// </summary>
    bool buttonDown = false;
    
    public delegate void SlowButtonDown();
    public static event SlowButtonDown onSlowButtonDown;

    public delegate void SlowButtonUp();
    public static event SlowButtonUp onSlowButtonUp;

    public delegate void FastButtonDown();
    public static event FastButtonDown onFastButtonDown;

    public delegate void FastButtonUp();
    public static event FastButtonUp onFastButtonUp;

    public void OnPointerDown(PointerEventData eventData)
    {
        if(direction == Direction.Slow)
        {
            if (onSlowButtonDown != null)
                onSlowButtonDown();
        } else if (direction == Direction.Fast) {
            if (onFastButtonDown != null)
                onFastButtonDown();
        }

        buttonDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (direction == Direction.Slow)
        {
            if (onSlowButtonUp != null)
                onSlowButtonUp();
        }
        else if (direction == Direction.Fast)
        {
            if (onFastButtonUp != null)
                onFastButtonUp();
        }

        buttonDown = false;
    }

    void OnDisable()
    {
        // Without this, listeners could be left with a press and no release when the object is
        // disabled while held.
        if(buttonDown)
        {
            if (direction == Direction.Slow)
            {
                if (onSlowButtonUp != null)
                    onSlowButtonUp();
            }
            else if (direction == Direction.Fast)
            {
                if (onFastButtonUp != null)
                    onFastButtonUp();
            }

            buttonDown = false;
        }
    }
}
