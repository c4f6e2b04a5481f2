using System;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// Instantiates and attaches prefabs to a parent, and controls their setup and animation events
    /// </summary>
    [ExecuteInEditMode]
    public sealed class RuntimeAttachPrefab : MonoBehaviour {
        #region Fields

        /// <summary>
        /// Shared by every instance and created on demand for edit-mode loading, where
        /// BundleManager is not used.
        /// </summary>
        private static AssetBundleManager sEditorBundleManager;

        /// <summary>
        /// The empty object attached in place of an asset that could not be loaded, made once for all attachments.
        /// </summary>
        private static GameObject sEmptyPrefab;

        /// <summary>
        /// The attachments this will create and in the form of something akin to :
        /// 		- Creates a bankstick and attaches it to WeaponHolster
        /// 		- Creates a muzzle flash and base attaches it to MuzzleFlashBone
        /// 		- Creates a scope and attaches adses it to ADSHolster
        /// </summary>
        [Tooltip("Attachments to make")]
        public AttachmentPrefab[] Attachments;

        /// <summary>
        /// The reference to the SpawnPoolManager for pooled instantiation
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public SpawnPoolManager SpawnPool;

        /// <summary>
        /// Set from outside through BundleManager. ReloadPrefab loads through it in play mode and
        /// through the edit-time manager otherwise.
        /// </summary>
        private AssetBundleManager mBundleManager;

        /// <summary>
        /// An internal variable pointing to our AssetBundleManager component, this is here to quicken referencing.
        /// </summary>
        public AssetBundleManager BundleManager {
            [MethodImpl(Optimization.Inline)]
            get => this.mBundleManager;
            [MethodImpl(Optimization.Inline)]
            set => this.mBundleManager = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the hidden edit-time manager once. HideAndDontSave keeps it out of the hierarchy
        /// and out of saved scenes. On later calls its update is switched back on instead.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private void EditorCreateBundleManager() {
            if (sEditorBundleManager == null) {
                GameObject go = new GameObject("[Asset Bundle Manager - Editor Time]") {
                    hideFlags = HideFlags.HideAndDontSave
                };
                sEditorBundleManager = go.gameObject.AddComponent<AssetBundleManager>();
            }
            else {
                sEditorBundleManager.EntityState.EnableUpdate();
            }
        }

        /// <summary>
        /// One shared empty object stands in for every attachment whose asset could not be used.
        /// Unity's == null is true for a destroyed object, so it is recreated if destroyed.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private static GameObject GetEmptyPrefab() {
            if (sEmptyPrefab == null) {
                sEmptyPrefab = new GameObject("Empty");
            }
            return sEmptyPrefab;
        }

        /// <summary>
        /// Reloads the descriptor's asset, through the edit-time manager when not playing. The
        /// dirty flag is cleared even when there is no descriptor to load.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private void ReloadPrefab(int idx) {
            AttachmentPrefab anAttach = this.Attachments[idx];
            anAttach.IsDirty = false;
            if (anAttach.PrefabToAttach != null) {
                AssetBundleManager abm = this.mBundleManager;
                if (Application.isEditor == true && Application.isPlaying == false) {
                    this.EditorCreateBundleManager();
                    abm = sEditorBundleManager;
                }
                GameObject go = abm.LoadAssetFromAssetBundle<GameObject>(anAttach.PrefabToAttach);
                anAttach.PrefabToAttach.Asset = go;
            }
        }

        /// <summary>
        /// ExecuteInEditMode makes Start run in the editor too. Attaching is limited to play mode
        /// there, and edit-mode previews are left to RefreshPreview.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private void Start() {
            if (Application.isPlaying == true) {
                for (int i = 0; i < this.Attachments.Length; ++i) {
                    AttachmentPrefab anAttach = this.Attachments[i];
                    if (anAttach.AttachAtStart == true) {
                        this.InternalAttachPrefab(anAttach);
                    }
                }
            }
        }

        /// <summary>
        /// This will attach the prefab to its parent
        /// </summary>
        /// <param name="attachName">The attachment's unique name, if you don't know this then go to the inspector and enable Preview and view the Attachment Name field.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="attachName"/> is null, empty, or all whitespace.
        /// 
        /// -or-
        /// 
        /// When attempting to attach a prefab while not in Play Mode.
        /// </exception>
        [MethodImpl(Optimization.Inline)]
        public void AttachPrefab(string attachName) {
            // The mode is checked before the name, so any edit-mode call fails with this message.
            // Both checks throw ArgumentNullException, as documented.
            if (Application.isPlaying == false) {
                throw new ArgumentNullException("You may only attach prefabs in play mode");
            }

            if (string.IsNullOrWhiteSpace(attachName) == true) {
                throw new ArgumentNullException($"The given {nameof(attachName)} must not be null, empty, or all whitespace");
            }

            // A missing array is only logged, not thrown.
            if (this.Attachments == null) {
                Engine.Log("No Attachments are present");
                return;
            }

            // Names are compared exactly and only the first match is attached. Later entries with
            // the same name are ignored.
            for (int i = 0; i < this.Attachments.Length; ++i) {
                AttachmentPrefab anAttach = this.Attachments[i];
                if (anAttach.AttachmentName == attachName) {
                    this.InternalAttachPrefab(anAttach);
                    break;
                }
            }
        }

        /// <summary>
        /// This will remove the prefab from its parent, which means the object will be deleted from the scene.
        /// </summary>
        /// <param name="attachName">The attachment's unique name, if you don't know this then go to the inspector and enable Preview and view the Attachment Name field.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="attachName"/> is null, empty, or all whitespace.
        /// 
        /// -or-
        /// 
        /// When attempting to deattach a prefab while not in Play Mode.
        /// </exception>
        [MethodImpl(Optimization.Inline)]
        public void DetachPrefab(string attachName) {
            if (Application.isPlaying == false) {
                throw new ArgumentNullException("You may only deattach prefabs in play mode");
            }

            if (string.IsNullOrWhiteSpace(attachName) == true) {
                throw new ArgumentNullException($"The given {nameof(attachName)} must not be null, empty, or all whitespace");
            }

            if (this.Attachments == null) {
                Engine.Log("No Attachments are present");
                return;
            }

            // Names are compared exactly and only the first match is detached.
            for (int i = 0; i < this.Attachments.Length; ++i) {
                AttachmentPrefab anAttach = this.Attachments[i];
                if (anAttach.AttachmentName == attachName) {
                    this.InternalDetachPrefab(anAttach);
                    break;
                }
            }
        }

        /// <summary>
        /// Detaches all currently instantiated attachments that this controller has attached.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// When attempting to deattach a prefab while not in Play Mode.
        /// </exception>
        [MethodImpl(Optimization.Inline)]
        public void DetachAllPrefabs() {
            if (Application.isPlaying == false) {
                throw new ArgumentNullException("You may only deattach prefabs in play mode");
            }

            if (this.Attachments == null) {
                Engine.Log("No Attachments are present");
                return;
            }

            // Entries are skipped unless their instance exists, is active in the hierarchy and has
            // a parent, which is what isAttached requires.
            for (int i = 0; i < this.Attachments.Length; ++i) {
                AttachmentPrefab anAttach = this.Attachments[i];
                if (anAttach.isAttached == false) {
                    continue;
                }

                this.InternalDetachPrefab(anAttach);
            }
        }

        /// <summary>
        /// Falls back step by step so that something is always spawned. A missing attach point uses
        /// this transform, and an asset that fails to load or is not a GameObject uses the shared
        /// empty object. Only a missing descriptor spawns nothing.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private void InternalAttachPrefab(AttachmentPrefab curAttach) {
            Transform attachHouse = this.InternalFindAttachObject(curAttach);
            if (curAttach.PrefabToAttach == null) {
                Engine.Warn($"{nameof(RuntimeAttachPrefab)} is checking a {nameof(AttachmentPrefab)} entry with the name {curAttach.AttachmentName}, but the {nameof(StreamableAssetDescriptor)} is null, skipping");
                return;
            }

            if (attachHouse == null) {
                Engine.Warn($"{nameof(RuntimeAttachPrefab)} is attempting to attach {(string.IsNullOrEmpty(curAttach.PrefabToAttach.Url) ? "NO PREFAB" : curAttach.PrefabToAttach.Url)} to {curAttach.AttachPoint} on {this.transform.name} but it was not found, defaulting to its parent instead.");
                attachHouse = this.transform;
            }

            // A failed load and a non-GameObject asset both end with the shared empty object.
            if (curAttach.PrefabToAttach.TryLoadObject() == false) {
                Engine.Warn($"{nameof(RuntimeAttachPrefab)} is attempting to attach {(string.IsNullOrEmpty(curAttach.PrefabToAttach.Url) ? "NO PREFAB" : curAttach.PrefabToAttach.Url)} to {curAttach.AttachPoint} on {this.transform.name} but it was not found, defaulting to an empty object to fix scene errors.");
                curAttach.ChildPrefab = GetEmptyPrefab();
            }
            else {
                curAttach.ChildPrefab = curAttach.PrefabToAttach.Asset as GameObject;
            }

            // The as cast gives null for any asset that is not a GameObject.
            if (curAttach.ChildPrefab == null) {
                Engine.Warn($"{nameof(RuntimeAttachPrefab)} is attempting to attach {(string.IsNullOrEmpty(curAttach.PrefabToAttach.Url) ? "NO PREFAB" : curAttach.PrefabToAttach.Url)} to {curAttach.AttachPoint} on {this.transform.name} but the loaded asset was not a prefab, defaulting to an empty object to fix scene errors.");
                curAttach.ChildPrefab = GetEmptyPrefab();
            }

            // An instance attached before goes back to the pool first.
            if (curAttach.AttachedInstance != null) {
                this.SpawnPool.Despawn(curAttach.AttachedInstance);
            }

            // Spawn from the pool!
            curAttach.AttachedInstance = this.SpawnPool.Spawn(curAttach.ChildPrefab, attachHouse);
            // Position and rotation are zeroed relative to the attach point.
            curAttach.AttachedInstance.transform.localPosition = Vector3.zero;
            curAttach.AttachedInstance.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Clears the stored reference after despawning, so isAttached reads false and a later
        /// attach does not despawn it again.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private void InternalDetachPrefab(AttachmentPrefab curAttach) {
            // Desapwn from the pool!
            this.SpawnPool.Despawn(curAttach.AttachedInstance);
            curAttach.AttachedInstance = null;
        }

        /// <summary>
        /// An empty AttachPoint returns this transform. Otherwise this object and all children,
        /// inactive ones included, are searched by exact name and the first match wins. The result
        /// is null when nothing matches.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        private Transform InternalFindAttachObject(AttachmentPrefab curAttach, bool report = false) {
            // Find where to attach this prefab
            Transform attachHouse = this.transform;
            if (string.IsNullOrEmpty(curAttach.AttachPoint) == false) {
                Transform[] listChildren = attachHouse.GetComponentsInChildren<Transform>(true);
                // Stays null when no name matches. Both callers then fall back to this transform.
                attachHouse = null;
                for (int i = 0; i < listChildren.Length; ++i) {
                    if (listChildren[i].name == curAttach.AttachPoint) {
                        attachHouse = listChildren[i];
                        break;
                    }
                }
            }

            return attachHouse;
        }

        /// <summary>
        /// Edit-mode only. Spawns or removes a preview instance for each attachment according to
        /// its Preview flag. Does nothing in play mode or while disabled or inactive.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public void RefreshPreview() {
            if (Application.isPlaying == true || this.enabled == false || this.gameObject.activeInHierarchy == false) {
                return;
            }
            // The edit-time manager must exist before a dirty entry is reloaded below.
            this.EditorCreateBundleManager();
            for (int i = 0; i < this.Attachments.Length; ++i) {
                AttachmentPrefab anAttach = this.Attachments[i];
                if (anAttach.Preview == true) {
                    if (anAttach.PrefabToAttach == null) {
                        continue;
                    }

                    // Set to initial state if dirty
                    if (anAttach.IsDirty == true) {
                        this.ReloadPrefab(i);
                    }

                    Transform attachHouse = this.InternalFindAttachObject(anAttach, true);
                    if (attachHouse == null) {
                        Engine.Warn($"{nameof(RuntimeAttachPrefab)} is attempting to attach {(string.IsNullOrEmpty(anAttach.PrefabToAttach.Url) ? "NO PREFAB" : anAttach.PrefabToAttach.Url)} to {anAttach.AttachPoint} on {this.transform.name} but it was not found, defaulting to its parent instead.");
                        attachHouse = this.transform;
                    }

                    if (anAttach.PrefabToAttach.TryLoadObject() == false) {
                        Engine.Warn($"{nameof(RuntimeAttachPrefab)} is attempting to attach {(string.IsNullOrEmpty(anAttach.PrefabToAttach.Url) ? "NO PREFAB" : anAttach.PrefabToAttach.Url)} to {anAttach.AttachPoint} on {this.transform.name} but it was not found, defaulting to an empty object to fix scene errors.");
                        anAttach.ChildPrefab = GetEmptyPrefab();
                    }
                    else {
                        anAttach.ChildPrefab = anAttach.PrefabToAttach.Asset as GameObject;
                    }
                    if (anAttach.ChildPrefab == null) {
                        Engine.Warn($"{nameof(RuntimeAttachPrefab)} is attempting to attach {(string.IsNullOrEmpty(anAttach.PrefabToAttach.Url) ? "NO PREFAB" : anAttach.PrefabToAttach.Url)} to {anAttach.AttachPoint} on {this.transform.name} but the loaded asset was not a prefab, defaulting to an empty object to fix scene errors.");
                        anAttach.ChildPrefab = GetEmptyPrefab();
                    }

                    if (anAttach.AttachedInstance != null) {
                        // If the child has not changed, don't re-destroy
                        if (anAttach.AttachedInstance.name.Contains(anAttach.ChildPrefab.name) == true) {
                            // Name containment is the only test for an unchanged prefab, so a
                            // prefab whose name is part of the instance's name counts as
                            // unchanged.
                            continue;
                        }

                        // If the child has already been instantiated, destroy and fall through
                        this.SpawnPool.Despawn(anAttach.AttachedInstance);
                    }

                    // Spawn from the pool!
                    double nextTime = Time.realtimeSinceStartup + 0.6f;
                    // In edit mode the pool may not be set up yet, so it is restarted for up to
                    // 0.6 seconds of real time. After that the loop gives up.
                    while (this.SpawnPool.Alive == false || this.SpawnPool.enabled == false || this.SpawnPool.gameObject.activeInHierarchy == false) {
                        if (Time.realtimeSinceStartup >= nextTime) {
                            break;
                        }

                        this.SpawnPool.Instantiate(false);
                        this.SpawnPool.Awake();
                    }

                    // Only Alive is checked here. If the pool never came alive, this entry gets no
                    // instance.
                    if (this.SpawnPool.Alive == true) {
                        anAttach.AttachedInstance = this.SpawnPool.Spawn(anAttach.ChildPrefab, attachHouse);
                        anAttach.AttachedInstance.transform.localPosition = Vector3.zero;
                        anAttach.AttachedInstance.transform.localRotation = Quaternion.identity;
                    }
                }
                else {
                    // Turning Preview off despawns the instance and forgets the loaded prefab.
                    if (anAttach.AttachedInstance != null) {
                        // If the child has already been instantiated, destroy and fall through
                        this.SpawnPool.Despawn(anAttach.AttachedInstance);
                        anAttach.AttachedInstance = null;
                        anAttach.ChildPrefab = null;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// One inspector entry per attachment. Unity does not serialize the private fields holding
        /// the instance and loaded prefab, so they start empty after each load.
        /// </summary>
        [Serializable]
        public class AttachmentPrefab {
            #region Fields
            [Tooltip("Unique name for this particular attachment.  Used to refer to in the Animation Event")]
            public string AttachmentName;

            [Tooltip("The object to attach to this game object or specified exposed transform in this game object")]
            [UnityStreamableAssetTypeProperty(".prefab;.fbx", typeof(GameObject))]
            public StreamableAssetDescriptor PrefabToAttach;
            [Tooltip("Where to attach the prefab.  Leave blank to attach to the main game object")]
            [ObjectNameAttribute(typeof(GameObject))]
            public string AttachPoint;
            [Tooltip("Set to true to attach at spawn, false if you will trigger attachment via animation event")]
            public bool AttachAtStart;
            [Tooltip("Attach now to preview the attachment (editor flag, don't enable by default)")]
            public bool Preview;

            /// <summary>
            /// The currently attached prefab instance
            /// </summary>
            public GameObject AttachedInstance {
                [MethodImpl(Optimization.Inline)]
                get => this.mAttachedInstance;
                [MethodImpl(Optimization.Inline)]
                set => this.mAttachedInstance = value;
            }

            /// <summary>
            /// A boolean indicating if the current attachment is attached to a paren.  When true it indicates this prefab is in the scene.
            /// </summary>
            public bool isAttached {
                // An instance that exists but is inactive or has no parent counts as not attached.
                [MethodImpl(Optimization.Inline)]
                get => this.AttachedInstance != null && this.AttachedInstance.activeInHierarchy == true && this.AttachedInstance.transform.parent != null;
            }

            /// <summary>
            /// The loaded prefab from <see cref="PrefabToAttach"/>
            /// </summary>
            public GameObject ChildPrefab {
                [MethodImpl(Optimization.Inline)]
                get => this.mChildPrefab;
                [MethodImpl(Optimization.Inline)]
                set => this.mChildPrefab = value;
            }

            /// <summary>
            /// Indicates if the GameObject exists in scene
            /// </summary>
            public bool childPrefabExists {
                [MethodImpl(Optimization.Inline)]
                get => this.ChildPrefab != null;
            }
            private GameObject mAttachedInstance;
            private GameObject mChildPrefab;

            /// <summary>
            /// Flag to indicate if this attachment has been edited by the inspector
            /// </summary>
            [HideInInspector]
            public bool IsDirty;
            #endregion
        }
    }
}
