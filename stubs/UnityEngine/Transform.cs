// Stand-in for UnityEngine.Transform: position, rotation and scale of a GameObject in its hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        // ---- hierarchy ----

        internal Transform[] Children()
        {
            return m_children.ToArray();
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        // Re-parents; worldPositionStays keeps the world pose, as Unity does.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // Making this transform a child of itself or of one of its own descendants is not
            // refused here, unlike Unity, which rejects such a parent with an error.
            if (parent == m_parent)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentInternal(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                gameObject.ActivationChanged(isActive);
            }
        }

        internal void SetParentInternal(Transform parent)
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the child list taken at this call, whereas Unity's enumerator
            // reads the live children by index, so adding or removing children inside a foreach
            // behaves differently.
            return m_children.ToArray().GetEnumerator();
        }

        // Finds a child by name, or a descendant by path "a/b"; inactive children count.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                // A root transform's sibling order is left unchanged here, while Unity reorders it
                // among the scene's root objects.
                return;
            }
            List<Transform> siblings = m_parent.m_children;
            siblings.Remove(this);
            siblings.Insert(System.Math.Max(0, System.Math.Min(index, siblings.Count)), this);
        }

        // ---- local pose ----

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        // ---- world pose ----

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // World scale, ignoring the skew that rotated non-uniform parents give (as Unity's is approximate too).
        public Vector3 lossyScale
        {
            get
            {
                if (m_parent == null)
                {
                    return m_localScale;
                }
                Vector3 p = m_parent.lossyScale;
                return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
            }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        // ---- conversions ----

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(unrotated.x, m_localScale.x), Div(unrotated.y, m_localScale.y), Div(unrotated.z, m_localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            return TransformPoint(vector) - TransformPoint(Vector3.zero);
        }

        // ---- movement ----

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude > 1e-6f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public void Rotate(Vector3 eulerAngles)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // ---- helpers ----

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
