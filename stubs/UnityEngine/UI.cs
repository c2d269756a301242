// Stands in for the Unity engine's UI: the values that the scripts read and set, nothing drawn.
namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Dropdown : MonoBehaviour
    {
        public int value;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}
