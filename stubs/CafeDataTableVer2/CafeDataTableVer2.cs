// Plain stand-in for the CafeDataTableVer2 namespace, written for this project.
// The game only imports the namespace; nothing in it is used, so it holds one internal placeholder type.

namespace CafeDataTableVer2 {
    internal static class NamespacePlaceholder {
    }
}
