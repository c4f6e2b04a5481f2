// Stand-in for UnityEngine.EventSystems: the UI event system. Each frame its Update has the input module process
// the mouse pointer: a raycast through every enabled raycaster at the mouse position, whose first hit is the
// object the pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public int displayIndex;

        public bool isValid
        {
            get { return module != null && gameObject != null; }
        }
    }

    public class PointerEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public GameObject pointerEnter { get; set; }

        public Camera enterEventCamera
        {
            get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; }
        }

        /// <summary>
        /// The event system passed in is not kept, unlike Unity, where the base event data holds
        /// it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> sRaycasters = new List<BaseRaycaster>();

        public abstract Camera eventCamera { get; }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected virtual void OnEnable()
        {
            sRaycasters.Add(this);
        }

        protected virtual void OnDisable()
        {
            sRaycasters.Remove(this);
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        private readonly Dictionary<int, PointerEventData> mPointerData = new Dictionary<int, PointerEventData>();

        public PointerEventData GetLastPointerEventData(int id)
        {
            mPointerData.TryGetValue(id, out var data);
            return data;
        }

        protected PointerEventData GetPointerData(int id)
        {
            if (!mPointerData.TryGetValue(id, out var data))
                mPointerData.Add(id, data = new PointerEventData(eventSystem) { pointerId = id });
            return data;
        }

        protected GameObject GetCurrentFocusedGameObject()
        {
            var data = GetLastPointerEventData(kMouseLeftId);
            return data == null ? null : data.pointerEnter;
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        private readonly List<RaycastResult> mRaycastResults = new List<RaycastResult>();

        /// <summary>
        /// Only the hover target is found. Unity's module also sends enter, exit, press, click and
        /// drag events and handles keyboard navigation.
        /// </summary>
        public override void Process()
        {
            var data = GetPointerData(kMouseLeftId);
            data.position = Input.mousePosition;
            mRaycastResults.Clear();
            eventSystem.RaycastAll(data, mRaycastResults);
            data.pointerCurrentRaycast = mRaycastResults.Find(result => result.gameObject != null);
            data.pointerEnter = data.pointerCurrentRaycast.gameObject;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        public BaseInputModule currentInputModule
        {
            get { return GetComponent<BaseInputModule>(); }
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
                current = null;
        }

        private void Update()
        {
            currentInputModule?.Process();
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Results are left in the order the raycasters were enabled. Unity sorts them by
            // sorting layer, sorting order, depth and distance before the first hit is taken.
            foreach (var raycaster in BaseRaycaster.sRaycasters.ToArray())
            {
                if (raycaster.isActiveAndEnabled)
                    raycaster.Raycast(eventData, raycastResults);
            }
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            var data = (currentInputModule as PointerInputModule)?.GetLastPointerEventData(pointerId);
            return data != null && data.pointerEnter != null;
        }
    }
}
