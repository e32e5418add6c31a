using System.Collections.Generic;
using Core;

namespace Scenes.Development
{
    /// <summary>
    /// The server URLs typed in on the development login, kept between starts.
    /// </summary>
    public class URLList : SavableSingleton<URLList>
    {
        public List<string> urls = new List<string>();
    }
}
