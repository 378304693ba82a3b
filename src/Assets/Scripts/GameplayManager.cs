/*
 * Holds the zones and sentinel clip set on it, draws a random point inside the conversion zone,
 * and plays the sentinel clip at the main camera's position.
 */
using UnityEngine;

public class GameplayManager : MonoBehaviour {

	public Rect peonStartZone;
	public Rect conversionZone;

	[Header("Audio")]
	public AudioClip sentinelSound;

	public Vector2 GetRandomConversionDestination() {
		return new Vector2(Random.Range(conversionZone.min.x, conversionZone.max.x), Random.Range(conversionZone.min.y, conversionZone.max.y));
	}

	public void PlaySentinelSound() {
		AudioSource.PlayClipAtPoint(sentinelSound, Camera.main.transform.position);
	}
}
