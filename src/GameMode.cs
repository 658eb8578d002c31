public enum GameMode
{
    CurrencyMode,
    SpeedMode,
    BudgetMode,
    Medium = CurrencyMode // ObjectGrabber's name for the currency mode
}
