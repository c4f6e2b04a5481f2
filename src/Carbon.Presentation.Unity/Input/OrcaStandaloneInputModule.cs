/*
 * Extends Unity's StandaloneInputModule with queries for the object under a pointer. The instance
 * enabled most recently is stored statically, and both queries run against that instance, not the
 * one they are called on.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Carbon.Presentation.Unity
{
    public class OrcaStandaloneInputModule : StandaloneInputModule
    {
        static OrcaStandaloneInputModule sCurrentInput;

        OrcaStandaloneInputModule CurrentInput
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => sCurrentInput;
        }

        /// <summary>
        /// Each enable replaces the static instance, so the module enabled last is the one every
        /// query uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnEnable() => sCurrentInput = this;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameObject GetGameObjectUnderPointer(int pointerId) =>
            CurrentInput.GetLastPointerEventData(pointerId)?.pointerEnter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameObject GetGameObjectUnderPointer() =>
            CurrentInput.GetCurrentFocusedGameObject();
    }
}
