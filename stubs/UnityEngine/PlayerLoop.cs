// Stand-in for Unity's player loop, which the host drives: each frame advances Time, runs the invokes due, every active
// MonoBehaviour (Awake, OnEnable, Start, Update, then LateUpdate), updates the canvases, renders the enabled cameras, runs the OnGUI pass
// and ends the input frame; Shutdown destroys the scene, which runs OnDisable and OnDestroy, and resets the devices.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<KeyValuePair<float, System.Action>> sInvokes = new List<KeyValuePair<float, System.Action>>();

        // A call due at a time of the game (a behaviour's Invoke): it runs when a frame reaches it.
        public static void Schedule(System.Action call, float time)
        {
            sInvokes.Add(new KeyValuePair<float, System.Action>(time, call));
        }

        public static IEnumerable<GameObject> RootObjects
        {
            get { return sObjects.FindAll(go => go.transform.parent == null); }
        }

        internal static void Register(GameObject gameObject)
        {
            sObjects.Add(gameObject);
        }

        internal static void Unregister(GameObject gameObject)
        {
            sObjects.Remove(gameObject);
        }

        public static void RunFrame(float deltaTime)
        {
            // Scaled and unscaled time advance by the same delta here, whereas Unity scales
            // deltaTime and time by Time.timeScale.
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            foreach (var invoke in sInvokes.FindAll(pair => pair.Key <= Time.time))
            {
                sInvokes.Remove(invoke);
                invoke.Value();
            }
            var behaviours = new List<MonoBehaviour>();
            foreach (var gameObject in sObjects.ToArray())
                behaviours.AddRange(gameObject.GetComponents<MonoBehaviour>());
            foreach (var behaviour in behaviours)
                behaviour.RunFrame();
            foreach (var behaviour in behaviours)
                behaviour.RunLateUpdate();
            foreach (var gameObject in sObjects.ToArray())
            {
                var canvas = gameObject.GetComponent<Canvas>();
                if (canvas != null && canvas.isActiveAndEnabled)
                    canvas.UpdateGraphics();
            }
            foreach (var gameObject in sObjects.ToArray())
            {
                var camera = gameObject.GetComponent<Camera>();
                if (camera != null && camera.isActiveAndEnabled)
                    camera.Render();
            }
            GUI.BeginPass();
            foreach (var behaviour in behaviours)
                behaviour.RunOnGUI();
            Input.EndFrame();
            ++Time.frameCount;
        }

        public static void Shutdown()
        {
            foreach (var root in RootObjects)
                Object.Destroy(root);
            sObjects.Clear();
            sInvokes.Clear();
            Input.Reset();
            Cursor.Reset();
            Screen.Reset();
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
        }
    }
}
