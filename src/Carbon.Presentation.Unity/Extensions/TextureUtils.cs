/*
 * Declares TextureUtils as a static class that holds no members.
 */
namespace Carbon.Presentation.Unity
{
    public static class TextureUtils
    {
    }
}
