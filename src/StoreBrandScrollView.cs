/*
 * Stores the brand list and the display context (driven-from label, scene handler, item type, XP
 * panel) that SetData hands over, with no other behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class StoreBrandScrollView : MonoBehaviour
{

    public List<BrandDetail> items;
    public string _drivenFrom;
    public SceneHandler _sceneHandler;
    public StoreItemType _type;
    public GameObject xpPanel;

    public void SetData(List<BrandDetail> brandList, string drivenFrom, SceneHandler handler, StoreItemType type, GameObject xpPanel)
    {
        this.xpPanel = xpPanel;
        _sceneHandler = handler;
        items = brandList;
        _drivenFrom = drivenFrom;
        _type = type;
    }
}
