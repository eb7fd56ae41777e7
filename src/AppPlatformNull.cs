/*
 * A platform that overrides nothing and keeps every base default.
 */
namespace LoG
{
    public class AppPlatformNull : AppPlatform
    {
    } 
}
