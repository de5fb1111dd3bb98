// Part of the Unity engine stand-in: UnityEngine.Assertions, which the game imports (Map.cs) but calls nothing of.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
