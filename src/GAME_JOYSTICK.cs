/*
 * Turns pointer presses and drags on a UI image into a direction vector that other code reads from
 * InputDirection and pressed. A pointer press is handled as a drag. Each drag recomputes the
 * vector from where the pointer sits inside the container and moves the child knob to match.
 * Releasing the pointer zeroes the vector and recentres the knob.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GAME_JOYSTICK : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public enum Type { move, shoot };
    public Type myType;
    private Image jsContainer;
    public Image joystick;
    public Vector3 InputDirection;
    public bool pressed;
    public float speed;

    /// <summary>
    /// Set in Start, so it points at whichever instance started last.
    /// </summary>
    public static GAME_JOYSTICK joystickScript;
    // Start is called before the first frame update
    void Start()
    {
        joystickScript = this;
        jsContainer = GetComponent<Image>();
        // The knob must be the first child and must carry an Image.
        joystick = transform.GetChild(0).GetComponent<Image>();
        InputDirection = Vector3.zero;
        speed = 1.5f;
    }

    public void OnDrag(PointerEventData ped)
    {
        Vector2 position = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(jsContainer.rectTransform,
                                                                ped.position,
                                                                ped.pressEventCamera,
                                                                out position);
        // Dividing by the container size gives a fraction, which is then mapped to -1..1 by pivot.
        // With pivot 0 and width 200, local x 150 gives 0.75 and then 0.5. With pivot 1 the local
        // x is negative, so -50 gives -0.25 and then 0.5.
        position.x = (position.x / jsContainer.rectTransform.sizeDelta.x);
        position.y = (position.y / jsContainer.rectTransform.sizeDelta.y);

        float x = (jsContainer.rectTransform.pivot.x == 1f) ? position.x * 2 + 1 : position.x * 2 - 1;
        float y = (jsContainer.rectTransform.pivot.y == 1f) ? position.y * 2 + 1 : position.y * 2 - 1;

        InputDirection = new Vector3(x * speed, y * speed, 0);
        // The vector is scaled by speed before clamping, so 0.5 becomes 0.75. A drag of (0.8, 0.8)
        // becomes (1.2, 1.2) and is normalised to length 1.
        InputDirection = (InputDirection.magnitude > 1.0f) ? InputDirection.normalized : InputDirection;

        // The knob moves at most a third of the container size from centre; 0.75 on a 200-wide
        // container gives 50.
        joystick.rectTransform.anchoredPosition = new Vector3(InputDirection.x * (jsContainer.rectTransform.sizeDelta.x / 3),
                                                                                InputDirection.y * (jsContainer.rectTransform.sizeDelta.y / 3));

        pressed = true;
    }

    public void OnPointerDown(PointerEventData ped)
    {
        OnDrag(ped);

    }

    public void OnPointerUp(PointerEventData ped)
    {
        InputDirection = Vector3.zero;
        joystick.rectTransform.anchoredPosition = Vector3.zero;
        pressed = false;
    }
}
