using UnityEngine;

public static class KeyManager {
	// Keyboards show the key, pads the button of that input type
	public static Sprite GetKeySpriteForPlayer(KeyName key, PlayerName player) {
		var inputType = InputConfigurator.InputTypeForPlayer(player);
		if (inputType.IsPad()) {
			return Resources.Load<Sprite>(string.Format("Keys/{0}/{1}", inputType, key));
		}
		return Resources.Load<Sprite>("Keys/" + InputConfigurator.KeyForPlayer(player, key));
	}
}
