/*
 * Serializable store catalog: coin bundles, boxes, regular and combo packs, and an int freeTime.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoreData
{
    public List<CoinsBundle> coin_bundles;
    public List<BoxData> boxes;
    public List<PackDetail> packs;
	public List<PackDetail> combo;
    public int freeTime;
}
