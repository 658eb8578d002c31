public enum GameMode
{
    CurrencyMode,
    SpeedMode,
    BudgetMode,
    Medium
}
