// Stand-in for Unity's Transform and RectTransform: a parent/child tree with positions and scales
// (rotation is kept but does not move children). Written from the project's calls only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = new Vector3(1, 1, 1);
        [SerializeField] private Vector3 m_LocalEulerAngles;

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalEulerAngles; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? m_LocalScale : Scale(parentTransform.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get
            {
                return parentTransform == null
                    ? m_LocalPosition
                    : parentTransform.position + Scale(parentTransform.lossyScale, m_LocalPosition);
            }
            set
            {
                if (parentTransform == null)
                {
                    m_LocalPosition = value;
                    return;
                }
                var offset = value - parentTransform.position;
                var scale = parentTransform.lossyScale;
                m_LocalPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        public void Rotate(Vector3 axis, float angle)
        {
            // Adds axis times angle to the stored angles with no wrapping or quaternion math, so
            // Rotate((0, 0, 1), 400) gives z = 400; Unity rotates by a quaternion and reads
            // localEulerAngles back within 0 to 360, giving 40.
            m_LocalEulerAngles = m_LocalEulerAngles + new Vector3(axis.x * angle, axis.y * angle, axis.z * angle);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            var world = position;
            bool wasActive = gameObject.activeInHierarchy;
            bool willBeActive = gameObject.activeSelf && (newParent == null || newParent.gameObject.activeInHierarchy);
            if (wasActive && !willBeActive)
            {
                Host.Deactivate(gameObject);
            }
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (!wasActive && willBeActive)
            {
                Host.ActivateTree(gameObject);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored; Unity sets both.
            this.position = position;
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Rect rect
        {
            // Always centred on the origin, which Unity gives only for a pivot of (0.5, 0.5);
            // there is no pivot here.
            get { return new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta.x = size;
            }
            else
            {
                m_SizeDelta.y = size;
            }
        }
    }
}
