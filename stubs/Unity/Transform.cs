// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and RectTransform. Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> childList = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = Quaternion.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : Quaternion.Normalize(parentValue.rotation * localRotationValue); }
            set { localRotationValue = Quaternion.Normalize(parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // Approximation: component-wise product of the scales up the chain (ignores skew from rotated parents).
        private Vector3 lossyScale
        {
            // Unity exposes lossyScale as a public read-only property; here it is private.
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Transform parent { get { return parentValue; } }

        public Transform GetChild(int index) { return childList[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
            }
            Host.OnReparented(go);
        }

        // Changes the parent link only: no TRS fix-up, no lifecycle.
        internal void SetParentRaw(Transform p)
        {
            if (parentValue != null) parentValue.childList.Remove(this);
            parentValue = p;
            if (p != null) p.childList.Add(this);
        }

        private static float SafeDiv(float a, float b) { return b == 0f ? 0f : a / b; }

        // Finds a direct child by name; a path "a/b" descends.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                current = current.childList.Find(child => child.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>
        /// Unity's TransformPoint is public; here it is private, so outside code can reach world
        /// positions only through position.
        /// </summary>
        private Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parentValue)
            {
                p = t.localPositionValue + t.localRotationValue * Vector3.Scale(t.localScaleValue, p);
            }
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var chain = new List<Transform>();
            for (Transform t = this; t != null; t = t.parentValue) chain.Add(t);
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                Transform t = chain[i];
                Vector3 local = Quaternion.Inverse(t.localRotationValue) * (p - t.localPositionValue);
                Vector3 s = t.localScaleValue;
                p = new Vector3(SafeDiv(local.x, s.x), SafeDiv(local.y, s.y), SafeDiv(local.z, s.z));
            }
            return p;
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        // Local TRS copy used by Instantiate.
        internal virtual void CopyLocalFrom(Transform src)
        {
            localPositionValue = src.localPositionValue;
            localRotationValue = src.localRotationValue;
            localScaleValue = src.localScaleValue;
        }
    }

    public sealed class RectTransform : Transform
    {
        // The anchored position is kept as the local x/y position.
        public Vector2 anchoredPosition
        {
            // In Unity, anchoredPosition is the pivot's offset from the anchor reference point,
            // which depends on anchors and pivot. This stub has neither, so the value is just the
            // local x and y.
            get { return new Vector2(localPositionValue.x, localPositionValue.y); }
            set { localPositionValue = new Vector3(value.x, value.y, localPositionValue.z); }
        }
    }
}
