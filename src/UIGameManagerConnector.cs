/*
 * Connects a UI panel to the GameManager singleton when the scene starts. Inspector flags decide
 * which UI roles this GameObject registers for, and each assigned text field is handed over.
 * Registration runs from Start, so GameManager.Instance must already exist by then; otherwise it
 * only logs a warning and registers nothing. A panel marked as main calls OnUIReady after all of
 * its own registrations.
 */
using UnityEngine;
using TMPro;

public class UIGameManagerConnector : MonoBehaviour
{
    /// <summary>
    /// The three role flags are independent, so one GameObject can register for several roles at
    /// once.
    /// </summary>
    [Header("Které UI to je?")]
    public bool isCurrencyUI = false;
    public bool isSpeedUI = false;
    public bool isBudgetUI = false;

    [Header("Je to hlavní UI panel?")]
    public bool isMainUI = false;

    [Header("Reference na texty")]
    public TextMeshProUGUI moneyText;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI budgetText;
    public TextMeshProUGUI budgetWarningText;

    public void RegisterUI()
    {
        if (GameManager.Instance == null)
        {
            Debug.LogWarning("[UIConnector] GameManager instance is null");
            return;
        }

        // Register UI elementy
        if (isCurrencyUI)
        {
            GameManager.Instance.RegisterCurrencyUI(gameObject);
        }

        if (isSpeedUI)
        {
            GameManager.Instance.RegisterSpeedUI(gameObject);
        }

        if (isBudgetUI)
        {
            GameManager.Instance.RegisterBudgetUI(gameObject);
        }

        // Register texty
        if (moneyText != null)
        {
            GameManager.Instance.RegisterMoneyText(moneyText);
        }

        if (timerText != null)
        {
            GameManager.Instance.RegisterTimerText(timerText);
        }

        if (budgetText != null)
        {
            GameManager.Instance.RegisterBudgetText(budgetText);
        }

        if (budgetWarningText != null)
        {
            GameManager.Instance.budgetWarningText = budgetWarningText;
        }

        // Je to hlavní UI?
        if (isMainUI)
        {
            GameManager.Instance.OnUIReady();
        }
    }

    void Start()
    {
        Debug.Log("[UIConnector] Start called");
        RegisterUI();
    }
}
