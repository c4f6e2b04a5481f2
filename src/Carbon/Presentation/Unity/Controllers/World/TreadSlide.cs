/*
 * Scrolls a texture on tread materials in proportion to how far a tracked child transform moves
 * along a set direction. In Start, each entry first gets its own copy of its target material,
 * which is swapped into every child renderer that used the original. Start then finds the entry's
 * marker transform by name and records its position. Each Update adds the marker's signed movement
 * along TreadDirection to a running total and sets the copy's texture offset to UVMultiplier times
 * that total. OnDestroy destroys the copies.
 */
using Carbon.Core.Unity;

using System;

using UnityEngine;

public class TreadSlide : MonoBehaviour
{
	[Serializable]
	public class TreadMovementData
	{
		[Tooltip("Name of the Marker to Track for movement")]
		[ObjectName(typeof(GameObject))]
		public string ReferenceBoneName;

		[Tooltip("Direction in which the Treads turn")]
		public Vector3 TreadDirection;

		[Tooltip("Material to Update from this data")]
		public Material TargetMaterial;

		[Tooltip("Determine which direction to drive the UVs and how fast")]
		public Vector2 UVMultiplier;

		[HideInInspector]
		public Vector3 m_LastPosition;

		[HideInInspector]
		public Transform m_ReferenceBone;

		[HideInInspector]
		public float m_DistanceMoved;

		[HideInInspector]
		public Material m_MaterialInstance;
	}

	[Tooltip("Materials and Properties to Control with this Script.")]
	public TreadMovementData[] TreadMovementDatas;

	[Header("Debugging")]
	public bool m_Debug;

	/// <summary>
	/// This shader property name is passed to SetTextureOffset on every frame.
	/// </summary>
	private string m_MaterialProperty = "_MainTex";

	private string m_MaterialUVProperty;

	private void Start()
	{
		InstanceMaterials();
		InitializeTreads();
	}

	private void Update()
	{
		UpdateTreadMaterials();
	}

	private void OnDestroy()
	{
		foreach (var data in TreadMovementDatas)
		{
			Destroy(data.m_MaterialInstance);
		}
	}

	private void InstanceMaterials()
	{
		var renderers = GetComponentsInChildren<Renderer>(true);

		foreach (var data in TreadMovementDatas)
		{
			// Each entry gets its own copy, so scrolling it leaves other objects that share the
			// original material unchanged.
			data.m_MaterialInstance = new Material(data.TargetMaterial);

			foreach (var renderer in renderers)
			{
				// sharedMaterials returns a copy of the array, so the edited array must be
				// assigned back below for the swap to take effect.
				var materials = renderer.sharedMaterials;

				for (var i = 0; i < materials.Length; ++i)
				{
					if (materials[i] == data.TargetMaterial)
					{
						materials[i] = data.m_MaterialInstance;
					}
				}

				renderer.sharedMaterials = materials;
			}
		}
	}

	private void InitializeTreads()
	{
		foreach (var data in TreadMovementDatas)
		{
			foreach (var child in GetComponentsInChildren<Transform>(true))
			{
				// If several children share the name, the last one found wins. If none match,
				// m_ReferenceBone stays null and reading its position below throws.
				if (child.name == data.ReferenceBoneName)
				{
					data.m_ReferenceBone = child;
				}
			}

			// Seeding the last position here makes the first Update add zero instead of the
			// marker's whole distance from the origin.
			data.m_LastPosition = data.m_ReferenceBone.position;
		}
	}

	// The tread scrolls by the distance its marker has moved along the tread's direction.
	private void UpdateTreadMaterials()
	{
		foreach (var data in TreadMovementDatas)
		{
			var position = data.m_ReferenceBone.position;
			// Dot projects this frame's movement onto TreadDirection: moving (0,0,0.5) with
			// direction (0,0,1) adds 0.5, moving backwards subtracts, and sideways movement adds
			// nothing. A direction that is not unit length scales the result.
			data.m_DistanceMoved += Vector3.Dot(position - data.m_LastPosition, data.TreadDirection);
			data.m_LastPosition = position;

			// The offset uses the running total, not this frame's change: with UVMultiplier (0,2)
			// and 0.5 moved in total, the offset is (0,1).
			data.m_MaterialInstance.SetTextureOffset(m_MaterialProperty, data.UVMultiplier * data.m_DistanceMoved);
		}
	}
}
