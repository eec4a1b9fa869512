/*
 * Serializable avatar payload: a trade cost, two cloud URLs, a DateTime and AvatarCoin entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AvatarDataResponseModel
{
    public int feature_trade_cost;// avatar
    public string avtr_bkt_cloud_url;// avatar
    public string avtr_cloud_url;// avatar
    public DateTime m_dt;// avatar
    public List<AvatarCoin> coin;
}
