using System;
using UnityEngine;

namespace TapjoyUnity
{
	/// <summary>
	/// Sample implemention of the TapjoyRuntimeCallbacks class.
	/// The main point is letting the Tapjoy Unity plugin know how you can retrieve a Fyber user ID,
	/// this is needed and used by the plugin to code some OfferWall configuration settings.
	/// </summary>
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		/// <summary>
		/// Called by the Tapjoy plugin for a Fyber user ID; this override returns an empty string
		/// every time.
		/// </summary>
		public override string GetFyberUserId ()
		{
			return String.Empty;
		}
	}
}
