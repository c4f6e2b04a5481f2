/*
 * Supplies an audio parameter value equal to the number of active audio tags from a configured
 * collection, optionally counting only objects that are visible or only those that are not. The
 * visibility setting picks one of two cached predicates, which ProvideValue hands with the tags to
 * AudioViewController.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    internal class TagCountRtpcProvider : AudioRtpcProviderBase
    {
        const int kInitialCollectionSize = 1;

        public enum TagVisibilityRequirements
        {
            All,
            OnScreen,
            OffScreen,
        }

        /// <summary>
        /// Stored as static fields, so every provider instance and every call reuses the same two
        /// delegates instead of creating a lambda per call.
        /// </summary>
        static Func<IAudioObject, bool> sIsObjectOnScreenDelegate = audioObject => audioObject.IsVisible;
        static Func<IAudioObject, bool> sIsObjectOffScreenDelegate = audioObject => !audioObject.IsVisible;

        /// <summary>
        /// Defaults to All, which passes no predicate at all.
        /// </summary>
        TagVisibilityRequirements m_TagVisibility = TagVisibilityRequirements.All;

        /// <summary>
        /// Not initialised, so it stays null until data assigns a collection; ProvideValue passes
        /// it on as is.
        /// </summary>
        AudioTagCollection m_Tags;

        [PropertyMetadata(true, "Tag Visibility", "Audio", Description = "Audio Event target")]
        public TagVisibilityRequirements TagVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_TagVisibility;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_TagVisibility = value;
            }
        }

        [PropertyMetadata(true, "Audio Tags", "Audio", Description = "Tags To Count")]
        public AudioTagCollection Tags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Tags;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Tags = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float ProvideValue(Carbon.Core.Entities.Entity<Pres> presEntity, AudioViewController audioViewController)
        {
            // All, or any value outside the three named members, falls through to a null
            // predicate.
            var predicate = m_TagVisibility == TagVisibilityRequirements.OnScreen ? sIsObjectOnScreenDelegate
                          : m_TagVisibility == TagVisibilityRequirements.OffScreen ? sIsObjectOffScreenDelegate : null;
            return audioViewController.CountActiveCategoryTags(m_Tags, predicate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetupComponent(Carbon.Core.Entities.Entity<Pres> entityPres)
        {
        }
    }
}
