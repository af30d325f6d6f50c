// Stand-in for the engine's UnityEngine.Rendering namespace: the scripts only open it.
namespace UnityEngine.Rendering
{
    public class Placeholder
    {
    }
}
