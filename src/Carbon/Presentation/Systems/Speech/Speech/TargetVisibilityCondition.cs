/*
 * Passes or fails a stimulus depending on whether the target in one context slot is on or off
 * screen. TargetVisibilityConditionAttributes holds the slot and the wanted visibility, and Create
 * builds the condition from them. IsTrueFor gets the target through ConditionTargetHelpers, takes
 * its position, and projects it with the bound camera's world-to-screen matrix before ScreenHelper
 * judges it. A target without a position fails both visibility types.
 */
using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity;

namespace Carbon.Presentation.Speech
{
    public class TargetVisibilityCondition : ICondition, IUse<CameraService>
    {
        private readonly ContextSlot mSlot;
        private readonly VisibilityType mVisibility;

        private CameraService mCameraService;

        public TargetVisibilityCondition(
            ContextSlot slot,
            VisibilityType visibility)
        {
            mSlot = slot;
            mVisibility = visibility;
        }

        public bool IsTrueFor(Stimulus stimulus)
        {
            // 1: Get target from context
            var target = ConditionTargetHelpers.GetTarget(stimulus, mSlot);

            // 2: Extract target position
            UnityEngine.Vector3 targetPos;
            // Failing here means neither OnScreen nor OffScreen can pass, so a target without a
            // position is never treated as off screen.
            if (!ConditionTargetHelpers.TryGetTargetPosition(target, out targetPos))
            {
                return false;
            }

            // 3: Check visibility against screen
            var isOnScreen = ScreenHelper.IsOnScreen(mCameraService.WorldToScreenMatrix.MultiplyPoint(targetPos));

            // A visibility value other than the two handled cases falls through and fails.
            switch (mVisibility)
            {
                case VisibilityType.OnScreen: return isOnScreen;
                case VisibilityType.OffScreen: return !isOnScreen;
            }

            return false;
        }

        void IUse<CameraService>.Bind(CameraService service) { mCameraService = service; }

        void IUse<CameraService>.Unbind(CameraService service) { mCameraService = null; }

        public enum VisibilityType
        {
            OnScreen,
            OffScreen
        }
    }

    [AttributeType]
    public sealed class TargetVisibilityConditionAttributes : ConditionAttributesBase
    {
        [PropertyMetadata(true, "Slot", "", "Context to check for target")]
        public ContextSlot Slot { get; set; }

        [PropertyMetadata(true, "Visibility", "", "What type of visibility is required?")]
        public TargetVisibilityCondition.VisibilityType Visibility { get; set; }

        /// <summary>
        /// Each call builds a new condition, which keeps its own camera binding.
        /// </summary>
        public override ICondition Create()
        {
            return new TargetVisibilityCondition(
                Slot,
                Visibility);
        }
    }
}
