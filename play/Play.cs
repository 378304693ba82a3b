// The start: builds the game's scene as the editor would hold it, runs frames on the input read from
// standard input and prints the state after each line.
// A line: a number of frames, then what is held during them, comma separated: KeyCode names, and pad
// axes as `Horizontal (Player1)=1`.
// Arguments: Player1's and Player2's input types (KeyboardQwerty when not given) and the random seed.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Play {
    /// <summary>
    /// Layer numbers for peons and the obstacle. Masks are built as 1 &lt;&lt; ObstaclesLayer,
    /// which is 512, and the physics queries keep only colliders on layer 9 with it.
    /// </summary>
    public const int PeonsLayer = 8, ObstaclesLayer = 9;

    /// <summary>
    /// Build fills these and State reads them, so calling State before Build throws on the null
    /// players array.
    /// </summary>
    public static GameplayManager manager;
    public static Player[] players;
    public static Peon[] peons;
    public static Sentinel sentinel;

    public static void Main(string[] args) {
        // An input type argument must be an exact InputType name, or Enum.Parse throws. A missing
        // one gives KeyboardQwerty, and a missing seed gives 1.
        Func<int, InputType> inputType = i => args.Length > i ? (InputType)Enum.Parse(typeof(InputType), args[i]) : InputType.KeyboardQwerty;
        Build(inputType(0), inputType(1), args.Length > 2 ? int.Parse(args[2]) : 1);
        string line;
        // Each input line runs its frames and then prints the state; the loop ends when input
        // closes.
        while ((line = Console.ReadLine()) != null) {
            Run(line);
            Console.WriteLine(State());
        }
    }

    public static void Build(InputType player1Input, InputType player2Input, int seed, params Vector2[] peonPositions) {
        // Build may run more than once. It clears and reseeds before making any GameObject, since
        // each new GameObject adds itself to the scene.
        Scene.Clear();
        UnityEngine.Random.InitState(seed);
        // Set before the players are added, because InputConfigurator looks up a player's input
        // type in this array by the player's enum value.
        InputConfigurator.inputTypes = new[] { player1Input, player2Input };

        // The sentinel sound plays at Camera.main, which here is the first Camera found, so this
        // camera must exist.
        new GameObject("Main Camera").AddComponent<Camera>();
        manager = new GameObject("GameplayManager").AddComponent<GameplayManager>();
        // The start zone spans x -8 to 8 and y -4 to 4. The conversion zone spans x -1 to 1 and y
        // 3 to 4.
        manager.peonStartZone = new Rect(-8, -4, 16, 8);
        manager.conversionZone = new Rect(-1, 3, 2, 1);
        manager.sentinelSound = new AudioClip { name = "Sentinel" };

        var keyImagePrefab = new GameObject("Key").AddComponent<Image>();
        players = new[] { AddPlayer(PlayerName.Player1, new Vector2(-6, 0), keyImagePrefab), AddPlayer(PlayerName.Player2, new Vector2(6, 0), keyImagePrefab) };
        // Main passes no positions, so it always gets these five, printed as Peon1 to Peon5 in
        // this order.
        if (peonPositions.Length == 0) peonPositions = new[] { new Vector2(-4, 0), new Vector2(-3, 2), new Vector2(3, 2), new Vector2(4, -2), new Vector2(-5, -3) };
        peons = peonPositions.Select(AddPeon<Peon>).ToArray();
        // AddPeon's constraint makes Sentinel a Peon. It is kept out of the peons array and
        // printed on its own line.
        sentinel = AddPeon<Sentinel>(new Vector2(0, -3));
        sentinel.visionSprite = Child(sentinel.gameObject, "Vision");

        // A radius 1 circle at (3, 0). It is the only collider made here that the players' and
        // peons' obstacle masks match.
        var obstacle = new GameObject("Obstacle") { layer = ObstaclesLayer };
        obstacle.transform.position = new Vector2(3, 0);
        obstacle.AddComponent<CircleCollider2D>().radius = 1;
    }

    private static Player AddPlayer(PlayerName name, Vector2 position, Image keyImagePrefab) {
        var gameObject = new GameObject(name.ToString());
        gameObject.transform.position = position;
        gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
        gameObject.AddComponent<SpriteRenderer>();
        gameObject.AddComponent<Animator>();
        var player = gameObject.AddComponent<Player>();
        player.player = name;
        player.speed = 3;
        player.obstaclesLayerMask = 1 << ObstaclesLayer;
        player.minRepulsionProbability = 0.5f;
        player.fleeDuration = 1;
        // These children sit at the player's own position, so they are circles of radius 0.3 and
        // 1.5 around it.
        player.movementCollider = Child(gameObject, "Movement").gameObject.AddComponent<CircleCollider2D>();
        player.movementCollider.radius = 0.3f;
        player.captureCollider = Child(gameObject, "Capture").gameObject.AddComponent<CircleCollider2D>();
        player.captureCollider.radius = 1.5f;
        player.captureZone = Child(gameObject, "Capture zone");
        // The key container is a separate root object, not a child of the player; Keys lists the
        // images under it.
        player.keyContainer = new GameObject(name + " keys").AddComponent<RectTransform>();
        player.keyImagePrefab = keyImagePrefab;
        player.convert = new AudioClip { name = "Convert" };
        player.convert2 = new AudioClip { name = "Convert 2" };
        player.stunSound = new AudioClip { name = "Stun" };
        player.preachingSound = gameObject.AddComponent<AudioSource>();
        player.preachingSoundFailed = new[] { gameObject.AddComponent<AudioSource>() };
        player.preachingSoundSucceeded = new[] { gameObject.AddComponent<AudioSource>() };
        // State finds this shadow by its reference to the player and throws if no shadow tracks
        // that player.
        new GameObject(name + " shadow").AddComponent<Shadow>().trackedObject = gameObject.transform;
        return player;
    }

    private static T AddPeon<T>(Vector2 position) where T : Peon, new() {
        var gameObject = new GameObject(typeof(T).Name) { layer = PeonsLayer };
        gameObject.transform.position = position;
        gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        gameObject.AddComponent<Rigidbody2D>();
        gameObject.AddComponent<SpriteRenderer>();
        gameObject.AddComponent<Animator>();
        var peon = gameObject.AddComponent<T>();
        peon.obstaclesLayerMask = 1 << ObstaclesLayer;
        peon.monsterAnimationController = new RuntimeAnimatorController { name = "Monster" };
        peon.player1Tint = Color.red;
        peon.player2Tint = Color.blue;
        return peon;
    }

    /// <summary>
    /// SetParent keeps the world position, so a child made at the origin under a parent at (-6, 0)
    /// first gets local (6, 0). Resetting it to zero then places the child on the parent.
    /// </summary>
    private static Transform Child(GameObject parent, string name) {
        var child = new GameObject(name).transform;
        child.SetParent(parent.transform);
        child.localPosition = Vector3.zero;
        return child;
    }

    public static void Run(string line) {
        // Parts are trimmed and empty ones dropped, so spaces and extra commas do not matter. The
        // first part must be the frame count.
        var parts = line.Split(',').Select(p => p.Trim()).Where(p => p != "").ToArray();
        // Input is reset on every line, so a key meant to stay held must be listed again on the
        // next line.
        Input.held.Clear();
        Input.axes.Clear();
        foreach (var part in parts.Skip(1)) {
            var axis = part.Split('=');
            // A part with one equals sign sets an axis, so "Horizontal (Player1)=1" sets that axis
            // to 1, parsed with a decimal point whatever the locale. Any other part must be a
            // KeyCode name.
            if (axis.Length == 2) {
                Input.axes[axis[0].Trim()] = float.Parse(axis[1], CultureInfo.InvariantCulture);
            } else {
                Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), part));
            }
        }
        // A count of 0 or less runs no frame but still leaves this input set.
        for (int i = int.Parse(parts[0]); i > 0; i--) Scene.Frame();
    }

    public static bool Flag(Component component, string name) {
        object value;
        // A parameter never set counts as false; one set by SetFloat or SetInteger fails the bool
        // cast.
        return component.GetComponent<Animator>().parameters.TryGetValue(name, out value) && (bool)value;
    }

    public static string State() {
        var lines = players.Select(p => string.Format("{0} {1} score {2} preaching {3} stunned {4} keys [{5}] shadow {6}",
            p.player, (Vector2)p.transform.position, p.score, Flag(p, "Preaching"), Flag(p, "Stun"), string.Join(", ", Keys(p)),
            (Vector2)UnityEngine.Object.FindObjectsOfType<Shadow>().First(s => s.trackedObject == p.transform).transform.position));
        // A peon's status is checked in order: captured, then converted, then listening when its
        // Paused flag is set, else wandering.
        lines = lines.Concat(peons.Select((p, i) => string.Format("Peon{0} {1} {2} tint {3}", i + 1, (Vector2)p.transform.position,
            p.Captured ? "captured by " + p.ConvertingPlayer.player : p.Converted ? "converted by " + p.ConvertingPlayer.player : Flag(p, "Paused") ? "listening" : "wandering",
            p.GetComponent<SpriteRenderer>().color)));
        // Counts the AudioSources on active objects whose clip is this very clip object;
        // PlayClipAtPoint makes one per play.
        return string.Join("\n", lines) + string.Format("\nSentinel {0} tracks {1}, its sound played {2} times\n", (Vector2)sentinel.transform.position,
            sentinel.IsTracking, UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(a => a.clip == manager.sentinelSound));
    }

    // The sprites' names that the key container shows, the typed ones grey
    public static string[] Keys(Player player) {
        return Enumerable.Range(0, player.keyContainer.childCount).Select(i => player.keyContainer.GetChild(i).GetComponent<Image>())
            .Select(image => image.sprite.name + (image.color.Equals(Color.gray) ? " (grey)" : "")).ToArray();
    }
}
