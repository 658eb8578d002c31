/*
 * Shows tutorial UI elements from uiElements by GameObject name and keeps at most one of them
 * alive, because showing one destroys every other active element in the array. shownElements holds
 * names that must not be shown again. ShowUIandForget records a name at once,
 * ShowOnceUntilKeyPress records it only after the key is pressed, and ShowUIElement never records
 * it. Elements in uiIndependent are only toggled and never destroyed here.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITutorialManager : MonoBehaviour
{
    HashSet<string> shownElements = new HashSet<string>();
    public static UITutorialManager Instance;
    public GameObject[] uiElements;
    public GameObject[] uiIndependent;

    /// <summary>
    /// The first instance becomes Instance, and any later one destroys its whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void HideUIElement(string elementName)
    {
        var element = FindElementByName(elementName);
        if (element != null)
        {
            element.SetActive(false);
        }
    }
    public void ToggleUIIndependent(string elementName)
    {
        var element = FindIndependentElementByName(elementName);
        if (element != null)
        {
            // Uses activeSelf, so a child of an inactive parent flips its own flag even while
            // hidden.
            element.SetActive(!element.activeSelf);
        }
    }
    public bool ShowUIElement(string elementName)
    {
        if (shownElements.Contains(elementName))
            return false;

        var element = FindElementByName(elementName);
        if (element != null)
        {
            // DisableAllUIElements destroys every other active element rather than deactivating
            // it; destroyed entries then compare equal to null, so those names can never be found
            // again.
            DisableAllUIElements(element);
            element.SetActive(true);

            return true;
        }
        return false;
    }
    public bool ShowOnceUntilKeyPress(string elementName, KeyCode keyToHide)
    {
        if (shownElements.Contains(elementName))
            return false;

        var element = FindElementByName(elementName);
        if (element != null)
        {
            DisableAllUIElements(element);
            element.SetActive(true);

            // The element stays until keyToHide is pressed, then its name is recorded and it is
            // destroyed; calling again before that starts a second waiting coroutine.
            StartCoroutine(HideAndForgetOnKeyPress(element, keyToHide));
            return true;
        }
        return false;
    }
    public bool ShowUIandForget(string elementName, float time)
    {
        if (shownElements.Contains(elementName))
            return false;

        var element = FindElementByName(elementName);
        if (element != null)
        {
            DisableAllUIElements(element);
            // The name is recorded before the timer starts, so repeat calls fail at once even
            // while the element is still on screen.
            shownElements.Add(elementName);
            StartCoroutine(ShowAndDestroyAfterTime(element, time));
            return true;
        }
        return false;
    }
    public void DestroyElement(string elementName)
    {
        var element = FindElementByName(elementName);
        if (element != null)
        {
            Destroy(element);
        }
    }
    private IEnumerator<WaitForSeconds> ShowAndDestroyAfterTime(GameObject element, float time)
    {
        element.SetActive(true);
        yield return new WaitForSeconds(time);
        Destroy(element);
    }
    /// <summary>
    /// Returns the first element whose name matches exactly, skipping empty and destroyed slots, or
    /// null when none matches.
    /// </summary>
    private GameObject FindElementByName(string name)
    {
        foreach (var element in uiElements)
        {
            if (element == null) continue;
            if (element.name == name)
                return element;
        }
        return null;
    }
    private GameObject FindIndependentElementByName(string name)
    {
        foreach (var element in uiIndependent)
        {
            if (element == null) continue;
            if (element.name == name)
                return element;
        }
        return null;
    }
    private IEnumerator<WaitForEndOfFrame> HideAndForgetOnKeyPress(GameObject element, KeyCode key)
    {
        string elementName = element.name;
        while (!Input.GetKeyDown(key))
        {
            yield return new WaitForEndOfFrame();
        }
        shownElements.Add(elementName);
        Destroy(element);
    }
    private void DisableAllUIElements(GameObject Except = null)
    {
        foreach (GameObject element in uiElements)
        {
            if (element != null && element != Except && element.activeSelf)
            {
                Destroy(element);
            }
        }
    }
}
