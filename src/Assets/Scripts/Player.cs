/*
 * Handles a player character that moves by input inside the peon start zone, where obstacles block
 * its steps. Each frame it checks for eligible peons inside the capture radius to show a preach
 * prompt. Releasing the preach key makes those peons listen and starts a key sequence whose length
 * depends on how many listen. Completing the sequence ends the preach successfully, while a wrong
 * key fails it and stuns the player. Either way PreachEnded notifies the listening peons. Trigger
 * contacts with peons may also make them flee, with a chance that rises after each conversion.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(CircleCollider2D))]
public class Player : MapIndividual {

	public PlayerName player;

	[Header("Movement")]
	public float speed;
	public CircleCollider2D movementCollider;
	public LayerMask obstaclesLayerMask;

	[Header("Repulsion")]
	[Range(0.0f, 1.0f)] public float minRepulsionProbability;
	[Range(0.0f, 1.0f)] public float maxRepulsionProbability = 1.0f;
	[Range(0.0f, 1.0f)] public float repulsionIncrement = 0.05f;
	/// <summary>
	/// Starts at the minimum and grows by repulsionIncrement per conversion up to the maximum: with
	/// 0 and 0.05, three conversions give 0.15.
	/// </summary>
	private float repulsionProbability;
	public float fleeDuration;

	[Header("Preach")]
	public CircleCollider2D captureCollider;
	public RectTransform keyContainer;
	public Image keyImagePrefab;

	[Header("Helpers")]
	public Transform captureZone;

	[Header("Stun")]
	public float stunDuration = 3.0f;

	[Header("Audio")] 
	public AudioClip convert;
	public AudioClip convert2;
	public AudioClip stunSound;
	public AudioSource preachingSound;
	public AudioSource[] preachingSoundFailed;
	public AudioSource[] preachingSoundSucceeded;

	public delegate void PlayerEventHandler(Player sender);
	public delegate void PlayerPreachEventHandler(Player sender, bool success);
	public event PlayerPreachEventHandler PreachEnded;

	private Rect movementZone;
	private bool isStun;

	/// <summary>
	/// Changed by Peon when one of its conversions becomes captured or loses that state.
	/// </summary>
	[NonSerialized] public int score;

	private KeySequence currentPreachingSequence;

	#region State properties

	public bool IsPreaching { get; private set; }
	private bool canPreach;
	/// <summary>
	/// The key container is only rebuilt when the value actually changes, so DetectPreach can set
	/// it every frame without recreating images.
	/// </summary>
	public bool CanPreach {
		get { return canPreach; }
		private set {
			if (canPreach != value) {
				canPreach = value;
				UpdateKeyContainer(true);
			}
		}
	}

	#endregion

	#region Debug helpers

	/// <summary>
	/// A rebuild shows either the single preach prompt or the whole sequence. Without clearing, it
	/// greys the first CurrentKeyIndex icons, which relies on children created by an earlier
	/// rebuild for the same sequence.
	/// </summary>
	private void UpdateKeyContainer(bool clear = true) {
		if (clear) CleanKeyContainer();
		if (canPreach) {
			Image imageStart = Instantiate(keyImagePrefab);
			imageStart.sprite = KeyManager.GetKeySpriteForPlayer(KeyName.Preach, player);
			imageStart.SetNativeSize();
			imageStart.transform.SetParent(keyContainer, false);
		} else if (currentPreachingSequence != null) {
			if (clear) {
				for (int i = 0; i < currentPreachingSequence.Length; i++) {
					Image keyImage = Instantiate(keyImagePrefab);
					keyImage.sprite = KeyManager.GetKeySpriteForPlayer(currentPreachingSequence[i], player);
					keyImage.SetNativeSize();
					keyImage.transform.SetParent(keyContainer, false);
				}
			} else {
				for (int i = 0; i < currentPreachingSequence.CurrentKeyIndex; i++) {
					var image = keyContainer.GetChild(i).GetComponent<Image>();
					image.color = Color.gray;
				}
			}
		}
	}

	private void CleanKeyContainer() {
		// Walks backwards so each child index stays valid while destroying.
		for (int i = keyContainer.childCount - 1; i >= 0; i--) {
			Destroy(keyContainer.GetChild(i).gameObject);
		}
	}

	#endregion

	void Start() {
		repulsionProbability = minRepulsionProbability;
		movementZone = FindObjectOfType<GameplayManager>().peonStartZone;
		// Scales the helper to the capture diameter, twice the collider radius.
		captureZone.localScale = Vector3.one * captureCollider.radius * 2.0f;
	}

	private Collider2D[] physicsResult = new Collider2D[1];
	void Update() {
		if (isStun) return;

		if (!IsPreaching) {
			Vector3 axisValues = new Vector3(player.GetAxis(RectTransform.Axis.Horizontal), player.GetAxis(RectTransform.Axis.Vertical));
			// Input times speed and frame time gives the move, which is clamped to the zone. A
			// move whose circle would overlap an obstacle is dropped entirely and animated as
			// idle.
			Vector3 destination = transform.position + axisValues * speed * Time.deltaTime;
			destination.x = Mathf.Clamp(destination.x, movementZone.min.x, movementZone.max.x);
			destination.y = Mathf.Clamp(destination.y, movementZone.min.y, movementZone.max.y);
			var destinationChanges = axisValues.magnitude > 0.0f;

			if (Physics2D.OverlapCircleNonAlloc(destination, movementCollider.radius, physicsResult, obstaclesLayerMask) == 0) {
				transform.position = destination;
			} else {
				destinationChanges = false;
			}

			GetComponent<SpriteRenderer>().flipX = axisValues.x > 0.0f;

			DetectPreach();

			// Preaching starts on key release and does not depend on CanPreach; Preach makes its
			// own range check.
			if (player.GetKeyUp(KeyName.Preach)) {
				Preach();
			}

			var animator = GetComponent<Animator>();
			animator.SetBool("Preaching", IsPreaching);
			if (destinationChanges) {
				animator.SetFloat("hAbsVelocity", Mathf.Abs(axisValues.x));
				animator.SetFloat("vVelocity", axisValues.y);
			} else {
				animator.SetFloat("hAbsVelocity", 0.0f);
				animator.SetFloat("vVelocity", 0.0f);
			}
		} else { // Is preaching
			foreach (var key in KeySequence.PREACHING_KEYS) {
				// IsPreaching is checked again because a key handled earlier in this loop may
				// already have ended the preach.
				if (IsPreaching && player.GetKeyUp(key)) {
					if (currentPreachingSequence.IsKeyValid(key)) {
						UpdateKeyContainer(false);
						if (currentPreachingSequence.Complete) {
							EndPreach(true);
						}
					} else {
						EndPreach(false);
					}
				}
			}
		}
	}

	// Método de prueba que detecta si es posible arengar viendo los peones en el radio de acción
	private void DetectPreach() {
		bool foundPeon = false;

		Peon[] allPeons = FindObjectsOfType<Peon>();
		foreach (Peon peon in allPeons) {
			// Comprobamos que el peon
			// - no haya sido capturado aún o
			// - haya sido convertido por otro jugador
			if (!peon.Captured || (peon.Converted && peon.ConvertingPlayer != this)) {
				float distance = Vector2.Distance(peon.transform.position, transform.position);
				if (distance < captureCollider.radius) {
					foundPeon = true;
					break;
				}
			}
		}
		CanPreach = foundPeon;
	}

	private void Preach() {
		CanPreach = false;
		int count = 0;

		bool capturedMonsterFound = false;

		Peon[] allPeons = FindObjectsOfType<Peon>();
		foreach (Peon peon in allPeons) {
			// Comprobamos que el peon
			// - no haya sido capturado aún o
			// - haya sido convertido por otro jugador
			if (!peon.Captured || (peon.Converted && peon.ConvertingPlayer != this)) {
				float distance = Vector2.Distance(peon.transform.position, transform.position);
				if (distance < captureCollider.radius) {
					peon.Listen(this);
					count++;
					capturedMonsterFound = capturedMonsterFound || peon.Captured;
				}
			}
		}

		if (count > 0) {
			IsPreaching = true;

			preachingSound.Play();

			// Four keys by default, five for two or three listeners, six for more than three or
			// when any listener was already captured: two fresh peons give five.
			int sequenceSize = 4;
			if (capturedMonsterFound || count > 3) {
				sequenceSize = 6;
			} else if (count > 1) {
				sequenceSize = 5;
			}
			currentPreachingSequence = new KeySequence(sequenceSize);
			UpdateKeyContainer(true);

			GetComponent<Animator>().SetBool("Preaching", true);
		}
	}

	public void EndPreach(bool success) {
		// The sequence is cleared before the rebuild, and CanPreach is already false, so the key
		// container ends up empty.
		IsPreaching = false;
		preachingSound.Stop();
		currentPreachingSequence = null;
		UpdateKeyContainer(true);

		if (!success) {
			// A failed preach stuns the player without the stun sound.
			Stun(false);
			foreach (AudioSource audio in preachingSoundFailed)
			{
				audio.Play();
			}
		} else {
			AudioSource.PlayClipAtPoint(convert, Camera.main.transform.position);
			// The second conversion clip is played 1.5 s later, called by method name.
			Invoke("PlayConvert2", 1.5f);
			foreach (AudioSource audio in preachingSoundSucceeded)
			{
				audio.Play();
			}
		}
		// Listeners are told last, after the preach state has been reset.
		if (PreachEnded != null) PreachEnded(this, success);
	}

	void PlayConvert2()
	{
		AudioSource.PlayClipAtPoint(convert2, Camera.main.transform.position);
	}

	public void Stun(bool sound = true) {
		// Update returns early until EndStun runs after stunDuration; each call schedules its own
		// EndStun.
		isStun = true;
		GetComponent<Animator>().SetBool("Stun", true);
		Invoke("EndStun", stunDuration);
		if (sound) AudioSource.PlayClipAtPoint(stunSound, Camera.main.transform.position);
	}

	private void EndStun() {
		isStun = false;
		GetComponent<Animator>().SetBool("Stun", false);
	}

	#region Peon collision handler

	// Necesario por el trigger
	private List<Collider2D> excludedColliders = new List<Collider2D>();

	private void OnTriggerEnter2D(Collider2D other) {
		// Each peon collider gets one flee roll per entry. It is excluded even when the roll
		// fails, and removed again on exit. Colliders whose Sentinel is tracking are skipped.
		if (!excludedColliders.Contains(other)) {
			var sentinel = other.GetComponent<Sentinel>();
			if (sentinel == null || !sentinel.IsTracking) {
				var peon = other.GetComponent<Peon>();
				if (peon != null) {
					if (UnityEngine.Random.value < repulsionProbability) {
						peon.Flee(this, fleeDuration);
					}
					excludedColliders.Add(other);
				}
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other) {
		excludedColliders.Remove(other);
	}

	#endregion

	public void IncreaseRepulsivity() {
		repulsionProbability = Mathf.Min(maxRepulsionProbability, repulsionProbability + repulsionIncrement);
	}
}
