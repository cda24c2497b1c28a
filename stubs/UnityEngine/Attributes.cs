// Plain stand-in for Unity's script attributes: SerializeField, Header, Space, AddComponentMenu. Written for this project.
// Instantiate copies fields that are public or carry [SerializeField], as Unity's serializer does.

namespace UnityEngine {
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute {
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : System.Attribute {
        public readonly string header;

        public HeaderAttribute(string header) {
            this.header = header;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : System.Attribute {
        public readonly float height;

        public SpaceAttribute() : this(8f) {
        }

        public SpaceAttribute(float height) {
            this.height = height;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AddComponentMenu : System.Attribute {
        public AddComponentMenu(string menuName) {
        }
    }
}
