/*
 * Client calls to list available gachas and to draw from one; both return typed promises from
 * App.loader and keep no state.
 */
using System;
using Core;
using Core.VO;
using Shared;

namespace Proxies
{
    public class GachaProxy : BaseProxy
    {
        public GachaProxy()
        {
        }

        [Serializable]
        private class DrawParam : BaseParam
        {
            public int gacha_code;
            public int position;

            public DrawParam(int gachaCode, int position)
            {
                gacha_code = gachaCode;
                this.position = position;
            }
        }

        public Promise<AvailableGachaResVO> Availables()
        {
            return App.loader.GetJsonPromise<AvailableGachaResVO>("/api/gachas.json", null);
        }

        /// <summary>
        /// Sends gacha_code and position in the body; the GachaDrawResVO reply includes the button
        /// used.
        /// </summary>
        public Promise<GachaDrawResVO> Draw(int gachaCode, int position)
        {
            var param = new DrawParam(gachaCode, position);
            return App.loader.PostJsonPromise<GachaDrawResVO>("/api/gachas/draw.json", param.json);
        }
    }
}
