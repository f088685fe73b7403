// The Sling scene as the Unity editor would have saved it, built in code: the platform objects and the
// game's objects with their serialized fields set. Art is not rebuilt: every road prefab is a blank
// placeholder, a straight piece whose end sits at its far edge, holding just what Road, Pole and Car read.
// Also the host's share of physics: the car kept on the road surface, and the triggers and wall hits
// that Unity's physics would report.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TALNETRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// After Build, every member reaches the scene through Singleton&lt;SlingGameManager&gt;.Instance,
/// so Build must run first. Frame advances the player loop. NextRoad, PassTime, Pass and Crash act
/// on the first road the car has not finished, and State renders a one-line summary.
/// </summary>
public static class SlingScene
{
    /// <summary>
    /// One road prefab is built per type, 0 to 25, and each lands in prefabRoads at the index equal
    /// to its type.
    /// </summary>
    public const int ROAD_TYPES = 26;
    /// <summary>
    /// Each road runs from its origin to its End at local z = 4. The surface, rails and wall are
    /// centred on z = 2, and arrows are spread over the 4 units.
    /// </summary>
    public const float ROAD_LENGTH = 4f;
    /// <summary>
    /// The height above a road's End at which Frame and Pass place the car.
    /// </summary>
    public const float CAR_HEIGHT = 0.3f;
    /// <summary>
    /// Sets the size of Car.Models and of the characterModels list, and bounds the character
    /// command to 0, 1 or 2.
    /// </summary>
    public const int CHARACTERS = 3;

    /// <summary>
    /// Twelve colours. colors1 takes them unchanged. Character i takes entries 3i, 3i+1 and 3i+2
    /// for car, driver and item, so the three characters use entries 0 to 8.
    /// </summary>
    private static readonly Color[] Palette =
    {
        new Color(0.93f, 0.33f, 0.31f), new Color(0.96f, 0.62f, 0.2f), new Color(0.98f, 0.85f, 0.24f),
        new Color(0.45f, 0.8f, 0.33f), new Color(0.2f, 0.75f, 0.67f), new Color(0.22f, 0.6f, 0.9f),
        new Color(0.36f, 0.4f, 0.88f), new Color(0.6f, 0.36f, 0.86f), new Color(0.88f, 0.36f, 0.7f),
        new Color(0.55f, 0.55f, 0.55f), new Color(0.85f, 0.5f, 0.4f), new Color(0.4f, 0.7f, 0.5f),
    };

    // Builds the whole scene and sets it going, as loading the scene in Unity would.
    public static SlingGameManager Build()
    {
        var platform = new GameObject("Platform");
        // Both roots stay inactive while the hierarchy is filled in. Switching them on at the end
        // wakes the components only once every field is set.
        platform.SetActive(false);
        TALNETRO.MiniGame.GameManager gameManager = BuildPlatform(platform.transform);

        var game = new GameObject("Sling");
        game.SetActive(false);
        SlingGameManager manager = BuildGame(game.transform);
        // The platform's game manager is linked before activation, so SlingGameManager already
        // holds it when it wakes.
        manager.GameManager = gameManager;

        // The platform root is switched on before the game root, so the platform components wake
        // first.
        platform.SetActive(true);
        game.SetActive(true);
        return manager;
    }

    private static TALNETRO.MiniGame.GameManager BuildPlatform(Transform root)
    {
        var foreground = Child(root, "ForegroundManager").AddComponent<ForegroundManager>();
        Transform strip = Child(root, "Strip").transform;
        // RectTransform is given at construction so the UI Text sits on a UI transform from the
        // start.
        var ticketSize = Child(strip, "TicketSize", typeof(RectTransform)).AddComponent<Text>();
        ticketSize.fontSize = 40;
        // The strip shows the saved ticket balance from the start. State reports this same text as
        // "balance".
        ticketSize.text = Conversion.AddCommas(ScoreManager.Instance.Tickets);
        foreground.stripPanel = new StripPanel
        {
            Online = new StripOnline
            {
                noConnectionAlert1 = Child(strip, "NoConnectionAlert1"),
                noConnectionAlert2 = Child(strip, "NoConnectionAlert2"),
                ticketLock = Child(strip, "TicketLock", typeof(RectTransform)),
                ticketSize = ticketSize,
            }
        };

        Child(root, "PanelManager").AddComponent<PanelManager>();
        Child(root, "PlatformPanelManager").AddComponent<PlatformPanelManager>().currentScene = SCENE.MAIN;
        Child(root, "TimeManager").AddComponent<TimeManager>();
        Child(root, "NetworkCommunication").AddComponent<NetworkCommunication>();
        Child(root, "NetworkListener").AddComponent<NetworkListener>();
        Child(root, "MiniGameProperties").AddComponent<MiniGameProperties>();

        GameObject mediator = Child(root, "AdMediator");
        // Both ad adapters are children of the mediator object, each set to its provider, before
        // the mediator component itself is added.
        Child(mediator.transform, "IronSource").AddComponent<BTAdsSuperSonic>().Provider = AdProviders.SuperSonicAds;
        Child(mediator.transform, "AdMob").AddComponent<BTAdsAdMob>().Provider = AdProviders.AdMob;
        mediator.AddComponent<AdMediator>();

        // Created before the game's objects: its Start loads the saved level before SlingGameManager.Start.
        GameObject connector = Child(root, "TalnetroGameConnector");
        var gameManager = connector.AddComponent<TALNETRO.MiniGame.GameManager>();
        // Set writes the connector's private miniGameManager field, as an inspector link would.
        Set(connector.AddComponent<TalnetroGameConnector>(), "miniGameManager", gameManager);
        return gameManager;
    }

    private static SlingGameManager BuildGame(Transform root)
    {
        var opaque = NewMaterial("Opaque", Color.white);
        // Fade starts fully transparent (alpha 0), unlike the opaque and glow materials.
        var fade = NewMaterial("Fade", new Color(1f, 1f, 1f, 0f));
        var glow = NewMaterial("Glow", Color.white);

        GameObject managerObject = Child(root, "SlingGameManager");
        var manager = managerObject.AddComponent<SlingGameManager>();
        // BuildCar also hands back, through its out parameter, the per-character model objects
        // that the manager receives below.
        Car car = BuildCar(root, out List<GameObject> characterModels);

        // Passing Vector3.zero selects the Child overload that sets a local position, not the one
        // taking component types.
        var cameraObject = Child(root, "GameCamera", Vector3.zero);
        cameraObject.transform.position = new Vector3(0f, 14f, -12f);
        cameraObject.AddComponent<Camera>().backgroundColor = new Color(0.1f, 0.12f, 0.2f);
        Set(cameraObject.AddComponent<GameCamera>(), "target", car.transform);

        GameObject progressUI = Child(root, "ProgressUI");
        GameObject perfectObject = Child(root, "Perfect");
        GameObject perfectLabel = Child(perfectObject.transform, "PerfectLabel");
        perfectLabel.AddComponent<TextMeshProUGUI>().text = "PERFECT!";
        // The label starts hidden. Perfect holds a reference to it through its label field.
        perfectLabel.SetActive(false);
        var perfect = perfectObject.AddComponent<Perfect>();
        Set(perfect, "label", perfectLabel);

        var trailPrefab = new GameObject("Trail");
        Host.MakePrefab(trailPrefab);
        var trailLine = trailPrefab.AddComponent<LineRenderer>();
        trailLine.sharedMaterial = NewMaterial("Trail", Color.white);
        Set(trailPrefab.AddComponent<Trail>(), "line", trailLine);

        var roads = new List<GameObject>();
        // Road i in this list has RoadType i, so prefabRoads is indexed by road type.
        for (int type = 0; type < ROAD_TYPES; type++)
            roads.Add(BuildRoad(type, opaque, glow));

        manager.colors1 = Palette;
        // colors2 moves each colour 40% toward white, and colors3 below moves it 30% toward black.
        // For example, (0.93, 0.33, 0.31) becomes (0.958, 0.598, 0.586) here and (0.651, 0.231,
        // 0.217) in colors3.
        manager.colors2 = Palette.Select(c => Color.Lerp(c, Color.white, 0.4f)).ToArray();
        manager.colors3 = Palette.Select(c => Color.Lerp(c, Color.black, 0.3f)).ToArray();
        // Primary and secondary colours are three fixed palette entries each: 0, 5, 3 and 2, 7, 8.
        manager.primaryColors = new[] { Palette[0], Palette[5], Palette[3] };
        manager.secondaryColors = new[] { Palette[2], Palette[7], Palette[8] };
        manager.Curve1 = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        manager.Curve2 = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // Level 1 is the inspector value until a "key L <level>" command overwrites it.
        manager.Lvl = 1;
        manager.lineRenderer = Child(root, "Rope").AddComponent<LineRenderer>();

        // Private serialized fields are filled by name through reflection. A mistyped name throws
        // MissingFieldException while the scene is built, instead of leaving the field null.
        Set(manager, "cubes", new List<GameObject> { Child(root, "DebugCube1"), Child(root, "DebugCube2") });
        Set(manager, "car", car);
        Set(manager, "prefabRoads", roads);
        Set(manager, "prefabTrail", trailPrefab);
        Set(manager, "rootRoads", Child(root, "Roads").transform);
        Set(manager, "rootFreeRoads", Child(root, "FreeRoads").transform);
        Set(manager, "rootTrails", Child(root, "Trails").transform);
        // The GameCamera added above, fetched back from its object so the manager and the camera
        // share one instance.
        Set(manager, "gameCamera", cameraObject.GetComponent<GameCamera>());
        Set(manager, "uiCamera", Child(root, "UICamera").AddComponent<Camera>());
        Set(manager, "characterModels", characterModels);
        Set(manager, "materialFade", fade);
        Set(manager, "materialOpaque", opaque);
        Set(manager, "materialGlow", glow);
        Set(manager, "progressUI", progressUI);
        Set(manager, "circleLeft", Child(progressUI.transform, "CircleLeft", typeof(RectTransform)).AddComponent<Image>());
        Set(manager, "circleRight", Child(progressUI.transform, "CircleRight", typeof(RectTransform)).AddComponent<Image>());
        Set(manager, "progressBar", Child(progressUI.transform, "ProgressBar", typeof(RectTransform)).AddComponent<Image>());
        Set(manager, "circleLeftText", Child(progressUI.transform, "CircleLeftText", typeof(RectTransform)).AddComponent<TextMeshProUGUI>());
        Set(manager, "circleRightText", Child(progressUI.transform, "CircleRightText", typeof(RectTransform)).AddComponent<TextMeshProUGUI>());
        Set(manager, "perfect", perfect);
        return manager;
    }

    private static Car BuildCar(Transform root, out List<GameObject> characterModels)
    {
        GameObject carObject = Child(root, "Car");
        carObject.tag = "Car";
        // The car starts inactive. Frame does no surface correction while it is inactive in the
        // hierarchy.
        carObject.SetActive(false);
        carObject.AddComponent<BoxCollider>();
        var body = carObject.AddComponent<Rigidbody>();
        var car = carObject.AddComponent<Car>();
        Transform t = carObject.transform;

        // The mesh sits 0.15 below the car's origin and carries the wheels and the character
        // models.
        GameObject mesh = Child(t, "Mesh", new Vector3(0f, -0.15f, 0f));
        Transform wheelParent = Child(mesh.transform, "Wheels").transform;
        var wheels = new List<Wheel>();
        var wheelMeshes = new List<MeshRenderer>();
        // Four wheels at ±0.6 across: the front pair at z = 0.8 and the rear pair at z = −0.8.
        foreach (Vector3 position in new[] { new Vector3(-0.6f, 0f, 0.8f), new Vector3(0.6f, 0f, 0.8f), new Vector3(-0.6f, 0f, -0.8f), new Vector3(0.6f, 0f, -0.8f) })
        {
            GameObject wheelObject = Child(wheelParent, "Wheel", position);
            var wheelBody = wheelObject.AddComponent<Rigidbody>();
            // Kinematic wheel bodies are moved only by code, not by the physics step.
            wheelBody.isKinematic = true;
            var wheel = wheelObject.AddComponent<Wheel>();
            Set(wheel, "body", wheelBody);
            wheels.Add(wheel);
            wheelMeshes.Add(wheelObject.AddComponent<MeshRenderer>());
        }

        characterModels = new List<GameObject>();
        var models = new Car.Models[CHARACTERS];
        for (int i = 0; i < models.Length; i++)
        {
            GameObject model = Child(mesh.transform, "Character" + i);
            model.AddComponent<Animation>();
            // The exhaust sits one unit behind each model and 0.2 up.
            GameObject exhaust = Child(model.transform, "Exhaust", new Vector3(0f, 0.2f, -1f));
            var exhaustParticles = exhaust.AddComponent<ExhaustParticles>();
            Set(exhaustParticles, "particles", exhaust.AddComponent<ParticleSystem>());
            models[i] = new Car.Models
            {
                exhaustParticles = new List<ExhaustParticles> { exhaustParticles },
                meshesCar = new List<SkinnedMeshRenderer> { Child(model.transform, "Body").AddComponent<SkinnedMeshRenderer>() },
                meshesCharacter = new List<SkinnedMeshRenderer> { Child(model.transform, "Driver").AddComponent<SkinnedMeshRenderer>() },
                meshesItem = new List<MeshRenderer> { Child(model.transform, "Item").AddComponent<MeshRenderer>() },
                materialCar = NewMaterial("Car" + i, Palette[i * 3]),
                materialCharacter = NewMaterial("Character" + i, Palette[i * 3 + 1]),
                materialItem = NewMaterial("Item" + i, Palette[i * 3 + 2]),
                materialCarGlow = NewMaterial("CarGlow" + i, Color.white),
                materialCharacterGlow = NewMaterial("CharacterGlow" + i, Color.white),
                materialItemGlow = NewMaterial("ItemGlow" + i, Color.white),
            };
            // Only the first character's model starts visible.
            model.SetActive(i == 0);
            characterModels.Add(model);
        }

        GameObject sparks = Child(t, "Sparks", new Vector3(0f, 0f, 1f));
        Set(sparks.AddComponent<Sparks>(), "particles", sparks.AddComponent<ParticleSystem>());

        Set(car, "models", models);
        Set(car, "carRigidbody", body);
        Set(car, "mesh", mesh);
        Set(car, "Wheels", wheels);
        Set(car, "wheelMeshes", wheelMeshes);
        // The drift trail points match the rear wheels at (±0.6, 0, −0.8).
        Set(car, "driftTrailLeft", Child(t, "DriftTrailLeft", new Vector3(-0.6f, 0f, -0.8f)).transform);
        Set(car, "driftTrailRight", Child(t, "DriftTrailRight", new Vector3(0.6f, 0f, -0.8f)).transform);
        Set(car, "sparks", sparks.GetComponent<Sparks>());
        // Each named particle field gets its own child object, with the same name, holding a fresh
        // ParticleSystem.
        foreach (string particles in new[] { "driftParticles", "deathParticles", "deathParticles2", "deathParticles3", "starPowerParticles1",
            "starPowerParticles2", "starPowerParticles3", "starPowerParticlesWheelLeft", "starPowerParticlesWheelRight" })
            Set(car, particles, Child(t, particles).AddComponent<ParticleSystem>());
        // Linear curves from 0 to 1 return their input unchanged.
        Set(car, "curve1", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Set(car, "curve2", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Set(car, "curve3", AnimationCurve.Linear(0f, 0f, 1f, 1f));

        // Handling, as tuned in the inspector.
        car.UNLATCH_LIMIT = 60f;
        car.DRIFT_ANGLE = 30f;
        car.WHEEL_ANGLE = 25f;
        car.DRIFT_BOOST_ADD = 1f;
        car.DRIFT_BOOST_REMOVE = 2f;
        car.ACCELERATION = 1.05f;
        car._DriftMaxRot = 10f;
        car._CentreAngle = 8f;
        car.speedRot = 250f;
        car.speedRotMesh = 200f;
        car.speedRotWheels = 200f;
        return car;
    }

    // Road types the code gives a meaning: 1 boost doors, 8 jump with cannons, 9 start, 10 arrows,
    // 13 finish; the turns (here straight) carry a pole. Arrow counts are the ones the code indexes.
    private static GameObject BuildRoad(int type, Material opaque, Material glow)
    {
        var roadObject = new GameObject("Road" + type);
        Host.MakePrefab(roadObject);
        Transform t = roadObject.transform;
        var road = roadObject.AddComponent<Road>();
        road.RoadType = type;
        // An empty list, so no road carries extra check points.
        road.extraCheck = new List<Transform>();

        Transform meshes = Child(t, "Meshes").transform;
        // Surface and rails are centred halfway along the road, at z = 2.
        var surface = Child(meshes, "Surface", new Vector3(0f, 0f, ROAD_LENGTH / 2f)).AddComponent<MeshRenderer>();
        surface.sharedMaterial = opaque;
        var rails = Child(meshes, "Rails", new Vector3(0f, 0.5f, ROAD_LENGTH / 2f)).AddComponent<MeshRenderer>();
        rails.sharedMaterial = opaque;
        // The wall sits on the right at x = 2.5. Its "Wall" tag is what Sparks compares against,
        // and Crash finds it by the name "Wall".
        GameObject wall = Child(t, "Wall", new Vector3(2.5f, 0.5f, ROAD_LENGTH / 2f));
        wall.tag = "Wall";
        wall.AddComponent<BoxCollider>();

        GameObject end = Child(t, "End", new Vector3(0f, 0f, ROAD_LENGTH));
        var endCollider = end.AddComponent<BoxCollider>();
        // A trigger, not a solid box. NextRoad treats a road whose end collider is still enabled
        // as unfinished.
        endCollider.isTrigger = true;
        endCollider.center = new Vector3(0f, 0.5f, 0f);
        // The box is 4 wide, 1 high and 0.5 deep, and the 0.5 raised centre makes it span heights
        // 0 to 1 at the road's end.
        endCollider.size = new Vector3(4f, 1f, 0.5f);

        Pole pole = null;
        // type > 1 excludes 0 and 1, and the named exclusions remove 8, 9, 10 and 13. That leaves
        // twenty pole types: 2 to 7, 11, 12 and 14 to 25.
        if (type > 1 && type != 8 && type != 9 && type != 10 && type != 13)
        {
            // Even types put the pole on the right at x = 2.5 and odd types on the left at x =
            // −2.5, one unit before the end (z = 3).
            GameObject poleObject = Child(t, "Pole", new Vector3(type % 2 == 0 ? 2.5f : -2.5f, 0f, ROAD_LENGTH - 1f));
            pole = poleObject.AddComponent<Pole>();
            pole.Road = road;
            pole.startDir = Child(poleObject.transform, "StartDir").transform;
        }

        GameObject ticket = Child(t, "Ticket", new Vector3(0f, 1f, 2f));
        ticket.AddComponent<BoxCollider>().isTrigger = true;
        road.Ticket = ticket.AddComponent<Ticket>();
        // The ticket starts inactive at z = 2, height 1. Pass delivers its pickup only while it is
        // active.
        ticket.SetActive(false);

        var doors = new List<GameObject>();
        var doorMeshes = new List<MeshRenderer>();
        var cannons = new List<ParticleSystem>();
        var cannonMeshes = new List<MeshRenderer>();
        var boxColliders = new List<BoxCollider>();
        var arrowMeshes = new List<MeshRenderer>();
        if (type == 1)
        {
            // TriggerCount 1 makes Pass send two OnTriggerExit messages for a boost road.
            road.TriggerCount = 1;
            for (int i = 0; i < 2; i++)
            {
                // The two doors stand at x = ±2, one unit into the road.
                GameObject door = Child(meshes, "Door" + i, new Vector3(i == 0 ? -2f : 2f, 0f, 1f));
                doors.Add(door);
                doorMeshes.Add(door.AddComponent<MeshRenderer>());
            }
            Set(road, "arrowsSprite", Child(meshes, "ArrowsSprite").AddComponent<SpriteRenderer>());
            Set(road, "arrowsBase", Child(meshes, "ArrowsBase").AddComponent<MeshRenderer>());
        }
        else if (type == 8)
        {
            // TriggerCount 2 makes Pass send three OnTriggerExit messages for a jump road.
            road.TriggerCount = 2;
            for (int i = 0; i < 2; i++)
            {
                // The cannons stand at the road's end on both edges, x = ±2.5.
                GameObject cannon = Child(meshes, "Cannon" + i, new Vector3(i == 0 ? -2.5f : 2.5f, 0f, ROAD_LENGTH));
                Child(cannon.transform, "Barrel");
                cannons.Add(cannon.AddComponent<ParticleSystem>());
                var board = cannon.AddComponent<MeshRenderer>();
                // Two material slots on each cannon board, both opaque.
                board.sharedMaterials = new[] { opaque, opaque };
                cannonMeshes.Add(board);
            }
        }
        else if (type == 9)
        {
            for (int i = 0; i < 2; i++)
                boxColliders.Add(Child(t, "Barrier" + i, new Vector3(i == 0 ? -2.5f : 2.5f, 0.5f, 0f)).AddComponent<BoxCollider>());
        }

        // Type 10 gets 4 arrows, types 4 and 5 get 12, and types 6, 7, 16 and 17 get 18. Every
        // other type gets none and keeps the TriggerCount set above.
        int arrows = type == 10 ? 4 : type == 4 || type == 5 ? 12 : type == 6 || type == 7 || type == 16 || type == 17 ? 18 : 0;
        if (arrows > 0)
            road.TriggerCount = arrows;
        for (int i = 0; i < arrows; i++)
        {
            // Each arrow sits in the middle of its equal slot. With 4 arrows and a length of 4,
            // they sit at z = 0.5, 1.5, 2.5 and 3.5.
            var arrow = Child(meshes, "Arrow" + i, new Vector3(0f, 0.05f, (i + 0.5f) * ROAD_LENGTH / arrows)).AddComponent<MeshRenderer>();
            arrow.sharedMaterials = new[] { glow, opaque };
            arrowMeshes.Add(arrow);
        }

        Set(road, "end", end.transform);
        Set(road, "endCollider", endCollider);
        // Null for every type that is not a turn.
        Set(road, "pole", pole);
        Set(road, "color1Meshes", new List<MeshRenderer> { surface });
        Set(road, "color2Meshes", new List<MeshRenderer> { rails });
        Set(road, "doorMeshes", doorMeshes);
        Set(road, "doors", doors);
        Set(road, "cannons", cannons);
        Set(road, "boxColliders", boxColliders);
        Set(road, "arrowMeshes", arrowMeshes);
        Set(road, "meshesTransform", meshes);
        Set(road, "cannonMeshes", cannonMeshes);
        return roadObject;
    }

    // One frame of the player loop, then what Unity's physics would do that the stand-in does not:
    // the car rests on the surface of the road it is over, unless it is jumping.
    public static void Frame(float deltaTime)
    {
        // The host frame runs first, so the correction applies to where the car ended up in this
        // frame.
        Host.Frame(deltaTime);
        SlingGameManager manager = Singleton<SlingGameManager>.Instance;
        Car car = manager.Car;
        // No correction while the car is inactive, jumping or kinematic, or before any road
        // exists.
        if (!car.gameObject.activeInHierarchy || car.Jumping || car.CarRigidbody.isKinematic || manager.Roads == null || manager.Roads.Count == 0)
            return;
        Vector3 position = car.transform.position;
        // The road under the car is the one whose midpoint between origin and End is nearest
        // horizontally. A road from (0,0,0) to (0,0,4) has its midpoint at (0,0,2). Height is
        // dropped so a road above or below does not skew the choice.
        Road under = manager.Roads.OrderBy(r => Vector3.Distance(Flat(r.transform.position + r.End.position) / 2f, Flat(position))).First();
        // Height comes from that road's End point, not from a point along it. The car sits
        // CAR_HEIGHT above it.
        car.transform.position = new Vector3(position.x, under.End.position.y + CAR_HEIGHT, position.z);
        // Vertical velocity is zeroed so gravity does not build up speed between corrections.
        car.CarRigidbody.velocity = new Vector3(car.CarRigidbody.velocity.x, 0f, car.CarRigidbody.velocity.z);
    }

    // The next road whose end trigger has not reported the car.
    public static Road NextRoad()
    {
        SlingGameManager manager = Singleton<SlingGameManager>.Instance;
        // Roads are in the order laid, so this is the first road whose end trigger is still
        // enabled. It returns null when there is no road list or every trigger is disabled.
        return manager.Roads == null ? null : manager.Roads.FirstOrDefault(r => Get<BoxCollider>(r, "endCollider").enabled);
    }

    // How long the car takes to reach the next road's end from where it is, at its speed: nothing once there.
    // Until the spawner has laid the road after it, the car drives on at least a road's length.
    public static float PassTime()
    {
        Road road = NextRoad();
        Car car = Singleton<SlingGameManager>.Instance.Car;
        // Before the end, the car's z in the End's local space is negative, so negating it gives
        // the distance ahead. A car 1.5 short of the end gives 1.5.
        float ahead = road == null ? 0f : -road.End.InverseTransformPoint(car.transform.position).z;
        if (road == null || road == Singleton<SlingGameManager>.Instance.Roads.Last())
            ahead = Mathf.Max(ahead, ROAD_LENGTH);
        // The distance is clamped at zero once past the end. With a MaxSpeed of 10, 4 units ahead
        // gives 0.4 s.
        return Mathf.Max(ahead, 0f) / car.MaxSpeed;
    }

    // The car drives through the next road: it is put on the road's end (unless already past it), picks up
    // the ticket over it, and leaves each of the road's triggers, as Unity's physics would report it.
    public static Road Pass()
    {
        Road road = NextRoad();
        if (road == null)
            return null;
        Car car = Singleton<SlingGameManager>.Instance.Car;
        Collider carCollider = car.GetComponent<Collider>();
        // Only a car still short of the end is moved onto it. A car already past it stays where it
        // is.
        if (road.End.InverseTransformPoint(car.transform.position).z < 0f)
            car.transform.position = road.End.position + Vector3.up * CAR_HEIGHT;
        // The pickup is delivered as a trigger entry on the ticket's own object.
        if (road.Ticket != null && road.Ticket.gameObject.activeInHierarchy)
            road.Ticket.gameObject.SendMessage("OnTriggerEnter", carCollider);
        // One exit more than TriggerCount: a plain road gets one, a boost road two, an 18-arrow
        // road nineteen.
        for (int i = 0; i <= road.TriggerCount; i++)
            road.gameObject.SendMessage("OnTriggerExit", carCollider);
        return road;
    }

    // The car hits the wall of the road it is on.
    public static void Crash()
    {
        // When every end trigger has fired, the last road laid is used.
        Road road = NextRoad() ?? Singleton<SlingGameManager>.Instance.Roads.Last();
        Car car = Singleton<SlingGameManager>.Instance.Car;
        Transform wall = road.transform.Find("Wall");
        // The contact is one unit to the car's right, with its normal pointing back left. Relative
        // velocity and impulse are both 6 straight back along the car's heading.
        Vector3 hit = car.transform.position + car.transform.right;
        var collision = new Collision(wall.GetComponent<Collider>(), car.transform.forward * -6f, car.transform.forward * -6f, new ContactPoint(hit, -car.transform.right));
        // The collision goes to every component on the car, as Unity's physics message would.
        car.gameObject.SendMessage("OnCollisionEnter", collision);
    }

    /// <summary>
    /// The level and tickets are read through their decrypting getters. "balance" is the strip's
    /// ticket text, not a number.
    /// </summary>
    public static string State()
    {
        SlingGameManager manager = Singleton<SlingGameManager>.Instance;
        Car car = manager.Car;
        // A popup is reported only while isPopupShow is set; otherwise it shows as none.
        Popup popup = ForegroundManager.Instance.isPopupShow ? ForegroundManager.Instance.popup : null;
        return string.Format("state {0} | level {1} | progress {2:0.00} | tickets {3:0.0} | roads {4} laid, {5} complete | poles {6} | latched {7} | drifting {8} | streak {9} | star power {10} | panel {11} | popup {12} | balance {13} | character {14}",
            manager.GameState, manager.CurrentLevel.GetDecryptedInt, manager.PercentComplete, manager.CurrentTickets.GetDecryptedFloat,
            manager.Roads.Count, manager.RoadsComplete, manager.Poles.Count, car.Latched, car.Drifting, manager.Perfect.Streak,
            car.starPower, PanelManager.Instance.type, popup == null ? "none" : popup.type + " \"" + popup.text + "\"",
            ForegroundManager.Instance.stripPanel.Online.ticketSize.text, manager.CurrentCharacterIndex);
    }

    /// <summary>
    /// Drops the height so distances compare only in the horizontal plane.
    /// </summary>
    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    private static Material NewMaterial(string name, Color color)
    {
        // Every material uses the Standard shader and differs only in name and colour.
        var material = new Material(Shader.Find("Standard"));
        material.name = name;
        material.color = color;
        return material;
    }

    private static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        // worldPositionStays false keeps local coordinates, so the child starts at its parent's
        // origin.
        child.transform.SetParent(parent, false);
        return child;
    }

    private static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        GameObject child = Child(parent, name);
        child.transform.localPosition = localPosition;
        return child;
    }

    // What the inspector does: sets a serialized field, private ones included.
    private static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    private static T Get<T>(object target, string field)
    {
        return (T)Field(target, field).GetValue(target);
    }

    private static FieldInfo Field(object target, string field)
    {
        // The loop walks up the class chain because GetField with NonPublic does not return
        // private fields declared on base classes. The most derived match wins.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
                return info;
        }
        // Reached only when no class in the chain declares the field. It names the object's
        // runtime type.
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
