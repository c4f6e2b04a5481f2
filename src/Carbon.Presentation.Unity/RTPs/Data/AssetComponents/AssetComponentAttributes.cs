/*
 * Serves as the abstract base for per-component data on a presentation asset, storing the child
 * path that locates the component's object under the prefab's transform root. AssetAttribute keeps
 * references to these and filters them by subtype.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;

namespace Carbon.Presentation.Unity.Data
{
    public abstract class AssetComponentAttribute : ObjectBase
    {
        string _hierarchyPath;

        [PropertyMetadata(true, "Child Path", "Model", Description = "Child path in the current Prefab Transform Hierarchy")]
        public string HierarchyPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _hierarchyPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _hierarchyPath = value;
            }
        }
    }
}
