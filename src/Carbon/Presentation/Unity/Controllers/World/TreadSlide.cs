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

	private string m_MaterialProperty;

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

	private void InstanceMaterials()
	{
	}

	private void InitializeTreads()
	{
	}

	private void UpdateTreadMaterials()
	{
	}
}
