/// <summary>
/// Enumerates nine input actions: four directions, preaching and four rituals.
/// </summary>
public enum KeyName {
    Left,
    Right,
    Up,
    Down,
    Preach,
    Ritual1,
    Ritual2,
    Ritual3,
    Ritual4
}
