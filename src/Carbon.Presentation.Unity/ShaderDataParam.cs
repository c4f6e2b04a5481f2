/*
 * Resolves each shader property name to Unity's integer property id once, when the class is first
 * used, so code that sets these material and compute buffer properties can pass cached ints
 * instead of names.
 */
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The shader properties of the sight radius material.
    /// </summary>
    public static class ShaderDataParam
    {
        public static readonly int BoundingBoxComputeBufferRotation = Shader.PropertyToID("_BoundingBoxRotation");
        public static readonly int BoundingBoxComputeBufferName = Shader.PropertyToID("_BoundingBoxBuffer");
        public static readonly int BoundingBoxComputeBufferParentMatrix = Shader.PropertyToID("_BoundingBoxParentMatrix");
        public static readonly int Scale = Shader.PropertyToID("_Scale");
        public static readonly int UnitElevation = Shader.PropertyToID("_UnitElevation");
    }
}
