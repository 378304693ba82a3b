// A stand-in for the Unity engine: the scene's objects, their components and the scripts' base class.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        public string name;

        // A copy of the component's object, or of the object
        public static T Instantiate<T>(T original) where T : Object {
            var component = original as Component;
            var source = component != null ? component.gameObject : original as GameObject;
            var copy = new GameObject(source.name) { layer = source.layer, activeSelf = source.activeSelf };
            copy.components = source.components.Select(c => c.CopyTo(copy)).ToList();
            copy.transform = copy.GetComponent<Transform>();
            return (T)(component != null ? copy.components[source.components.IndexOf(component)] : (Object)copy);
        }

        /// <summary>
        /// Removes the object at once and accepts only a GameObject, where Unity destroys at the
        /// end of the frame and also accepts a component.
        /// </summary>
        public static void Destroy(Object obj) {
            var gameObject = (GameObject)obj;
            foreach (var child in gameObject.transform.children.ToArray()) Destroy(child.gameObject);
            gameObject.transform.SetParent(null);
            Scene.objects.Remove(gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            return Scene.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object {
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            AddComponent<Transform>();
            Scene.objects.Add(this);
        }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) { activeSelf = value; }

        // A RectTransform takes the place of the Transform
        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            var newTransform = component as Transform;
            if (newTransform != null) {
                components.Remove(transform);
                transform = newTransform;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual Component CopyTo(GameObject owner) {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        public void Invoke(string methodName, float time) {
            Scene.invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }

        public void CancelInvoke() {
            Scene.invokes.RemoveAll(i => i.Item1 == this);
        }
    }

    public enum Space { World }

    public class Transform : Component {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position {
            // Adds the parent's position only, ignoring the rotation and scale that Unity applies.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            var world = position;
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo) {
            rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4(); } }
        public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }

        internal override Component CopyTo(GameObject owner) {
            var copy = (Transform)base.CopyTo(owner);
            copy.localPosition = position;
            copy.parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform {
        public enum Axis { Horizontal, Vertical }
    }

    public class RequireComponent : Attribute {
        public RequireComponent(params Type[] components) { }
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }
}
