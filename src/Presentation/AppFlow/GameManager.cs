namespace Carbon.Presentation.AppFlow
{
    using Carbon.Presentation.Unity;

    /// <summary>
    /// The game's app flow: holds the gameplay camera service while it is set up.
    /// </summary>
    public static class GameManager
    {
        public static CameraService CameraService { get; private set; }

        public static void SetUp(CameraService cameraService)
        {
            CameraService = cameraService;
        }

        public static void TearDown()
        {
            CameraService = null;
        }
    }
}
