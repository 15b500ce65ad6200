// The level scene, built from the game's real components as Unity would load it from the scene
// file: the managers, the camera rig, the minion prefab and the track. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using telrano.ludum34;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build is handed to the engine under Name rather than called here, so none of these objects exist
/// until the engine opens that scene; Register has to run before the scene is opened.
/// </summary>
public static class Level
{
    public const string Name = "Level";
    /// <summary>
    /// Every OnTrack point lies on a circle of this radius about the world origin in the XZ plane.
    /// </summary>
    public const float Radius = 52.75f;

    public static void Register()
    {
        Engine.AddScene(Name, Build);
    }

    /// <summary>A point on the ring, the given degrees along the first running direction.</summary>
    public static Vector3 OnTrack(float degrees, float y = 0f)
    {
        // Degrees become radians, then sine gives x and minus cosine gives z: 0 gives (0, y,
        // -52.75) and 90 gives (52.75, y, 0).
        double a = degrees * Math.PI / 180.0;
        return new Vector3((float)(Radius * Math.Sin(a)), y, (float)(-Radius * Math.Cos(a)));
    }

    /// <summary>The angle along the first running direction of a point, -180 to 180.</summary>
    public static float AngleOf(Vector3 p)
    {
        // Atan2(x, -z) reverses OnTrack, so (0, y, -52.75) reads as 0 and (52.75, y, 0) as 90.
        // Height and distance from the centre are ignored, and angles wrap, so OnTrack(200) reads
        // back as -160.
        return (float)(Math.Atan2(p.x, -p.z) * 180.0 / Math.PI);
    }

    /// <summary>Sets a field as the inspector does, private serialized ones included.</summary>
    public static void Set(object target, string field, object value)
    {
        // The field name must match exactly, and the value must fit the field's type, for example
        // an int for the door's life below.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The parent is set before localPosition is zeroed, so the child sits at its parent's
        // origin wherever the parent is.
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(active);
        return go;
    }

    /// <summary>A trigger box on the track.</summary>
    public static GameObject Trigger(string name, float degrees, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = OnTrack(degrees);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        // Raising the centre by half the height makes the box stand on y = 0: a size of (3, 4, 3)
        // spans heights 0 to 4.
        box.center = new Vector3(0, size.y / 2, 0);
        return go;
    }

    static void Build()
    {
        GameObject ground = new GameObject("Ground");
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        groundBox.size = new Vector3(200, 1, 200);
        // A height of 1 centred at -0.5 puts the top face at y = 0, and 200 by 200 covers the
        // whole ring, whose diameter is 105.5.
        groundBox.center = new Vector3(0, -0.5f, 0);

        GameObject managers = new GameObject("Managers");
        Control control = managers.AddComponent<Control>();
        Set(control, "_playerSpeed", 15f);
        Set(control, "recoverPositionExtraSpeed", 5f);
        Set(control, "_jumpForce", 16f);
        Set(control, "_dashTime", 0.4f);
        Set(control, "_dashSpeed", 40f);

        AudioNames audio = managers.AddComponent<AudioNames>();
        // Each public string field of AudioNames receives its own field name, so every sound name
        // equals the name of its field.
        foreach (FieldInfo f in typeof(AudioNames).GetFields())
        {
            if (f.FieldType == typeof(string))
                f.SetValue(audio, f.Name);
        }

        PrefabPointers prefabs = managers.AddComponent<PrefabPointers>();
        GameObject prefabRoot = new GameObject("Prefabs");
        // With this root inactive, the prefabs below it never act in the scene themselves; only
        // their clones do.
        prefabRoot.SetActive(false);
        prefabs.slideSmokeParticle = Effect(prefabRoot, "SlideSmoke");
        prefabs.spawnSmokeParticle = Effect(prefabRoot, "SpawnSmoke");
        prefabs.fireDeathParticle = Effect(prefabRoot, "FireDeath");
        prefabs.poisonDeathParticle = Effect(prefabRoot, "PoisonDeath");
        prefabs.bloodDeathParticle = Effect(prefabRoot, "BloodDeath");
        prefabs.spikeDoorParticle = Effect(prefabRoot, "SpikeDoor");
        prefabs.spikeParticle = Effect(prefabRoot, "Spikes");
        prefabs.dashTrail = Child(prefabRoot, "DashTrail");
        prefabs.dashTrail.AddComponent<TrailRenderer>();
        prefabs.character = Peasant(prefabRoot);

        BuildUI(managers);

        GameObject crowdRoot = new GameObject("Crowd");
        crowdRoot.AddComponent<PlayerInput>();

        GameObject rig = new GameObject("CameraRig");
        // The rig starts 5 above OnTrack(0). The container offset below puts the cameras at world
        // (0, 8, -67.75).
        rig.transform.position = new Vector3(0, 5, -Radius);
        CameraFollow follow = rig.AddComponent<CameraFollow>();
        follow.maxCameraZ = -30f;
        GameObject container = Child(rig, "CameraContainer");
        container.transform.localPosition = new Vector3(0, 3, -15);
        follow.cameraContainer = container.transform;
        follow.cameraTrans = Child(container, "Camera").transform;
        follow.backgroundCamera = Child(container, "BackgroundCamera").transform;

        // This runs after follow.cameraTrans is assigned, because the Ending copies it. Swapping
        // the order would give the Ending a null camera.
        BuildTrack(control, follow);

        Intro intro = new GameObject("Intro").AddComponent<Intro>();
        // Three peasants at 0, -2 and -4 degrees, trailing the start against the first running
        // direction. Their Minion is switched off here, and Intro's Start passes the list to
        // Control.Initialize.
        for (int i = 0; i < 3; i++)
        {
            GameObject peasant = UnityEngine.Object.Instantiate(prefabs.character);
            peasant.transform.position = OnTrack(-2f * i);
            peasant.SetActive(true);
            Minion minion = peasant.GetComponent<Minion>();
            minion.enabled = false;
            intro.crowd.Add(minion);
        }
    }

    static GameObject Effect(GameObject prefabRoot, string name)
    {
        GameObject effect = Child(prefabRoot, name);
        effect.AddComponent<ParticleSystem>();
        return effect;
    }

    static void BuildUI(GameObject managers)
    {
        UI ui = managers.AddComponent<UI>();
        GameObject canvas = new GameObject("Canvas");
        // Every panel starts inactive; UI's Show methods and SetTutorialStep switch them on.
        ui.inGamePanel = Child(canvas, "InGame", false);
        ui.pausePanel = Child(canvas, "Pause", false);
        ui.deadPanel = Child(canvas, "Dead", false);
        ui.igorDialoguePanel = Child(canvas, "IgorDialogue", false);
        ui.endingPanel = Child(canvas, "Ending", false);
        ui.blackPanel = Child(canvas, "Black", false);
        ui.tutorialJumpPanel = Child(canvas, "TutorialJump", false);
        ui.tutorialDashPanel = Child(canvas, "TutorialDash", false);
        ui.tutorialChangeDirectionPanel = Child(canvas, "TutorialChangeDirection", false);
        // The count sits under the InGame panel, so it is visible only while that panel is active,
        // though UpdatePersonsNumber writes to it at any time.
        ui.personsNumberText = Child(ui.inGamePanel, "PersonsNumber").AddComponent<Text>();
    }

    static void BuildTrack(Control control, CameraFollow follow)
    {
        // Along the first running direction the course runs: jump hint at 15, fire trap at 20,
        // captured peasant at 50, dash hint at 70, spiked door at 80 and turn trap at 120. The
        // turn hint, ending and Igor sit at negative angles, behind the start.
        Trigger("JumpTutorial", 15f, new Vector3(3, 4, 3)).AddComponent<TutorialTrigger>().tutorialStep = PlayerInput.TutorialStep.jump;
        // The fire trap is only 0.5 high, a low pad, while the tutorial triggers are 4 high.
        Trigger("FireTrap", 20f, new Vector3(2, 0.5f, 2)).AddComponent<DeathTrap>().deathType = DeathTrap.DeathType.fire;

        GameObject captured = new GameObject("CapturedPeasant");
        captured.transform.position = OnTrack(50f);
        captured.AddComponent<MinionTrappedProxy>();

        Trigger("DashTutorial", 70f, new Vector3(3, 4, 3)).AddComponent<TutorialTrigger>().tutorialStep = PlayerInput.TutorialStep.dash;
        DeathTrap door = Trigger("SpikedDoor", 80f, new Vector3(2, 2.5f, 2)).AddComponent<DeathTrap>();
        door.deathType = DeathTrap.DeathType.blood;
        door.trapBreakType = DeathTrap.TrapBreakType.spikedDoor;
        // These are written through Set, not assigned directly like deathType.
        Set(door, "isDestroyable", true);
        Set(door, "life", 1);

        Trigger("TurnTrap", 120f, new Vector3(3, 4, 3)).AddComponent<ChangeDirectionTrap>();
        // A TutorialTrigger reacts only to the head minion and then disables its own collider, so
        // each hint appears once.
        Trigger("TurnTutorial", -15f, new Vector3(3, 4, 3)).AddComponent<TutorialTrigger>().tutorialStep = PlayerInput.TutorialStep.changeDirection;

        Ending ending = Trigger("Ending", -30f, new Vector3(4, 4, 4)).AddComponent<Ending>();
        ending.controlSCP = control;
        ending.camerafollowSCP = follow;
        ending.cameraTrans = follow.cameraTrans;
        GameObject igor = new GameObject("Igor");
        igor.transform.position = OnTrack(-40f);
        ending.igorTrans = igor.transform;
        ending.igorAnimator = igor.AddComponent<Animator>();
        ending.carteloteTrans = Child(igor, "Sign").transform;
        List<Transform> spots = new List<Transform>();
        // There are 16 spots in 4 rows of 4. The column i % 4 steps 1.5 degrees from -34 to -38.5.
        // The row i / 4 scales the point out by 3 percent per row, from radius 52.75 up to
        // 57.4975. For example, i = 6 gives -37 degrees at radius 54.33.
        for (int i = 0; i < 16; i++)
        {
            GameObject spot = new GameObject("FinalSpot" + i);
            // Scaling the vector keeps the spot's angle, and y stays 0 because OnTrack is given 0.
            spot.transform.position = OnTrack(-34f - (i % 4) * 1.5f, 0f) * (1f + (i / 4) * 0.03f);
            // Every spot gets the same yaw of 180, facing world -Z, not a direction along the
            // ring.
            spot.transform.rotation = Quaternion.Euler(0, 180f, 0);
            spots.Add(spot.transform);
        }
        ending.endingpositions = spots.ToArray();
    }

    /// <summary>The minion prefab with every object Minion and MinionCosmeticChooser look up.</summary>
    static GameObject Peasant(GameObject prefabRoot)
    {
        GameObject root = Child(prefabRoot, "Peasant");
        root.layer = LayerMask.NameToLayer("Player");
        root.AddComponent<CharacterController>();
        Minion minion = root.AddComponent<Minion>();
        MinionCosmeticChooser looks = root.AddComponent<MinionCosmeticChooser>();

        GameObject model = Child(root, "Model");
        minion.animator = model.AddComponent<Animator>();
        looks.minionBase = Child(model, "Body").AddComponent<SkinnedMeshRenderer>();
        Set(minion, "lostPeasantPickupTrigger", PickupTrigger(root, "LostPickup"));
        Set(minion, "capturedPeasantPickupTrigger", PickupTrigger(root, "CapturedPickup"));
        Set(minion, "trappedPost", Child(root, "Post", false));
        Set(minion, "myLight", Child(root, "TorchLight").AddComponent<Light>());

        Shader outline = Shader.Find("Toon/Outline");
        // Each public Material field gets a new outline material named after the field. Each
        // public GameObject field gets an inactive child of Model with a MeshRenderer. Fields of
        // other types, such as minionBase and minionCosmetics, are left alone.
        foreach (FieldInfo f in typeof(MinionCosmeticChooser).GetFields())
        {
            if (f.FieldType == typeof(Material))
                f.SetValue(looks, new Material(outline) { name = f.Name });
            else if (f.FieldType == typeof(GameObject))
            {
                GameObject part = Child(model, f.Name, false);
                part.AddComponent<MeshRenderer>();
                f.SetValue(looks, part);
            }
        }
        Array characters = Enum.GetValues(typeof(MinionCosmeticChooser.MinionCosmetic.CharacterTexture));
        Array hats = Enum.GetValues(typeof(MinionCosmeticChooser.MinionCosmetic.HatMesh));
        // One cosmetic per hat value. Textures cycle through the enum's values. Hair and nose use
        // the raw numbers i % 5 and i % 4 cast to their enums, so i = 6 gives hair 1, nose mesh 1
        // and nose texture 2.
        for (int i = 0; i < hats.Length; i++)
        {
            looks.minionCosmetics.Add(new MinionCosmeticChooser.MinionCosmetic
            {
                characterTexture = (MinionCosmeticChooser.MinionCosmetic.CharacterTexture)characters.GetValue(i % characters.Length),
                hairMesh = (MinionCosmeticChooser.MinionCosmetic.HairMesh)(i % 5),
                hatMesh = (MinionCosmeticChooser.MinionCosmetic.HatMesh)hats.GetValue(i),
                noseMesh = (MinionCosmeticChooser.MinionCosmetic.NoseMesh)(i % 5),
                noseTexture = (MinionCosmeticChooser.MinionCosmetic.NoseTexture)(i % 4),
            });
        }
        return root;
    }

    static Collider PickupTrigger(GameObject root, string name)
    {
        GameObject go = Child(root, name);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The pickup box spans heights 0 to 2 and 3 units across, around the peasant's origin.
        box.size = new Vector3(3, 2, 3);
        box.center = new Vector3(0, 1, 0);
        go.AddComponent<PickupPeasant>();
        return box;
    }
}
