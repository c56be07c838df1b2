// Stand-in for GoKit's enums: GoEaseType, GoLoopType, GoUpdateType, GoMaterialColorType, GoShakeType, GoLookAtType, GoLogLevel.
// GoEaseType is ordered in families of three (In, Out, InOut) after Linear; GoEase relies on that order.
public enum GoEaseType
{
    Linear,
    SineIn, SineOut, SineInOut,
    QuadIn, QuadOut, QuadInOut,
    CubicIn, CubicOut, CubicInOut,
    QuartIn, QuartOut, QuartInOut,
    QuintIn, QuintOut, QuintInOut,
    ExpoIn, ExpoOut, ExpoInOut,
    CircIn, CircOut, CircInOut,
    ElasticIn, ElasticOut, ElasticInOut,
    BackIn, BackOut, BackInOut,
    BounceIn, BounceOut, BounceInOut
}

public enum GoLoopType
{
    RestartFromBeginning,
    PingPong
}

public enum GoUpdateType
{
    Update,
    LateUpdate,
    FixedUpdate,
    TimeScaleIndependentUpdate
}

// MainColor is named by PopupCameraControls; like Color it drives the material's main colour.
public enum GoMaterialColorType
{
    Color,
    MainColor,
    SpecColor,
    Emission,
    ReflectColor
}

public enum GoShakeType
{
    Position,
    Scale,
    Eulers
}

public enum GoLookAtType
{
    None,
    NextPathNode,
    TargetTransform
}

public enum GoLogLevel
{
    None,
    Info,
    Warn,
    Error
}
