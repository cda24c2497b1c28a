// Plain stand-in for Unity's script attributes: SerializeField, Header, Space, AddComponentMenu. Written for this project.
// They change nothing here; the host's scene builder reads [SerializeField] to give fields the editor's defaults.

namespace UnityEngine {
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute {
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : System.Attribute {
        public HeaderAttribute(string header) {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : System.Attribute {
        public SpaceAttribute(float height) {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AddComponentMenu : System.Attribute {
        public AddComponentMenu(string menuName) {
        }
    }
}
