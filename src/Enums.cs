/// <summary>
/// Declares three enumerations: player identities, end-of-game causes and input device layouts.
/// </summary>
public enum PlayerName {
    Player1,
    Player2
}

public enum EndGameCause {
    Win,
    Timeout,
    Back
}

public enum InputType {
    KeyboardAzerty,
    KeyboardQwerty,
    PadPlaystation,
    PadXbox,
    Unknown
}
