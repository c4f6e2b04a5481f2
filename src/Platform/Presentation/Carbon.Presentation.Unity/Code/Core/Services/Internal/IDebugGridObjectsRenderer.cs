/*
 * Contract for a named debug renderer that draws grid objects and a GUI.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core;
    using Carbon.Core.Unity;

    public interface IDebugGridObjectsRenderer
    {
        void RenderObjects(UnityDebugDrawContext context);

        void DrawGUI();

        Name Name { get; set; }
    }
}
