/*
 * Pages the ad scroll on its own: after base setup it calls ChangePage at 4 seconds and then every
 * 5 seconds, and it cancels that repeat when destroyed.
 */
using UnityEngine;

public class AdsInfinitePageScroll : InfinitePageScroll {

	protected override void Start()
	{
		base.Start ();
        InvokeRepeating("ChangePage", 4f,
                                      5f);
	}

	public override void  OnPageSelect(int index)
	{
		base.OnPageSelect(index);
    }

	public override void Animate(int index)
	{
		base.Animate (index);
    }

	private void OnDestroy()
	{
		CancelInvoke ();
	}
}
