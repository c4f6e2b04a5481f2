using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The attributes presentation entities hold: the LOD token of their model, whether their identity and progress
    /// are known (can be read), the FX they host (the host reads as the clump of its attached FX, the FX bound to it,
    /// and the host whose team colour may be dirty), the colour an FX pointed at them takes, the faction that owns
    /// them, and the character that speaks for them (a player's: the character it focuses).
    /// </summary>
    public static class PresAttributes
    {
        public static readonly AttributeHandle LODToken = new AttributeHandle(nameof(LODToken));
        public static readonly AttributeHandle IdentityAndProgressData = new AttributeHandle(nameof(IdentityAndProgressData));
        public static readonly AttributeHandle<FXHostComponent> AttachedFXClump = new AttributeHandle<FXHostComponent>(nameof(FXHostComponent));
        public static readonly AttributeHandle<FXHostComponent> BoundFX = AttachedFXClump;
        public static readonly AttributeHandle<FXHostComponent> TeamColorFXHost = AttachedFXClump;
        public static readonly AttributeHandle<FXColorComponent> ActiveFXColor = new AttributeHandle<FXColorComponent>(nameof(ActiveFXColor));
        public static readonly AttributeHandle<Entity<Pres>> OwningFaction = new AttributeHandle<Entity<Pres>>(nameof(OwningFaction));
        public static readonly AttributeHandle<Entity<Pres>> PlayerCharacter = new AttributeHandle<Entity<Pres>>(nameof(PlayerCharacter));
    }

    /// <summary>
    /// The attributes a model's entity holds: its health, as the simulation gives it.
    /// </summary>
    public static class ModelAttributes
    {
        public static readonly AttributeHandle<Carbon.Simulation.HealthComponent> Health = new AttributeHandle<Carbon.Simulation.HealthComponent>(nameof(Health));
    }
}
