/// <summary>
/// Carries the chosen game mode across scene loads: VariousShortcuts.LoadScene writes it and
/// GameManager.Awake reads it.
/// </summary>
public static class GameModeSettings
{
    public static GameMode SelectedGameMode;
}
