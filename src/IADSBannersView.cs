/* 
  The interface for a Scrollview that respond to complete the ads scrolling banner
*/

using UnityEngine;
/// <summary>
/// It has one member, so any scroll view can opt in with a single method.
/// </summary>
public interface IADSBannersView {
	void OnEnableBannerScroll();
}
