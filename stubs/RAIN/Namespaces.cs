// Stand-in for RAIN AI, written for this game's calls.
// The game's files name these namespaces in using directives only and use no type from them,
// so each holds one internal marker type that lets the namespace resolve.

namespace RAIN.Control
{
    internal static class NamespaceMarker
    {
    }
}

namespace RAIN.Entities
{
    internal static class NamespaceMarker
    {
    }
}

namespace RAIN.Entities.Aspects
{
    internal static class NamespaceMarker
    {
    }
}

namespace RAIN.Entities.Properties
{
    internal static class NamespaceMarker
    {
    }
}

namespace RAIN.Navigation.Targets
{
    internal static class NamespaceMarker
    {
    }
}
