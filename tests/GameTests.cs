/*
 * Drives the engine's step loop on the scene GameScene.Build makes, and checks the game only
 * through what it leaves visible: HUD texts, positions, active flags, tagged objects, the error
 * log and the stats file. The constructor clears the engine's static state, sends the error stream
 * into a per-test writer and points persistentDataPath at a fresh temporary folder. Every test
 * therefore begins with an empty scene, no held buttons and no stats file. Because that state is
 * static and shared, parallel runs are turned off. Step counts turn into seconds at 0.02 s a step.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test steps the stand-in's loop on the scene that the start builds, as the program joins the scripts.
public class GameTests
{
    /// <summary>
    /// Debug writes to Console.Error, which the constructor points here, so a test can search the
    /// log.
    /// </summary>
    readonly StringWriter log = new();
    readonly string file;

    public GameTests()
    {
        Engine.Reset();
        Console.SetError(log);
        // A new folder for each test, so a stats file written by one test is never loaded at the
        // start of another.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        file = Path.Combine(Application.persistentDataPath, "PlayerStats.dat");
    }

    // The start's scene with its spawners moved far off, so that no enemy meets the rocket by chance.
    static RocketScript Calm()
    {
        RocketScript rocket = GameScene.Build();
        // Setting a child's world position stores it as a local offset, so the spawners stay 5000
        // to the side as the rocket climbs.
        foreach (var s in rocket.Spawners) s.transform.position += new Vector3(5000, 0, 0);
        return rocket;
    }

    /// <summary>
    /// Sets or clears Jump once and then steps. touchCount is left as it is, so a touch set earlier
    /// stays held.
    /// </summary>
    static void Run(int steps, bool jump = false)
    {
        if (jump) Input.held.Add("Jump");
        else Input.held.Remove("Jump");
        for (int i = 0; i < steps; i++) Engine.Step();
    }

    static float Num(Text text) => float.Parse(text.text);
    /// <summary>
    /// Prefabs are outside the scene, and destroyed objects leave it at the end of a step, so only
    /// live objects count.
    /// </summary>
    static GameObject[] Tagged(string tag) => Engine.scene.Where(o => o.tag == tag).ToArray();
    /// <summary>
    /// The clone joins the scene at once, and its scripts get Start at the beginning of the next
    /// step.
    /// </summary>
    static GameObject Spawn(GameObject prefab, float x, float y) => Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);

    [Fact]
    public void TheStartPlaysARunThatCrashesAndSavesStatsThatTheNextStartLoads()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        var start = typeof(GameScene).Assembly.EntryPoint;
        // The args array is wrapped in an object array because the entry point takes one string[]
        // parameter. 150 x is refused with code 2. Then 150 holds Jump for 150 steps and lets go
        // until the rocket is destroyed or the cap is reached.
        Assert.Equal(2, start.Invoke(null, new object[] { new[] { "150", "x" } }));
        Assert.Equal(0, start.Invoke(null, new object[] { new[] { "150" } }));
        // The first saved line is the coin count and the second the best height; each must match
        // the last printed step line.
        string[] saved = File.ReadAllLines(file);
        string last = output.ToString().Split('\n').Last(l => l.StartsWith("step"));
        Assert.Contains($"MaxHeight {saved[1]} xVal", last);
        Assert.Contains($"Coins {saved[0]} ", last);
        Assert.Contains("DeadText True", last);
        Assert.Contains("Player stats written to file successfully.", output.ToString());
        Assert.True(float.Parse(saved[1]) > 50);
        Assert.Contains(Engine.scene, o => o.name == "Explosion(Clone)");

        // Reset leaves persistentDataPath alone, so the next build finds the saved file. One step
        // lets Start run before the loaded values are compared.
        Engine.Reset();
        RocketScript next = GameScene.Build();
        Run(1);
        Assert.Equal(saved, new[] { next.coinCount.ToString(), next.MaxH.ToString() });
    }

    [Fact]
    public void HoldingJumpOrATouchThrustsUpToMaxSpeedAndLettingGoStops()
    {
        RocketScript rocket = Calm();
        var emitter = rocket.EmmiterObject.GetComponent<ParticleSystem>();
        // In each idle step gravity lowers the rocket by about 0.004, which dips its bottom into
        // the floor's top at 0.5. The engine then sets it back to 1.5 with zero velocity, so y
        // stays exactly 1.5.
        Run(2);
        Assert.Equal(1.5f, rocket.transform.position.y);
        Run(10, jump: true);
        // After ten held steps the upward speed must lie between 24.5 and 25.
        Assert.InRange(rocket.GetComponent<Rigidbody>().velocity.y, 24.5f, 25);
        Assert.True(rocket.ThrustEffect.activeSelf);
        Assert.Equal(100, emitter.emissionRate);
        // One released step turns the thrust effect off and the emission to 0.
        Run(1);
        Assert.False(rocket.ThrustEffect.activeSelf);
        Assert.Equal(0, emitter.emissionRate);
        // A touch with Jump released must also count as thrust.
        Input.touchCount = 1;
        Run(1);
        Assert.True(rocket.ThrustEffect.activeSelf);
    }

    [Fact]
    public void PastHeightFiftySparksShowAndTheRocketTurnsThrustingOrCoasting()
    {
        RocketScript rocket = Calm();
        // After 100 held steps the rocket is upright with no sparks; two more held steps must show
        // sparks.
        Run(100, jump: true);
        Assert.False(rocket.SparkEffect.activeSelf);
        Assert.Equal(0, rocket.transform.up.x);
        Run(2, jump: true);
        Assert.True(rocket.SparkEffect.activeSelf);
        // The tilt is read through transform.up.x, which must grow over five held steps and grow
        // further over five released ones.
        float before = rocket.transform.up.x;
        Run(5, jump: true);
        float thrusting = rocket.transform.up.x;
        Run(5);
        Assert.True(thrusting > before && rocket.transform.up.x > thrusting);
    }

    [Fact]
    public void TheHudFollowsTheRocketAndTheSkyChangesWithHeight()
    {
        RocketScript rocket = Calm();
        // The HUD is compared with y and v from before the 21st step, so the texts show the state
        // that step started from. MaxHeight equals Height while climbing, and the coin and combo
        // texts read 0.
        Run(20, jump: true);
        float y = rocket.transform.position.y;
        Vector3 v = rocket.GetComponent<Rigidbody>().velocity;
        Run(1, jump: true);
        Assert.Equal(new[] { y, y, v.x, v.y, 0, 0, 0 }.Select(f => f.ToString()), new[] { rocket.Height, rocket.MaxHeight, rocket.xVal,
            rocket.yVal, rocket.CoinAmount, rocket.CloseToEnemyText, rocket.CoinComboAmountText }.Select(t => t.text));
        // At height 100, for example, the red channel would be (20 - 1) / 50 = 0.38; compared to
        // five decimals.
        Assert.Equal((20 - y / 100) / 50, Camera.main.backgroundColor.r, 5);
        Run(200);
        // After 200 released steps the rocket must have fallen more than 5 below its best height.
        Assert.True(Num(rocket.Height) < Num(rocket.MaxHeight) - 5);
    }

    [Fact]
    public void CoinsComeAboutEverySixtyStepsAndPassingFiftyBringsFiveEnemies()
    {
        RocketScript rocket = GameScene.Build();
        // No coin after 61 steps and exactly one on the 62nd, at a spawner's height and within 50
        // of it sideways. Another 62 steps bring a second coin.
        Run(61);
        Assert.Empty(Tagged("COIN"));
        Run(1);
        Vector3 coin = Assert.Single(Tagged("COIN")).transform.position;
        Assert.Contains(rocket.Spawners, s => s.transform.position.y == coin.y && Math.Abs(s.transform.position.x - coin.x) <= 50);
        Run(62);
        Assert.Equal(2, Tagged("COIN").Length);

        Assert.Empty(Tagged("ENEMY"));
        // Takes held steps one at a time until the first enemy exists, at most 150. Five enemies
        // must appear together once the rocket is past 50, each 34 to 181 above it.
        for (int i = 0; i < 150 && Tagged("ENEMY").Length == 0; i++) Run(1, jump: true);
        Assert.True(rocket.transform.position.y > 50);
        Assert.Equal(5, Tagged("ENEMY").Length);
        Assert.All(Tagged("ENEMY"), e => Assert.InRange(e.transform.position.y - rocket.transform.position.y, 34, 181));
    }

    [Fact]
    public void EnemiesNearTheRocketBuildTheComboAndAwayItFalls()
    {
        RocketScript rocket = Calm();
        // A bare enemy: a tag and a 1-wide box with no script, so only the rocket's checkers react
        // to it.
        GameObject Enemy()
        {
            var o = new GameObject("Enemy") { tag = "ENEMY" };
            o.AddComponent<Collider>();
            return o;
        }
        GameObject enemy = Enemy(), other = Enemy();
        other.transform.position = new Vector3(100, 1.5f, 0);
        // Places the enemy, lets three steps settle the trigger entries, then returns the change
        // in the combo over one more step.
        float Gain(float x)
        {
            enemy.transform.position = new Vector3(x, 1.5f, 0);
            Run(3);
            float combo = Num(rocket.CloseToEnemyText);
            Run(1);
            return Num(rocket.CloseToEnemyText) - combo;
        }
        // At x 10 the enemy is inside CloseCheck (half sizes 15 + 0.5 = 15.5) but outside
        // VeryCloseCheck (5 + 0.5 = 5.5), giving 0.1 a step. At 3 it is inside both, giving 0.4.
        // At 100 it is inside neither, and the combo falls 0.05 a step.
        Assert.Equal(0.1f, Gain(10), 4);
        Assert.Equal(0.4f, Gain(3), 4);
        Assert.Equal(-0.05f, Gain(100), 4);
        Gain(3);
        // A second enemy at -3 is also inside VeryCloseCheck. After the first is destroyed, which
        // the engine sends no trigger exit for, the checker must still report a collision.
        other.transform.position = new Vector3(-3, 1.5f, 0);
        Run(2);
        Object.Destroy(enemy);
        Run(3);
        Assert.True(rocket.VeryCloseCheck.GetComponent<ColliderChecker>().CurrentlyColliding);
    }

    [Fact]
    public void CoinsCountOnlyAfterTheSpinPointAndTheirComboResets()
    {
        RocketScript rocket = Calm();
        // Set so that one coin makes the coin combo 1.
        rocket.CoinComboIncreaseAmount = 1;
        Run(1);
        // A coin at the rocket's starting height must be neither taken nor counted.
        GameObject early = Spawn(rocket.CoinPrefab, 0, 1.5f);
        Run(2);
        // != null uses the engine's equality, so this means the coin was not destroyed.
        Assert.True(early != null);
        Assert.Equal("0", rocket.CoinAmount.text);

        // With gravity off and the rocket lifted to 60, a coin at the rocket must be destroyed.
        // The coin count and coin combo become 1, and the enemy combo text reads 0.95.
        rocket.GetComponent<Rigidbody>().useGravity = false;
        rocket.transform.position = new Vector3(0, 60, 0);
        Run(1);
        GameObject coin = Spawn(rocket.CoinPrefab, 0, 60);
        Run(2);
        Assert.True(coin == null);
        Assert.Equal("1", rocket.CoinAmount.text);
        Assert.Equal("1", rocket.CoinComboAmountText.text);
        Assert.Equal(0.95f, Num(rocket.CloseToEnemyText), 4);
        // 25 steps, half a second, later the coin combo must be back to 0.
        Run(25);
        Assert.Equal("0", rocket.CoinComboAmountText.text);
    }

    [Fact]
    public void AtStartAnUnreadableStatsFileIsDeletedAndAMissingOneChangesNothing()
    {
        // The first step, which runs Start, must delete this unreadable stats file and leave the
        // coin count at 0.
        File.WriteAllText(file, "seven\n");
        RocketScript rocket = GameScene.Build();
        Run(1);
        Assert.False(File.Exists(file));
        Assert.Equal(0, rocket.coinCount);
        // With no file, the best height is the rocket's starting 1.5.
        Engine.Reset();
        rocket = GameScene.Build();
        Run(1);
        Assert.Equal(1.5f, rocket.MaxH);
    }

    [Fact]
    public void BalloonsPaintFromTheirOwnPoolsDriftAndBob()
    {
        // The prefab's parts stay unpainted because a prefab never runs. The ten clones are 30
        // apart, far more than their 4-wide boxes, so none touch.
        var prefab = GameScene.Build().EnemyPrefabs[0].GetComponent<BalloonScript>();
        var balloons = Enumerable.Range(0, 10).Select(i => Spawn(prefab.gameObject, i * 30, 100).GetComponent<BalloonScript>()).ToArray();
        BalloonScript right = balloons[0], left = balloons[9];
        left.OppositeDirection = true;
        Run(1);
        Material Paint(GameObject[] parts) => parts[0].GetComponent<MeshRenderer>().material;
        Assert.Null(Paint(prefab.Colour1Objects));
        Assert.All(balloons, b =>
        {
            Assert.Contains(Paint(b.Colour1Objects), prefab.materialsPool);
            Assert.All(b.Colour1Objects, o => Assert.Same(Paint(b.Colour1Objects), Paint(new[] { o })));
            Assert.Contains(Paint(b.Colour2Objects), prefab.materialsPool);
            // The two brown parts take both brown materials between them, so never the same one;
            // likewise the grey parts.
            Assert.Equal(prefab.BrownPool.ToHashSet(), new[] { Paint(b.BrownPartsA), Paint(b.BrownPartsB) }.ToHashSet());
            Assert.Equal(prefab.GreyPool.ToHashSet(), new[] { Paint(b.GreyPartsA), Paint(b.GreyPartsB) }.ToHashSet());
        });

        float x = right.transform.position.x, low = 100, high = 100;
        for (int i = 0; i < 250; i++, low = Math.Min(low, right.transform.position.y), high = Math.Max(high, right.transform.position.y)) Run(1);
        // Drift is 1 unit a second, 0.02 a step. The right balloon is measured over 250 steps from
        // after the first step, the left one over all 251 from its spawn at 270.
        Assert.Equal(x + 250 * 0.02f, right.transform.position.x, 3);
        Assert.Equal(270 - 251 * 0.02f, left.transform.position.x, 2);
        // The bob must stay within bobbingHeight of 100 and swing at least 0.1 each way.
        Assert.InRange(low, 100 - right.bobbingHeight - 0.01f, 99.9f);
        Assert.InRange(high, 100.1f, 100 + right.bobbingHeight + 0.01f);
    }

    [Fact]
    public void MinesHomeInArmExplodeCloseByAndWithoutAPlayer()
    {
        RocketScript rocket = GameScene.Build();
        // Three mines: one 20 away, one at -4.5 held still with speed 0, and one at 1.8 that must
        // be gone after the first step with its beep in the log.
        GameObject far = Spawn(rocket.EnemyPrefabs[1], 20, 1.5f), armed = Spawn(rocket.EnemyPrefabs[1], -4.5f, 1.5f);
        armed.GetComponent<MineScript>().speed = 0;
        GameObject close = Spawn(rocket.EnemyPrefabs[1], 1.8f, 1.5f);
        Run(1);
        Assert.True(close == null);
        Assert.Contains("AudioSource plays MineBeep", log.ToString());
        Run(199);
        // The far mine closes at 2 a second, 0.04 a step: 20 - 8 = 12 after 200 steps.
        Assert.Equal(20 - 200 * 0.04f, far.transform.position.x, 2);
        // The still mine lasts 200 steps, 4 seconds, and is gone within two more.
        Assert.True(armed != null);
        Run(2);
        Assert.True(armed == null);
        // With the rocket's object destroyed, the far mine must also be gone within two steps and
        // leave an explosion clone.
        Object.Destroy(rocket.gameObject);
        Run(2);
        Assert.True(far == null);
        Assert.Contains(Engine.scene, o => o.name == "Explosion(Clone)");
    }

    [Fact]
    public void KillAfterTimeAndBulletsRemoveTheirObjectsInTime()
    {
        var boom = new GameObject("Boom").AddComponent<KillAfterTime>();
        // One second is 50 steps, so the object is alive at 48 and gone by 52. The bullet, with no
        // time set, must be alive at 498 and gone by 502, about 10 seconds.
        boom.timeToLive = 1;
        var bullet = new GameObject("Bullet").AddComponent<BulletScript>();
        Run(48);
        Assert.True(boom != null);
        Run(4);
        Assert.True(boom == null);
        Run(446);
        Assert.True(bullet != null);
        Run(4);
        Assert.True(bullet == null);
    }

    [Fact]
    public void LookAtTargetFacesItsTargetOrTurnsOnlyAboutTheVertical()
    {
        var full = new GameObject("Full").AddComponent<LookAtTarget>();
        var yaw = new GameObject("Yaw").AddComponent<LookAtTarget>();
        full.target = yaw.target = new GameObject("Target").transform;
        // Seen from the origin, the target lies 45 degrees up along x. Full turning must face
        // (0.707, 0.707); yaw only must face (1, 0).
        full.target.position = new Vector3(10, 10, 0);
        yaw.lookAtOnlyYaw = true;
        Run(1);
        Vector3 f = full.transform.rotation * Vector3.forward, g = yaw.transform.rotation * Vector3.forward;
        Assert.Equal(new[] { 0.707f, 0.707f, 1, 0 }, new[] { f.x, f.y, g.x, g.y }.Select(n => MathF.Round(n, 3)));
    }
}
