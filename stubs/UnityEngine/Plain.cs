// A stand-in for the Unity engine: audio, animation, rendering, gizmos, resources and UI hold what is set and play or draw nothing.
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        // A new object plays the clip
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.transform.position = position;
            source.clip = clip;
            source.Play();
        }
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component {
        public bool flipX;
        public Color color = Color.white;
    }

    public class Camera : Behaviour {
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
    }

    public static class Gizmos {
        public static Color color;
        public static Matrix4x4 matrix;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    // The art is not here: a blank one named by its path stands for it
    public static class Resources {
        public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite;
        public Color color = Color.white;

        public void SetNativeSize() { }
    }
}
