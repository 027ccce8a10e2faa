// Stand-in for the Unity engine (UnityEngineInternal), written for this game's calls.
namespace UnityEngineInternal
{
    // The game only imports this namespace; it names nothing in it.
    public static class APIUpdaterRuntimeServices
    {
    }
}
