/*
 * Forwards flip and flip-back animation events to the first target that is assigned, checked in
 * this order: packItem, then vipItem, then pack.
 */
using UnityEngine;

public class FlipAnimationHelper : MonoBehaviour
{
	public StorePackItemPW packItem;
	public StorePackItem pack;
	public StoreVIPItem vipItem;

	public void OnFlipAnimationAction()
	{
		if (packItem != null)
		{
			packItem.OnFlipAnimEvent();
		}
		else if (vipItem != null)
		{
			vipItem.OnFlipAnimEvent();
		}
		else if (pack != null)
		{
			pack.OnFlipAnimEvent();
		}
	}

	public void OnFlipBackAnimationAction()
	{
		if (packItem != null)
		{
			packItem.OnFlipBackAnimEvent();
		}
		else if (vipItem != null)
		{
			vipItem.OnFlipBackAnimEvent();
		}
		else if (pack != null)
		{
			pack.OnFlipBackAnimEvent();
		}
	}
}
