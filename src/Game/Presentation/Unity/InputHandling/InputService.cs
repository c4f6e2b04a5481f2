/*
 * Polls an input source each update and turns its state into handler calls and queryable flags.
 * Once SetSource has picked the Unity or Graphite source, Tick (run through the update registry it
 * binds to) refreshes the source, fires the per-key down and up stacks with the keyboard lock,
 * then handles the mouse: resting detection, dead zones, click stacks, modifier flags, scroll and
 * move events. Callers fetch key stacks lazily by key code and add handlers to them. Lockers held
 * in two collections decide whether controls and the keyboard are locked. The most recently
 * constructed instance is exposed as Singleton.
 */
using System;
using System.Collections.Generic;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Metrics;
using Carbon.Core.Services;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class InputService : IDisposable, IUpdate, IUse<IUpdateRegistry>
    {
        public enum InputSourceType
        {
            SourceUnity,
            SourceGraphite
        }

        public bool MouseResting { get; private set; }
        public bool IsLeftClickDown { get; private set; }
        public bool IsRightClickDown { get; private set; }

        public bool IsLeftShiftDown { get; private set; }
        public bool IsRightShiftDown { get; private set; }

        public bool IsLeftAltDown { get; private set; }
        public bool IsRightAltDown { get; private set; }

        public bool IsLeftCtrlDown { get; private set; }
        public bool IsRightCtrlDown { get; private set; }

        /// <summary>
        /// True while at least one locker registered through SetLockoutControls remains.
        /// </summary>
        public bool IsInputLocked
        {
            get { return mLockoutControls; }
        }

        public bool IsClickDown
        {
            get { return IsLeftClickDown || IsRightClickDown; }
        }

        public bool IsShiftDown
        {
            get { return IsLeftShiftDown || IsRightShiftDown; }
        }

        public bool IsAltDown
        {
            get { return IsLeftAltDown || IsRightAltDown; }
        }

        public bool IsCtrlDown
        {
            get { return IsLeftCtrlDown || IsRightCtrlDown; }
        }

        public ClickInputHandlerStack RightClickDownActionList { get; private set; }
        public ClickInputHandlerStack RightClickUpActionList { get; private set; }
        public ClickInputHandlerStack LeftClickDownActionList { get; private set; }
        public ClickInputHandlerStack LeftClickUpActionList { get; private set; }
        public AxisInputHandlerStack MouseScrollActionList { get; private set; }
        public event Action<Vector3> MouseMove;
        public event Action<Vector3> MouseRestingStart;
        public event Action MouseRestingStop;

        public InputServiceSettings InputServiceSettings { get { return mInputServiceSettings; } }

        // Unity's mouse pointer.
        public const int kKeyboardMouseCursorID = -1;

        /// <summary>
        /// Set by every constructor call, so the last instance built wins; Dispose clears it only
        /// when it still points at the instance being disposed.
        /// </summary>
        public static InputService Singleton { get; private set; }
        public int KeyboardMouseCursorID { get { return kKeyboardMouseCursorID; } }

        private readonly InputServiceSettings mInputServiceSettings;
        /// <summary>
        /// Stacks exist only for keys requested through GetKeyDownHandlerStack or
        /// GetKeyUpHandlerStack, and only those keys are polled in Tick.
        /// </summary>
        private Dictionary<KeyCode, KeyInputHandlerStack> mKeyDownActionDictionary;
        private Dictionary<KeyCode, KeyInputHandlerStack> mKeyUpActionDictionary;
        /// <summary>
        /// Scratch lists reused each tick to hold the matched keys before their stacks run.
        /// </summary>
        private Collection<KeyValuePair<KeyCode, KeyInputHandlerStack>> mKeyDownsForFrame;
        private Collection<KeyValuePair<KeyCode, KeyInputHandlerStack>> mKeyUpsForFrame;
        /// <summary>
        /// Objects currently holding the control lock; each locker is stored once.
        /// </summary>
        private readonly Collection<object> mLockingObjects;
        private readonly Collection<object> mLockingKeyboardObjects;

        private bool mIsMouseInDeadZone;
        /// <summary>
        /// Zones added since the last tick; they are tested once and cleared at the start of each
        /// Tick, so callers must re-add them every frame to keep them active.
        /// </summary>
        private readonly Collection<Rect> mDeadMouseZones;
        /// <summary>
        /// Null until SetSource is called, and Tick reads it without a check, so SetSource must run
        /// before the first update.
        /// </summary>
        private IInputSource mSource;
        private UnityInputSource mStandardInput;
        private GraphiteInputSource mGraphiteInput;
        private Vector3 mLastMousePosition;
        /// <summary>
        /// Unscaled seconds the pointer has stayed at exactly the same position; reset to zero on
        /// any movement.
        /// </summary>
        private float mTimeAtRest;
        private bool mLockoutControls;
        private bool mKeyboardLock;
        private int mLastFrameTicked;
        public Counter UserAPMCounter { get; set; }

        public InputService(InputServiceSettings inputServiceSettings)
        {
            mInputServiceSettings = inputServiceSettings;
            mKeyDownActionDictionary = new Dictionary<KeyCode, KeyInputHandlerStack>();
            mKeyUpActionDictionary = new Dictionary<KeyCode, KeyInputHandlerStack>();
            mKeyDownsForFrame = new Collection<KeyValuePair<KeyCode, KeyInputHandlerStack>>();
            mKeyUpsForFrame = new Collection<KeyValuePair<KeyCode, KeyInputHandlerStack>>();
            mLockingObjects = new Collection<object>();
            mLockingKeyboardObjects = new Collection<object>();
            mDeadMouseZones = new Collection<Rect>();
            mStandardInput = new UnityInputSource();
            mGraphiteInput = new GraphiteInputSource();
            RightClickDownActionList = new ClickInputHandlerStack();
            RightClickUpActionList = new ClickInputHandlerStack();
            LeftClickDownActionList = new ClickInputHandlerStack();
            LeftClickUpActionList = new ClickInputHandlerStack();
            MouseScrollActionList = new AxisInputHandlerStack();
            Singleton = this;
        }

        /// <summary>
        /// Controls stay locked while any locker is registered. Locking twice with the same locker
        /// stores it once, and unlocking with a locker that never locked changes nothing. Example:
        /// A locks, B locks, A unlocks leaves one locker, so controls stay locked until B unlocks.
        /// </summary>
        public void SetLockoutControls(bool isLockedOut, object locker)
        {
            if (!mLockingObjects.Contains(locker) && isLockedOut)
            {
                mLockingObjects.Add(locker);
            }
            else if (mLockingObjects.Contains(locker) && !isLockedOut)
            {
                mLockingObjects.Remove(locker);
            }
            mLockoutControls = mLockingObjects.Count > 0;
        }

        /// <summary>
        /// Same locker bookkeeping as SetLockoutControls, but it drives the keyboard flag handed to
        /// key stacks.
        /// </summary>
        public void LockKeyboard(bool isLockedOut, object locker)
        {
            if (!mLockingKeyboardObjects.Contains(locker) && isLockedOut)
            {
                mLockingKeyboardObjects.Add(locker);
            }
            else if (mLockingKeyboardObjects.Contains(locker) && !isLockedOut)
            {
                mLockingKeyboardObjects.Remove(locker);
            }
            mKeyboardLock = mLockingKeyboardObjects.Count > 0;
        }

        /// <summary>
        /// Any value other than SourceUnity selects the Graphite source.
        /// </summary>
        public void SetSource(InputSourceType inputSource)
        {
            mSource = inputSource == InputSourceType.SourceUnity
                ? mStandardInput as IInputSource
                : mGraphiteInput as IInputSource;
        }

        /// <summary>
        /// Creates an empty stack on first request, so asking for a key both returns its stack and
        /// makes Tick start polling that key.
        /// </summary>
        public KeyInputHandlerStack GetKeyDownHandlerStack(KeyCode key)
        {
            if (!mKeyDownActionDictionary.ContainsKey(key))
            {
                mKeyDownActionDictionary.Add(key, new KeyInputHandlerStack());
            }
            return mKeyDownActionDictionary[key];
        }

        public KeyInputHandlerStack GetKeyUpHandlerStack(KeyCode key)
        {
            if (!mKeyUpActionDictionary.ContainsKey(key))
            {
                mKeyUpActionDictionary.Add(key, new KeyInputHandlerStack());
            }
            return mKeyUpActionDictionary[key];
        }

        /// <summary>
        /// The source is refreshed before any key or mouse query so that edge checks compare this
        /// frame with the previous one.
        /// </summary>
        public void Tick()
        {
            ++mLastFrameTicked;
            UpdateInputState();
            CheckKeyboardDownInput();
            CheckKeyboardUpInput();
            CheckMouseInput();
        }

        private void UpdateInputState()
        {
            // Dead zones are tested before they are cleared, using the zones added during the
            // previous frame.
            ClearDeadMouseZones();
            mSource.UpdateInputState();
        }

        /// <summary>
        /// Matches are gathered before any stack runs, so a handler that requests a new key stack
        /// or calls RemoveAllHandlers does not change the dictionary mid-enumeration, which would
        /// throw. Each stack gets the keyboard lock flag, not the control lockout.
        /// </summary>
        private void CheckKeyboardDownInput()
        {
            mKeyDownsForFrame.Clear();
            var enumerator = mKeyDownActionDictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var pair = enumerator.Current;
                if (mSource.GetKeyDown(pair.Key))
                {
                    mKeyDownsForFrame.Add(pair);
                }
            }

            var count = mKeyDownsForFrame.Count;
            for (var i = 0; i < count; ++i)
            {
                mKeyDownsForFrame[i].Value.Invoke(mKeyDownsForFrame[i].Key, mKeyboardLock);
            }
        }

        /// <summary>
        /// Mirrors CheckKeyboardDownInput using release edges and the key-up stacks.
        /// </summary>
        private void CheckKeyboardUpInput()
        {
            mKeyUpsForFrame.Clear();
            var enumerator = mKeyUpActionDictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var pair = enumerator.Current;
                if (mSource.GetKeyUp(pair.Key))
                {
                    mKeyUpsForFrame.Add(pair);
                }
            }

            var count = mKeyUpsForFrame.Count;
            for (var i = 0; i < count; ++i)
            {
                mKeyUpsForFrame[i].Value.Invoke(mKeyUpsForFrame[i].Key, mKeyboardLock);
            }
        }

        /// <summary>
        /// Tracks resting as a side effect: while the position is exactly unchanged, each call adds
        /// the frame's unscaled delta, and once the total exceeds AtRestTimeoutInSeconds
        /// MouseResting turns on and MouseRestingStart fires once. Example: with a 0.5 s timeout at
        /// 60 fps it fires after about 31 still frames. Any movement, however small, ends resting,
        /// fires MouseRestingStop and zeroes the timer. Calls made outside Tick also add time.
        /// </summary>
        public Vector3 GetMousePosition()
        {
            var newMousePosition = mSource.MousePosition;
            if (Vector3.Distance(mLastMousePosition, newMousePosition) == 0)
            {
                if (!MouseResting)
                {
                    mTimeAtRest += Time.unscaledDeltaTime;
                    if (mTimeAtRest > InputServiceSettings.AtRestTimeoutInSeconds)
                    {
                        MouseResting = true;
                        if (MouseRestingStart != null)
                        {
                            MouseRestingStart(mLastMousePosition);
                        }
                    }
                }
            }
            else
            {
                if (MouseResting)
                {
                    MouseResting = false;

                    if (MouseRestingStop != null)
                    {
                        MouseRestingStop();
                    }
                }
                mTimeAtRest = 0.0f;
            }
            mLastMousePosition = newMousePosition;
            return mSource.MousePosition;
        }

        /// <summary>
        /// Keeps x in 0..width-1 and y in 0..height-1 and leaves z alone; on a 1920x1080 screen
        /// (-5, 2000, 3) becomes (0, 1079, 3).
        /// </summary>
        public Vector3 ClampPositionToGameScreenBounds(Vector3 screenPosition)
        {
            return new Vector3(Mathf.Clamp(screenPosition.x, 0, Screen.width - 1), Mathf.Clamp(screenPosition.y, 0, Screen.height - 1), screenPosition.z);
        }

        public float GetMouseScrollDelta()
        {
            return mSource.MouseScrollDelta;
        }

        /// <summary>
        /// Reports whether the button is held now, not a press edge.
        /// </summary>
        public bool IsMouseDown(int mouseButton)
        {
            return mSource.GetMouseButton(mouseButton);
        }

        public bool IsKeyDown(KeyCode key)
        {
            return mSource.GetKey(key);
        }

        public void AddDeadMouseZone(Rect zone)
        {
            mDeadMouseZones.Add(zone);
        }

        private void ClearDeadMouseZones()
        {
            mIsMouseInDeadZone = IsMouseInDeadZone();
            mDeadMouseZones.Clear();
        }

        /// <summary>
        /// The pointer's y is flipped against Screen.height so it is tested in top-down
        /// coordinates, as GUI rects use; on a 1080-pixel screen a pointer at y 100 is tested at y
        /// 980.
        /// </summary>
        private bool IsMouseInDeadZone()
        {
            var mousePosition = mSource.MousePosition;
            mousePosition.y = Screen.height - mousePosition.y;
            var zoneCount = mDeadMouseZones.Count;
            for (var i = 0; i < zoneCount; ++i)
            {
                if (mDeadMouseZones[i].Contains(mousePosition))
                {
                    return true;
                }
            }
            return false;
        }

        private void CheckMouseInput()
        {
            // This is the tick's one call to GetMousePosition, which advances the resting timer.
            var clampedMousePosition = ClampPositionToGameScreenBounds(GetMousePosition());

            // A left release counts toward UserAPMCounter unless the pointer is in a dead zone or
            // resting, and it counts even while controls are locked; the counter must be assigned
            // before the first such release.
            var leftClickWasReleased = mSource.GetMouseButtonUp(0);
            if (!mIsMouseInDeadZone && !MouseResting && leftClickWasReleased)
                UserAPMCounter.Increment();

            // Returning here also skips click stacks, scroll handlers and MouseMove for locked
            // frames.
            if (mLockoutControls)
            {
                // No click or modifier is taken while locked out: none reads as held.
                IsLeftClickDown = IsRightClickDown = IsLeftShiftDown = IsRightShiftDown = IsLeftAltDown = IsRightAltDown = IsLeftCtrlDown = IsRightCtrlDown = false;
                return;
            }

            // The click flags are press edges, true only on the tick the button goes down, while
            // the modifier flags below report keys held.
            IsLeftClickDown = mSource.GetMouseButtonDown(0);
            if (IsLeftClickDown && !mIsMouseInDeadZone)
            {
                LeftClickDownActionList.FireWorldObjectAction(clampedMousePosition);
            }

            if (leftClickWasReleased && !mIsMouseInDeadZone)
            {
                LeftClickUpActionList.FireWorldObjectAction(clampedMousePosition);
            }

            IsRightClickDown = mSource.GetMouseButtonDown(1);
            if (IsRightClickDown && !mIsMouseInDeadZone)
            {
                RightClickDownActionList.FireWorldObjectAction(clampedMousePosition);
            }

            if (mSource.GetMouseButtonUp(1) && !mIsMouseInDeadZone)
            {
                RightClickUpActionList.FireWorldObjectAction(clampedMousePosition);
            }

            IsLeftShiftDown = mSource.GetKey(KeyCode.LeftShift);
            IsRightShiftDown = mSource.GetKey(KeyCode.RightShift);

            IsLeftAltDown = mSource.GetKey(KeyCode.LeftAlt);
            IsRightAltDown = mSource.GetKey(KeyCode.RightAlt);

            IsLeftCtrlDown = mSource.GetKey(KeyCode.LeftControl);
            IsRightCtrlDown = mSource.GetKey(KeyCode.RightControl);

            var mouseScrollDelta = GetMouseScrollDelta();

            // Scroll handlers run only for a nonzero delta; the lock flag passed is always false
            // here because the locked case returned above.
            if (mouseScrollDelta < 0f || mouseScrollDelta > 0f)
            {
                MouseScrollActionList.Invoke(mouseScrollDelta, mLockoutControls);
            }

            if (MouseMove != null)
            {
                MouseMove(clampedMousePosition);
            }
        }

        /// <summary>
        /// Only the key stacks, source references, MouseMove and Singleton are cleared; click and
        /// scroll stacks and the resting events keep their handlers.
        /// </summary>
        public void Dispose()
        {
            mSource = null;
            mStandardInput = null;
            mGraphiteInput = null;
            if (mKeyDownActionDictionary != null) mKeyDownActionDictionary.Clear();
            if (mKeyUpActionDictionary != null) mKeyUpActionDictionary.Clear();
            if (mKeyDownsForFrame != null) mKeyDownsForFrame.Clear();
            if (mKeyUpsForFrame != null) mKeyUpsForFrame.Clear();
            MouseMove = null;
            if (Singleton == this) Singleton = null;
        }

        /// <summary>
        /// Key stacks are removed rather than emptied, so stacks handed out earlier stop being
        /// polled and a later request creates a fresh one.
        /// </summary>
        public void RemoveAllHandlers()
        {
            LeftClickDownActionList.Clear();
            LeftClickUpActionList.Clear();
            RightClickDownActionList.Clear();
            RightClickUpActionList.Clear();
            MouseScrollActionList.Clear();

            mKeyDownActionDictionary.Clear();
            mKeyUpActionDictionary.Clear();
        }

        void IUpdate.Update()
        {
            Tick();
        }

        /// <summary>
        /// Registering with the update registry is what makes Tick run each update.
        /// </summary>
        void IUse<IUpdateRegistry>.Bind(IUpdateRegistry service)
        {
            service.Register(this);
        }

        void IUse<IUpdateRegistry>.Unbind(IUpdateRegistry service)
        {
            service.Unregister(this);
        }
    }
}
