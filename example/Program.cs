// The start: does the engine's part. It builds the game's scene in code, as Unity would load it, and runs the frame loop
// from the player's input: the numbers alternate steps with Jump held and steps with it let go.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Bounds the loop: at 0.02 s a step, 5000 steps are 100 seconds of game time, so a run in which
// the rocket is never destroyed still ends.
const int Cap = 5000;
// Span lengths in the order given. Even indexes are steps with Jump held, and odd indexes are
// steps with it let go.
var spans = new List<long>();
foreach (var word in args)
{
    // Only whole numbers from 0 up are taken. Anything else, such as the x in 150 x, prints the
    // usage and ends with code 2 before any scene is built.
    if (!uint.TryParse(word, out uint n))
    {
        Console.Error.WriteLine("usage: dotnet run --project example -- [steps held] [steps let go] [steps held] ...");
        return 2;
    }
    spans.Add(n);
}

// Build hands back the rocket's script. The engine's equality makes a destroyed component equal
// null, so the loop stops once the rocket has been destroyed.
RocketScript rocket = GameScene.Build();
// Looked up once, by its tag, before any step; its two debug texts are printed after the loop.
var controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameControllerScript>();
for (int step = 1; rocket != null && step <= Cap; step++)
{
    // Finds the span the current step falls in by walking from the first span and subtracting each
    // whole span that lies before it; left counts the steps already taken.
    int span = 0;
    long left = step - 1;
    while (span < spans.Count && left >= spans[span]) left -= spans[span++];
    // With 150 100, step 150 has left 149 and stays in span 0, held. Step 151 passes span 0 and
    // lands in span 1, let go. From step 251 every span is used up and Jump stays released. A span
    // of 0 is skipped at once.
    if (span < spans.Count && span % 2 == 0) Input.held.Add("Jump");
    else Input.held.Remove("Jump");
    // One fixed step: Start for new scripts, then FixedUpdate, physics, Update and coroutines,
    // then removal of destroyed objects.
    Engine.Step();
    // Prints every 25th step and also the step in which the rocket is destroyed. The HUD texts are
    // separate root objects, not children of the rocket, so they can still be read then.
    if (step % 25 == 0 || rocket == null)
        Console.WriteLine($"step {step}: Height {rocket.Height.text} MaxHeight {rocket.MaxHeight.text} xVal {rocket.xVal.text} yVal {rocket.yVal.text} " +
            $"Coins {rocket.CoinAmount.text} Combo {rocket.CloseToEnemyText.text} CoinCombo {rocket.CoinComboAmountText.text} " +
            $"DeadText {rocket.DeadText.activeSelf} Background {Camera.main.backgroundColor}");
}
// Printed once, whether the rocket's destruction or the cap ended the loop.
Console.WriteLine(controller.Debug1.text);
Console.WriteLine(controller.Debug2.text);
// Zero also when the cap ends the run.
return 0;

// The game's scene, as Unity would load it; art is blank placeholders.
public static class GameScene
{
    /// <summary>
    /// Creates every object with new GameObject, which adds it to the engine's scene, and wires the
    /// parts into the scripts' fields. At the end it pulls the enemy, coin and explosion templates
    /// out of the scene as prefabs, so only their clones ever run.
    /// </summary>
    public static RocketScript Build()
    {
        // The floor has no Rigidbody, so the engine treats it as fixed. Its top is at y 0.5, and
        // the rocket, 2 high at y 1.5, has its bottom exactly there. The strict overlap test does
        // not count that as touching until gravity moves the rocket down.
        GameObject floor = Box("Floor", default, new Vector3(4000, 1, 4000));
        GameObject player = Box("Rocket", new Vector3(0, 1.5f, 0), new Vector3(1, 2, 1));
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        var rocket = player.AddComponent<RocketScript>();
        rocket.Floor = floor;
        // Trigger cubes 30 and 10 wide, centred on the rocket. As its children they share its
        // root, which the engine's pair test skips, so they never report the rocket itself.
        rocket.CloseCheck = Checker(player, "CloseCheck", 30);
        rocket.VeryCloseCheck = Checker(player, "VeryCloseCheck", 10);
        // Sits 1.5 below the rocket's centre, at its bottom end, and starts switched off.
        rocket.ThrustEffect = Part(player, "ThrustEffect", new Vector3(0, -1.5f, 0));
        rocket.ThrustEffect.SetActive(false);
        rocket.SparkEffect = Part(player, "SparkEffect");
        rocket.SparkEffect.SetActive(false);
        rocket.EmmiterObject = Part(player, "EmmiterObject", new Vector3(0, -1, 0));
        rocket.EmmiterObject.AddComponent<ParticleSystem>();
        // Three spawners as children, 60 to 80 above the rocket and 30 to each side; as children
        // they keep these offsets while the rocket moves.
        rocket.Spawners = new[] { Part(player, "Spawner", new Vector3(-30, 60, 0)), Part(player, "Spawner", new Vector3(0, 80, 0)), Part(player, "Spawner", new Vector3(30, 60, 0)) };

        // Tagged MainCamera because Camera.main finds the camera by that tag.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var controller = new GameObject("GameController") { tag = "GameController" }.AddComponent<GameControllerScript>();
        controller.Debug1 = Hud("Debug1");
        controller.Debug2 = Hud("Debug2");
        rocket.Height = Hud("Height");
        rocket.MaxHeight = Hud("MaxHeight");
        rocket.xVal = Hud("xVal");
        rocket.yVal = Hud("yVal");
        rocket.CoinAmount = Hud("CoinAmount");
        rocket.CloseToEnemyText = Hud("CloseToEnemyText");
        rocket.CoinComboAmountText = Hud("CoinComboAmountText");
        // A plain inactive object; the program prints its active flag.
        rocket.DeadText = new GameObject("DeadText");
        rocket.DeadText.SetActive(false);

        GameObject explosion = new GameObject("Explosion");
        explosion.AddComponent<KillAfterTime>();
        // The same explosion object also goes to the mine below and is made a prefab last, so both
        // scripts hold the template rather than a live object.
        rocket.explosion = explosion;

        GameObject balloon = Box("Balloon", default, new Vector3(4, 6, 4));
        balloon.tag = "ENEMY";
        var balloonScript = balloon.AddComponent<BalloonScript>();
        // Each painted part is a child with a MeshRenderer and no material; the pools hold
        // materials that carry only a name.
        balloonScript.Colour1Objects = Painted(balloon, "Envelope", "Stripe");
        balloonScript.Colour2Objects = Painted(balloon, "Band");
        balloonScript.BrownPartsA = Painted(balloon, "Basket");
        balloonScript.BrownPartsB = Painted(balloon, "Rim");
        balloonScript.GreyPartsA = Painted(balloon, "Burner");
        balloonScript.GreyPartsB = Painted(balloon, "Ropes");
        balloonScript.materialsPool = Materials("Red", "Yellow", "Blue", "Green");
        balloonScript.BrownPool = Materials("Brown", "DarkBrown");
        balloonScript.GreyPool = Materials("Grey", "DarkGrey");

        GameObject mine = Box("Mine", default, new Vector3(2, 2, 2));
        mine.tag = "ENEMY";
        var mineScript = mine.AddComponent<MineScript>();
        mineScript.soundClip = new AudioClip { name = "MineBeep" };
        mineScript.explosion = explosion;

        GameObject coin = Box("Coin", default, new Vector3(2, 2, 0.5f));
        coin.tag = "COIN";
        // With gravity off, the engine moves a coin only by its own velocity.
        coin.AddComponent<Rigidbody>().useGravity = false;

        // MakePrefab walks the object's current children, so it must come after every part is
        // attached. It returns the same objects, now outside the scene.
        rocket.EnemyPrefabs = new[] { Engine.MakePrefab(balloon), Engine.MakePrefab(mine) };
        rocket.CoinPrefab = Engine.MakePrefab(coin);
        // The rocket and the mine already hold this object, so only its removal from the scene
        // matters here.
        Engine.MakePrefab(explosion);
        return rocket;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        var o = new GameObject(name);
        o.transform.position = position;
        o.AddComponent<Collider>().size = size;
        return o;
    }

    /// <summary>
    /// Parented first and placed after, so the offset is added to the parent's world position and
    /// stored as a local position that follows the parent.
    /// </summary>
    static GameObject Part(GameObject parent, string name, Vector3 offset = default)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent.transform);
        o.transform.position = parent.transform.position + offset;
        return o;
    }

    static GameObject Checker(GameObject parent, string name, float size)
    {
        GameObject o = Part(parent, name);
        var box = o.AddComponent<Collider>();
        box.size = new Vector3(size, size, size);
        box.isTrigger = true;
        o.AddComponent<ColliderChecker>();
        return o;
    }

    static GameObject[] Painted(GameObject parent, params string[] names) => Array.ConvertAll(names, name =>
    {
        GameObject o = Part(parent, name);
        o.AddComponent<MeshRenderer>();
        return o;
    });

    static Text Hud(string name) => new GameObject(name).AddComponent<Text>();

    static Material[] Materials(params string[] names) => Array.ConvertAll(names, n => new Material { name = n });
}
