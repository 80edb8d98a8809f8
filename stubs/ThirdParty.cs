// Part of the plain stand-in: the third-party 3D outline asset (global Outline component) and rope asset (GogoGaga Rope).
using UnityEngine;

/// <summary>The 3D outline asset's component: it only holds its state here (nothing is drawn).</summary>
public class Outline : MonoBehaviour
{
    [SerializeField] float outlineWidth = 2f;

    public float OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
}

namespace GogoGaga.OptimizedRopesAndCables
{
    /// <summary>The rope asset's component: it only keeps its two end points here (nothing is drawn).</summary>
    public class Rope : MonoBehaviour
    {
        [SerializeField] Transform startPoint;
        [SerializeField] Transform endPoint;

        public Transform StartPoint => startPoint;
        public Transform EndPoint => endPoint;

        public void SetStartPoint(Transform newStartPoint, bool instantAssign = false) => startPoint = newStartPoint;
        public void SetEndPoint(Transform newEndPoint, bool instantAssign = false) => endPoint = newEndPoint;
    }
}
