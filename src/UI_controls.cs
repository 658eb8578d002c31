/*
 * Provides scene and canvas actions for UI buttons: loading a named scene, loading the next level,
 * reloading the current scene, quitting, and swapping one canvas for another. NextScene looks up
 * the active scene's name in the LevelSorting order and loads the entry that follows it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class UI_controls : MonoBehaviour
{
    [Header("Deactivate Canvas:")]
    public GameObject canvas1;

    [Header("Activate this Canvas:")]
    public GameObject canvas2;
    public GameObject buttonToSelectOnCanvas2;

    public void GoToScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void NextScene()
    {
        string currentSceneName = SceneManager.GetActiveScene().name;
        
        int currentLevelIndex = LevelSorting.Instance.GetLevelIndex(currentSceneName);
        // On the last level, where the index equals the count minus one, nothing loads; with 3
        // levels, index 2 stops here.
        if (currentLevelIndex < LevelSorting.Instance.GetLevelCount() - 1)
        {
            SceneManager.LoadScene(LevelSorting.Instance.GetLevelNameAt(currentLevelIndex + 1));
        }
    }

    public void RestartScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitApp()
    {
        Application.Quit();
        Debug.Log("Application has quit.");
    }

    public void ShitHappens() {
        Debug.Log("Shit Happend.");
    }

    public void SwitchCanvas()
    {
        if (canvas1 != null)
        {
            canvas1.SetActive(false);
        }

        if (canvas2 != null)
        {
            canvas2.SetActive(true);
        }

        if (buttonToSelectOnCanvas2 != null)
        {
            // Unity ignores a request to select the object that is already selected, so clearing
            // first makes the new selection register even when it is the same button.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(buttonToSelectOnCanvas2);
        }
    }
}
