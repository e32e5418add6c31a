using UnityEngine;

namespace Shared
{
    /// <summary>
    /// Waits until the current state of the animator's layer reaches normalizedTime (1 is the end
    /// of one play). The state is read on every check, so callers let a frame pass after Play.
    /// </summary>
    public class WaitForAnimation : CustomYieldInstruction
    {
        private Animator animator;
        private int layerIndex;
        private float normalizedTime;

        public WaitForAnimation(Animator animator, int layerIndex = 0, float normalizedTime = 1f)
        {
            this.animator = animator;
            this.layerIndex = layerIndex;
            this.normalizedTime = normalizedTime;
        }

        public override bool keepWaiting
        {
            get
            {
                return animator.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime < normalizedTime;
            }
        }
    }
}
