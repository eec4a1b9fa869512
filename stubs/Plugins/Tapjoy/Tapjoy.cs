// Stand-in for the Tapjoy offerwall plugin: the callbacks base that src/ subclasses, and the offerwall panel (the
// store's TapJoyPanel prefab), which opens with no offers: it records what it was asked and gives no coins.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TapjoyUnity
{
    /// <summary>What the plugin asks the game for. TapjoyCallbacksSample (in namespace TapjoyUnity, with no
    /// using) subclasses it, so it lives in that namespace.</summary>
    public abstract class TapjoyRuntimeCallbacks
    {
        public abstract string GetFyberUserId();
    }

    /// <summary>
    /// The offerwall's panel. As soon as it is made, the plugin takes the game's callbacks (its
    /// TapjoyRuntimeCallbacks subclass) for the offerwall's user id and shows its offers; there are none here.
    /// </summary>
    public class TapjoyOfferwall : MonoBehaviour
    {
        /// <summary>One entry an opening: "offerwall(user id)".</summary>
        public static readonly List<string> Calls = new List<string>();

        void Awake()
        {
            Type callbacks = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.IsSubclassOf(typeof(TapjoyRuntimeCallbacks)) && !t.IsAbstract);
            string userId = callbacks == null ? "" : ((TapjoyRuntimeCallbacks)Activator.CreateInstance(callbacks)).GetFyberUserId();
            Calls.Add("offerwall(" + userId + ")");
            Debug.Log("Tapjoy offerwall opened with no offers");
        }
    }
}

namespace Tapjoy
{
    // Imported by Arena_Views, which takes nothing from it: a marker declares it.
    internal static class TapjoyNamespaceMarker { }
}
