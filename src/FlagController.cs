using UnityEngine;

public class FlagController : MonoBehaviour
{
    public BartController BartController;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Turns the flag each frame to the wind direction plus 180 degrees.
        this.gameObject.transform.rotation = Quaternion.Euler(0, BartController.WindDirection + 180, 0);
        
    }
}
