// Stand-in for Unity's Transform and RectTransform: a plain hierarchy where a world position is
// the parent's world position plus the local one. Rotations are not composed with the parents'.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and place in the hierarchy of a GameObject
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        Transform parentTransform;

        /// <summary>
        /// Position relative to the parent
        /// </summary>
        public Vector3 localPosition;

        /// <summary>
        /// Rotation of this object
        /// </summary>
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// Setting the parent keeps the world position, as SetParent does
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        /// <summary>
        /// The object's up direction in the world
        /// </summary>
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            Engine.Refresh(gameObject);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Finds a descendant by a path of names such as "a/b/c"; null when there is none
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.Find(c => c.name == part);
            }
            return found;
        }
    }

    /// <summary>
    /// The transform of a UI object
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
