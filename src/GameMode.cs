public enum GameMode
{
    Story,  // Сюжетный режим (расширение лунной базы, истории выживших)
    Survival // Хардкорный режим выживания с течением дней и рейдами
}

/// <summary>
/// Статическое хранилище данных текущей игровой сессии. 
/// Сохраняется при загрузке GameplayScene и не уничтожается.
/// </summary>
public static class GameSessionData
{
    /// <summary>
    /// Static fields live for the whole app run, so the value survives scene loads but is lost on
    /// restart.
    /// </summary>
    public static GameMode SelectedMode;
}
