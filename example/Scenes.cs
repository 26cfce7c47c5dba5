/*
 * Builds every scene in code and registers each by name, so Engine can run the right builder when
 * SceneManager.LoadScene asks for it. All five Game_ names share the one Level builder. Helpers
 * create objects through Make and wire fields between them, including links both ways such as
 * ScoreManager and GameManager. Every link is in place before any script starts, because Engine
 * holds back Awake and OnEnable while a builder runs. It sends them root by root once the scene
 * exists. Objects passed through Engine.Prefab become templates, which Find skips as roots.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game's scenes in code, as Unity would load them, with the objects, names, components
/// and field values that the scripts look up. Art is a blank placeholder: a sprite is a colour, a clip a name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Registers TitleScreen, Tutorial and Game_1 to Game_5 with the stand-in's SceneManager
    /// </summary>
    public static void Register()
    {
        Engine.Register("TitleScreen", TitleScreen);
        Engine.Register("Tutorial", Tutorial);
        for (int level = 1; level <= 5; level++)
        {
            // The same builder serves all five names, so the five levels are identical.
            Engine.Register("Game_" + level, Level);
        }
    }

    static void TitleScreen()
    {
        // The AudioSource goes on the same object, so a GetComponent on the manager finds the join
        // clip.
        var manager = Make("ControllerManager", null, typeof(AudioSource)).AddComponent<ControllerManager>();
        manager.GetComponent<AudioSource>().clip = Clip("join");
        manager.LeftType1KeyboardControls = Make("LeftType1KeyboardControls");
        // Of the five control panels, only LeftType1Keyboard and RightType2Keyboard start visible.
        manager.LeftControllerControls = Hidden(Make("LeftControllerControls"));
        manager.RightType2KeyboardControls = Make("RightType2KeyboardControls");
        manager.RightType1KeyboardControls = Hidden(Make("RightType1KeyboardControls"));
        manager.RightControllerControls = Hidden(Make("RightControllerControls"));
        // NameField subscribes the manager to the field's onEndEdit, which is how invoking that
        // event reaches the manager.
        manager.player1NameInput = NameField("Player1Name", manager);
        manager.player2NameInput = NameField("Player2Name", manager);

        var newGame = Make("NewGameButton", null, typeof(Button)).AddComponent<NewGameButton>();
        newGame.LevelsPerMatch = 3;
        newGame.TagsPerRound = 3;
        newGame.MaxPointsPerRound = 15;

        var howToPlay = Hidden(Make("HowToPlay"));
        // Range(1, 3) gives 1, 2 and 3, so the array holds Panel1 to Panel3 in order. All three
        // are inactive in the hierarchy, because their parent is hidden.
        GameObject[] panels = Enumerable.Range(1, 3).Select(i => Make("Panel" + i, howToPlay, typeof(Image))).ToArray();
        Make("FlipButton", howToPlay, typeof(Button)).AddComponent<HowToPlayFlipThrough>().howToPlayPanels = panels;
        Make("HowToPlayButton", null, typeof(Button)).AddComponent<HowToPlayButton>().howToPlayObjects = howToPlay;
    }

    static TMP_InputField NameField(string name, ControllerManager manager)
    {
        var field = Make(name, null, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        field.onEndEdit.AddListener(manager.OnEndPlayerNameEdit);
        return field;
    }

    static void Level()
    {
        var camera = Make("Main Camera").AddComponent<CamShake>();
        // Sits at z -10, behind the z 0 plane where the players, bags and dropoff are placed.
        camera.transform.position = new Vector3(0, 0, -10);
        var canvas = Make("Canvas");
        var overlay = Make("Overlay", canvas, typeof(Image)).GetComponent<Image>();
        // The overlay starts fully transparent.
        overlay.color = Color.clear;
        ScoreManager scoreManager = ScoreBoard(canvas, camera);

        var gameManager = Make("GameManager", null, typeof(AudioSource)).AddComponent<GameManager>();
        gameManager.startSound = Clip("start");
        gameManager.playerSpawnSound = Clip("spawn");
        gameManager.musicSource = Make("Music", gameManager.gameObject, typeof(AudioSource)).GetComponent<AudioSource>();
        gameManager.CanvasOverlay = overlay;
        gameManager.scoreManager = scoreManager;
        // Set both ways here, so neither script has to find the other at start.
        scoreManager.gameManager = gameManager;

        GameObject robber = Robber(scoreManager, new Vector3(-4, 0, 0));
        GameObject guard = Guard(scoreManager, new Vector3(4, 0, 0));
        // Both PlayerControls start disabled. Engine's Running check skips Start and Update for a
        // disabled behaviour, so neither player moves until something enables it.
        robber.GetComponent<PlayerControl>().enabled = false;
        guard.GetComponent<PlayerControl>().enabled = false;
        // One robber and one guard, each passed as a one-element array.
        gameManager.CloakingPlayers = new[] { robber };
        gameManager.SeekerPlayers = new[] { guard };

        // One set of bag prefabs is shared by all three spawners, which sit in a row at y 3, above
        // the dropoff at y -3.
        GameObject[] bags = BagPrefabs();
        gameManager.baggageSpawners = new[]
        {
            Spawner("Spawner1", bags, new Vector3(-2, 3, 0)),
            Spawner("Spawner2", bags, new Vector3(0, 3, 0)),
            Spawner("Spawner3", bags, new Vector3(2, 3, 0))
        };
        Dropoff(scoreManager, new Vector3(0, -3, 0));
        Make("WallTop", null, typeof(Collider2D)).layer = 13;
        Make("WallBottom", null, typeof(Collider2D)).layer = 13;
        gameManager.roundOverController = RoundOver();

        var tilemap = Make("Tilemap", Make("Grid", null, typeof(Grid)), typeof(Tilemap)).GetComponent<Tilemap>();
        // Origin (-3, -3) with size 6 by 6 covers cells -3 to 2 on both axes. The loop below
        // therefore fills the six cells of the bottom row, y -3, with border tiles.
        tilemap.origin = new Vector3Int(-3, -3, 0);
        tilemap.size = new Vector3Int(6, 6, 1);
        var obstacle = new TileBase { name = "ObstacleTileSquare" };
        var border = new TileBase { name = "ObstacleTileSquareBorder" };
        for (int i = -3; i < 3; i++)
        {
            tilemap.SetTile(new Vector3Int(i, -3, 0), border);
        }
        // Two obstacle cells at (-1, 0) and (1, 1), plus one floor cell at (0, 1).
        tilemap.SetTile(new Vector3Int(-1, 0, 0), obstacle);
        tilemap.SetTile(new Vector3Int(1, 1, 0), obstacle);
        tilemap.SetTile(new Vector3Int(0, 1, 0), new TileBase { name = "FloorTile" });
        // The shadow-blocker template has its renderer switched off and a ShadowCaster added.
        // GridColliderAutoPopulator on the tilemap gets it as its prefab.
        var blocker = Engine.Prefab(Make("SquareShadowBlocker", null, typeof(Renderer)));
        blocker.GetComponent<Renderer>().enabled = false;
        blocker.AddComponent<ShadowCaster>();
        tilemap.gameObject.AddComponent<GridColliderAutoPopulator>().SquareShadowBlockerPrefab = blocker;

        Make("Light", null, typeof(Light)).AddComponent<LightPulse>();
    }

    /// <summary>
    /// A smaller scene for the tutorial. It has no GameManager or round-over screen, and its
    /// TutorialController holds the robber, guard and bag spawner.
    /// </summary>
    static void Tutorial()
    {
        var camera = Make("Main Camera").AddComponent<CamShake>();
        var canvas = Make("Canvas");
        ScoreManager scoreManager = ScoreBoard(canvas, camera);
        GameObject robber = Robber(scoreManager, new Vector3(-3, 0, 0));
        // The guard starts at the robber's position and hidden. Engine sends Awake only to active
        // objects, so the guard's scripts stay unawoken until it is shown.
        GameObject guard = Hidden(Guard(scoreManager, robber.transform.position));
        BaggageSpawner spawner = Spawner("BoxSpawner", BagPrefabs(), new Vector3(0, 3, 0));
        // The spawner is hidden too, but its GameObject is still given to the tutorial below.
        Hidden(spawner.gameObject);
        Dropoff(scoreManager, new Vector3(0, -3, 0));

        var tutorial = Make("TutorialController").AddComponent<TutorialController>();
        tutorial.nextButton = Make("NextButton", canvas, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        // The button's label is a child named Text reading Next.
        Make("Text", tutorial.nextButton.gameObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "Next";
        tutorial.tutorialText = Make("TutorialText", canvas, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tutorial.BoxSpawner = spawner.gameObject;
        tutorial.RobberPlayer = robber;
        tutorial.GuardPlayer = guard;
    }

    /// <summary>
    /// Creates the ScoreManager and fills its icon templates, the canvas parents for robber score
    /// and tags, and the camera it shakes.
    /// </summary>
    static ScoreManager ScoreBoard(GameObject canvas, CamShake camera)
    {
        var scoreManager = Make("ScoreManager").AddComponent<ScoreManager>();
        scoreManager.robberScoreIconPrefab = Engine.Prefab(Make("ScoreIcon", null, typeof(Image)));
        scoreManager.robberScoreCanvasObject = Make("RobberScore", canvas);
        scoreManager.RobberHitGameobjectParent = Make("RobberTags", canvas);
        var tagIcon = Engine.Prefab(Make("TagIcon", null, typeof(Image)));
        // The tag icon carries a child X image that starts disabled.
        Make("X", tagIcon, typeof(Image)).GetComponent<Image>().enabled = false;
        scoreManager.robberTaggedPrefab = tagIcon;
        scoreManager.camShake = camera;
        return scoreManager;
    }

    /// <summary>
    /// A player: body, stun particles and PlayerControl, on a Rigidbody2D with an AudioSource
    /// </summary>
    static GameObject Player(string name, int playerNumber, ScoreManager scoreManager, Vector3 position, Color color)
    {
        // Rigidbody2D and AudioSource sit on the root, while the sprite and collider sit on the
        // BodySprite child.
        var player = Make(name, null, typeof(Rigidbody2D), typeof(AudioSource));
        player.transform.position = position;
        // Gravity is off so bodies do not fall on the 2D plane.
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        var body = Make("BodySprite", player, typeof(SpriteRenderer), typeof(Collider2D));
        body.GetComponent<SpriteRenderer>().color = color;
        var control = player.AddComponent<PlayerControl>();
        control.playerNumber = playerNumber;
        control.InputForce = 10;
        control.RotationForce = 0.1f;
        control.onStunParticleSystem = Make("StunParticles", player, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        control.bodyCollider = body.GetComponent<Collider2D>();
        control.scoreManager = scoreManager;
        control.onStunClip = Clip("stun");
        control.onDestroyClip = Clip("destroy");
        return player;
    }

    /// <summary>
    /// The robber is player 1. Its BagHolder child is a trigger collider carrying BaggageHandling,
    /// and PlayerCloaking starts disabled.
    /// </summary>
    static GameObject Robber(ScoreManager scoreManager, Vector3 position)
    {
        GameObject robber = Player("Robber", 1, scoreManager, position, new Color(0.3f, 0.6f, 1));
        var trail = Make("ParticleTrail", robber, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        var holder = Make("BagHolder", robber, typeof(Collider2D), typeof(AudioSource));
        holder.GetComponent<Collider2D>().isTrigger = true;
        var baggageHandling = holder.AddComponent<BaggageHandling>();
        baggageHandling.onPickupSound = Clip("pickup");
        var cloaking = robber.AddComponent<PlayerCloaking>();
        cloaking.enabled = false;
        cloaking.playerControl = robber.GetComponent<PlayerControl>();
        cloaking.playerBody = robber.GetComponentInChildren<SpriteRenderer>();
        cloaking.trailSystem = trail;
        cloaking.baggageHandling = baggageHandling;
        cloaking.onCloakSound = Clip("cloak");
        cloaking.onRevealSound = Clip("reveal");
        // PlayerControl gets back-references to cloaking and bag handling, so the three scripts
        // reach each other without lookups.
        cloaking.playerControl.cloaking = cloaking;
        cloaking.playerControl.baggageHandling = baggageHandling;
        // StunPlayerOnTouch goes on the root, next to the Rigidbody2D.
        robber.AddComponent<StunPlayerOnTouch>();
        return robber;
    }

    static GameObject Guard(ScoreManager scoreManager, Vector3 position)
    {
        // The guard is player 2. Its Pulse child is a trigger collider holding PlayerPulse,
        // particles and a spotlight.
        GameObject guard = Player("Guard", 2, scoreManager, position, new Color(1, 0.5f, 0.2f));
        Make("Rearparticles", guard, typeof(ParticleSystem));
        var pulse = Make("Pulse", guard, typeof(Collider2D), typeof(AudioSource));
        pulse.GetComponent<Collider2D>().isTrigger = true;
        Make("PulseParticles", pulse, typeof(ParticleSystem));
        var spotlight = Make("Spotlight", pulse, typeof(Light)).GetComponent<Light>();
        spotlight.color = new Color(1, 1, 0.8f);
        var playerPulse = pulse.AddComponent<PlayerPulse>();
        playerPulse.onPulseSound = Clip("pulse");
        playerPulse.spotlight = spotlight;
        // Recorded after the colour is set, so the default is (1, 1, 0.8); reversing these lines
        // would record the light's earlier colour.
        playerPulse.defaultSpotColor = spotlight.color;
        return guard;
    }

    /// <summary>
    /// The three bag prefabs, weight and points rising with size
    /// </summary>
    static GameObject[] BagPrefabs()
    {
        // Weights 1, 2 and 3 give points 1, 3 and 5.
        return new[] { Bag("SmallBag", 1, 1), Bag("MediumBag", 2, 3), Bag("LargeBag", 3, 5) };
    }

    static GameObject Bag(string name, float weight, int points)
    {
        var bag = Engine.Prefab(Make(name, null, typeof(Collider2D), typeof(Rigidbody2D)));
        bag.layer = 11;
        bag.GetComponent<Rigidbody2D>().gravityScale = 0;
        // Rigidbody mass matches the attribute weight, so a heavier bag is also harder to push.
        bag.GetComponent<Rigidbody2D>().mass = weight;
        bag.AddComponent<Baggage>().baggageAttributes = new BaggageAttributes { weight = weight, points = points };
        return bag;
    }

    static BaggageSpawner Spawner(string name, GameObject[] bags, Vector3 position)
    {
        var spawner = Make(name, null, typeof(AudioSource));
        spawner.transform.position = position;
        Make("SpawnParticles", spawner, typeof(ParticleSystem));
        var baggageSpawner = spawner.AddComponent<BaggageSpawner>();
        // Every spawner holds the full prefab array passed in.
        baggageSpawner.BaggagePrefabs = bags;
        return baggageSpawner;
    }

    static void Dropoff(ScoreManager scoreManager, Vector3 position)
    {
        var dropoff = Make("Dropoff", null, typeof(Collider2D), typeof(AudioSource));
        dropoff.transform.position = position;
        // A trigger collider, so touching it sends OnTriggerEnter2D to the dropoff's own object.
        dropoff.GetComponent<Collider2D>().isTrigger = true;
        var baggageDropoff = dropoff.AddComponent<BaggageDropoff>();
        // Takes the ScoreManager's GameObject, not the component.
        baggageDropoff.ScoreManager = scoreManager.gameObject;
        baggageDropoff.onPointsScoredSound = Clip("score");
    }

    /// <summary>
    /// The round-over screen, active at load so that its Start finds its texts
    /// </summary>
    static RoundOverController RoundOver()
    {
        // Texts sit under Background/Content, the paths Program reads. Each of Player1Score and
        // Player2Score holds ScoreText (starting at "0"), ScoreGrid and Header.
        var roundOver = Make("RoundOver", null, typeof(AudioSource));
        var content = Make("Content", Make("Background", roundOver));
        Make("Header", content, typeof(TextMeshProUGUI));
        Make("RoundOverReason", content, typeof(TextMeshProUGUI));
        Make("Direction", content, typeof(TextMeshProUGUI));
        var scores = Make("Scores", content);
        foreach (string player in new[] { "Player1Score", "Player2Score" })
        {
            var score = Make(player, scores);
            Make("ScoreText", score, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "0";
            Make("ScoreGrid", score);
            Make("Header", score, typeof(TextMeshProUGUI));
        }
        // The controller is added after its children exist, so they are in place when it starts.
        var controller = roundOver.AddComponent<RoundOverController>();
        controller.robberPointPrefab = Engine.Prefab(Make("PointIcon", null, typeof(Image)));
        controller.pointTickSound = Clip("tick");
        controller.sequenceDoneSound = Clip("done");
        return controller;
    }

    /// <summary>
    /// With a null parent, parent?.transform is null, so SetParent(null) leaves the object a root
    /// of the scene.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, params Type[] components)
    {
        var gameObject = new GameObject(name, components);
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    /// <summary>
    /// Returns its argument so it can wrap Make calls. Called during a build, it triggers no
    /// OnDisable, because Engine ignores state changes until the build ends.
    /// </summary>
    static GameObject Hidden(GameObject gameObject)
    {
        gameObject.SetActive(false);
        return gameObject;
    }

    static AudioClip Clip(string name)
    {
        // Only the name is set.
        return new AudioClip { name = name };
    }
}
