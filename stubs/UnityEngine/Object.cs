// Unity engine stand-in: objects, game objects, components and transforms, with Unity's
// lifecycle (Awake, OnEnable, OnDisable, OnDestroy) run by Runtime.cs. No renderer is rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Objects, game objects and components compare equal to null once destroyed, as in Unity. Game
    /// objects register with Runtime, and activation, adding a component, destruction and
    /// Instantiate hand the lifecycle calls to it. Cloner copies a whole tree and points references
    /// inside the copy at the copied objects.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject can be copied in this stub: any other original reaches Cloner as
            // null. Unity also accepts a component, clones its game object and returns the
            // matching component.
            return (T)(Object)Cloner.Clone(original as GameObject, parent);
        }

        // Carried out at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Other objects, such as a ScriptableObject, are left alone in this stub, unlike
            // Unity, which destroys any Object.
            if (obj is GameObject || obj is Component) Runtime.QueueDestroy(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform;
        bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = new Transform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
            Runtime.Register(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            List<GameObject> subtree = ownTransform.Subtree().Select(t => t.gameObject).ToList();
            List<bool> before = subtree.Select(g => g.activeInHierarchy).ToList();
            active = value;
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now && !before[i]) Runtime.Activated(subtree[i]);
                else if (!now && before[i]) Runtime.Deactivated(subtree[i]);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            foreach (Transform t in ownTransform.Subtree())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (Transform t in ownTransform.Subtree())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                found.AddRange(t.gameObject.components.OfType<T>());
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!components.Any(c => req.type.IsInstanceOfType(c))) AddComponent(req.type);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Runtime.Added(c);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that matches nothing gives null here, while Unity throws for a tag that is not
            // defined.
            return Runtime.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                Runtime.Call(mb, methodName, value == null ? null : new object[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /// <summary>
        /// Setting a component's name reaches Object's setter and changes nothing this getter
        /// reads, unlike Unity, where it renames the game object.
        /// </summary>
        public override string name
        {
            get { return gameObject.name; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (value == enabledFlag) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                {
                    Runtime.Call(mb, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Num.Quaternion rotationValue = Num.Quaternion.Identity;
        // The euler angles last given, kept as read back until a turn composes a new rotation.
        Vector3? eulerGiven;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            // Only the world position is kept here, while Unity also keeps the world rotation and
            // scale.
            if (worldPositionStays) position = world;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Iterates a copy, so children may be destroyed or added while looping.
        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (Transform child in children.ToList())
            {
                foreach (Transform t in child.Subtree()) yield return t;
            }
        }

        // The parent's rotation turns the local offset (parents' scale is left out).
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.From(Num.Vector3.Transform(localPosition.ToNum(), parentTransform.rotation)); }
            set { localPosition = parentTransform == null ? value : Vector3.From(Num.Vector3.Transform((value - parentTransform.position).ToNum(), Num.Quaternion.Inverse(parentTransform.rotation))); }
        }

        internal Num.Quaternion localRotation
        {
            get { return rotationValue; }
            set
            {
                rotationValue = Num.Quaternion.Normalize(value);
                eulerGiven = null;
            }
        }

        internal Num.Quaternion rotation
        {
            get { return parentTransform == null ? rotationValue : parentTransform.rotation * rotationValue; }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 localEulerAngles
        {
            get { return eulerGiven ?? ToEuler(rotationValue); }
            set
            {
                localRotation = FromEuler(value);
                eulerGiven = new Vector3(Normalize(value.x), Normalize(value.y), Normalize(value.z));
            }
        }

        public Vector3 eulerAngles
        {
            get { return parentTransform == null ? localEulerAngles : ToEuler(rotation); }
            set
            {
                Num.Quaternion world = FromEuler(value);
                localRotation = parentTransform == null ? world : Num.Quaternion.Inverse(parentTransform.rotation) * world;
            }
        }

        public Vector3 up
        {
            get { return Vector3.From(Num.Vector3.Transform(Num.Vector3.UnitY, rotation)); }
        }

        // Turns about the object's own axes by the given euler angles, as Unity's Rotate does.
        public void Rotate(Vector3 eulers)
        {
            localRotation = rotationValue * FromEuler(eulers);
        }

        internal void RotateWorld(Vector3 axisAngleRadians)
        {
            float angle = axisAngleRadians.magnitude;
            if (angle <= 0) return;
            Num.Quaternion turn = Num.Quaternion.CreateFromAxisAngle(Num.Vector3.Normalize(axisAngleRadians.ToNum()), angle);
            Num.Quaternion world = turn * rotation;
            localRotation = parentTransform == null ? world : Num.Quaternion.Inverse(parentTransform.rotation) * world;
        }

        // Unity's euler order: z, then x, then y.
        static Num.Quaternion FromEuler(Vector3 e)
        {
            const float rad = (float)(Math.PI / 180);
            return Num.Quaternion.CreateFromYawPitchRoll(e.y * rad, e.x * rad, e.z * rad);
        }

        static Vector3 ToEuler(Num.Quaternion q)
        {
            const float deg = (float)(180 / Math.PI);
            float sinX = Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1f, 1f);
            float x = (float)Math.Asin(sinX);
            float y = (float)Math.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y));
            float z = (float)Math.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z));
            return new Vector3(Normalize(x * deg), Normalize(y * deg), Normalize(z * deg));
        }

        static float Normalize(float angle)
        {
            // Angles read back are rounded to three decimals in this stub, while Unity returns
            // them unrounded.
            angle = (float)Math.Round(angle, 3) % 360;
            return angle < 0 ? angle + 360 : angle;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal int order;
        internal int id;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            IEnumerator routine = (IEnumerator)Runtime.Call(this, methodName, value == null ? null : new object[] { value });
            return Runtime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }

        public void StopCoroutine(string methodName)
        {
            Runtime.StopCoroutines(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.AddInvoke(this, methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.AddInvoke(this, methodName, time, repeatRate);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className))
                .FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t));
            return type == null ? null : CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable runs on the new instance in this stub, unlike Unity, which
            // calls both.
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public class Coroutine
    {
        internal bool stopped;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is discarded, while Unity keeps it in a header field for the Inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public readonly int order;

        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }
    }

    // Copies a game object with its children and components for Instantiate; references inside
    // the copy point at the copy.
    static class Cloner
    {
        public static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, parent, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            if (copy.activeInHierarchy)
            {
                foreach (Transform t in copy.transform.Subtree())
                {
                    if (t.gameObject.activeInHierarchy) Runtime.Activated(t.gameObject);
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            Runtime.loading++;
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            if (original.transform.localEulerAngles != Vector3.zero) copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Where(k => !(k is Transform) && !k.destroyed))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                copy.components.Add(cc);
                Runtime.Added(cc);
                map[c] = cc;
            }
            Runtime.loading--;
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // The engine's own components copy every field; the game's copy the fields Unity
        // serializes (public or [SerializeField]).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
        }
    }
}
