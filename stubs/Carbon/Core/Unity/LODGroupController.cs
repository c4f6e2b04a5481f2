// Stand-in for the Carbon engine's LOD controller (Carbon.Core.Unity), a component on the camera: each LateUpdate it
// gives every token the level of detail for its distance from the camera (the last level is culled), one level
// coarser while more entities ask for detail than the population budget allows, and reports each change.
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public readonly struct LOD
    {
        public readonly int Level;
        public readonly bool IsVisible;

        public LOD(int level, bool isVisible)
        {
            Level = level;
            IsVisible = isVisible;
        }

        public override string ToString() { return IsVisible ? $"LOD{Level}" : "Culled"; }
    }

    public sealed class LODGroupController : MonoBehaviour
    {
        public delegate void LODChangedDelegate(LOD fromLOD, LOD toLOD, bool forcedByPopulation, LODGroupToken token);

        public sealed class LODGroupToken
        {
            internal LOD Current;

            public Vector3 SphereViewPosition { get; set; }
            public bool Visible { get; set; } = true;
            public LODChangedDelegate LODChangedCallback { get; set; }

            public void Reset()
            {
                Current = default;
            }
        }

        public sealed class Population
        {
            private readonly LODGroupController mController;

            internal Population(LODGroupController controller)
            {
                mController = controller;
            }

            public int RequesterCount { get; private set; }

            public void RemoveToken(LODGroupToken token)
            {
                mController.mTokens.Remove(token);
            }

            public void AddRequesters<TRequester>(IEnumerable<TRequester> requesters)
            {
                RequesterCount = 0;
                foreach (var requester in requesters)
                    ++RequesterCount;
            }

            public void RemoveAllRequesters()
            {
                RequesterCount = 0;
            }
        }

        [SerializeField] private float[] m_LODDistances = { 50f, 100f };
        [SerializeField] private int m_PopulationBudget = 100;
        private readonly List<LODGroupToken> mTokens = new List<LODGroupToken>();

        public Population PopulationDynamics { get; private set; }

        public void SetUp()
        {
            PopulationDynamics = new Population(this);
        }

        public void TearDown()
        {
            mTokens.Clear();
        }

        public LODGroupToken CreateToken()
        {
            var token = new LODGroupToken();
            mTokens.Add(token);
            return token;
        }

        private void LateUpdate()
        {
            var forced = PopulationDynamics != null && PopulationDynamics.RequesterCount > m_PopulationBudget;
            foreach (var token in mTokens.ToArray())
            {
                var distance = Vector3.Distance(transform.position, token.SphereViewPosition);
                var level = 0;
                while (level < m_LODDistances.Length && distance >= m_LODDistances[level])
                    ++level;
                if (forced && level < m_LODDistances.Length)
                    ++level;
                var lod = new LOD(level, level < m_LODDistances.Length);
                if (lod.Equals(token.Current))
                    continue;
                var from = token.Current;
                token.Current = lod;
                token.LODChangedCallback?.Invoke(from, lod, forced, token);
            }
        }
    }
}
