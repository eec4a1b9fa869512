// The game's DurationCell, written from its caller TradeDurationTableView: one listing duration, in hours, as a toggle of the duration screen's group.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One listing duration of the trade duration screen. The screen puts every cell's toggle in one
/// group, so one duration is on at a time; turning a cell on reports it to the screen.
/// </summary>
public class DurationCell : MonoBehaviour
{
    public Toggle toggle;
    public Text durationLabel;
    public Text hoursLabel;

    /// <summary>
    /// The duration in hours, as sent in the trade's expiry_time.
    /// </summary>
    public int Duration { get; private set; }

    public int Index { get; private set; }

    private Action<DurationCell> onSelectCell;

    /// <summary>
    /// Falls back to a Toggle on the same object. The toggle reports itself, so a tap needs no other
    /// wiring.
    /// </summary>
    void Awake()
    {
        if (toggle == null)
            toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnToggleAction);
    }

    public void Load(int duration, int index, ToggleGroup group, Action<DurationCell> action)
    {
        Duration = duration;
        Index = index;
        toggle.group = group;
        onSelectCell = action;

        durationLabel.text = duration.ToString();
        hoursLabel.text = LocalizationManager.Instance.GetText("Hours").Trim().ToUpper();
    }

    /// <summary>
    /// Only a switch to on reports the cell. The cell that the group turns off reports nothing.
    /// </summary>
    void OnToggleAction(bool isOn)
    {
        if (!isOn)
            return;
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (onSelectCell != null)
            onSelectCell(this);
    }

    void OnDestroy()
    {
        onSelectCell = null;
    }
}
