// Stand-in for Rhino's SDK: the namespace Rhino.DocObjects.Custom. Plug-ins only name it in a using
// directive and call nothing in it; a namespace is seen from another assembly only through a type in it,
// hence the one empty internal type.
namespace Rhino.DocObjects.Custom
{
    internal static class NamespaceMarker { }
}
