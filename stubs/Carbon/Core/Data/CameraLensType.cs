// Stand-in for the Carbon engine's camera lens kinds (Carbon.Core.Data).
namespace Carbon.Core.Data
{
    public enum CameraLensType
    {
        Normal,
        Wide,
        Telephoto
    }
}
