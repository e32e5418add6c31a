/*
 * Response wrapping the single episode returned by the episode show request.
 */
using System;

namespace Core.VO
{
    [Serializable]
    public class EpisodeResVO : BaseVO
    {
        public EpisodeVO episode;
    }
}
