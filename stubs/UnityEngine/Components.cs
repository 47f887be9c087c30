// Stand-in for Unity's components and assets (UnityEngine is not available here): only what the scripts and the scene call.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Supplies the components and assets the scene uses, including a pinhole camera and a raycast
    /// over collider boxes.
    /// </summary>
    public class Material
    {
        public Color color = Color.white;
    }

    public sealed class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Bounds bounds => box;
        internal override Component Copy() { var copy = (Renderer)base.Copy(); copy.material = new Material { color = material.color }; return copy; }
    }

    public sealed class Collider : Component
    {
        public Bounds bounds => box;
    }

    public sealed class Light : Behaviour
    {
        public float intensity = 1;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture : Object { }

    // a perspective camera looking along its forward, the screen's y pointing up
    public sealed class Camera : Behaviour
    {
        const float fieldOfView = 60;
        public static Camera main => Player.Scene<Camera>().FirstOrDefault();
        float focal => Screen.height / 2f / MathF.Tan(fieldOfView * MathF.PI / 360);

        public Ray ScreenPointToRay(Vector3 screen) => new Ray(transform.position,
            transform.rotation * new Vector3((screen.x - Screen.width / 2f) / focal, (screen.y - Screen.height / 2f) / focal, 1));

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(Screen.width / 2f + local.x / local.z * focal, Screen.height / 2f + local.y / local.z * focal, local.z);
        }
    }

    public static class Physics
    {
        // the nearest collider on the mask's layers that the ray enters
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            var nearest = float.MaxValue;
            foreach (var collider in Player.Scene<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                // A collider is an unrotated box of its position and scale here; Unity uses its
                // real shape and rotation.
                var distance = collider.box.Distance(ray);
                if (distance >= 0 && distance <= maxDistance && distance < nearest) { nearest = distance; hit.point = ray.origin + ray.direction * distance; }
            }
            return nearest < float.MaxValue;
        }
    }
}
