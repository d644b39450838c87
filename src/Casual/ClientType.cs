/*
 * Numbers the two client platforms: Android as 1, iOS as 2.
 */
namespace Casual
{
    public enum ClientType
    {
        Android = 1,
        IOS = 2,
    }
}
