/*
 * On start, tweens this RectTransform's anchored position to targetPos and back endlessly, with
 * each leg taking speed seconds.
 */
using UnityEngine;
using DG.Tweening;

	public class Postiontween : MonoBehaviour
	{
		public Vector3 targetPos;
		public float speed = 1;
		void Start ()
		{
			DG.Tweening.Sequence animSeq = DG.Tweening.DOTween.Sequence();
			animSeq.Append (GetComponent<RectTransform>().DOAnchorPos3D (targetPos, speed, false));
			animSeq.SetLoops (-1, DG.Tweening.LoopType.Yoyo);
		}
	}
