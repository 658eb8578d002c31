/*
 * Moves UI focus with the keyboard: Tab selects the navigation neighbour below the selected
 * control, and Shift+Tab selects the one above.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NextWithTab : MonoBehaviour
{
    EventSystem system;

    private void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        // Nothing happens unless there is a current selection and it carries a Selectable;
        // EventSystem.current is cached once in Start.
        if (Input.GetKeyDown(KeyCode.Tab) && system.currentSelectedGameObject != null && system.currentSelectedGameObject.GetComponent<Selectable>() != null)
        {
            Selectable next;
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
            }
            else
            {
                next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
            }

            if (next != null)
            {
                InputField inputField = next.GetComponent<InputField>();

                if (inputField != null)
                {
                    // An InputField target also gets a synthetic pointer click, sent before it is
                    // selected.
                    inputField.OnPointerClick(new PointerEventData(system));
                }
                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
        }
    }

}
