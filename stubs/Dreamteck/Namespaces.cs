// Stand-in for Dreamteck Splines (Dreamteck, Dreamteck.Splines), written for this game's calls.
// The game only names these namespaces in using lines; a namespace exists in the assembly only
// through a type, so each holds one internal marker type and nothing else.
namespace Dreamteck
{
    internal static class NamespaceMarker
    {
    }
}

namespace Dreamteck.Splines
{
    internal static class NamespaceMarker
    {
    }
}
