namespace Carbon.Presentation
{
    /// <summary>
    /// The presentation world: entities, entity systems and events of the presentation are typed by it, as those of
    /// the simulation are by <see cref="Carbon.Simulation.Sim"/>.
    /// </summary>
    public sealed class Pres
    {
    }
}
