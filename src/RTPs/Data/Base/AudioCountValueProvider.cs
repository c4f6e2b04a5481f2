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

        static Func<IAudioObject, bool> sIsObjectOnScreenDelegate;
        static Func<IAudioObject, bool> sIsObjectOffScreenDelegate;

        TagVisibilityRequirements m_TagVisibility = TagVisibilityRequirements.All;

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
            return 0f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetupComponent(Carbon.Core.Entities.Entity<Pres> entityPres)
        {
        }
    }
}
