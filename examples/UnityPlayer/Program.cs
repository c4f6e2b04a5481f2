// Plays Unity's part for the presentation: loads the scene (PresentationBootstrap on a GameObject with what the scene
// gives it), runs the stand-in player loop for some frames and prints the scene's objects.
using System;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        private const int kFrames = 60;
        private const float kFrameTime = 1f / 30f;

        public static int Main()
        {
            Scene.Load();

            for (var frame = 0; frame < kFrames; ++frame)
            {
                PlayerLoop.RunFrame(kFrameTime);
            }

            Console.WriteLine($"Ran {Time.frameCount} frames ({Time.time:F2} s). Scene:");
            foreach (var root in PlayerLoop.RootObjects)
            {
                if ((root.hideFlags & HideFlags.HideInHierarchy) == 0)
                {
                    Print(root.transform, 1);
                }
            }

            PlayerLoop.Shutdown();
            return 0;
        }

        private static void Print(Transform transform, int depth)
        {
            var components = string.Join(", ", Array.ConvertAll(transform.gameObject.GetComponents<Component>(), c => c.GetType().Name));
            Console.WriteLine($"{new string(' ', depth * 2)}{transform.name} at {transform.position} [{components}]");
            for (var i = 0; i < transform.childCount; ++i)
            {
                Print(transform.GetChild(i), depth + 1);
            }
        }
    }
}
