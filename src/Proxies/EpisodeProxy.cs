/*
 * Fetches one episode by code, posting the code in a JSON body and returning the episode wrapped
 * in EpisodeResVO. It keeps no state, so each call stands on its own.
 */
using System;
using Core;
using Core.VO;
using Shared;

namespace Proxies
{
    public class EpisodeProxy : BaseProxy
    {
        public EpisodeProxy()
        {
        }

        [Serializable]
        private class ShowEpisodeParam : BaseParam
        {
            public int code;

            public ShowEpisodeParam(int code)
            {
                this.code = code;
            }
        }

        public Promise<EpisodeResVO> ShowEpisode(int code)
        {
            var param = new ShowEpisodeParam(code).json;
            return App.loader.PostJsonPromise<EpisodeResVO>("/api/episodes/show_episode.json", param);
        }
    }
}
