/*
 * A blueprint element holding the Unity keyboard key that selects every entity of this type.
 */
using UnityEngine;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class InteractionViewAttributes : EntityBlueprintElement
    {
        #region Prefab
        /// <summary>
        /// Defaults to KeyCode.None, the zero value, when it is unset.
        /// </summary>
        [PropertyMetadata( true, "Key to select", "Selection", "Key to select this entity type. If multiple entities of this type are in the map, all of them will be selected." )]
        public KeyCode KeyToSelect { get; set; }
        #endregion Prefab
    }
}
