/*
 * Turns a player and a game key into the KeyCode to read. A keyboard indexes its layout's table by
 * the key's value, and a pad offsets that player's first joystick button. Input types are looked
 * up on every call.
 */
using UnityEngine;

public static class InputConfigurator {

	// Set by the start
	public static InputType[] inputTypes = { InputType.KeyboardQwerty, InputType.KeyboardQwerty };

	// Left, Right, Up, Down, Preach, Ritual1 to Ritual4: both players share one keyboard
	private static readonly KeyCode[] player1Qwerty = { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.E, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 };
	private static readonly KeyCode[] player1Azerty = { KeyCode.Q, KeyCode.D, KeyCode.Z, KeyCode.S, KeyCode.E, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 };
	private static readonly KeyCode[] player2Keyboard = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Keypad0, KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4 };

	// Buttons for Preach, Ritual1 to Ritual4: a pad moves with its axes
	private static readonly int[] playstationButtons = { 5, 1, 2, 0, 3 };
	private static readonly int[] xboxButtons = { 5, 0, 1, 2, 3 };

	public static InputType InputTypeForPlayer(PlayerName player) {
		return inputTypes[(int)player];
	}

	public static KeyCode KeyForPlayer(PlayerName player, KeyName key) {
		var inputType = InputTypeForPlayer(player);
		if (inputType.IsPad()) {
			// Movement keys have no button on a pad, which moves by its axes.
			if (key < KeyName.Preach) return KeyCode.None;
			var buttons = inputType == InputType.PadXbox ? xboxButtons : playstationButtons;
			var firstButton = player == PlayerName.Player1 ? KeyCode.Joystick1Button0 : KeyCode.Joystick2Button0;
			// For Player1 on an Xbox pad, Preach takes entry 0, which is button 5, giving
			// Joystick1Button5.
			return firstButton + buttons[key - KeyName.Preach];
		}
		// Player2's keyboard keys are the same whatever its layout.
		if (player == PlayerName.Player2) return player2Keyboard[(int)key];
		return (inputType == InputType.KeyboardAzerty ? player1Azerty : player1Qwerty)[(int)key];
	}
}
