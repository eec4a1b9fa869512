// Stand-in for the other frame8 namespaces that src/ imports but takes nothing from: each is declared by a marker.
namespace frame8.ScrollRectItemsAdapter.Basic { internal static class BasicNamespaceMarker { } }
namespace frame8.Logic.Misc.Other.Extensions { internal static class ExtensionsNamespaceMarker { } }
namespace frame8.Logic.Misc.Visual.UI { internal static class VisualUINamespaceMarker { } }
namespace frame8.Logic.Misc.Visual.UI.MonoBehaviours { internal static class MonoBehavioursNamespaceMarker { } }
