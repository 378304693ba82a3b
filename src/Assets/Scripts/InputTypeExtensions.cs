/// <summary>
/// True only for the two pad types; every other input type counts as a keyboard.
/// </summary>
public static class InputTypeExtensions {
	public static bool IsPad(this InputType inputType) {
		return inputType == InputType.PadPlaystation || inputType == InputType.PadXbox;
	}
}
