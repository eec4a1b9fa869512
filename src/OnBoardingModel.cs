/*
 * Serializable data for an onboarding flow: a list of stages, each with keyed steps. Each step
 * holds the title, text, sprite, positions, size and anchors for laying out its pop-up.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OnBoardingModel
{
    public List<StageData> data;
}

[System.Serializable]
public class StageData
{
    public string key;
    public List<StepData> values;
}

[System.Serializable]
public class StepData
{
    public string key;
    public PopUpDataModel dataModel;
}

[System.Serializable]
public class PopUpDataModel
{
    public string title;

    [Multiline]
    public string description;

    public Vector2 popUpPostion;
    public Sprite childSprite;
    public Vector2 childSpritePostiion;
    public Vector2 childSpriteSize;
    public Vector2 childSpriteAnchorMin;
    public Vector2 childSpriteAnchorMax;

    public Vector2 cardImagePosition;
}
