// Stand-in for part of the Unity engine: physics, rendering, animation and audio components. There is no
// simulation and nothing is rendered or played: they hold the values the code and the host set.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public partial class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity, angularVelocity;
        public float drag;
        public Vector3 centerOfMass;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // No physics simulation: applied forces do not move the body (velocity is whatever the host sets).
        public void AddForce(Vector3 force) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }
    public partial class BoxCollider : Collider { }
    public partial class MeshCollider : Collider { }
    public partial class TerrainCollider : Collider { }

    public partial struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public partial struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float forwardSlip { get; set; }
        public float sidewaysSlip { get; set; }
        public float force { get; set; }
    }

    public partial class WheelCollider : Collider
    {
        private bool grounded;
        private WheelHit groundHit;
        public float motorTorque, brakeTorque, steerAngle;
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };
        /// <summary>Read-only in Unity; the host sets it here since nothing simulates the wheel.</summary>
        public float rpm { get; set; }

        /// <summary>Host-facing: the contact GetGroundHit reports.</summary>
        public void SetGroundHit(bool grounded, WheelHit hit) { this.grounded = grounded; groundHit = hit; }
        public bool GetGroundHit(out WheelHit hit) { hit = groundHit; return grounded; }
        /// <summary>
        /// Gives the transform pose turned by steerAngle only, whereas Unity's pose also follows
        /// suspension travel and wheel spin.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public partial struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static partial class Physics
    {
        /// <summary>No colliders are simulated, so a ray never hits.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
    }

    public partial class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// Only _Color is stored and other property names are ignored, whereas Unity sets any
        /// shader property.
        /// </summary>
        public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        private Material materialValue;
        public Material material { get { return materialValue ?? (materialValue = new Material()); } set { materialValue = value; } }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public partial class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public partial class Mesh : Object
    {
        /// <summary>
        /// Unity's mesh.vertices getter returns a copy of the array; here the field is the array
        /// itself.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }
    public partial class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public partial class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public partial class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public partial class Light : Behaviour { }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera")); } }
        /// <summary>The camera rendering now: set only inside rendering callbacks, and nothing renders here.</summary>
        public static Camera current { get { return null; } }

        /// <summary>Orthographic mapping; a perspective camera is treated the same (screen centre on the camera axis).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float scale = 2f * orthographicSize / Screen.height;
            return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) * scale, (p.y - Screen.height / 2f) * scale, p.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float scale = 2f * orthographicSize / Screen.height;
            Vector3 local = transform.InverseTransformPoint(p);
            return new Vector3(local.x / scale + Screen.width / 2f, local.y / scale + Screen.height / 2f, local.z);
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward); }
    }

    public partial struct AnimatorStateInfo
    {
        public int nameHash;
    }

    /// <summary>Holds the parameters set on it; no state machine runs.</summary>
    public partial class Animator : Behaviour
    {
        private readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// Always returns a default state with nameHash 0, unlike Unity, which reports the layer's
        /// current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public partial class Terrain : Behaviour
    {
        public float detailObjectDistance = 80f;
    }
    public partial class Animation : Behaviour { }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public partial class Sprite : Object { }

    public partial class Component
    {
        // Legacy shortcut properties of Unity 4.
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }
}
