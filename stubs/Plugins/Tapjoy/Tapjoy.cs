// Stand-in for the Tapjoy offerwall plugin: only the callbacks base that src/ subclasses; the offerwall gives no coins.
namespace TapjoyUnity
{
    /// <summary>What the plugin asks the game for. TapjoyCallbacksSample (in namespace TapjoyUnity, with no
    /// using) subclasses it, so it lives in that namespace.</summary>
    public abstract class TapjoyRuntimeCallbacks
    {
        public abstract string GetFyberUserId();
    }
}

namespace Tapjoy
{
    // Imported by Arena_Views, which takes nothing from it: a marker declares it.
    internal static class TapjoyNamespaceMarker { }
}
