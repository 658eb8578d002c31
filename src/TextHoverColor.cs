/*
 * Colors a TMP text to match a UI element's state. It uses hoverColor while the element is hovered
 * or selected in the EventSystem, normalColor otherwise, and disabledColor when it is not
 * interactable. Pointer entry also selects the object, so mouse and keyboard or gamepad navigation
 * share one highlighted state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class TextHoverColor : MonoBehaviour,
    IPointerEnterHandler, IPointerExitHandler,
    ISelectHandler, IDeselectHandler
{
    public TMP_Text targetText;
    public Color normalColor = Color.white;
    public Color hoverColor = Color.grey;
    public Color disabledColor = Color.gray;

    [SerializeField] private bool interactable = true;
    private Selectable selectable;

    void Awake()
    {
        // Falls back to the first TMP_Text on this object or its children.
        if (targetText == null)
            targetText = GetComponentInChildren<TMP_Text>();

        selectable = GetComponent<Selectable>();
        UpdateVisualState();
    }

    public void SetInteractable(bool value)
    {
        interactable = value;

        // Mirrors the flag onto an attached Selectable, if there is one.
        if (selectable != null)
            selectable.interactable = value;

        UpdateVisualState();

        // Dropping the selection keeps a disabled element from holding focus. Its color is already
        // disabledColor, and OnDeselect returns early for it.
        if (!interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            EventSystem.current.SetSelectedGameObject(null);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!interactable) return;
        SetHover();

        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!interactable) return;

        // While the element is still the selected object, it keeps the hover color after the
        // pointer leaves, because hover and selection share one color.
        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject != gameObject)
            SetNormal();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (!interactable) return;
        SetHover();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!interactable) return;
        SetNormal();
    }

    private void SetHover()
    {
        if (targetText != null)
            targetText.color = hoverColor;
    }

    private void SetNormal()
    {
        if (targetText != null)
            targetText.color = normalColor;
    }

    private void SetDisabled()
    {
        if (targetText != null)
            targetText.color = disabledColor;
    }

    private void UpdateVisualState()
    {
        if (!interactable)
        {
            SetDisabled();
            return;
        }

        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            SetHover();
        else
            SetNormal();
    }
}
