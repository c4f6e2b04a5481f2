// The scene Unity would load for the presentation: the UI event system, a canvas with the tactical map's frustum
// indicators, the main camera with its Cinemachine brain and LOD controller, the gameplay camera rig, the ground, the
// asset holders with the tank model prefab, the attribute database (the FX pool's settings, the game's attributes with
// the damage view's FX, and the session audio's blueprints), the audio settings and the map, and the GameObject that
// holds PresentationBootstrap with the settings the scene serializes into it. Then the asset bundles with the FX
// prefabs (a spark, a glow that plays until it is stopped, a laser, a missile trail, smoke and fire) are loaded.
using System;
using System.IO;
using Carbon.Attributes;
using Carbon.Audio.Unity;
using Carbon.Core.Collections;
using Carbon.Core.Data;
using Carbon.Core.Grid;
using Carbon.Core.Map;
using Carbon.Core.Numerics;
using Carbon.Core.Unity;
using Carbon.Core.Unity.Data;
using Carbon.Presentation.Data;
using Carbon.Presentation.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.ModelViewTypes;
using Carbon.UI;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    /// <summary>
    /// Keeps the objects Load builds, so a caller can reach the bootstrap, cameras, prefabs and
    /// attributes after loading. Every property is set only inside Load.
    /// </summary>
    public sealed class Scene
    {
        /// <summary>
        /// The PresentationBootstrap on the Presentation GameObject; its Services hold the
        /// AssetBundleManager that the FX prefabs are added to at the end of Load.
        /// </summary>
        public PresentationBootstrap Bootstrap { get; private set; }
        public Camera MainCamera { get; private set; }
        public GameObject PanRig { get; private set; }
        public CameraLensKit LensKit { get; private set; }
        /// <summary>
        /// Three virtual cameras under PanRig, one for each CameraLensType value 0 to 2, handed to
        /// LensKit as its m_VirtualCameras.
        /// </summary>
        public GameObject[] LensCameras { get; private set; }
        public UIDeformableSprite FrustumIndicator { get; private set; }
        public UICameraFrustumDrawer FrustumDrawer { get; private set; }
        public GameObject TankPrefab { get; private set; }
        /// <summary>
        /// Ally first, then Enemy, in the order of ResourceMaterialAssetHolder.MaterialType, whose
        /// values index this array.
        /// </summary>
        public Material[] OverrideMaterials { get; private set; }
        public Texture2D[] PowerGridDecals { get; private set; }
        /// <summary>
        /// PresentationBootstrap.Awake takes the SpawnProperties of the first database pool whose
        /// Target is FXPool, so this entry sizes the FX pool.
        /// </summary>
        public UnityObjectPoolAttributes FXPool { get; private set; }
        /// <summary>
        /// Spark, Glow, Laser and MissileTrail are made by FXAsset once the bootstrap has woken.
        /// Smoke and Fire are made earlier because GameAttributes refers to them, and their prefabs
        /// are added under their Urls at the end of Load.
        /// </summary>
        public StreamableAssetDescriptor SparkFX { get; private set; }
        public StreamableAssetDescriptor GlowFX { get; private set; }
        public StreamableAssetDescriptor LaserFX { get; private set; }
        public StreamableAssetDescriptor MissileTrailFX { get; private set; }
        public StreamableAssetDescriptor SmokeFX { get; private set; }
        public StreamableAssetDescriptor FireFX { get; private set; }
        public GameAttributes GameAttributes { get; private set; }
        public GlobalAudioAttributes GlobalAudio { get; private set; }

        /// <summary>
        /// Builds the scene in an order Awake relies on. The EventSystem comes first, since the
        /// bootstrap reads EventSystem.current. Then come every object and setting the bootstrap's
        /// serialized fields point at. Then comes the Presentation GameObject, kept inactive while
        /// its fields are set, so that PresentationBootstrap.Awake, which reads them, runs only
        /// when the object is activated. FX prefabs come last, because the AssetBundleManager they
        /// are added to is created by that Awake.
        /// </summary>
        public static Scene Load()
        {
            var scene = new Scene();
            new GameObject("EventSystem", typeof(EventSystem), typeof(OrcaStandaloneInputModule));

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(OrcaGraphicRaycaster));
            // With ignoreReversedGraphics off, the raycaster also hits UI graphics that face away
            // from the camera.
            canvas.GetComponent<OrcaGraphicRaycaster>().ignoreReversedGraphics = false;
            // The tactical map sits at (1700, 160) and is 320 by 240; the frustum indicator and
            // drawer are placed at the same position.
            var tacticalMap = UIObject("TacticalMap", canvas, new Vector3(1700f, 160f, 0f), new Vector2(320f, 240f));
            tacticalMap.AddComponent<Image>();
            scene.FrustumIndicator = UIObject("FrustumIndicator", tacticalMap, new Vector3(1700f, 160f, 0f), new Vector2(80f, 60f)).AddComponent<UIDeformableSprite>();
            scene.FrustumIndicator.sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            scene.FrustumDrawer = UIObject("FrustumDrawer", tacticalMap, new Vector3(1700f, 160f, 0f), new Vector2(320f, 240f)).AddComponent<UICameraFrustumDrawer>();
            // Left out of raycasts so the pointer reaches the map image under the drawer.
            scene.FrustumDrawer.raycastTarget = false;
            scene.FrustumDrawer.Scale = new Vector2(320f, 240f);
            // Scale is the map's size and Offset is its lower-left corner under the default centre
            // pivot: 1700 - 320 / 2 = 1540 and 160 - 240 / 2 = 40.
            scene.FrustumDrawer.Offset = new Vector2(1540f, 40f);

            // The brain goes to the camera settings and the LODGroupController goes to the
            // bootstrap; CarbonRaycaster later casts from the brain's output camera.
            var mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(CinemachineBrain), typeof(LODGroupController));
            scene.MainCamera = mainCamera.GetComponent<Camera>();
            UICamera.Camera = scene.MainCamera;

            // PanRig parents the FreeLook and lens cameras and is passed to the RTSCameraRig as
            // m_PanRig.
            scene.PanRig = new GameObject("PanRig", typeof(BoxCollider));
            var freeLook = new GameObject("FreeLook", typeof(CinemachineFreeLook));
            freeLook.transform.SetParent(scene.PanRig.transform);
            // Three orbits, top to bottom, each with equal height and radius: 60, 45 and 30.
            freeLook.GetComponent<CinemachineFreeLook>().m_Orbits = new[] { new CinemachineFreeLook.Orbit(60f, 60f), new CinemachineFreeLook.Orbit(45f, 45f), new CinemachineFreeLook.Orbit(30f, 30f) };
            // Tilts the free-look camera down 45 degrees about x.
            freeLook.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            scene.LensCameras = new GameObject[3];
            for (var i = 0; i < scene.LensCameras.Length; ++i)
            {
                // Each lens camera is named from the enum value of its index and starts inactive.
                scene.LensCameras[i] = new GameObject($"Lens {(CameraLensType)i}", typeof(CinemachineVirtualCamera));
                // With worldPositionStays false, each camera keeps its local transform as created
                // and sits at the rig's origin.
                scene.LensCameras[i].transform.SetParent(scene.PanRig.transform, false);
                scene.LensCameras[i].SetActive(false);
            }
            // Inactive like the lens cameras; VirtualCameraSettings holds it as
            // mTacticalMapCamera.
            var tacticalMapCamera = new GameObject("TacticalMapCamera", typeof(CinemachineVirtualCamera));
            tacticalMapCamera.SetActive(false);

            var ground = new GameObject("Ground", typeof(BoxCollider));
            // Put on the terrain layer, the only layer in CarbonRaycaster's CameraRaycastPlane
            // mask and in Layers.PositionOnlyTargetingRaycast.
            ground.layer = Layers.kTerrainLayer;
            ground.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
            // A centre y of -0.5 and a height of 1 put the top face at y = 0, and the 200 by 200
            // box covers x and z from -100 to 100.
            ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            TerrainRenderingBufferManager.HasChunkBuffers = true;

            scene.LensKit = new CameraLensKit();
            // SerializedFields.Set writes a serialized field named by a string, so each name here
            // must match the target type's field exactly. Renaming a field in, say,
            // PresentationBootstrap needs the same change here.
            SerializedFields.Set(scene.LensKit, "m_VirtualCameras", scene.LensCameras);
            var rig = new RTSCameraRig();
            SerializedFields.Set(rig, "m_PanRig", scene.PanRig);
            SerializedFields.Set(rig, "m_CameraLensKit", scene.LensKit);
            var virtualCameras = new VirtualCameraSettings();
            SerializedFields.Set(virtualCameras, "mTacticalMapCamera", tacticalMapCamera);
            var tacticalMapSettings = new TacticalMapSettings();
            SerializedFields.Set(tacticalMapSettings, "mTacticalMapFrustumIndicator", scene.FrustumIndicator);
            var cameraServiceSettings = new CameraServiceSettings();
            SerializedFields.Set(cameraServiceSettings, "m_TopOffset", 0.05f);
            SerializedFields.Set(cameraServiceSettings, "m_LeftOffset", 0.05f);
            SerializedFields.Set(cameraServiceSettings, "m_CameraSpeed", 1f);
            SerializedFields.Set(cameraServiceSettings, "m_KeyPanAmplitute", 1f);
            // The camera settings gather the rig, the inactive tactical map camera, the frustum
            // indicator, the main camera and its brain.
            SerializedFields.Set(cameraServiceSettings, "m_GameplayCamera", rig);
            SerializedFields.Set(cameraServiceSettings, "m_VirtualCameras", virtualCameras);
            SerializedFields.Set(cameraServiceSettings, "m_TacticalMapSettings", tacticalMapSettings);
            SerializedFields.Set(cameraServiceSettings, "m_DecoratorCamera", scene.MainCamera);
            SerializedFields.Set(cameraServiceSettings, "m_CinemachineBrain", mainCamera.GetComponent<CinemachineBrain>());
            var inputServiceSettings = new InputServiceSettings();
            SerializedFields.Set(inputServiceSettings, "m_DoubleTapTimeInSeconds", 0.3f);
            SerializedFields.Set(inputServiceSettings, "m_AtRestTimeoutInSeconds", 0.5f);

            // The holder's arrays are indexed by model id, so the tank prefab, its
            // ModelViewAttributes and its skeleton all sit at index 0.
            var presentationAssets = new PresentationAssetHolder();
            // Hull and Turret become child objects of the prefab, and the submesh definitions and
            // the Weapon skeleton binding below use those names.
            scene.TankPrefab = Prefab("Tank", "Hull", "Turret");
            SerializedFields.Set(presentationAssets, "m_ModelVisualisers", new[] { scene.TankPrefab });
            var tankSubmeshes = new ModelSubmeshCollection
            {
                new ModelSubmeshDefinition { Type = SubmeshTypes.Neutral, ModelBone = "Hull" },
                new ModelSubmeshDefinition { Type = SubmeshTypes.Team1, ModelBone = "Turret" }
            };
            // Hull is the neutral submesh and Turret the Team1 submesh, both on the Default
            // rendering layer.
            SerializedFields.Set(presentationAssets, "m_ModelViewAttributes", new[] { new ModelViewAttributes { Submeshes = tankSubmeshes, RenderingLayer = "Default" } });
            var tankSkeleton = new SkeletonAttributes();
            tankSkeleton.Bone.Add(new SkeletonBindingAttributes { Type = BindableSkeletons.Weapon, ID = "Turret" });
            SerializedFields.Set(presentationAssets, "m_SkeletonAttributes", new[] { tankSkeleton });
            var materialAssets = new ResourceMaterialAssetHolder();
            scene.OverrideMaterials = new[] { new Material("Ally", "_MainTex", "_Color"), new Material("Enemy", "_MainTex", "_Color") };
            SerializedFields.Set(materialAssets, "m_ModelViewMaterials", scene.OverrideMaterials);
            var blueprintAssets = new BlueprintAssetHolder();
            // One decal per faction, named Grid0 and Grid1, each 128 by 128.
            scene.PowerGridDecals = new[] { new Texture2D(128, 128) { name = "Grid0" }, new Texture2D(128, 128) { name = "Grid1" } };
            SerializedFields.Set(blueprintAssets, "m_PowerGridGridDecals", scene.PowerGridDecals);
            // The easing uses the identity curve (time => time), rates of 0.25 and a limit of 2;
            // the bootstrap passes it to SightViewInitializer.
            var sightViewEasing = new SightViewEasingAttributes
            {
                ScaleEasingParameters = new Easing<float>.Parameters(1f, time => time),
                DistanceRate = 0.25f,
                CurrentRate = 0.25f,
                EasingLimit = 2f
            };

            // Entries are added under path keys, but the bootstrap finds them by type with Query,
            // not by key.
            var attributeDatabase = new AttributeDatabase();
            scene.FXPool = new UnityObjectPoolAttributes { Target = UnityObjectPoolAttributes.TargetPool.FXPool };
            // At most 64 FX instances; FXPolicyRecycleOldestInstances is the only policy given for
            // exceeding that limit.
            scene.FXPool.SpawnProperties.MaxInstances = 64;
            scene.FXPool.SpawnProperties.SpawnPolicies = new SpawnPolicySet { MaxInstancesLimitPolicies = new Reference<SpawnLimitExceededPolicy>[] { new FXPolicyRecycleOldestInstances() } };
            attributeDatabase.Add("Pools/FX", scene.FXPool);
            scene.SmokeFX = new StreamableAssetDescriptor("FX/Smoke", StreamableAssetDescriptor.eAssetClass.VFX);
            scene.FireFX = new StreamableAssetDescriptor("FX/Fire", StreamableAssetDescriptor.eAssetClass.VFX);
            // Damage FX heights above the entity: low smoke 1, high smoke 2, basic fire 0, intense
            // fire 1, and intense physical fire with smoke 2.
            scene.GameAttributes = new GameAttributes
            {
                DamageViewLowSmokeColorFXBindings = DamageFX(scene.SmokeFX, 1f),
                DamageViewHighSmokeColorFXBindings = DamageFX(scene.SmokeFX, 2f),
                DamageViewFireBasicFXBinding = DamageFX(scene.FireFX, 0f),
                DamageViewFireIntenseFXBinding = DamageFX(scene.FireFX, 1f),
                DamageViewFireIntensePhysicalAndSmokeFXBinding = DamageFX(scene.FireFX, 2f)
            };
            attributeDatabase.Add("Game", scene.GameAttributes);
            // Only the music blueprint uses the music audio object, and the Ops blueprint also
            // carries SpeechViewAttributes.
            scene.GlobalAudio = new GlobalAudioAttributes
            {
                MusicEntityBlueprint = AudioBlueprint("Music", true),
                AmbienceEntityBlueprint = AudioBlueprint("Ambience", false),
                NISEntityBlueprint = AudioBlueprint("NIS", false),
                OpsEntityBlueprint = AudioBlueprint("Ops", false).Add(new SpeechViewAttributes())
            };
            attributeDatabase.Add("Audio/Global", scene.GlobalAudio);
            // The control source CSV is read from an Audio folder under the program's base
            // directory.
            var audioSettings = new AudioServiceSettings { ControlSourceDefinitionsPath = Path.Combine(AppContext.BaseDirectory, "Audio", "AudioParameterControlSources.csv") };
            // The map the bootstrap serves; its grid space also bounds the gameplay camera rig.
            var gameMap = new RTSGameMap(new GridRect(-100, -100, 200, 200));

            var presentation = new GameObject("Presentation");
            presentation.SetActive(false);
            scene.Bootstrap = presentation.AddComponent<PresentationBootstrap>();
            SerializedFields.Set(scene.Bootstrap, "m_InputServiceSettings", inputServiceSettings);
            SerializedFields.Set(scene.Bootstrap, "m_CameraServiceSettings", cameraServiceSettings);
            SerializedFields.Set(scene.Bootstrap, "m_ConfineCursor", true);
            SerializedFields.Set(scene.Bootstrap, "m_LODGroupController", mainCamera.GetComponent<LODGroupController>());
            SerializedFields.Set(scene.Bootstrap, "m_SightViewEasingAttributes", sightViewEasing);
            SerializedFields.Set(scene.Bootstrap, "m_PresentationAssetHolder", presentationAssets);
            SerializedFields.Set(scene.Bootstrap, "m_ResourceMaterialAssetHolder", materialAssets);
            SerializedFields.Set(scene.Bootstrap, "m_BlueprintAssetHolder", blueprintAssets);
            SerializedFields.Set(scene.Bootstrap, "m_AttributeDatabase", attributeDatabase);
            SerializedFields.Set(scene.Bootstrap, "m_AudioServiceSettings", audioSettings);
            SerializedFields.Set(scene.Bootstrap, "m_GameMap", gameMap);
            presentation.SetActive(true);

            // Exists only after Awake, which adds the AssetBundleManager component and registers
            // it as a service.
            var bundles = scene.Bootstrap.Services.Get<AssetBundleManager>();
            // Spark plays for 2 s, while Glow has a lifetime of 0 and plays until it is stopped.
            scene.SparkFX = FXAsset(bundles, "FX/Spark", FXPrefab("Spark", 2f));
            scene.GlowFX = FXAsset(bundles, "FX/Glow", FXPrefab("Glow", 0f));
            var laser = FXPrefab("Laser", 2f, typeof(LineRenderer), typeof(LaserLineRender));
            // The laser lasts 0.5 s, and its magnitude curve rises from 0 at distance 0 to 1 at
            // distance 50.
            laser.GetComponent<LaserLineRender>().Settings = new LaserLineRenderSettings
            {
                DurationInSeconds = 0.5f,
                IterationCount = 8,
                MagnitudeDistanceCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(50f, 1f)),
                Displacement = 0.02f,
                WaveAmplitude = 0.5f,
                WaveFrequencyInHertz = 2f,
                TurbulenceRateInHertz = 1f,
                CollisionSkin = 0.1f
            };
            scene.LaserFX = FXAsset(bundles, "FX/Laser", laser);
            var missileTrail = FXPrefab("MissileTrail", 0f, typeof(LineRenderer), typeof(MissileLineRender));
            // The trail's shared material carries _LineColor and _EdgeColor rather than the model
            // materials' _MainTex and _Color.
            missileTrail.GetComponent<LineRenderer>().sharedMaterial = new Material("Trail", "_LineColor", "_EdgeColor");
            // MissileLineRender's settings are written by name into its m_Settings field through
            // SerializedFields, while the laser's settings are assigned directly.
            SerializedFields.Set(missileTrail.GetComponent<MissileLineRender>(), "m_Settings", new MissileLineRenderSettings
            {
                MaxPoints = 32,
                Spawnrate = 64f,
                SegmentLength = 0.5f,
                RotationRate = 90f,
                WindStrength = 1f,
                SpreadCoeficient = 4f
            });
            scene.MissileTrailFX = FXAsset(bundles, "FX/MissileTrail", missileTrail);
            // Smoke and Fire are registered under SmokeFX.Url and FireFX.Url, the descriptors that
            // the damage FX bindings in GameAttributes hold.
            bundles.AddAsset(scene.SmokeFX.Url, FXPrefab("Smoke", 0f));
            bundles.AddAsset(scene.FireFX.Url, FXPrefab("Fire", 0f));
            return scene;
        }

        // A prefab asset: not part of the scene, its instances are.
        public static GameObject Prefab(string name, params string[] meshes)
        {
            // HideAndDontSave includes HideInHierarchy, so Program skips this root when it prints
            // the scene.
            var prefab = new GameObject(name) { hideFlags = HideFlags.HideAndDontSave };
            // The template stays inactive; its instances are the ones that take part in the scene.
            prefab.SetActive(false);
            foreach (var mesh in meshes)
            {
                // Each mesh name becomes a child with a MeshRenderer and a material of the same
                // name.
                var part = new GameObject(mesh, typeof(MeshRenderer));
                part.transform.SetParent(prefab.transform);
                part.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(mesh, "_MainTex", "_Color") };
            }
            return prefab;
        }

        // An FX prefab: its FX element plays for its lifetime (none: until it is stopped).
        public static GameObject FXPrefab(string name, float lifetime, params System.Type[] components)
        {
            // Hidden and inactive like the templates Prefab makes.
            var prefab = new GameObject(name) { hideFlags = HideFlags.HideAndDontSave };
            prefab.SetActive(false);
            // The extra component types are added after FXElement, in the order given.
            prefab.AddComponent<FXElement>().Lifetime = lifetime;
            foreach (var component in components)
                prefab.AddComponent(component);
            return prefab;
        }

        // An FX the damage view binds to its entity, grey when the team has no colour.
        private static BoundFXAttribute DamageFX(StreamableAssetDescriptor asset, float height)
        {
            // The offset points straight up by height: a height of 2 gives (0, 2, 0).
            return new BoundFXAttribute { PrefabAssetDescriptor = asset, LocalPositionOffset = new Vector3(0f, height, 0f), TeamColoringMethod = FxTeamColoringMethod.UnassignedTeamColorDefaultToGreyTeam };
        }

        // A session's audio object: an entity with an audio view only.
        private static EntityBlueprint AudioBlueprint(string name, bool useMusicAudioObject)
        {
            // The blueprint carries its name and a single AudioViewAttributes.
            return new EntityBlueprint { Name = name }.Add(new AudioViewAttributes { UseMusicAudioObject = useMusicAudioObject });
        }

        private static StreamableAssetDescriptor FXAsset(AssetBundleManager bundles, string path, GameObject prefab)
        {
            // The bundle manager must already exist, so this runs only after the bootstrap has
            // woken; the returned descriptor uses the same path.
            bundles.AddAsset(path, prefab);
            return new StreamableAssetDescriptor(path, StreamableAssetDescriptor.eAssetClass.VFX);
        }

        private static GameObject UIObject(string name, GameObject parent, Vector3 position, Vector2 size)
        {
            // RectTransform and CanvasRenderer let a graphic added later, such as an Image, draw
            // under the canvas.
            var uiObject = new GameObject(name, typeof(RectTransform), typeof(CanvasRenderer));
            uiObject.transform.SetParent(parent.transform);
            // Set after parenting, as a world position; with the default centre pivot it is the
            // element's centre.
            uiObject.transform.position = position;
            ((RectTransform)uiObject.transform).sizeDelta = size;
            return uiObject;
        }
    }
}
