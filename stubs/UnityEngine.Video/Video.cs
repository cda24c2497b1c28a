// Plain stand-in for UnityEngine.Video (Unity's video module), written for this project.
// The game only imports the namespace; nothing in it is used, so it holds one internal placeholder type.

namespace UnityEngine.Video {
    internal static class NamespacePlaceholder {
    }
}
