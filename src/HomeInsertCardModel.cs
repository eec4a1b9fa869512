/*
 * A serializable record of public fields; Unity serializers match each field by its exact name, so
 * renaming one changes its key.
 */
using UnityEngine;

[System.Serializable]
public class HomeInsertCardModel {
    public string _id;
    public string uid;
    public int cdt;
    public string profpic;
    public int __v;
    public string srcid;
    public string src;
    public int cnt;
    public string cthumb;
    public string cid;
    public string nn;
    public string colId;
}
