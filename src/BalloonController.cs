/*
 * Keeps a fixed pool of ten sphere balloons that drift with BartController's wind and lift. Start
 * creates them hidden. Each fixed step while the aircraft is unpaused, active balloons move by
 * wind plus lift plus a constant upward 0.5, and any above MaxElevation are hidden again. Every
 * interval seconds, the first hidden balloon is relaunched at a random spot, so the pool is reused
 * rather than grown.
 */
using UnityEngine;

public class BalloonController : MonoBehaviour
{
    public BartController BartController;
    public AircraftController AircraftController;

    const int NUM_BALLOONS = 10; // total number of balloons simultaniosly
    GameObject[] balloons = new GameObject[NUM_BALLOONS]; // object reference
    public Material balloonMaterial; // rendering material
    float Diameter=3f;
    float HeightRatio = 1.3f;
    float nextTime; // next point in and seconds
    float MaxElevation = 150f; // balloon will unactivated beyond MaxElevation
	float interval = 60f; // start a new balloon every interval
    public float deltaTime;
    Color[] balloonColorPalette = { Color.red, Color.green, Color.blue, Color.magenta, Color.yellow };

    /// <summary>
    /// Summed even while paused, so a launch that came due during a pause happens on the first
    /// unpaused step.
    /// </summary>
    float myTime = 0;
    // Start is called before the first frame update
    void Start()
    {
        for (int i=0;i< NUM_BALLOONS;i++)
		{
            balloons[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // Each balloon is 3 wide and 3.9 tall.
            balloons[i].transform.localScale = new Vector3(Diameter, Diameter* HeightRatio, Diameter);
            balloonMaterial.color = Color.red;
            balloons[i].transform.position = new Vector3(40f, 20f, 0f);
            balloons[i].GetComponent<MeshRenderer>().material = balloonMaterial;
            balloons[i].SetActive(false);
            // The first launch comes after 60 seconds.
            nextTime = interval;
        }
    }

    void FixedUpdate()
    {
        myTime += Time.deltaTime;
        deltaTime = Time.deltaTime;
		if (AircraftController.GameIsPaused == false)
		{
            // Proceed all active Balloons
            for (int i = 0; i < NUM_BALLOONS; i++)
            {
                if (balloons[i].activeInHierarchy)
                {
                    Vector3 Speed3;
                    Vector3 Speed3Up;
                    Vector3 Speed3Total;
                    float Lift;
                    Speed3 = BartController.getWind(balloons[i].transform.position, true);
                    Lift = BartController.getLift(balloons[i].transform.position) + 0.5f;
                    Speed3Up = new Vector3(0, Lift, 0);
                    Speed3Total = Speed3 + Speed3Up;
                    // Velocity is scaled by the step time. With no lift or wind a balloon climbs
                    // 0.5 per second, taking 280 seconds to rise from 10 to 150.
                    balloons[i].transform.position += Speed3Total * Time.deltaTime;
                    if (balloons[i].transform.position.y > MaxElevation)
                    {
						balloons[i].SetActive(false);
                        Debug.Log(myTime + "Balloon nr " + i + " has reched an elevation of " + balloons[i].transform.position.y);
                    }
                }
            }

            // start new Balloon
            if (myTime > nextTime)
            {
                // The next launch is scheduled even when no balloon is free, so a full pool waits
                // a whole interval.
                nextTime = myTime + interval;
                Color myBalloonColor;
                bool NewBallonCanBeStarted = false;
                for (int i = 0; i < NUM_BALLOONS; i++)
                {
                    // The flag ends the search at the first hidden balloon, so each launch starts
                    // at most one balloon.
                    if (NewBallonCanBeStarted == false)
                    {
                        NewBallonCanBeStarted = (balloons[i].activeInHierarchy == false);
                        if (NewBallonCanBeStarted == true)
                        {
                            balloons[i].SetActive(true);
                            balloons[i].transform.position = new Vector3(Random.Range(-500f, 500f), 10f, Random.Range(-500f, 500f));
                            int colIndex = i % balloonColorPalette.Length;
                            myBalloonColor = balloonColorPalette[colIndex];
                            Debug.Log("At" + myTime + " Balloon nr " + i + "launched. Color = " + myBalloonColor);
                        }
                    }
                }
            }
        }
    }
}
