/// <summary>
/// The ball and the three egg kinds, like the gameplay prefabs.
/// </summary>
public enum ShapeType
{
    BALL,
    EGG_NORMAL,
    EGG_2_COLOR,
    EGG_5_COLOR
}
