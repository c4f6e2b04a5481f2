/*
 * Abstract attribute object for audio parameters: subclasses implement SetupComponent to prepare a
 * Pres entity, and expose a WwiseObjectIDWrapper through ParameterOut, which can be read and
 * assigned.
 */
using Carbon.Audio;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Data;
using Carbon.Core.Entities;
using Carbon.Core.Numerics;
using Carbon.Simulation.Data;


namespace Carbon.Presentation.Unity.Data
{
    public abstract class AudioParameterProviderBase : ObjectBase
    {
        #region Methods

        public abstract void SetupComponent(Entity<Pres> entityPres);

        #endregion // Methods

        #region Properties

        public abstract WwiseObjectIDWrapper ParameterOut { get; set; }

        #endregion // Properties
    }
}
