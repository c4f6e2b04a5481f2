/*
 * Holds the editable presentation settings for one ability: tooltip name, targeting indicator and
 * cursor blueprints, range display, mouse snap mode, animation, FX, route line, audio, and
 * one-shot and stateful event triggers. Each PropertyMetadata attribute gives a property its
 * label, category and description. OnLoad is the IPostProcessed hook that receives the attribute
 * database. It runs the post-load step of every trigger and builds start and stop lookup maps over
 * the stateful triggers. Those maps are excluded from JSON, so they exist only once OnLoad has
 * run.
 */
using System;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Utility;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using LitJson;

namespace Carbon.Presentation.Data
{
    [AttributeType]
    public sealed class AbilityViewAttributes : ObjectBase, IPostProcessed
    {
        /// <summary>
        /// A bit-flag set, so several snap modes could be combined. ToGrid is the only bit defined,
        /// and IsSnapModeEnabled tests bits against it.
        /// </summary>
        [Flags]
        public enum TargetingSnapMode
        {
            ToGrid = 1,
        }

        private const int kInitialAudioTagCollectionSize = 4;

        [PropertyMetadata(true, "Tooltip Name", "UI", "The ability's name in its tooltip")]
        public string TooltipName { get; set; }

        [PropertyMetadata(true, "Play highlight animation on target", "Targeting - Hightlight animation",
            "If set, the selection circle on the target will animate once the ability cast successfully")]
        public bool PlayHighlightAnimationOnTarget { get; set; }

        [PropertyMetadata(true, "Indicator Size", "Targeting - Indicator Size",
            "The size (in world units) of the UI indicator when targeting")]
        public float IndicatorSize { get; set; } = 2.5f;

        [PropertyMetadata(true, "Indicator Shape", "Targeting - Indicator Settings",
            "The shape (in world units) of the UI indicator when targeting")]
        public Reference<AreaBase> IndicatorShape { get; set; }

        [PropertyMetadata(true, "Indicator Valid Target Position", "Targeting - Indicator Settings",
            "The UI indicator settings when targeting, and a valid target position is within the indicator")]
        public Reference<EntityBlueprint> IndicatorValidTargetPosition { get; set; }

        [PropertyMetadata(true, "Indicator Valid Target Entity", "Targeting - Indicator Settings",
            "The UI indicator settings when targeting, and a valid target entity is within the indicator")]
        public Reference<EntityBlueprint> IndicatorValidTargetEntity { get; set; }

        [PropertyMetadata(true, "Cursor Hover Valid Target Entity", "Targeting - Indicator Settings",
            "The UI Cursor shown when hovering over a target but not in a targeting state")]
        public Reference<CursorAttributes> CursorHoverValidTargetEntity { get; set; }

        [PropertyMetadata(true, "Indicator Invalid", "Targeting - Indicator Settings",
            "The UI indicator settings when targeting, and an invalid target entity/position is within the indicator")]
        public Reference<EntityBlueprint> IndicatorInvalid { get; set; }

        [PropertyMetadata(true, "Range Indicator", "Targeting - Range Settings", "The UI Range indicator settings when targeting")]
        public Reference<EntityBlueprint> RangeIndicator { get; set; }

        [PropertyMetadata(true, "Use Lead Weapon Range Indicator", "Targeting - Range Settings",
            "If the UI Range Indicator uses the casting entity's Lead Weapon range when displaying")]
        public bool UseLeadWeaponRange { get; set; }

        [PropertyMetadata(true, "Range Indicator Preview Only", "Targeting - Range Settings",
            "If the UI Range Indicator only displays when previewing, not when targeting")]
        public bool RangeIndicatorPreviewOnly { get; set; }

        [PropertyMetadata(true, "Snap Mode", "Targeting - Mouse Snap Mode",
            "The mouse targeting behaviour for this ability")]
        public TargetingSnapMode SnapMode { get; set; }

        /// <summary>
        /// Per the metadata, an empty string means no animation parameter is triggered.
        /// </summary>
        [PropertyMetadata(true, "Animation State Parameter", "Animation",
            "The animation parameter this ability uses on the animator. An empty value means no animation is triggered")]
        public string AbilityAnimationParameter { get; set; }

        [PropertyMetadata(true, "Trigger Acknowledge Animation", "Animation",
            "Whether or not to trigger the acknowledge animation on successful use of this ability")]
        public bool TriggerAcknowledgeAnimation { get; set; }

        [PropertyMetadata(true, "Click FX", "FX", "The FX which will be triggered when using this ability")]
        [StreamableAssetTypeProperty(AssetBundleSubPath = "fx")]
        public StreamableAssetDescriptor ActivateAtMouseFX { get; set; }

        [PropertyMetadata(true, "RouteLine", "UI", "Line renderer prefab object for this ability")]
        [StreamableAssetTypeProperty(AssetBundleSubPath = "ui")]
        public StreamableAssetDescriptor RouteLine { get; set; }

        [PropertyMetadata(true, "Audio Tags", "Audio", "Audio Tags for this ability")]
        public AudioTagCollection AudioTags { get; set; }

        [PropertyMetadata(true, "On Use SFX", "Audio", "The SFX which will be triggered when using this ability")]
        [AudioAssetType]
        public WwiseObjectIDWrapper OnUseSFX { get; set; }

        /// <summary>
        /// Must not be negative. The default of 1 leaves FX at their own scale.
        /// </summary>
        [ValueRange(MinValue = 0)]
        [PropertyMetadata(true, "FX Scale", "Ability View",
            "The amount to scale all ability FX by. Depending on scale tunings per FX system!")]
        public Real MasterFXScalar { get; set; } = 1;

        [PropertyMetadata(true, "Event Triggers (One-shots)", "Triggers",
            "The one-shot effects to trigger in response to an ability trigger events")]
        public EventTriggerCollection<AbilityTriggerEventID, AbilityPresEventTrigger> EventTriggers { get; set; }

        /// <summary>
        /// Only the editable source list. The start and stop maps below are derived from it during
        /// OnLoad.
        /// </summary>
        [PropertyMetadata(true, "Event Triggers (State-based)", "Triggers",
            "The state-based effects to trigger on/off in response to an ability trigger events")]
        public Carbon.Core.Collections.Collection<AbilityStatefulPresEventTrigger> StatefulEventTriggers { get; set; }

        /// <summary>
        /// Excluded from JSON and hidden from the editor, so this map is never loaded from data and
        /// stays null until OnLoad builds it from StatefulEventTriggers.
        /// </summary>
        [JsonIgnore(JsonIgnore.IncludeNone)]
        [PropertyMetadata(false, "", "", "")]
        [DirectCopyOnMigration]
        public StatefulEventTriggerMap<AbilityTriggerEventID, AbilityStatefulPresEventTrigger>
            StatefulEventTriggersStartMap { get; private set; }

        [JsonIgnore(JsonIgnore.IncludeNone)]
        [PropertyMetadata(false, "", "", "")]
        [DirectCopyOnMigration]
        public StatefulEventTriggerMap<AbilityTriggerEventID, AbilityStatefulPresEventTrigger>
            StatefulEventTriggersStopMap { get; private set; }

        /// <summary>
        /// Only non-null collections are touched. If StatefulEventTriggers is null, both maps keep
        /// whatever value they had, normally null, so readers must null-check them.
        /// </summary>
        void IPostProcessed.OnLoad(IAttributeDatabase attributeDB)
        {
            if (EventTriggers != null)
            {
                foreach (var eventTrigger in EventTriggers)
                {
                    eventTrigger.OnPostLoad();
                }
            }
            if (StatefulEventTriggers != null)
            {
                // Both maps are built from the same trigger list. The stop map call passes an
                // extra false argument, and that argument is the only difference between the two
                // calls.
                StatefulEventTriggersStartMap = new StatefulEventTriggerMap<AbilityTriggerEventID, AbilityStatefulPresEventTrigger>(StatefulEventTriggers);
                StatefulEventTriggersStopMap = new StatefulEventTriggerMap<AbilityTriggerEventID, AbilityStatefulPresEventTrigger>(StatefulEventTriggers, false);
                // Each trigger's OnPostLoad runs after both maps exist.
                foreach (var eventTrigger in StatefulEventTriggers)
                {
                    eventTrigger.OnPostLoad();
                }
            }
        }

        /// <summary>
        /// True only when every bit of mode is set in SnapMode. For example, SnapMode = ToGrid (1)
        /// and mode = ToGrid gives 1 &amp; 1 == 1, so true. SnapMode = 0 gives 0 != 1, so false. A
        /// mode of 0 always returns true.
        /// </summary>
        public bool IsSnapModeEnabled(TargetingSnapMode mode)
        {
            return (SnapMode & mode) == mode;
        }
    }
}
