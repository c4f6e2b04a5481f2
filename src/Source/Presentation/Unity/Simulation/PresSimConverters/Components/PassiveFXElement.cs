using Carbon.Core.Entities;
using Carbon.Core.Unity;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A passive FX an entity shows: the FX instance and the FX entity that places it.
    /// </summary>
    public readonly struct PassiveFXElement
    {
        public readonly FXElement Element;
        public readonly Entity<Pres> FXEntity;

        public PassiveFXElement(FXElement element, Entity<Pres> fxEntity)
        {
            Element = element;
            FXEntity = fxEntity;
        }
    }
}
