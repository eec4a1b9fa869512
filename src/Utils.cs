// The game's small shared helpers: clearing a list's content, cached-file checks, the card
// parameters' labels and server names, and the distance between two map coordinates.
using System;
using System.IO;
using UnityEngine;

public static class Utils
{
    /// <summary>Radius of the Earth in metres, as the haversine distance uses it.</summary>
    const double EarthRadiusMetres = 6371000d;

    /// <summary>Destroys every child of the transform (the rows of a list before it is refilled).</summary>
    public static void DestroyAllchild(Transform parent)
    {
        if (parent == null)
        {
            return;
        }
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Whether a file is cached: path is either the file itself or its folder, with fileName the
    /// file's name in it (as GameManager.CreateSprite reads it).
    /// </summary>
    public static bool FileExist(string path, string fileName)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }
        if (File.Exists(path))
        {
            return true;
        }
        return !string.IsNullOrEmpty(fileName) && File.Exists(Path.Combine(path, fileName));
    }

    /// <summary>The on-screen label of a card parameter's short key (pow, skl, speed, strn, hnds).</summary>
    public static string GetShortKeyCardParameter(string shortKey)
    {
        switch (shortKey)
        {
            case "pow":
                return LocalizationManager.Instance.GetText("defense").ToUpper();
            case "skl":
                return LocalizationManager.Instance.GetText("Skill").ToUpper();
            case "speed":
                return LocalizationManager.Instance.GetText("Speed").ToUpper();
            case "strn":
                return LocalizationManager.Instance.GetText("Strength").ToUpper();
            case "hnds":
                return LocalizationManager.Instance.GetText("shooting").ToUpper();
        }
        return string.Empty;
    }

    /// <summary>
    /// A card parameter as the server names it: the card's attribute field in lower case (skl,
    /// hnds, pow, strn, speed), as the battles send their attributes; empty for None.
    /// </summary>
    public static string GetCardParamterFormatedString(CardParameter parameter)
    {
        if (parameter == CardParameter.None)
        {
            return string.Empty;
        }
        return parameter.ToString().ToLower();
    }

    /// <summary>The great-circle (haversine) distance in metres between two points in degrees.</summary>
    public static float getDistanceFromLatLonInMetres(float lat1, float lon1, float lat2, float lon2)
    {
        double dLat = (lat2 - lat1) * Math.PI / 180d;
        double dLon = (lon2 - lon1) * Math.PI / 180d;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
            + Math.Cos(lat1 * Math.PI / 180d) * Math.Cos(lat2 * Math.PI / 180d) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        return (float)(EarthRadiusMetres * c);
    }
}
