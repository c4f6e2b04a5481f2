/*
 * Base component that creates m_NumElements copies of m_ArrangedPrefab as children of its own
 * transform and exposes them by index or by name. Subclasses decide when to call
 * InstantiatePrefabGroup and where to place the copies.
 */
using Carbon.Presentation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public abstract class Arranger : MonoBehaviour
    {
        [SerializeField] protected GameObject m_ArrangedPrefab = null;
        [SerializeField] protected int m_NumElements = 8;

        protected GameObject[] mInstances;

        /// <summary>
        /// Length and both indexers read mInstances, which exists only after InstantiatePrefabGroup
        /// has run. Instantiated tells callers when that has happened.
        /// </summary>
        public int Length => mInstances.Length;
        public bool Instantiated { get; private set; }

        public GameObject this[int i] => mInstances[i];

        /// <summary>
        /// Linear search that returns the first instance with that exact name, or null when none
        /// matches.
        /// </summary>
        public GameObject this[string name]
        {
            get
            {
                foreach (var instance in mInstances)
                {
                    if (instance.name == name)
                    {
                        return instance;
                    }
                }

                return null;
            }
        }

        protected void InstantiatePrefabGroup()
        {
            mInstances = new GameObject[m_NumElements];
            
            for (var i = 0; i < mInstances.Length; ++i)
            {
                mInstances[i] = Instantiate(m_ArrangedPrefab, transform);
            }

            Instantiated = true;
        }
    }
}
