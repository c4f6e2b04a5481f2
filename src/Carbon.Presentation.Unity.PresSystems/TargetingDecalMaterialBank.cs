/*
 * Named lookups over MaterialBank for targeting decals. Each getter fetches a material by shader
 * name, taken from Shaders or from a ShapeMaterialController. A getter returns null unless that
 * shader was first added with AddMaterial or AddMaterials.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class TargetingDecalMaterialBank : MaterialBank
    {
        const int kBankSize = 2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material GetRangeDecalMaterial()
        {
            return Get(Shaders.PlayerTargetedAbilityRange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material GetTargetingDecalMaterialForShape(ShapeMaterialController materialController)
        {
            // The shape's controller supplies the shader name, so a shape whose shader was never
            // added gets null.
            return Get(materialController.ShaderName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material NullDecalMaterial()
        {
            return Get(Shaders.NullAbilityTargeting);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material GetPlacementFeedbackMaterial()
        {
            return Get(Shaders.PlacementFeedback);
        }
    }
}
