// Stand-in for the other Prime31 namespaces that src/ imports but takes nothing from: each is declared by a marker.
namespace P31RestKit { internal static class P31RestKitNamespaceMarker { } }
namespace P31.Framework.Core { internal static class P31CoreNamespaceMarker { } }
namespace P31.ScriptableObjectDB { internal static class P31ScriptableObjectDBNamespaceMarker { } }
