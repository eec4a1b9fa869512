// The game's CoinsMovingAnimation, written from its callers: the coins that fly to the coin counter after coins are bought or claimed.
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Sits on the "Rewards" child of the CoinMoving prefab, which the coins cell creates on the top
/// canvas for each purchase or claim. The type says where the coins start from: 0 for the
/// onboarding claim (and purchases outside the regular layout), 1 for a cell in the upper part of
/// the coins list, 2 for a cell lower down.
/// </summary>
public class CoinsMovingAnimation : MonoBehaviour
{
    /// <summary>The coins' starting anchored position for each type.</summary>
    public Vector2[] startPositions = new Vector2[0];
    /// <summary>The anchored position of the coin counter the coins fly to.</summary>
    public Vector2 endPosition;
    public float duration = 1f;

    /// <summary>
    /// Puts the coins at the type's start, moves them to the counter over duration, then destroys
    /// the whole CoinMoving object.
    /// </summary>
    public void SetAnimationType(int type)
    {
        RectTransform rect = (RectTransform)transform;
        if (type >= 0 && type < startPositions.Length)
        {
            rect.anchoredPosition = startPositions[type];
        }
        GameObject coinMoving = transform.parent.gameObject;
        rect.DOAnchorPos(endPosition, duration).OnComplete(() =>
        {
            if (coinMoving != null)
            {
                Destroy(coinMoving);
            }
        });
    }
}
