/*
 * Lays out an Arranger's prefab copies in a straight line from this object's position, stepping
 * m_Margin units per copy along one of four local axes chosen by m_Orientation.
 */
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class RowArranger : Arranger
    {
        [SerializeField] private int m_Margin = 3;
        [SerializeField] private ArrangerOrientation m_Orientation = ArrangerOrientation.NegativeX;

        private Transform mTransform;

        /// <summary>
        /// Caches the transform for Start and Direction.
        /// </summary>
        public void Awake()
        {
            mTransform = transform;
        }

        // Lays the group out in a row: instance i at i * margin along the orientation.
        void Start()
        {
            InstantiatePrefabGroup();

            for (var i = 0; i < mInstances.Length; ++i)
            {
                // Example: with a margin of 3 and NegativeX, instance 0 sits at the arranger's
                // position and instance 2 sits six units along -right. These world positions are
                // set only once; after that the children move with their parent.
                mInstances[i].transform.position = mTransform.position + Direction() * (i * m_Margin);
            }
        }

        Vector3 Direction()
        {
            // Fills the cache when Direction runs before Awake has.
            if (mTransform == null)
            {
                mTransform = transform;
            }

            Vector3 direction;
            
            switch (m_Orientation)
            {
                case ArrangerOrientation.PositiveX:
                    direction = mTransform.right;
                    break;
                case ArrangerOrientation.NegativeX:
                    direction  = -mTransform.right;
                    break;
                case ArrangerOrientation.PositiveZ:
                    direction = mTransform.forward;
                    break;
                case ArrangerOrientation.NegativeZ:
                    direction = -mTransform.forward;
                    break;
                default:
                    // An orientation value outside the four handled cases throws.
                    throw new System.ArgumentOutOfRangeException();
            }

            return direction;
        }
    }
}
