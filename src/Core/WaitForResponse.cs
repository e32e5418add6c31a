using UnityEngine;

namespace Core
{
    /// <summary>
    /// Waits until the effect named by waitType hands over its reply: the wait ends once json is
    /// set.
    /// </summary>
    public class WaitForResponse : CustomYieldInstruction
    {
        public string waitType { get; private set; }

        public string json;

        public WaitForResponse(string waitType)
        {
            this.waitType = waitType;
        }

        public override bool keepWaiting
        {
            get { return json == null; }
        }
    }
}
