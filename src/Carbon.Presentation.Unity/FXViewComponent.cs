using System;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Double;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Carbon.Presentation.Unity
{
    public struct FXElementTransformBinding
    {
        public FXElement Element;
        public Transform Transform;

        public FXElementTransformBinding(FXElement element, Transform transform)
        {
            Element = element;
            Transform = transform;
        }
    }
}
