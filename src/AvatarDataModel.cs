/*
 * Serializable avatar entry: a selection flag, image URL and file name.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarDataModel
{
    public bool isSelected;

    public string imageUrl;
    public string fileName;
}
