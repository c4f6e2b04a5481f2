/*
 * Defines an RTPC provider attribute type that reports a constant value of 0 for every entity and
 * does no per-component setup.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core.Entities;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public class AudioBuiltInRtpcProvider : AudioRtpcProviderBase
  {
    #region Processing

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override float ProvideValue(Entity<Pres> entityPres, AudioViewController audioViewController)
    {
      // The value is fixed at 0 for any entity or controller, so the audio service is never
      // queried.
      return 0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetupComponent(Entity<Pres> entityPres)
    {
    }
    #endregion Processing
  }
}
