using UnityEngine;

namespace Core
{
    /// <summary>
    /// Waits until the effect named by waitType hands over its reply: the wait ends once json is
    /// set. The reply is the command that tells the battle server the effect has ended, so it is
    /// sent on the battle's socket (the object that BattleClient names BattleWebSocketProxy) once.
    /// </summary>
    public class WaitForResponse : CustomYieldInstruction
    {
        public string waitType { get; private set; }

        public string json;

        private bool sent;

        public WaitForResponse(string waitType)
        {
            this.waitType = waitType;
        }

        public override bool keepWaiting
        {
            get
            {
                if (json != null && !sent)
                {
                    sent = true;
                    Debug.Log("send json:" + json);
                    GameObject.Find("BattleWebSocketProxy").GetComponent<WebSocketClient>().Send(json);
                }
                return json == null;
            }
        }
    }
}
