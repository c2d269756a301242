// Stands in for the Unity engine: scene objects, their components and the physics step. Nothing is
// drawn, no sound plays and nothing collides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static GameObject Instantiate(GameObject original)
        {
            return original.Clone();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        // Every behaviour made since the host last cleared it, clones included, for the host's loop.
        public static readonly List<MonoBehaviour> All = new List<MonoBehaviour>();
        public bool enabled = true;
    }

    public enum PrimitiveType
    {
        Sphere
    }

    public class GameObject : Object
    {
        List<Component> components = new List<Component>();
        bool active = true;

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }
        public Transform transform { get; private set; }
        // Objects have no parents here, so the hierarchy is the object alone.
        public bool activeInHierarchy => active;
        public void SetActive(bool value)
        {
            active = value;
        }
        public Component AddComponent(Type componentType)
        {
            return Attach((Component)Activator.CreateInstance(componentType));
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject();
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }
        // A copy with the same state, its components copied field by field.
        internal GameObject Clone()
        {
            GameObject copy = new GameObject { active = active, components = new List<Component>() };
            foreach (Component component in components)
            {
                copy.Attach(component.Copy());
            }
            copy.transform = copy.GetComponent<Transform>();
            return copy;
        }
        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                MonoBehaviour.All.Add(behaviour);
            }
            if (component is Rigidbody body)
            {
                Physics.Bodies.Add(body);
            }
            return component;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        // The angles that Quaternion.Euler turns back into this rotation, each from 0 to 360.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 ahead = forward;
                Vector3 side = right;
                Vector3 up = rotation * new Vector3(0, 1, 0);
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(-ahead.y, -1, 1))), Degrees(MathF.Atan2(ahead.x, ahead.z)), Degrees(MathF.Atan2(side.y, up.y)));
            }
        }
        static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;
        // Turns forward toward the target, keeping the wings level.
        public void LookAt(Vector3 target)
        {
            Vector3 way = target - position;
            float level = Mathf.Sqrt(way.x * way.x + way.z * way.z);
            rotation = Quaternion.Euler(-MathF.Atan2(way.y, level) * Mathf.Rad2Deg, MathF.Atan2(way.x, way.z) * Mathf.Rad2Deg, 0);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public static class Physics
    {
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();

        // The engine's step, called by the host after each round of FixedUpdate. There is no gravity:
        // the scripts set the velocity themselves.
        public static void Step(float step)
        {
            foreach (Rigidbody body in Bodies)
            {
                if (body.gameObject.activeInHierarchy)
                {
                    body.transform.position += body.velocity * step;
                }
            }
        }
    }

    public class Material
    {
        public Color color;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class TrailRenderer : Component
    {
        public bool emitting = true;

        // Nothing is drawn here, so there are no trail points to remove.
        public void Clear()
        {
        }
    }

    public class Canvas : Component
    {
    }

    // The sound device: a pitch and a mute switch, no sound.
    public class AudioSource : Component
    {
        public float pitch = 1;
        public bool mute;
    }
}
