// Stand-in for the SocialConnector plug-in: there is no share sheet, so sharing does nothing.
namespace SocialConnector
{
    public class SocialConnector
    {
        public static void Share(string text, string url, string textureUrl)
        {
        }
    }
}
