/*
 * Extends Peon with a sentinel that chases preaching players and moves with Peon's own movement
 * code when it has no target. Each frame Update looks for the closest preaching player within
 * preachDetectionDistance and calls Track. Track freezes movement for trackingPause seconds and
 * subscribes to the player's PreachEnded event. While tracking, FixedUpdate turns the heading
 * toward the player and moves around obstacles. Players who come within the collider radius are
 * stunned or have their preach ended. When the preach ends, OnPreachEnded unsubscribes and clears
 * the target two seconds later; paused, direction and trackedPlayer are shared by all these steps.
 */
using UnityEngine;

public class Sentinel : Peon {

    public Transform visionSprite;
    private Player trackedPlayer;
    /// <summary>
    /// True while this sentinel is subscribed to trackedPlayer's PreachEnded, so Track does not add
    /// the same handler twice.
    /// </summary>
    private bool eventsAttached;

    [Header("Sentinels")]
    public float trackingSpeed = 0.25f;
    public float trackingRunSpeed = 1f;
    public float trackingPause = 1f;
    public float visionAngle = 90.0f;
    public float visionDistance = 2.0f;
    public float preachDetectionDistance = 2.0f;

    public bool IsTracking { get { return trackedPlayer != null; } }

    protected override void Awake() {
        base.Awake();

        // Sets the vision sprite's starting rotation to half the cone angle and its scale to the
        // vision range; Update later applies the same half-angle offset.
        visionSprite.Rotate(Vector3.forward, visionAngle / 2, Space.World);
		visionSprite.localScale = Vector3.one * visionDistance;

    }

    Peon Peon {
        get { return GetComponent<Peon>(); }
    }

    protected override void FixedUpdate() {
        // Peon's movement runs whenever the sentinel is paused, listening, converted or has no
        // target.
        if (!paused && !listening && !Converted && IsTracking) {
            Rigidbody2D rb = GetComponent<Rigidbody2D>();

            Vector2 targetDirection = (((Vector2)trackedPlayer.transform.position) - rb.position).normalized;

            // For two vectors in the XY plane the cross product points along +z or -z, which sets
            // the turn direction. The turn is capped at 5 degrees per physics step, so a target 90
            // degrees off takes 18 steps to face.
            Vector3 axis = Vector3.Cross(direction, targetDirection);
            float angle = Vector2.Angle(direction, targetDirection);

            direction = Quaternion.AngleAxis(Mathf.Min(5f, angle), axis) * direction;

            if (!paused) {
                var step = trackingSpeed * Time.fixedDeltaTime;

                Vector3 target = rb.position + direction * step;

                // The collider is off during the physics queries so they cannot report the
                // sentinel's own collider; it is turned back on after the move.
                collider.enabled = false;
                bool didMove = false;

                float maxLookupAngle = 0;
                // If the next position is inside an obstacle, headings are tried in alternating
                // order. With a lookupAngle of 30 the order is +30, -30, +60, -60 and so on up to
                // ±150. The first heading whose long ray hits nothing is taken.
                if (Physics2D.OverlapPointNonAlloc(target, physicsResult, obstaclesLayerMask) > 0) {
                    float testAngle = lookupAngle;

                    float maxDistance = float.MinValue;

                    while (testAngle < 180) {
                        Vector2 testDirection1 = Quaternion.AngleAxis(testAngle, Vector3.forward) * direction;
                        target = rb.position + testDirection1 * step;

                        Vector2 testEnd1 = (Vector2) target + testDirection1 * 10000;
                        if (Physics2D.LinecastNonAlloc(target, testEnd1, raycastResult, obstaclesLayerMask) == 0) {
                            didMove = true;
                            direction = testDirection1;
                            break;
                        } else {
                            // Records the heading whose first reported hit is farthest away, to
                            // use if every heading is blocked.
                            if (maxDistance < raycastResult[0].distance) {
                                maxDistance = raycastResult[0].distance;
                                maxLookupAngle = testAngle;
                            }
                        }

                        Vector2 testDirection2 = Quaternion.AngleAxis(-testAngle, Vector3.forward) * direction;
                        target = rb.position + testDirection2 * step;

                        Vector2 testEnd2 = (Vector2) target + testDirection2 * 10000;
                        if (Physics2D.LinecastNonAlloc(target, testEnd2, raycastResult, obstaclesLayerMask) == 0) {
                            didMove = true;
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

                    // When no heading is clear, the sentinel moves along the heading that had the
                    // most room.
                    if (!didMove) {
                        direction = Quaternion.AngleAxis(maxLookupAngle, Vector3.forward) * direction;
                        target = rb.position + direction * step;
                        didMove = true;
                    }
                } else {
                    didMove = true;
                }


                if (didMove) {
                    rb.MovePosition(target);
                }

                collider.enabled = true;
            }
        } else {
            base.FixedUpdate();
        }

    }

    protected override void Update() {
        base.Update();

        if (!Converted && !listening) {
            visionSprite.gameObject.SetActive(IsTracking);

            // Vector2.Angle has no sign (0 to 180), so direction.x decides whether to rotate
            // clockwise or counter-clockwise. For example, with a visionAngle of 90 and a heading
            // of (1,0), the rotation is -90 + 45 = -45 degrees.
            float visionDirectionAngle = Vector2.Angle(Vector2.up, direction);
            visionSprite.rotation = Quaternion.identity;

            if (direction.x > 0) {
                visionSprite.Rotate(Vector3.forward, -visionDirectionAngle + visionAngle / 2, Space.World);
            } else {
                visionSprite.Rotate(Vector3.forward, +visionDirectionAngle + visionAngle / 2, Space.World);
            }

            Player[] players = GameObject.FindObjectsOfType<Player>();

            // Looks for a new target only when there is none, or when the current one has stopped
            // preaching. A preaching target is kept even if another preacher is closer.
            if (!IsTracking || !trackedPlayer.IsPreaching) {
                Player targeted = null;
                float distance = float.MaxValue;
                foreach (Player p in players) {
                    if (p.IsPreaching) {
                        float d = Vector2.Distance(transform.position, p.transform.position);
                        if (d < preachDetectionDistance && d < distance) {
                            targeted = p;
                            distance = d;
                        }
                    }
                }

                if (targeted != null) {
                    Track(targeted);
                }
            }

            // Runs every frame while tracking. Any player whose centre is within the collider
            // radius has a preach ended as failed, or is stunned if not preaching.
            if (IsTracking) {
                foreach (Player p in players) {
                    float d = Vector2.Distance(transform.position, p.transform.position);
                    if (d < collider.radius) {
                        if (p.IsPreaching) {
                            p.EndPreach(false);
                        } else {
                            p.Stun(true);
                        }
                    }
                }
            }

            GetComponent<Animator>().SetBool("Aware", IsTracking);
        } else {
            visionSprite.gameObject.SetActive(false);
        }
    }

    public void Track(Player tracked) {
        if (!IsTracking || !trackedPlayer.IsPreaching) {
            // Cancels every pending Invoke on this component, including a scheduled EndTracking,
            // so the new target is not cleared by a leftover timer.
            CancelInvoke();

            if (trackedPlayer != tracked || !eventsAttached) {
                trackedPlayer = tracked;

                trackedPlayer.PreachEnded += OnPreachEnded;
                eventsAttached = true;
            }

            // Stops the sentinel in place for trackingPause seconds before it starts to chase.
            paused = true;
            Invoke("Unpause", trackingPause);

            FindObjectOfType<GameplayManager>().PlaySentinelSound();
        }
    }

    void Unpause() {
        paused = false;
    }

    /// <summary>
    /// Tracking is not dropped at once: trackedPlayer stays set for 2 seconds. A Track call in that
    /// time cancels the timer.
    /// </summary>
    void OnPreachEnded(Player sender, bool success) {
        sender.PreachEnded -= OnPreachEnded;
        eventsAttached = false;
        Invoke("EndTracking", 2.0f);
    }

    void EndTracking() {
        trackedPlayer = null;
    }

    protected override void OnDrawGizmos() {
        base.OnDrawGizmos();

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(Vector3.zero, 0.1f);

        // Draws the two edges of the vision cone at ±visionAngle/2 around the heading and a line
        // toward the tracked player.
        if (IsTracking) {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(Vector3.zero, Quaternion.AngleAxis(visionAngle / 2, Vector3.forward) * direction);
            Gizmos.DrawLine(Vector3.zero, Quaternion.AngleAxis(-visionAngle / 2, Vector3.forward) * direction);
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(Vector3.zero, transform.InverseTransformPoint(trackedPlayer.transform.position));
        }
    }
}
