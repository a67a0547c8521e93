/// <summary>
/// Shared enums: game mode, game-over result, control scheme, D-pad shape.
/// </summary>
public enum GameMode { None, MainMenu, Gameplay, GameOver }

public enum GameOverType { None, Death, Win }

public enum ControlsMode { Runner, Boy, Touch }

public enum DPadShape { X, XY }
