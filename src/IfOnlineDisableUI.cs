/*
 * Makes the leaderboards button non-clickable as soon as the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class IfOnlineDisableUI : MonoBehaviour
{
    public Button LeaderboardsButton;

    void Start()
    {
        LeaderboardsButton.interactable = false;
    }

}
