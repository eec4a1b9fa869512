// The game's helper that centres a cell in a scroll view: the contest's week and year pickers and
// the leaderboard's week tabs.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits beside a ScrollRect and scrolls its content so that a given cell comes to the middle of the
/// view, along the axes the ScrollRect scrolls. The content never moves past its ends, so a cell
/// near an end stops short of the middle.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour
{
	private ScrollRect scrollRect;

	/// <summary>
	/// Scrolls at once so that target, a cell of the content, has its centre at the centre of the
	/// view.
	/// </summary>
	public void CenterOnItem(RectTransform target)
	{
		if (scrollRect == null)
		{
			scrollRect = GetComponent<ScrollRect>();
		}
		if (scrollRect == null || target == null || scrollRect.content == null)
		{
			return;
		}

		RectTransform view = (RectTransform)scrollRect.transform;
		RectTransform content = scrollRect.content;
		Rect viewRect = view.rect;

		// The target's centre and the content's corners, in the view's space.
		Vector3 targetCentre = view.InverseTransformPoint(target.TransformPoint(target.rect.center));
		Vector3[] corners = new Vector3[4];
		content.GetWorldCorners(corners);
		Vector3 contentMin = view.InverseTransformPoint(corners[0]);
		Vector3 contentMax = view.InverseTransformPoint(corners[2]);

		scrollRect.velocity = Vector2.zero;
		if (scrollRect.horizontal)
		{
			float position = NormalizedPositionFor(0, targetCentre, contentMin, contentMax, viewRect);
			if (position >= 0f)
			{
				scrollRect.horizontalNormalizedPosition = position;
			}
		}
		if (scrollRect.vertical)
		{
			float position = NormalizedPositionFor(1, targetCentre, contentMin, contentMax, viewRect);
			if (position >= 0f)
			{
				scrollRect.verticalNormalizedPosition = position;
			}
		}
	}

	/// <summary>
	/// The normalized position (0 to 1) on one axis that puts the target's centre at the view's
	/// centre, clamped to the content's ends; -1 when the content fits in the view on that axis.
	/// </summary>
	private static float NormalizedPositionFor(int axis, Vector3 targetCentre, Vector3 contentMin, Vector3 contentMax, Rect viewRect)
	{
		float contentSize = contentMax[axis] - contentMin[axis];
		float viewSize = viewRect.size[axis];
		if (contentSize <= viewSize)
		{
			return -1f;
		}
		float shift = viewRect.center[axis] - targetCentre[axis];
		float newContentMin = contentMin[axis] + shift;
		return Mathf.Clamp01((viewRect.min[axis] - newContentMin) / (contentSize - viewSize));
	}
}
