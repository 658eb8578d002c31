/*
 * Each frame writes one chosen statistic into a text field. Money, time and restarts come from
 * GameManager.Instance, and item counts and scores come from a ScoreManager found once in Start.
 * Nothing is written until GameManager.Instance and the text field are both present.
 */
using TMPro;
using UnityEngine;

public class StatDisplay : MonoBehaviour
{
    public enum StatType
    {
        MoneySpent,
        ElapsedTime,
        RestartCount,
        Nails,
        NailsTotalScore,
        Planks,
        PlanksTotalScore,
        Sticks,
        SticksTotalScore
    }

    public StatType statToDisplay;
    public TextMeshProUGUI textField;

    /// <summary>
    /// The score cases read this directly, so they need a ScoreManager in the scene at Start.
    /// </summary>
    private ScoreManager scoreManager;
    private void Start()
    {
        // Find the ScoreManager in the scene
        scoreManager = FindFirstObjectByType<ScoreManager>();
        if (scoreManager == null)
        {
            Debug.LogError("ScoreManager not found in the scene.");
        }
    }


    private void Update()
    {
        if (!GameManager.Instance || textField == null)
        {
            return;
        }
        switch (statToDisplay)
        {
            case StatType.MoneySpent:
                textField.text = $"{GameManager.Instance.TotalMoneySpent}$";
                break;
            case StatType.ElapsedTime:
                float time = GameManager.Instance.ElapsedTime;
                textField.text = FormatTime(time);
                break;
            case StatType.RestartCount:
                // Shown as one more than the stored count, so a first run with no restarts shows
                // "1".
                textField.text = $"{GameManager.Instance.RestartCount + 1}";
                break;
            case StatType.Nails:
                textField.text = $"{scoreManager.NailsUsed}";
                break;
            case StatType.Planks:
                textField.text = $"{scoreManager.PlanksUsed}";
                break;
            case StatType.Sticks:
                textField.text = $"{scoreManager.SticksUsed}";
                break;
            case StatType.NailsTotalScore:
                textField.text = $"{scoreManager.NailsTotalScore}";
                break;
            case StatType.PlanksTotalScore:
                textField.text = $"{scoreManager.PlanksTotalScore}";
                break;
            case StatType.SticksTotalScore:
                textField.text = $"{scoreManager.SticksTotalScore}";
                break;
            default:
                textField.text = "N/A";
                break;
        }
    }

    /// <summary>
    /// Truncates rather than rounds. For example, 3725.9 seconds gives 1 hour, 2 minutes and 5
    /// seconds, shown as "01:02:05", while 125 seconds shows "02:05" with hours left out. Hours
    /// above 99 print with more digits.
    /// </summary>
    private string FormatTime(float timeInSeconds)
    {
        int hours = (int)(timeInSeconds / 3600);
        int minutes = (int)((timeInSeconds % 3600) / 60);
        int seconds = (int)(timeInSeconds % 60);

        if (hours > 0)
            return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
        else
            return $"{minutes:D2}:{seconds:D2}";
    }

}
