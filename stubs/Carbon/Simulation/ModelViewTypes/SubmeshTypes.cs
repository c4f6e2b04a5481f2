// Stand-in for the simulation's model view types (Carbon.Simulation.ModelViewTypes): the kinds of submesh a model has.
namespace Carbon.Simulation.ModelViewTypes
{
    public enum SubmeshTypes
    {
        Default,
        Neutral,
        Team1,
        Team2
    }
}
