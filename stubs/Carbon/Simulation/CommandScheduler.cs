// Stand-in for the simulation's command scheduler (Carbon.Simulation): it knows the local player's commander entity and
// hands game-time events (the simulation's events, delivered as the frame runs them) to the handlers attached to it,
// and records the commands issued to it.
using System;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Simulation
{
    public interface ICommandScheduler
    {
        EntityHandle CommanderEntity { get; }
        EntityId CommanderEntityId { get; }
        void AttachEventHandlerToGameTime(Delegate handler);
        void DetachEventHandlerFromGameTime(Delegate handler);
        void Issue(object command);
    }

    public sealed class CommandScheduler : ICommandScheduler
    {
        private readonly IEventReceiver mGameTimeEvents;

        public CommandScheduler(IEventReceiver gameTimeEvents)
        {
            mGameTimeEvents = gameTimeEvents;
        }

        public EntityHandle CommanderEntity { get; set; }

        public EntityId CommanderEntityId
        {
            get { return CommanderEntity.Id; }
        }

        public void AttachEventHandlerToGameTime(Delegate handler)
        {
            mGameTimeEvents.AddHandlers(handler);
        }

        public void DetachEventHandlerFromGameTime(Delegate handler)
        {
            mGameTimeEvents.RemoveHandlers(handler);
        }

        // The commands issued to the simulation, in order.
        public System.Collections.Generic.List<object> IssuedCommands { get; } = new System.Collections.Generic.List<object>();

        public void Issue(object command)
        {
            IssuedCommands.Add(command);
        }
    }
}
