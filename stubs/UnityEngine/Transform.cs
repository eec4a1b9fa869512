// Stand-in for Unity's Transform and RectTransform: a real parent and child hierarchy with
// sibling order, local and world position, rotation and scale, and the rect layout values.
// Every GameObject of the stand-in carries a RectTransform, so UI code can cast to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentField;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => parentField;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            if (p != null && (p == this || p.IsChildOf(this))) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = parentField != null ? parentField.lossyScale : Vector3.one;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive && !nowActive) Lifecycle.Deactivated(gameObject);
            else if (!wasActive && nowActive) Lifecycle.Activated(gameObject);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        internal void SetParentRaw(Transform p)
        {
            if (parentField != null) parentField.children.Remove(this);
            else SceneManagement.SceneManager.RemoveRoot(gameObject);
            parentField = p;
            if (p != null)
            {
                p.children.Add(this);
                gameObject.isAsset = p.gameObject.isAsset;
            }
            else if (!gameObject.isAsset) SceneManagement.SceneManager.AddRoot(gameObject);
        }

        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0) throw new UnityException("Transform child out of bounds");
            if (index >= children.Count)
            {
                // Only a placeholder object fills the gap, with blank children named Child0,
                // Child1 and so on up to the index; Unity throws for every out-of-range index.
                if (!gameObject.isPlaceholder) throw new UnityException("Transform child out of bounds");
                while (children.Count <= index)
                    Placeholders.BlankChild(this, "Child" + children.Count, null);
            }
            return children[index];
        }

        /// <summary>Finds a child by name, or by a path "a/b" below this transform.</summary>
        public Transform Find(string n)
        {
            var found = FindExisting(n);
            // A placeholder object makes each missing part of the path as a blank child and
            // returns the last, where Unity's Find returns null.
            if (found == null && gameObject.isPlaceholder && !string.IsNullOrEmpty(n))
            {
                Transform t = this;
                foreach (var part in n.Split('/'))
                    t = t.FindExisting(part) ?? Placeholders.BlankChild(t, part, null).transform;
                return t;
            }
            return found;
        }

        internal Transform FindExisting(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { t = t.parentField; if (t == null) return null; continue; }
                t = t.children.FirstOrDefault(c => !IsNull(c) && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentField) if (t == p) return true;
            return false;
        }

        public int GetSiblingIndex() => parentField != null ? parentField.children.IndexOf(this) : SceneManagement.SceneManager.RootIndex(gameObject);
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place in this stub, while Unity reorders the scene's root
            // objects.
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            index = Math.Max(0, Math.Min(index, list.Count));
            list.Insert(index, this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() { if (parentField != null) SetSiblingIndex(parentField.children.Count); }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        // ---- position, rotation, scale -------------------------------------------------------
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentField == null ? localPos : parentField.TransformPoint(localPos);
            set => localPos = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRot : parentField.rotation * localRot;
            set => localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentField == null ? localScl : Vector3.Scale(parentField.lossyScale, localScl);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        internal void CopyLayoutFrom(Transform t)
        {
            localPos = t.localPos; localRot = t.localRot; localScl = t.localScl;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaField = new Vector2(100f, 100f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => anchorMinField; set => anchorMinField = value; }
        public Vector2 anchorMax { get => anchorMaxField; set => anchorMaxField = value; }
        public Vector2 sizeDelta { get => sizeDeltaField; set => sizeDeltaField = value; }
        public Vector2 pivot { get => pivotField; set => pivotField = value; }

        /// <summary>The pivot's position relative to the anchors: kept in localPosition's x and y.</summary>
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchor reference point, so it equals
            // localPosition only when the anchors sit at the parent's pivot. Here the two always
            // share x and y, so anchors and pivot never shift it.
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        Vector2 ParentSize()
        {
            var p = parent as RectTransform;
            return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                float w = ps.x * (anchorMaxField.x - anchorMinField.x) + sizeDeltaField.x;
                float h = ps.y * (anchorMaxField.y - anchorMinField.y) + sizeDeltaField.y;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        internal void CopyLayoutFrom(RectTransform t)
        {
            base.CopyLayoutFrom(t);
            anchorMinField = t.anchorMinField; anchorMaxField = t.anchorMaxField;
            sizeDeltaField = t.sizeDeltaField; pivotField = t.pivotField;
        }
    }
}
