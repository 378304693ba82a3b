/*
 * Reads one player's input, using a named gamepad axis or that player's configured keys, depending
 * on the input type InputConfigurator reports for that player.
 */
using UnityEngine;
using UnityEngine.UI;

public static class PlayerNameExtensions {
	public static float GetAxis(this PlayerName player, RectTransform.Axis axis) {
		var inputType = InputConfigurator.InputTypeForPlayer(player);
		if (inputType.IsPad()) {
			// Gamepad axes are looked up by a name that combines the axis and the player, so each
			// such name must exist in Unity's input settings.
			string axisStr = string.Format("{0} ({1})", axis, player);
			return Input.GetAxis(axisStr);
		} else {
			if (axis == RectTransform.Axis.Horizontal) {
				// Holding both opposite keys cancels to 0, so keyboard results are only -1, 0 or
				// 1.
				float horizontalDir = 0;
				if (Input.GetKey(InputConfigurator.KeyForPlayer(player, KeyName.Left))) horizontalDir--;
				if (Input.GetKey(InputConfigurator.KeyForPlayer(player, KeyName.Right))) horizontalDir++;
				return horizontalDir;
			} else {
				float verticalDir = 0;
				// Up counts as +1 and Down as -1.
				if (Input.GetKey(InputConfigurator.KeyForPlayer(player, KeyName.Up))) verticalDir++;
				if (Input.GetKey(InputConfigurator.KeyForPlayer(player, KeyName.Down))) verticalDir--;
				return verticalDir;
			}
		}
	}

	public static bool GetKeyUp(this PlayerName player, KeyName key) {
		// This is true only in the frame the player's configured key is released.
		return Input.GetKeyUp(InputConfigurator.KeyForPlayer(player, key));
	}
}
