// Stand-in of the Unity engine: the components that hold data, the camera and the 2D raycast. There is no
// physics simulation and no drawing: contacts are sent by the host.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The camera tagged "MainCamera".</summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

        /// <summary>One screen unit is one world unit.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Component
    {
        public bool enabled = true;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        /// <summary>The other object and its collider.</summary>
        public GameObject gameObject;
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>Finds the enabled circle collider of an active object that holds the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => new RaycastHit2D
        {
            collider = Object.FindObjectsOfType<CircleCollider2D>()
                .FirstOrDefault(c => c.enabled && ((Vector2)(c.transform.position - origin)).magnitude <= c.radius)
        };
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
