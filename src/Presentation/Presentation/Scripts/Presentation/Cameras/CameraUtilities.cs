using UnityEngine;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    public static class CameraUtilities
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix4x4 GetWorldToScreenMatrix(this Camera cam)
        {
#if UNITY_2018_3_OR_NEWER
            Matrix4x4 fl4x4 = cam.previousViewProjectionMatrix;
            Matrix4x4 output = Matrix4x4.identity;
            output.SetColumn(0, new Vector4(fl4x4.m00, fl4x4.m10, fl4x4.m20, fl4x4.m30));
            output.SetColumn(1, new Vector4(fl4x4.m01, fl4x4.m11, fl4x4.m21, fl4x4.m31));
            output.SetColumn(2, new Vector4(-fl4x4.m02, -fl4x4.m12, -fl4x4.m22, -fl4x4.m32));
            output.SetColumn(3, new Vector4(fl4x4.m03, fl4x4.m13, fl4x4.m23, fl4x4.m33));
            return output;
#else
            return cam.previousViewProjectionMatrix;
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix4x4 GetWorldToViewportMatrix(this Camera cam)
        {
#if UNITY_2018_3_OR_NEWER
            Matrix4x4 fl4x4 = cam.previousViewProjectionMatrix;
            Matrix4x4 output = Matrix4x4.identity;
            output.SetColumn(0, new Vector4(fl4x4.m00, fl4x4.m10, fl4x4.m20, fl4x4.m30));
            output.SetColumn(1, new Vector4(fl4x4.m01, fl4x4.m11, fl4x4.m21, fl4x4.m31));
            output.SetColumn(2, new Vector4(fl4x4.m02, fl4x4.m12, fl4x4.m22, fl4x4.m32));
            output.SetColumn(3, new Vector4(fl4x4.m03, fl4x4.m13, fl4x4.m23, fl4x4.m33));
            return output;
#else
            return cam.previousViewProjectionMatrix;
#endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 WorldToViewportPoint(this Camera cam, Matrix4x4 worldToViewport, Vector3 worldPoint)
        {

            return worldToViewport.MultiplyPoint(worldPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix4x4 GetScreenToViewportMatrix(this Camera cam)
        {
            int width = cam.pixelWidth;
            int height = cam.pixelHeight;
            var screenOrigin = new Vector2(0, height);

            var mat = Matrix4x4.identity;

            mat.m00 = 1 / (float)width;
            mat.m11 = 1 / (float)height;
            mat.m03  = 0 - (screenOrigin.x / width);
            mat.m13 = -((screenOrigin.y - height) / height);

            return mat;
        }
    }
}
