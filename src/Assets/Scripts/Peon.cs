/*
 * Drives a wandering map agent whose movement each physics step is confined to the peon start zone
 * read from the GameplayManager in Awake. Before conversion it walks in a straight line: it
 * reverses an axis when the next step leaves the zone or hits an obstacle, probes rotated
 * directions when it would overlap another object on its own layer, and runs away from any players
 * it is fleeing. Listen stops it facing a preaching player and subscribes to that player's
 * PreachEnded event. On success it becomes converted, swaps animator controller and tint, and
 * steers around obstacles to a random conversion destination, where it is marked captured.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D), typeof(Rigidbody2D))] public class Peon : MapIndividual {

	[Header("Obstacles")]
	public LayerMask obstaclesLayerMask;

	[Header("Animation")]
	public RuntimeAnimatorController monsterAnimationController;

	/// <summary>
	/// Outcome of IsDestinationValid; the collider is only filled for the two collision cases.
	/// </summary>
	private enum DestinationStatus { Valid, OutOfMap, CollidingWithOther, CollidingWithObstacle }

	private struct DestinationStatusResult {
		public DestinationStatus status;
		public Collider2D collider;

		public DestinationStatusResult(DestinationStatus status, Collider2D collider = null) {
			this.status = status;
			this.collider = collider;
		}
	}

	[Header("Movement")] public float speed = 1.0f;
	/// <summary>
	/// Step in degrees between probed directions, tried alternately on both sides up to 180; it
	/// must be positive or the probe loops never end.
	/// </summary>
	public float lookupAngle = 5.0f;
	public float lookupAngleOutOfMap = 90.0f;
	protected Vector2 direction;
	/// <summary>
	/// Mask holding only this object's own layer, built in Awake, used to detect overlap with other
	/// objects on that layer.
	/// </summary>
	private LayerMask layerMask;
	private Rect peonZone;

	/// <summary>
	/// Parallel arrays sharing one index: the players found at Awake, the flee time left for each,
	/// and the vector towards each during the current step.
	/// </summary>
	private Player[] fleeingPlayers;
	private float[] fleeingDurations;
	private Vector2[] fleeingDirections;

	protected bool paused;

	protected bool listening;
	protected Vector2 listeningDirection;

	private Vector2 conversionDestination;
	public bool Converted { get; private set; }
	public Player ConvertingPlayer { get; private set; }

	private bool captured;
	public bool Captured {
		get { return captured; }
		// Adds or removes one point on the converting player, so ConvertingPlayer must be set
		// before this changes; setting true twice would count twice.
		private set {
			captured = value;
			ConvertingPlayer.score += value ? 1 : -1;
		}
	}

	[Header("Tints")]
	public Color player1Tint = Color.white;
	public Color player2Tint = Color.white;

	/// <summary>
	/// Hides the inherited collider property and looks the component up on every access.
	/// </summary>
	public new CircleCollider2D collider { get { return GetComponent<CircleCollider2D>(); } }

	/// <summary>
	/// Static one-slot buffers shared by every peon, so each query reports at most one collider and
	/// must be read right after the call.
	/// </summary>
	protected static Collider2D[] physicsResult = new Collider2D[1];
	protected static RaycastHit2D[] raycastResult = new RaycastHit2D[1];

	protected virtual void Awake() {
		peonZone = FindObjectOfType<GameplayManager>().peonStartZone;

		fleeingPlayers = FindObjectsOfType<Player>();
		fleeingDurations = new float[fleeingPlayers.Length];
		System.Array.Clear(fleeingDurations, 0, fleeingDurations.Length);
		fleeingDirections = new Vector2[fleeingPlayers.Length];

		layerMask = LayerMask.GetMask(LayerMask.LayerToName(gameObject.layer));
	}

	protected virtual void Start() {
		direction = Random.insideUnitCircle.normalized;
	}

	protected virtual void FixedUpdate() {
		// While paused, listening or captured the peon does not move at all.
		if (paused || listening || Captured) return;

		var body = GetComponent<Rigidbody2D>();
		float step = speed * Time.fixedDeltaTime;

		if (Converted) {
			float distance = Vector2.Distance(conversionDestination, body.position);
			// With speed 1 and a 0.02 s fixed step, step is 0.02, so the peon snaps onto the
			// destination once it is within 0.02 units, faces down and becomes captured.
			if (distance < step) {
				body.MovePosition(conversionDestination);
				direction = Vector2.down;
				GetComponent<Animator>().SetBool("Captured", true);
				Captured = true;
			} else {
				var newDirection = (conversionDestination - body.position).normalized;
				// Turns the current heading towards the target by at most 5 degrees per step; the
				// sign of the cross product's z picks the turn direction.
				var axis = Vector3.Cross(direction, newDirection);
				var angle = Vector2.Angle(direction, newDirection);
				direction = Quaternion.AngleAxis(Mathf.Min(5.0f, angle), axis) * direction;
				Vector3 destination = body.position + direction * step;
				// The own collider is turned off during the probes so the queries cannot hit the
				// peon itself; it is turned back on after moving.
				collider.enabled = false;
				bool validDestinationFound = false;
				float maxLookupAngle = 0.0f;
				// Only when the point one step ahead lies inside an obstacle is a detour searched.
				// With lookupAngle 5 it tries +5, -5, +10, -10 and so on, casting a 10000-unit
				// line from each probed point, and takes the first direction whose line hits
				// nothing.
				if (Physics2D.OverlapPointNonAlloc(destination, physicsResult, obstaclesLayerMask) > 0) {
					float maxDistance = float.MinValue;
					float testAngle = lookupAngle;
					while (testAngle < 180.0f) {
						Vector2 testDirection1 = Quaternion.AngleAxis(testAngle, Vector3.forward) * direction;
						destination = body.position + testDirection1 * step;
						Vector2 testEnd1 = (Vector2)destination + testDirection1 * 10000.0f;
						if (Physics2D.LinecastNonAlloc(destination, testEnd1, raycastResult, obstaclesLayerMask) == 0) {
							validDestinationFound = true;
							direction = testDirection1;
							break;
						} else {
							// Remembers the angle whose blocked line reaches farthest, as a
							// fallback for when every line is blocked.
							if (maxDistance < raycastResult[0].distance) {
								maxDistance = raycastResult[0].distance;
								maxLookupAngle = testAngle;
							}
						}

						Vector2 testDirection2 = Quaternion.AngleAxis(-testAngle, Vector3.forward) * direction;
						destination = body.position + testDirection2 * step;
						Vector2 testEnd2 = (Vector2)destination + testDirection2 * 10000.0f;
						if (Physics2D.LinecastNonAlloc(destination, testEnd2, raycastResult, obstaclesLayerMask) == 0) {
							validDestinationFound = true;
							direction = testDirection2;
							break;
						} else {
							if (maxDistance < raycastResult[0].distance) {
								maxDistance = raycastResult[0].distance;
								maxLookupAngle = -testAngle;
							}
						}

						testAngle += lookupAngle;
					}
					if (!validDestinationFound) {
						// No clear line was found, so the peon turns by the angle with the longest
						// free run and moves anyway.
						direction = Quaternion.AngleAxis(maxLookupAngle, Vector3.forward) * direction;
						destination = body.position + direction * step;
						validDestinationFound = true;
					}
				} else {
					validDestinationFound = true;
				}

				if (validDestinationFound) {
					body.MovePosition(destination);
				}
				collider.enabled = true;
			}
		} else {
			bool hasFleeingSources = false;
			// For each player still being fled, records the vector to that player and counts its
			// timer down, clamped at zero.
			for (int i = 0; i < fleeingPlayers.Length; i++) {
				if (fleeingDurations[i] > 0.0f) {
					fleeingDirections[i] = fleeingPlayers[i].transform.position - (Vector3)body.position;
					fleeingDurations[i] = Mathf.Max(0.0f, fleeingDurations[i] - Time.fixedDeltaTime);
					hasFleeingSources = true;
				} else {
					fleeingDirections[i] = Vector2.zero;
				}
			}
			if (hasFleeingSources) {
				// Runs opposite the sum of the vectors: players at (1,0) and (0,1) relative to the
				// peon sum to (1,1), giving a heading of about (-0.71,-0.71).
				var resultingFleeingDirection = Vector2.zero;
				for (int i = 0; i < fleeingDirections.Length; i++) {
					resultingFleeingDirection += fleeingDirections[i];
				}
				resultingFleeingDirection.Normalize();
				direction = -resultingFleeingDirection;
			}

			Vector3 destination = body.position + direction * step;
			collider.enabled = false;
			bool validDestinationFound = false;
			var statusResult = IsDestinationValid(destination);
			switch (statusResult.status) {
				case DestinationStatus.Valid:
					validDestinationFound = true;
					break;
				// Flips each axis on which the step left the zone; the peon does not move this
				// step and leaves in the mirrored direction on the next one.
				case DestinationStatus.OutOfMap:
					if (destination.y < peonZone.min.y || destination.y > peonZone.max.y) {
						direction.y *= -1.0f;
					}
					if (destination.x < peonZone.min.x || destination.x > peonZone.max.x) {
						direction.x *= -1.0f;
					}
					break;
				case DestinationStatus.CollidingWithObstacle:
					var bounds = statusResult.collider.bounds;
					// If the step point is inside the obstacle's bounds, flip the axis along which
					// it lies farther from the centre: an offset of (0.8,0.2) flips x. Otherwise
					// only the circle touches an edge, and every axis on which the point lies
					// outside the bounds is flipped.
					if (bounds.Contains(destination)) {
						var dif = destination - bounds.center;
						if (Mathf.Abs(dif.x) > Mathf.Abs(dif.y)) {
							direction.x *= -1.0f;
						} else {
							direction.y *= -1.0f;
						}
					} else {
						if (destination.y < bounds.min.y || destination.y > bounds.max.y) {
							direction.y *= -1.0f;
						}
						if (destination.x < bounds.min.x || destination.x > bounds.max.x) {
							direction.x *= -1.0f;
						}
					}
					break;
				case DestinationStatus.CollidingWithOther:
					// Probes rotated directions alternately on both sides; if none is valid the
					// peon stays still and keeps its heading.
					float angle = lookupAngle;
					while (angle < 180.0f) {
						Vector2 newDirection = Quaternion.AngleAxis(angle, Vector3.forward) * direction;
						destination = body.position + newDirection * step;
						if (IsDestinationValid(destination).status == DestinationStatus.Valid) {
							validDestinationFound = true;
							direction = newDirection;
							break;
						} else {
							newDirection = Quaternion.AngleAxis(-angle, Vector3.forward) * direction;
							destination = body.position + newDirection * step;
							if (IsDestinationValid(destination).status == DestinationStatus.Valid) {
								validDestinationFound = true;
								direction = newDirection;
								break;
							}
						}
						angle += lookupAngle;
					}
					break;
			}
			if (validDestinationFound) {
				body.MovePosition(destination);
			}
			collider.enabled = true;
		}
	}

	protected virtual void Update() {
		if (!Captured) {
			// While listening the sprite faces the preacher. Direction 0 is horizontal, 2 is up
			// and 1 is down, and the sprite is flipped when facing right.
			Vector2 axis = !listening ? direction : listeningDirection;
			GetComponent<SpriteRenderer>().flipX = axis.x > 0.0f;
			var animator = GetComponent<Animator>();
			if (Mathf.Abs(axis.x) > Mathf.Abs(axis.y)) {
				animator.SetInteger("Direction", 0);
			} else {
				if (axis.y > 0.0f) {
					animator.SetInteger("Direction", 2);
				} else {
					animator.SetInteger("Direction", 1);
				}
			}
			animator.SetBool("Paused", paused || listening);
		}
	}

	/// <summary>
	/// Checks run in order (zone, obstacles, own layer) and the first match wins, so a point both
	/// outside the zone and on an obstacle reports OutOfMap.
	/// </summary>
	private DestinationStatusResult IsDestinationValid(Vector2 destination) {
		if (!peonZone.Contains(destination)) {
			// Se encuentra fuera del mapa
			return new DestinationStatusResult(DestinationStatus.OutOfMap);
		} else if (Physics2D.OverlapCircleNonAlloc(destination, collider.radius, physicsResult, obstaclesLayerMask) > 0) {
			// Colisionando con un obstáculo
			return new DestinationStatusResult(DestinationStatus.CollidingWithObstacle, physicsResult[0]);
		} else if (Physics2D.OverlapCircleNonAlloc(destination, collider.radius, physicsResult, layerMask) > 0) {
			// Colisionando con otro ente del mismo layer
			return new DestinationStatusResult(DestinationStatus.CollidingWithOther, physicsResult[0]);
		} else {
			// Positición válida
			return new DestinationStatusResult(DestinationStatus.Valid);
		}
	}

	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawLine(Vector3.zero, !listening ? direction : listeningDirection);
	}

	/// <summary>
	/// Restarts the flee timer for that player; players not found in Awake are ignored, as are
	/// calls made before Awake.
	/// </summary>
	public void Flee(Player player, float duration) {
		if (fleeingPlayers != null) {
			int index = System.Array.IndexOf(fleeingPlayers, player);
			if (index >= 0) {
				fleeingDurations[index] = duration;
			}
		}
	}

	/// <summary>
	/// Each call adds another subscription, which StopListening removes when the preach ends.
	/// </summary>
	public void Listen(Player player) {
		listening = true;
		listeningDirection = (player.transform.position - transform.position).normalized;
		player.PreachEnded += StopListening;
	}

	/// <summary>
	/// Captured is cleared while ConvertingPlayer still names the previous converter, so that
	/// player loses the point before the new one is stored.
	/// </summary>
	private void StopListening(Player sender, bool success) {
		sender.PreachEnded -= StopListening;
		listening = false;
		if (success) {
			Converted = true;
			if (Captured) Captured = false;
			GetComponent<Animator>().SetBool("Captured", false);
			ConvertingPlayer = sender;
			ConvertingPlayer.IncreaseRepulsivity();

			GetComponent<Animator>().runtimeAnimatorController = monsterAnimationController;
			conversionDestination = FindObjectOfType<GameplayManager>().GetRandomConversionDestination();

			// Cambiamos el tinte según el pad que ha convertido al monstruo
			GetComponent<SpriteRenderer>().color = ConvertingPlayer.player == PlayerName.Player1 ? player1Tint : player2Tint;
		}
	}
}
