using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class RowArranger : Arranger
    {
        [SerializeField] private int m_Margin = 3;
        [SerializeField] private ArrangerOrientation m_Orientation = ArrangerOrientation.NegativeX;

        private Transform mTransform;

        public void Awake()
        {
            mTransform = transform;
        }

        void OnDrawGizmos()
        {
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
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
