/*
 * Stores named boundaries, each built from left, right and bottom marker objects, and tests or
 * clamps positions against the markers' current world positions, so moving a marker moves the
 * boundary. There is no top edge, and lookups return null for an unknown name or a rejected index.
 */
using UnityEngine;

public class ButtonBoundaries : MonoBehaviour
{
    #region Boundary Storage
    [System.Serializable]
    public class BoundaryPoints
    {
        [SerializeField]
        public string name;
        [SerializeField]
        public GameObject left;
        [SerializeField]
        public GameObject right;
        [SerializeField]
        public GameObject bottom;

        /// <summary>
        /// Pins x between the left and right markers and only raises y up to the bottom marker,
        /// leaving z untouched. Example: left x -2, right x 3 and bottom y 0 turn (5, -1, 4) into
        /// (3, 0, 4).
        /// </summary>
        public Vector3 clamp_within(Vector3 position)
        {
            position.x = Mathf.Clamp(position.x, left.transform.position.x, right.transform.position.x);
            position.y = Mathf.Max(position.y, bottom.transform.position.y);
            return position;
        }

        public bool is_within(Vector3 position)
        {
            // A point exactly on an edge counts as inside, since each test rejects only with a
            // strict comparison.
            if (!is_right_of_left(position)
                    || !is_left_of_right(position)
                    || !is_above_bottom(position))
                return false;
            return true;
        }

        public bool is_above_bottom(Vector3 position)
        {
            if (position.y < bottom.transform.position.y)
                return false;
            return true;
        }

        public bool is_left_of_right(Vector3 position)
        {
            if (position.x > right.transform.position.x)
                return false;
            return true;
        }

        public bool is_right_of_left(Vector3 position)
        {
            if (position.x < left.transform.position.x)
                return false;
            return true;
        }
    }
    #endregion

    #region Data
    [SerializeField]
    private BoundaryPoints[] m_boundary_points;
    #endregion

    public BoundaryPoints get_boundary_by_name(string name)
    {
        // The first match wins, so with duplicate names the later entries are never returned.
        foreach (BoundaryPoints o in m_boundary_points)
        {
            if (name == o.name)
                return o;
        }
        return null;
    }

    public BoundaryPoints get_boundary_by_index(int index)
    {
        if (MathHelper.within(index, 0, m_boundary_points.Length))
        return m_boundary_points[index];
        return null;
    }
}
