/*
 * One toggle cell in a selection list: Load sets its label, index, toggle group and selection
 * callback, and OnToggleAction reports the cell only while its toggle is on, so an event that
 * turns the toggle off reports nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlexSelectionCell : TableViewCell {

    public Action<FlexSelectionCell> OnSelectCell;

    public int Index { get; private set; }

    public string Duration { get; private set; }

    public Text durationLabel;

    public Text hoursLabel;

    public Toggle toggle;

    public override void Awake()
    {
        // Falls back to a Toggle on the same GameObject when none is assigned in the inspector.
        if (toggle == null)
            toggle = GetComponent<Toggle>();

        base.Awake();
    }

    public void Load(string item, int index,  ToggleGroup group, Action<FlexSelectionCell> action)
    {
        Duration = item;

        Index = index;

        toggle.group = group;

        OnSelectCell = action;

        SetView();
    }

    private void SetView()
    {
        durationLabel.text = string.Format("{0}", Duration);
    }

    public void OnToggleAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (toggle != null && toggle.isOn)
        {
            if (OnSelectCell != null)
                OnSelectCell(this);
        }
    }

    void OnDestroy()
    {
        OnSelectCell = null;
    }
}
