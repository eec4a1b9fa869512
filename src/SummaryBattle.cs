/*
 * Battle summary panel that, while enabled, takes over VIPManager's update callback so VIP changes
 * re-run ConvertToVIP, and releases it on disable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Description : Summary of battle
/// </summary>
/// 
public class SummaryBattle : PaniniBase
{
    private VIPManager vipManager;

    protected override void Start()
    {
        base.Start();
    }

    private void OnEnable()
    {
        vipManager = GameManager.getInstance().vipManager;
        vipManager.buttonVIPUpdate = buttonVIPUpdate;
    }

    private void OnDisable()
    {
        if (vipManager != null)
        {
            vipManager.buttonVIPUpdate = null;
        }
    }

    void buttonVIPUpdate()
    {
        ConvertToVIP(vipManager.isUserVIPEnabled, true);
    }
}
