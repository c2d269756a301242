using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject objectToFollow;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // Only aims at the target; the camera position never changes here.
        transform.LookAt(objectToFollow.transform.position);
    }
}
