// Stand-in for the simulation's relationship and lifetime types (Carbon.Simulation).
namespace Carbon.Simulation
{
    public enum EntityRelationship
    {
        None,
        Player,
        Ally,
        Neutral,
        Enemy
    }

    public enum EntityLifetimeStage
    {
        Created,
        ACTIVE,
        BUILT,
        INACTIVE,
        SHUTTING_DOWN,
        DESTROYING,
        Destroying,
        Releasing,
        Persisting,
        Setup,
        Opening,
        Closing,
        Teardown
    }

    public enum PlayerManagerState
    {
        Loading,
        Gameplay,
        GameOver
    }

    public interface IPlayerManager
    {
        PlayerManagerState State { get; }
    }
}
