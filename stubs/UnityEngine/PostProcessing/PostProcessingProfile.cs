// Stand-in for the post-processing stack's profile asset (UnityEngine.PostProcessing); the project only holds one.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object
    {
    }
}
