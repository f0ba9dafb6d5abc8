// Unity engine stand-in: orthographic camera, screen, box colliders, raycasts, layers, a
// rigidbody that spins, and the input the host feeds in for each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Num = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Raycasts test a ray against the axis-aligned bounds of each box collider on active objects
    /// whose layer the mask allows, and report the nearest one. The camera maps screen pixels to
    /// world rays using its orthographic size. Input reports only the touch and keys the host has
    /// set until Clear empties them.
    /// </summary>
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min { get { return center - size / 2; } }
        public Vector3 max { get { return center + size / 2; } }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    // Bounds are the axis-aligned box around the turned, scaled box, as in Unity.
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Num.Quaternion r = transform.rotation;
                Num.Vector3 extent = Num.Vector3.Abs(Num.Vector3.Transform(Num.Vector3.UnitX * size.x * s.x, r))
                    + Num.Vector3.Abs(Num.Vector3.Transform(Num.Vector3.UnitY * size.y * s.y, r))
                    + Num.Vector3.Abs(Num.Vector3.Transform(Num.Vector3.UnitZ * size.z * s.z, r));
                return new Bounds(transform.position, Vector3.From(extent));
            }
        }
    }

    public static class Physics
    {
        const int defaultMask = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, defaultMask);
        }

        // The nearest active box collider the ray crosses.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (GameObject g in Runtime.Objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0))
            {
                foreach (BoxCollider box in g.components.OfType<BoxCollider>())
                {
                    float distance;
                    // Hits are tested against the axis-aligned bounds, so a turned box is hit in
                    // corners of its bounds that Unity, which tests the box itself, would miss.
                    if (Cross(ray, box.bounds, out distance) && distance <= maxDistance && distance < best)
                    {
                        best = distance;
                        hitInfo = new RaycastHit { collider = box, distance = distance, point = ray.GetPoint(distance) };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        static bool Cross(Ray ray, Bounds b, out float distance)
        {
            float near = 0, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                // Distances are counted in multiples of the direction's length, since the
                // direction is never normalized, while Unity measures them in world units.
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            // A ray that starts inside a box hits it at distance 0 here, while Unity does not
            // report colliders that the ray starts inside.
            distance = near;
            return true;
        }
    }

    public struct LayerMask
    {
        // The project's layers by index; Unity keeps them in its tag manager.
        public static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Frame" };

        public int value;

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layerNames, layerName);
        }

        public static int GetMask(params string[] names)
        {
            return names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | (1 << i));
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    // Spins only: torque with unit inertia, drag as Unity applies it each step.
    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float angularDrag = 0.05f;

        public void AddTorque(Vector3 torque)
        {
            angularVelocity += torque * Time.fixedDeltaTime;
        }

        internal void Simulate(float step)
        {
            angularVelocity = angularVelocity * (1f / (1f + step * angularDrag));
            transform.RotateWorld(angularVelocity * step);
        }
    }

    // Orthographic, looking along +z from its position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                return Runtime.Objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float PixelsPerUnit
        {
            get { return Screen.height / (2 * orthographicSize); }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 eye = transform.position;
            Vector3 origin = new Vector3(eye.x + (pos.x - Screen.width / 2f) / PixelsPerUnit, eye.y + (pos.y - Screen.height / 2f) / PixelsPerUnit, eye.z);
            return new Ray(origin, new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * PixelsPerUnit + Screen.width / 2f, (position.y - eye.y) * PixelsPerUnit + Screen.height / 2f, position.z - eye.z);
        }
    }

    // A phone screen with a notch: the safe area stops short of the top.
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;

        public static Rect safeArea
        {
            get { return new Rect(0, 0, width, height - 90); }
        }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Space = 32, A = 97 }

    // What the host feeds in holds for the coming frame; a touch also presses mouse button 0.
    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static void SetTouch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            touches.Clear();
            touches.Add(new Touch { position = position, deltaPosition = delta, phase = phase });
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void Clear()
        {
            touches.Clear();
            keysDown.Clear();
        }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return touches.Count > 0 ? (Vector3)touches[0].position : Vector3.zero; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && touches.Any(t => t.phase != TouchPhase.Ended);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touches.Any(t => t.phase == TouchPhase.Began);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && touches.Any(t => t.phase == TouchPhase.Ended);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }
}
