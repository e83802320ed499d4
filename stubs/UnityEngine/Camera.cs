// Part of the Unity engine stand-in: the orthographic camera. Camera.main is the enabled camera
// tagged MainCamera; WorldToScreenPoint and ScreenPointToRay invert each other.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
                               (local.y / orthographicSize + 1f) * 0.5f * Screen.height,
                               local.z);
        }

        /// <summary>The ray through a screen point, from the near plane along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * orthographicSize;
            Vector3 origin = transform.position + transform.rotation * new Vector3(x, y, nearClipPlane);
            return new Ray(origin, transform.forward);
        }
    }
}
