/*
 * A static helper that holds one shared AssetTransformLookup behind a public get/set property. It
 * also has static entry points for setting up a bone map lookup, for applying bone offsets to a
 * skeleton array given a model path and an attributes name, and for counting the skeletons that
 * use a binding.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core.Data;
using Carbon.Core.Services;
using Carbon.Core.Unity;

namespace Carbon.Presentation.Utility
{
	public static class BoneMapHelper
	{
		/// <summary>
		/// Because this is static, every caller of TransformLookup shares this single lookup.
		/// </summary>
		private static AssetTransformLookup _transformLookup;

		public static AssetTransformLookup TransformLookup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _transformLookup;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_transformLookup = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitBoneMapLookup()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetBoneOffsetsForSkeletons(Skeleton[] skeletons, Dictionary<BindableSkeletons, SkeletonInfo[]> bindableSkeletonToSkeletonLookup, StreamableAssetDescriptor modelPath, string attributesName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int GetNumberOfSkeletonsForBinding(Skeleton[] skeletons, BindableSkeletons binding)
		{
			return 0;
		}
	}
}
