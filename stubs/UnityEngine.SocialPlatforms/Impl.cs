// Plain stand-in for UnityEngine.SocialPlatforms.Impl (Unity's social platforms module), written for this project.
// The game only imports the namespace; nothing in it is used, so it holds one internal placeholder type.

namespace UnityEngine.SocialPlatforms.Impl {
    internal static class NamespacePlaceholder {
    }
}
