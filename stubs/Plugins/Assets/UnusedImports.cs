// Stand-ins for two plugins the game imports but never uses: LINQ to GameObject (namespace Unity.Linq, imported by
// BattleReport.cs) and the SocketIO for Unity asset (namespace SocketIO, imported by App.cs; the game talks through BestHTTP).
// Each namespace holds only an internal marker, so that the imports compile and nothing is added to what the game can see.
namespace Unity.Linq
{
    internal static class ImportedButUnused
    {
    }
}

namespace SocketIO
{
    internal static class ImportedButUnused
    {
    }
}
