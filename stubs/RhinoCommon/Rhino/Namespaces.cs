// Stand-in for Rhino's SDK: namespaces the plug-ins name in `using` lines but take nothing from.
// A namespace exists for the compiler only when it holds a type, so each holds one empty internal class.
namespace Rhino.FileIO { internal static class NamespaceMarker { } }

namespace Rhino.Runtime { internal static class NamespaceMarker { } }

namespace Rhino.DocObjects.Custom { internal static class NamespaceMarker { } }
