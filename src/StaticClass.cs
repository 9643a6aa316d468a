/// <summary>
/// Carries a message across a scene load; the scene loaded next reads it.
/// </summary>
public static class StaticClass {
    public static string CrossSceneInformation { get; set; }
}
