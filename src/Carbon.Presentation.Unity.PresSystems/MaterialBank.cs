/*
 * Caches one Material per shader name, each created from the shader Shader.Find returns for that
 * name. Get returns null for names never added.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class MaterialBank
    {
        readonly Dictionary<string, Material> mMaterials = new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material Get(string shaderName)
        {
            mMaterials.TryGetValue(shaderName, out var mat);
            return mat;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMaterial(string shaderName)
        {
            // Adding a name again replaces its cached material with a new instance.
            mMaterials[shaderName] = new Material(Shader.Find(shaderName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMaterials(IEnumerable<string> shaderNames)
        {
            foreach (var name in shaderNames)
            {
                // Does the same as AddMaterial for each name, so a duplicate name leaves only the
                // last material made for it.
                mMaterials[name] = new Material(Shader.Find(name));
            }
        }
    }
}
