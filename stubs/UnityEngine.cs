// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the members that src/ calls,
// and Engine, the engine's own part that the start drives (the scene, the frame loop, Destroy timers and scene loads).
// There is no renderer: nothing is drawn, and the only collider that Physics.Raycast can hit is the scenes' floor, the plane y = 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// Only this conversion treats a destroyed object as absent. == is not overloaded, so a
        /// destroyed object still compares unequal to null here, unlike Unity, where it equals
        /// null.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public override string ToString()
        {
            return name;
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        // Copies the GameObject with its children and components; the copy's references to the original's own objects are
        // pointed at the copy's.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = source.Copy(copies);
            // Only fields of Behaviour subclasses are remapped, and MemberwiseClone copies them
            // shallowly, so an array or list field is shared by original and copy. Unity remaps
            // references in every component and copies serialized arrays and lists.
            foreach (Behaviour behaviour in copies.Values.OfType<Behaviour>())
            {
                for (Type type = behaviour.GetType(); type != typeof(Behaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(behaviour) is Object value && copies.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(behaviour, mapped);
                        }
                    }
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.parent = parent;
            return (T)copies[original];
        }

        public static void Destroy(Object obj, float t = 0)
        {
            // The delay is rounded to whole 0.02 s frames: 1 s removes the object 50 frames later,
            // and no delay removes it at the end of the current frame.
            Engine.destroys.Add((obj, Engine.frame + (int)Math.Round(t / Time.deltaTime)));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject).kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public readonly Transform transform;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in its
        /// tag list is set or searched for.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.roots.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            return transform.children.Where(c => c.gameObject.activeSelf).Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, while Unity's Find also takes a path such as
            // Parent/Child.
            return Engine.Objects(true).FirstOrDefault(o => o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects(true).FirstOrDefault(o => o.tag == tag);
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components)
            {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies).transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    // Scale is left out of a child's position.
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                    Engine.roots.Remove(gameObject);
                }
            }
        }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Quaternion look = Quaternion.LookRotation(worldPosition - position);
            localRotation = parent == null ? look : Quaternion.Inverse(parent.rotation) * look;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            float half = angle * Mathf.Deg2Rad / 2;
            return new Quaternion(n.x * MathF.Sin(half), n.y * MathF.Sin(half), n.z * MathF.Sin(half), MathF.Cos(half));
        }

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(-MathF.Asin(f.y) * Mathf.Rad2Deg, MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public const float Rad2Deg = 180 / MathF.PI;

        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws when min exceeds max, where Unity's Mathf.Clamp does not.
            return Math.Clamp(value, min, max);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    // One frame is 0.02 s, and one FixedUpdate runs in each.
    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode
    {
        None, Return, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A, B, D, E, F, Q, S, W, X, Mouse0
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
        static float mouseX, mouseY;
        public static Vector3 mousePosition;

        // The start feeds what is held in each frame.
        public static void Feed(IEnumerable<KeyCode> keys, float mouseXMove, float mouseYMove)
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(keys);
            mouseX = mouseXMove;
            mouseY = mouseYMove;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        /// <summary>
        /// The button is read from the fed keys: button 0 is KeyCode.Mouse0.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        /// <summary>
        /// Every axis other than Mouse X and Mouse Y reads 0 here, where Unity reads its configured
        /// input and throws for an undefined name.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0;
    }

    public enum CursorLockMode
    {
        None, Locked, Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The position is ignored: every screen point gives the camera's forward ray, not the ray
        /// through that pixel as in Unity.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray { origin = transform.position, direction = transform.rotation * Vector3.forward };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // A ray that points down meets the floor; one that does not points at empty sky and misses.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (ray.direction.y >= 0)
            {
                return false;
            }
            // The ray is followed until y reaches 0. From (0, 1.6, 0) along (0, -0.6, 0.8), it
            // travels 1.6 / 0.6 ≈ 2.67 and hits (0, 0, 2.13).
            hitInfo.point = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
            return true;
        }
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    // The engine's own part: the scene's root objects, the frame loop, Destroy timers and scene loads. The start builds
    // each named scene through buildScene.
    public static class Engine
    {
        public static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(Object target, int frame)> destroys = new List<(Object, int)>();
        internal static int frame;
        internal static string sceneToLoad;
        public static Action<string> buildScene;

        public static void Reset()
        {
            roots.Clear();
            destroys.Clear();
            sceneToLoad = null;
            Input.Feed(new KeyCode[0], 0, 0);
            Cursor.lockState = CursorLockMode.None;
        }

        public static IEnumerable<GameObject> Objects(bool activeOnly)
        {
            return roots.ToList().SelectMany(root => Walk(root, activeOnly));
        }

        static IEnumerable<GameObject> Walk(GameObject obj, bool activeOnly)
        {
            if (activeOnly && !obj.activeSelf)
            {
                return Enumerable.Empty<GameObject>();
            }
            return obj.transform.children.ToList().SelectMany(child => Walk(child.gameObject, activeOnly)).Prepend(obj);
        }

        // Every object not kept by DontDestroyOnLoad goes, then the named scene is built.
        public static void Load(string scene)
        {
            foreach (GameObject root in roots.Where(root => !root.kept).ToList())
            {
                Remove(root);
            }
            buildScene(scene);
        }

        public static void Frame()
        {
            // Only Start, FixedUpdate and Update are called, and only on behaviours present when
            // the frame began; Unity's Awake, OnEnable, LateUpdate and OnDestroy never run here.
            List<MonoBehaviour> behaviours = Objects(true).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && Runs(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (string method in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started && Runs(b)))
                {
                    Call(behaviour, method);
                }
            }
            foreach (var due in destroys.Where(d => d.frame <= frame).ToList())
            {
                destroys.Remove(due);
                Remove(due.target);
            }
            frame++;
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                Load(scene);
            }
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        // Calls a method by name, private ones too, as Unity does; an exception is printed and the frame goes on.
        public static bool Call(object target, string method)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                info?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
            return info != null;
        }

        static void Remove(Object target)
        {
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            var obj = (GameObject)target;
            roots.Remove(obj);
            obj.transform.parent?.children.Remove(obj.transform);
            foreach (GameObject gone in Walk(obj, false))
            {
                gone.destroyed = true;
                gone.components.ForEach(c => c.destroyed = true);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}
