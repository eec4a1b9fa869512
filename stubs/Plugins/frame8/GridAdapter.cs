// Stand-in for frame8's Optimized ScrollView Adapter grid: a views holder per cell, made from the cell prefab under the content.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.Util.GridView
{
    /// <summary>The grid's settings, as the inspector holds them.</summary>
    [Serializable]
    public class GridParams
    {
        /// <summary>Where the cells go. Empty: the ScrollRect's content, else the adapter's own transform.</summary>
        public RectTransform content;
        /// <summary>The template that each cell is instantiated from.</summary>
        public RectTransform cellPrefab;
    }

    /// <summary>One cell: its root (an instance of the cell prefab) and the views inside it.</summary>
    public class CellViewsHolder
    {
        public RectTransform root;
        /// <summary>The root's first child (the object holding the cell's views), or the root itself.</summary>
        public RectTransform views;
        public int ItemIndex { get; set; }

        /// <summary>Instantiates the prefab under the parent as this cell's root, activates it and collects its views.</summary>
        public virtual void Init(RectTransform cellPrefab, RectTransform parent, int itemIndex)
        {
            root = UnityEngine.Object.Instantiate(cellPrefab, parent, false);
            root.gameObject.SetActive(true);
            ItemIndex = itemIndex;
            CollectViews();
        }

        public virtual void CollectViews()
        {
            if (root.childCount > 0) views = (RectTransform)root.GetChild(0);
            else views = (RectTransform)root.Find("Views") ?? root;
        }
    }

    /// <summary>
    /// Keeps one views holder per cell (no virtualization: every cell of the count exists) and has the
    /// subclass fill each one in UpdateCellViewsHolder. ResetItems(n) and Refresh rebuild them, reusing
    /// the holders that exist.
    /// </summary>
    public abstract class GridAdapter<TParams, TCellVH> : MonoBehaviour
        where TParams : GridParams
        where TCellVH : CellViewsHolder, new()
    {
        [SerializeField] protected TParams _Params;
        /// <summary>The number of cells; Refresh rebuilds with it.</summary>
        protected int _CellsCount;

        readonly List<TCellVH> cells = new List<TCellVH>();

        protected virtual void Awake() => InitParams();

        protected virtual void Start() => InitParams();

        /// <summary>Rebuilds every cell with the current count.</summary>
        public void Refresh() => Refresh(false, false);

        public virtual void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false) =>
            ResetItems(_CellsCount, contentPanelEndEdgeStationary, keepVelocity);

        /// <summary>Takes the new count, then updates the cells 0..count-1 in order, making the missing ones and dropping the surplus.</summary>
        public virtual void ResetItems(int cellsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            InitParams();
            _CellsCount = Math.Max(0, cellsCount);
            while (cells.Count > _CellsCount)
            {
                TCellVH surplus = cells[cells.Count - 1];
                cells.RemoveAt(cells.Count - 1);
                if (surplus.root != null)
                {
                    surplus.root.gameObject.SetActive(false);
                    Destroy(surplus.root.gameObject);
                }
            }
            for (int i = 0; i < _CellsCount; i++)
            {
                TCellVH vh;
                if (i < cells.Count && cells[i].root != null)
                {
                    vh = cells[i];
                    vh.ItemIndex = i;
                }
                else
                {
                    vh = CreateViewsHolder(i);
                    if (i < cells.Count) cells[i] = vh; else cells.Add(vh);
                }
                UpdateCellViewsHolder(vh);
            }
        }

        protected virtual TCellVH CreateViewsHolder(int itemIndex)
        {
            var vh = new TCellVH();
            vh.Init(_Params.cellPrefab, _Params.content, itemIndex);
            return vh;
        }

        /// <summary>Fills the cell's views for the item at viewsHolder.ItemIndex.</summary>
        protected abstract void UpdateCellViewsHolder(TCellVH viewsHolder);

        /// <summary>
        /// Makes the settings if the scene held none. A scene's or prefab's grid (a placeholder) gets its
        /// content from its ScrollRect and a blank cell template child, kept inactive, as the scene would
        /// have held them.
        /// </summary>
        void InitParams()
        {
            if (_Params == null) _Params = Activator.CreateInstance<TParams>();
            if (_Params.content == null)
            {
                ScrollRect scrollRect = GetComponent<ScrollRect>();
                RectTransform content = scrollRect != null ? scrollRect.content : null;
                _Params.content = content != null ? content : (RectTransform)transform;
            }
            if (_Params.cellPrefab == null)
            {
                var template = (RectTransform)transform.Find("CellPrefab");
                if (template != null)
                {
                    template.gameObject.SetActive(false);
                    _Params.cellPrefab = template;
                }
            }
        }
    }
}
