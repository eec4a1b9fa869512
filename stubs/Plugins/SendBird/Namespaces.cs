// Stand-in for the SendBird chat SDK's other namespaces, SendBird.Unity and SendBirdSDK: scripts
// import them and use nothing from them.
namespace SendBird.Unity
{
    internal static class NamespaceMarker
    {
    }
}

namespace SendBirdSDK
{
    internal static class NamespaceMarker
    {
    }
}
