// Stand-in for the simulation's types that the presentation reads (Carbon.Simulation): plain data the simulation
// fills in. The simulation is not rebuilt; the sim controller stand-in records what the presentation asks of it.
using System;
using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Simulation
{
    public enum DiplomacyState
    {
        Self,
        Ally,
        Neutral,
        Enemy
    }

    [Serializable]
    public struct Colour
    {
        public byte R;
        public byte G;
        public byte B;

        public Colour(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    // A target: an entity, or a point with an orientation.
    public sealed class Target<T>
    {
        public static Target<T> None { get; } = new Target<T> { Illegal = true };

        public Entity<T> Entity { get; private set; }
        public Transform Transform { get; private set; }
        public Vector3 Position { get; private set; }
        public Quaternion Rotation { get; private set; }
        public bool Illegal { get; private set; }

        public static Target<T> Create(Vector3 position, Quaternion rotation)
        {
            return new Target<T> { Position = position, Rotation = rotation };
        }
    }

    public class HeatMapThreshold
    {
        public int Value { get; set; }
    }

    public class HeatMapRegionThreshold : HeatMapThreshold
    {
    }

    public sealed class SimVisibility
    {
        public bool GlobalVisibility { get; private set; }

        public void ToggleGlobalVisibility(bool visible)
        {
            GlobalVisibility = visible;
        }
    }

    public interface ISimController
    {
        SimVisibility Visibility { get; }
    }

    public sealed class SimController : ISimController
    {
        public SimVisibility Visibility { get; } = new SimVisibility();
    }
}
