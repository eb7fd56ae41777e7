/*
 * A server platform that keeps all base defaults and overrides no member.
 */
namespace LoG
{
    public class AppPlatformServer : AppPlatform
    {
    } 
}
