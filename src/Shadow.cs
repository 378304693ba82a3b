/*
 * Moves this object to the tracked object's position every frame.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

    public Transform trackedObject;

    void Update() {
        transform.position = trackedObject.transform.position;
    }
}
