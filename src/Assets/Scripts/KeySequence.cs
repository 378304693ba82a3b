/*
 * Draws each of its keys at random from the four ritual keys and tracks the typing. Only the key
 * at the current index moves it on, and any other key changes nothing. A complete sequence accepts
 * no more keys, and a size of zero is complete from the start.
 */
using UnityEngine;

public class KeySequence {

	public static readonly KeyName[] PREACHING_KEYS = { KeyName.Ritual1, KeyName.Ritual2, KeyName.Ritual3, KeyName.Ritual4 };

	private KeyName[] keys;

	public int CurrentKeyIndex { get; private set; }
	public int Length { get { return keys.Length; } }
	public bool Complete { get { return CurrentKeyIndex == keys.Length; } }

	public KeyName this[int i] { get { return keys[i]; } }

	public KeySequence(int size) {
		keys = new KeyName[size];
		for (int i = 0; i < size; i++) {
			keys[i] = PREACHING_KEYS[Random.Range(0, PREACHING_KEYS.Length)];
		}
	}

	// Moves on when key is the next one
	public bool IsKeyValid(KeyName key) {
		if (Complete || keys[CurrentKeyIndex] != key) return false;
		CurrentKeyIndex++;
		return true;
	}
}
