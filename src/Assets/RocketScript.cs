/*
 * The player rocket thrusts while Jump is held or the screen is touched. As it climbs it spawns
 * enemies and coins, scores a near-miss combo from two proximity triggers, and updates the HUD.
 * Everything runs from FixedUpdate, so spawn counters and combo rates count per fixed step.
 * Passing height 50 sets ReachedSpinPoint, which shows the sparks, starts rotation and enables
 * collision handling. After that, any non-coin hit saves stats through the GameController and
 * destroys the rocket.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class RocketScript : MonoBehaviour
{
    public float speed = 5f;
    public float rotationSpeed = 50f;
    public float BoostRotationSpeed = 50f;
    public int SpinPoint = 25;
    public float maxSpeed = 25f;
    public float momentum;
    public float emissionRate = 100f;
    Rigidbody rb;
    public bool ReachedSpinPoint;
    public float EnemyHeightVariance = 50f;
    public float EnemyHorizontalVariance = 150f;
    public float CoinComboIncreaseAmount = 20f;
    public GameObject explosion;
    public GameObject SparkEffect, ThrustEffect, EmmiterObject, DeadText, Floor, CoinPrefab ;
    public GameObject[] Spawners, EnemyPrefabs;
    public GameObject CloseCheck,VeryCloseCheck;
    public int EnemySpawnCount, EnemySpawnCountCheck, CoinSpawnCount, CoinSpawnCountCheck;
    public int coinCount;
    public float MaxH;
    public Text Height, MaxHeight, xVal, yVal, CoinAmount, CloseToEnemyText, CoinComboAmountText;
    private float ComboAmount, CoinComboAmount;

    

    // Start is called before the first frame update
    void Start()
    {
        EnemySpawnCount = 0;
        // The first enemy wave waits until the rocket is above height 50.
        EnemySpawnCountCheck = 50;

        CoinSpawnCount = 0;
        CoinSpawnCountCheck = 60;

        // rb must be cached before the first FixedUpdate, because moveFoward uses it.
        rb = gameObject.GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        CloseToEnemyCheck();
        SpawnEnemyCheck();
        SpawnCoinCheck();
        changeBackground();
        CloseToEnemyText.text = ComboAmount.ToString();
        Height.text = gameObject.transform.position.y.ToString();
        MaxHeight.text = MaxH.ToString();
        xVal.text = gameObject.GetComponent<Rigidbody>().velocity.x.ToString();
        yVal.text = gameObject.GetComponent<Rigidbody>().velocity.y.ToString();
        CoinAmount.text = coinCount.ToString();
        CoinComboAmountText.text = CoinComboAmount.ToString();

        // MaxH may already hold the saved best from GameControllerScript, so it rises only when
        // this run beats it.
        if (gameObject.transform.position.y > MaxH)
        {
            MaxH = gameObject.transform.position.y;
            MaxHeight.text = MaxH.ToString();
        }

        if (Input.GetButton("Jump") || Input.touchCount > 0)
        {
            Debug.Log("INPUT RECIEVED!");
            moveFoward();
            ThrustEffect.SetActive(true);
            EmmiterObject.GetComponent<ParticleSystem>().emissionRate = emissionRate;
            // The spin point is checked in both branches, so it triggers whether or not the player
            // is thrusting when the rocket passes 50.
            if (gameObject.transform.position.y > 50 && !ReachedSpinPoint)
            {
                ReachedSpinPoint = true;
                SpawnExplosionEffect();
            }
        }
        else
        {
            Debug.Log("INPUT ABSENT!");
            ThrustEffect.SetActive(false);
            EmmiterObject.GetComponent<ParticleSystem>().emissionRate = 0;

            if (gameObject.transform.position.y > 50 && !ReachedSpinPoint)
            {
                ReachedSpinPoint = true;
                SpawnExplosionEffect();
            }
            if (ReachedSpinPoint)
            {
                // Rotate the rocket to a stationary position
                SpinRocket();
            }


        }
    }
    private void CloseToEnemyCheck()
    {
        // Only the strongest band counts each step: very close adds 0.4, close adds 0.1, and with
        // neither the combo drains by 0.05. The coin combo resets only after the main combo has
        // run out.
        if (VeryCloseCheck.GetComponent<ColliderChecker>().CurrentlyColliding)
        {
            ComboAmount += 0.4f;
        }
        else
        if (CloseCheck.GetComponent<ColliderChecker>().CurrentlyColliding)
        {
            ComboAmount += 0.1f;
        }
        else
        {
            if (ComboAmount > 0)
                ComboAmount -= 0.05f;
            else
                CoinComboAmount = 0;
        }
    }
    void SpawnExplosionEffect()
    {
        SparkEffect.SetActive(true);
    }

    void SpawnEnemyCheck()
    {
        EnemySpawnCount = (int)gameObject.transform.position.y;
        if (EnemySpawnCount > EnemySpawnCountCheck)
        {
            SpawnEnemy(5);
            // The next threshold is 25 above the current height, minus 100 divided by the height.
            // At 51 this gives 51 + 25 - 1 = 75, and above 100 the subtraction is 0.
            // EnemySpawnCount is always above 50 in this branch, so the division is never by zero.
            EnemySpawnCountCheck = EnemySpawnCount + 25 - (100 / EnemySpawnCount);
            Debug.Log("Spawned Enemy! Current = " + EnemySpawnCount + "  Next = " + EnemySpawnCountCheck);
        }
        else EnemySpawnCount++;
    }

    void SpawnEnemy(int times=1)
    {
        for (int i = 0; i < times; i++)
        {
    
            int spawnerIndex = Random.RandomRange(0, Spawners.Length);
            int prefabIndex = Random.RandomRange(0, EnemyPrefabs.Length);
            Vector3 spawnPosition = Spawners[spawnerIndex].transform.position;
            spawnPosition.x += Random.RandomRange(-EnemyHorizontalVariance, EnemyHorizontalVariance);
            // Enemies land from half the variance below the spawner to twice it above, so with 50
            // the offset runs from -25 to +100.
            spawnPosition.y += Random.RandomRange(-EnemyHeightVariance / 2, EnemyHeightVariance * 2);
            Instantiate(EnemyPrefabs[prefabIndex], spawnPosition, Floor.transform.rotation);
        }
    }

    void changeBackground()
    {
        float scaledHeight = gameObject.transform.position.y / 100;
        // The background darkens as the rocket climbs. At height 0 the channels are 0.4, 0.3 and
        // 1.5; at 1000 they fall to 0.2, 0.1 and 1.3.
        Camera.main.backgroundColor = new Color((20 - scaledHeight) / 50, (15 - scaledHeight) / 50, (75 - scaledHeight) / 50, 20);
    }

    void SpawnCoinCheck()
    {
        // The counter must exceed the threshold, so with the starting 60 a coin appears every 62
        // fixed steps. Every 400 units of height takes one step off the threshold.
        if (CoinSpawnCount > CoinSpawnCountCheck)
        {
            SpawnCoin();
            CoinSpawnCount= 0;
            CoinSpawnCountCheck = 60  - (int)(gameObject.transform.position.y / 400);
        }
        else CoinSpawnCount++;
    }

    void SpawnCoin()
    {
        int spawnerIndex = Random.RandomRange(0, Spawners.Length);
        Vector3 spawnPosition = Spawners[spawnerIndex].transform.position;
        spawnPosition.x += Random.RandomRange(-50, 50);
        GameObject Coin = Instantiate(CoinPrefab, spawnPosition, Floor.transform.rotation);
        Coin.GetComponent<Rigidbody>().AddTorque(Vector3.up * 0.001f);
    }
    


    public void moveFoward()
    {

        // Calculate the force vector based on the facing direction and speed
        Vector3 force = transform.up * speed;

        // Apply the force to the rocket's Rigidbody
        rb.AddForce(force, ForceMode.Impulse);


        // An impulse is added on every held step, so this clamp is what keeps the speed at or
        // below maxSpeed.
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxSpeed);

        if (ReachedSpinPoint)
        {
            transform.Rotate(Vector3.forward, -BoostRotationSpeed * Time.deltaTime);
        }
    }

    public void SpinRocket()
    {
        // Slowly rotate the rocket around its Z-axis
        transform.Rotate(Vector3.forward, -rotationSpeed * Time.deltaTime);
    }


    void OnCollisionEnter(Collision collision)
    {
        // Check if the collision is with an obstacle
        if (ReachedSpinPoint)
        {
            HandleCollisionWithObstacle(collision.gameObject);
        }
    }

    void HandleCollisionWithObstacle(GameObject obstacle)
    {
        // Handle the collision with the obstacle (e.g., damage, bounce back, etc.)
        if (obstacle.tag == "COIN")
        {
            Debug.Log("Rocket hit COIN!");
            Destroy(obstacle);
            addCoin();
        }
        else
        {
            // Stats must be copied from the rocket into the controller before writing; otherwise
            // the file would get the values loaded at start.
            GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
            gameController.GetComponent<GameControllerScript>().ReadDataFromPlayer();
            gameController.GetComponent<GameControllerScript>().WritetoFile();
            Instantiate(explosion, transform.position, Quaternion.identity);

            Debug.Log("Rocket hit obstacle!");
            DeadText.SetActive(true);
            Destroy(gameObject);
        }
    }

    void addCoin()
    {
        coinCount += 1;
        CoinComboAmount += 1;
        ComboAmount += CoinComboIncreaseAmount;
    }
}
