using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity
{
    public partial class AudioViewProcessor
    {
        // The object plays the events of the sound bank, under the name given.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubscribeTargetEventsToSoundBank(Entity<Pres> presEntity, WwiseShortID soundBankKey, IAudioObject audioObject, string audioObjectName)
        {
            mAudioService.SubscribeToSoundBank(soundBankKey, audioObject);
            audioObject.AudioGameObject.name = audioObjectName;
        }

        // The object plays the events of its faction's sound bank.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubscribeTargetEventsToSoundBank(Entity<Pres> presEntity, Entity<Pres> presFaction, AudioViewController.FactionQuery isInTagFaction, IAudioObject audioObject, string audioObjectName)
        {
            SubscribeTargetEventsToSoundBank(presEntity, isInTagFaction.SoundBank, audioObject, audioObjectName);
        }
    }
}
