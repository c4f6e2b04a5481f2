// Stand-in for the game's "air" base library helpers that the audio calls: IsTrue of a flag.
namespace air
{
    public static class bsl
    {
        public static bool IsTrue(bool value)
        {
            return value;
        }
    }
}
