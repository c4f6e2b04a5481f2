using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The web or laser of a projectile's view: its tail follows a bone of the projectile, its laser point the target.
    /// </summary>
    public class ProjectileWebView : MonoBehaviour
    {
        public Transform Tail;
        public Transform TailBone;
        public Vector3 TailOffset;
        public GameObject LaserPoint;
    }
}
