// Stand-in for the copy of MiniJSON in the Google.MiniJSON namespace: src/ imports the namespace but takes
// nothing from it, so a marker declares it.
namespace Google.MiniJSON { internal static class GoogleMiniJSONNamespaceMarker { } }
