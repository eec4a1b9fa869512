/*
 * Holds a serialized TableView reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI.Scroller;

public class IssueScrollView : MonoBehaviour {

	[SerializeField] private TableView tableView;
}
