// Stands in for GoKit's enums (GoEaseType with the game's extra names, GoShakeType, GoUpdateType, GoTweenState).
public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    CubicIn,
    CubicOut,
    QuartIn,
    QuintOut,
    ExpoIn,
    ExpoOut,
    BackIn,
    BackOut,
    Punch,
    QuarticEaseOut,
    easeOutCirc,
    easeLinearTween,
    EaseInOutBack,
    EaseOutBack
}

public enum GoShakeType
{
    Position
}

public enum GoUpdateType
{
    Update,
    TimeScaleIndependentUpdate
}

public enum GoTweenState
{
    Running,
    Paused,
    Complete,
    Destroyed
}
