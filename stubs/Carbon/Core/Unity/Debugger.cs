// Stand-in for the Carbon engine's in-game debugger (Carbon.Core.Unity): debug views register their entries with
// the host, a MonoBehaviour of the scene that updates the enabled views each frame and draws them in its OnGUI.
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public abstract class DebuggerServiceBase
    {
        protected GUIStyle mButtonStyle = new GUIStyle();

        public abstract string Name { get; }

        public bool enabled { get; set; } = true;

        public GUIStyle Style { get; } = new GUIStyle();

        public virtual void DoUpdate(float deltaTime)
        {
        }

        public abstract void DrawGUI();
    }

    public readonly struct DebuggerEntry
    {
        public readonly DebuggerServiceBase Service;

        public DebuggerEntry(DebuggerServiceBase service)
        {
            Service = service;
        }
    }

    public sealed class DebuggerHost : MonoBehaviour
    {
        private static readonly List<DebuggerServiceBase> sServices = new List<DebuggerServiceBase>();

        public static void Register(DebuggerEntry entry)
        {
            sServices.Add(entry.Service);
        }

        public static void Unregister(DebuggerEntry entry)
        {
            sServices.Remove(entry.Service);
        }

        private void Update()
        {
            foreach (var service in sServices.ToArray())
            {
                if (service.enabled)
                    service.DoUpdate(Time.deltaTime);
            }
        }

        private void OnGUI()
        {
            foreach (var service in sServices.ToArray())
            {
                if (service.enabled)
                    service.DrawGUI();
            }
        }
    }
}
