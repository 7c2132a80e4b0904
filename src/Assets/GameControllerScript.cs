/*
 * Keeps the player's coin total and best height in a two-line text file under
 * Application.persistentDataPath, and moves those values between the file and the Player's
 * RocketScript. On Start it finds the Player by tag, reads the file and pushes the values onto the
 * rocket. When the rocket dies, ReadDataFromPlayer must run before WritetoFile so the latest
 * values are saved.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GameControllerScript : MonoBehaviour
{
    private string filePath;
    public Text Debug1, Debug2;
    public int TotalCoinCount;
    public float HighestPoint;
    public GameObject Player;


    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        // Initialize the file path
        filePath = Path.Combine(Application.persistentDataPath, "PlayerStats.dat");

        // Player and filePath must already be set here, because reading ends by applying the data
        // to the Player.
        ReadPlayerStats();
    }
    public void WritetoFile()
    {
        WritePlayerStats(TotalCoinCount, HighestPoint);
    }
    // Method to write player stats to a file
    private void WritePlayerStats(int CoinAmount, float HighestPoint)
    {
        try
        {
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                writer.WriteLine(CoinAmount);
                writer.WriteLine(HighestPoint);
            }

            Debug1.text = "Player stats written to file successfully.";
            Debug2.text = "Location:  " + filePath;
        }
        catch (Exception e)
        {
            Debug1.text = "Error writing player stats to file: " + e.Message;
        }
    }

    // Method to read player stats from a file
    private void ReadPlayerStats()
    {
        try
        {
            if (File.Exists(filePath))
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    int lineNumber = 0;
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Every line read is appended to Debug2, including lines past the first
                        // two.
                        Debug2.text = Debug2.text + line;

                        // Parse the data as needed, here I'm just assigning to variables
                        switch (lineNumber)
                        {
                            case 2:
                                break;
                            case 3:
                                break;
                            case 4:
                                break;
                            case 5:
                                break;
                            case 6:
                                break;
                            case 7:
                                break;
                            case 8:
                                break;

                            case 0:
                                TotalCoinCount = int.Parse(line);
                                break;

                            case 1:
                                HighestPoint = float.Parse(line);
                                break;

                            default:
                                break;
                        }
                        // Increment line number for the next line
                        lineNumber++;
                    }
                    // Runs only when the file existed, after the loop. A null Player also throws
                    // here and is handled by the same catch, deleting the file.
                    ApplyDataToPlayer();
                }
                Debug.Log("Player stats read from file successfully.");
            }
            else
            {
                Debug.LogWarning("Player stats file does not exist.");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error reading player stats from file: " + e.Message);

            // Delete the file if reading fails
            try
            {
                File.Delete(filePath);
                Debug.Log("File deleted successfully.");
            }
            catch (Exception deleteException)
            {
                Debug.LogError("Error deleting the file: " + deleteException.Message);
            }
        }

    }
    public void ApplyDataToPlayer()
    {
        RocketScript rocketReference = Player.GetComponent<RocketScript>();
        rocketReference.coinCount = TotalCoinCount;
        rocketReference.MaxH = HighestPoint;
    }
    public void ReadDataFromPlayer()
    {
        RocketScript rocketReference = Player.GetComponent<RocketScript>();
        TotalCoinCount = rocketReference.coinCount;
        HighestPoint = rocketReference.MaxH;

    }


}
