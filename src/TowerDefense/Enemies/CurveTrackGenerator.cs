/*
 * Turns this object's child transforms, read in sibling order, into a list of world positions that
 * describes a track, using one of four curve modes. GetPath builds the segments for the selected
 * mode and samples each one through GetInterpolatedPoint, which evaluates a Bezier curve of any
 * degree. The momentum field only matters in the continuous Bezier mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TowerDefense.Enemies {
    [ExecuteInEditMode]
    public class CurveTrackGenerator : MonoBehaviour {
        [SerializeField] private Color _color = Color.white;

        [SerializeField] private CurveType _curveType;

        [SerializeField, Range(1, 10)] private float _momentum = 3;

        private Vector3[] _points;

        public enum CurveType {
            BEZIER,
            BEZIER_CONTINUOUS,
            SMOOTH,
            STRAIGHT
        }

        public void SetCurveType(CurveType curveType) {
            _curveType = curveType;
        }

        /// <summary>
        /// Uses De Casteljau evaluation: each pass replaces n points with the n - 1 points lying
        /// percentage of the way along each neighbouring pair, until two remain and are blended.
        /// For (0,0), (2,0), (2,2) at 0.5, the pass gives (1,0) and (2,1), then (1.5,0.5). With
        /// fewer than two points, the index reads throw.
        /// </summary>
        private Vector3 GetInterpolatedPoint(Vector3[] vectors, float percentage) {
            while (vectors.Length > 2) {
                var list = new Vector3[vectors.Length - 1];
                for (var i = 0; i < list.Length; i++) {
                    list[i] = GetInterpolatedPoint(new[] {vectors[i], vectors[i + 1]}, percentage);
                }

                vectors = list;
            }

            var v = vectors[0];
            var v2 = vectors[1];
            return v + (v2 - v) * percentage;
        }

        /// <summary>
        /// Samples are taken at i / steps for each i below steps, so a segment never yields its own
        /// end point; the next segment starts there, and the curved modes append the final end
        /// point once. With steps 10 and four children, the smooth mode gives 2 segments of 10
        /// samples plus 1, so 21 points. The smooth and continuous modes return nothing with fewer
        /// than three children.
        /// </summary>
        public Vector3[] GetPath(int steps) {
            var returnList = new List<Vector3>();

            if (_curveType == CurveType.SMOOTH) {
                for (var index = 1; index < transform.childCount - 1; index++) {
                    var t0 = transform.GetChild(index - 1);
                    var t1 = transform.GetChild(index);
                    var t2 = transform.GetChild(index + 1);
                    var vectors = new Vector3[3];
                    // The first segment starts exactly at the first child and the last ends on the
                    // last child; the others run from midpoint to midpoint, so neighbouring curves
                    // meet smoothly.
                    if (index == 1)
                        vectors[0] = t0.position;
                    else
                        vectors[0] = (t1.position + t0.position) * 0.5f;
                    vectors[1] = t1.position;
                    if (index == transform.childCount - 2)
                        vectors[2] = t2.position;
                    else
                        vectors[2] = (t2.position + t1.position) * 0.5f;


                    for (var i = 0; i < steps; i++) {
                        returnList.Add(GetInterpolatedPoint(vectors, i / (float) steps));
                    }

                    if (index == transform.childCount - 2) {
                        returnList.Add(t2.position);
                    }
                }
            } else if (_curveType == CurveType.BEZIER_CONTINUOUS) {
                // Handles are set back from a child by the segment length divided by ratio:
                // momentum 3 gives a ratio of about 3.33, so a 6 unit segment gets 1.8 unit
                // handles.
                var ratio = 10 / _momentum;
                for (var index = 1; index < transform.childCount - 1; index++) {
                    var t0 = transform.GetChild(index - 1);
                    var t1 = transform.GetChild(index);
                    var t2 = transform.GetChild(index + 1);

                    var d0 = Vector3.Distance(t0.position, t1.position);
                    var d1 = Vector3.Distance(t1.position, t2.position);

                    // This is the handle entering t1. It sits behind t1 along the direction from
                    // t0 to t2, which acts as the tangent at t1.
                    var e = t1.position - Vector3.Normalize(t2.position - t0.position) * d0 / ratio;
                    // The first segment has no earlier child to give a tangent at t0, so it is a
                    // quadratic curve with only the handle into t1.
                    if (index == 1) {
                        var vectors = new Vector3[3];
                        vectors[0] = t0.position;
                        vectors[1] = e;
                        vectors[2] = t1.position;
                        for (var i = 0; i < steps; i++) {
                            returnList.Add(GetInterpolatedPoint(vectors, i / (float) steps));
                        }
                    } else {
                        var t3 = transform.GetChild(index - 2);
                        var d2 = Vector3.Distance(t3.position, t0.position);

                        // This is the handle leaving t0, along the direction from the child before
                        // it to t1. It is collinear with the handle the previous segment used to
                        // enter t0, so the joint stays smooth.
                        var e0 = t0.position + Vector3.Normalize(t1.position - t3.position) * d0 / ratio;
                        var vectors = new Vector3[4];
                        vectors[0] = t0.position;
                        vectors[1] = e0;
                        vectors[2] = e;
                        vectors[3] = t1.position;
                        for (var i = 0; i < steps; i++) {
                            returnList.Add(GetInterpolatedPoint(vectors, i / (float) steps));
                        }
                    }


                    // The final segment leaves t1 opposite to e and ends exactly on the last
                    // child.
                    if (index == transform.childCount - 2) {
                        var c = t1.position + Vector3.Normalize(t2.position - t0.position) * d1 / ratio;
                        var last = new Vector3[3];
                        last[0] = t1.position;
                        last[1] = c;
                        last[2] = t2.position;

                        for (var i = 0; i < steps; i++) {
                            returnList.Add(GetInterpolatedPoint(last, i / (float) steps));
                        }

                        returnList.Add(t2.position);
                    }
                }
            } else if (_curveType == CurveType.BEZIER) {
                if (transform.childCount > 0 && transform.GetChild(0).childCount == 0) { //if the childs dont have child
                    // step is the start of the last triple plus one, with triples read as 0-1-2,
                    // 2-3-4 and so on. Five or six children give 3 and triples at 0 and 2, so a
                    // child after the last full triple is ignored. Fewer than three children give
                    // a negative step and no points.
                    var step = (int)(Mathf.Floor((transform.childCount - 1) / 2f) * 2f - 1f);
                    for (var index = 0; index < step; index += 2) {
                        var t0 = transform.GetChild(index);
                        var t1 = transform.GetChild(index + 1);
                        var t2 = transform.GetChild(index + 2);


                        var vectors = new Vector3[3];
                        vectors[0] = t0.position;
                        vectors[1] = t1.position;
                        vectors[2] = t2.position;
                        for (var i = 0; i < steps; i++) {
                            returnList.Add(GetInterpolatedPoint(vectors, i / (float) steps));
                        }

                        if (index == step - 1) {
                            returnList.Add(t2.position);
                        }
                    }
                } else {
                    // Otherwise each child is a group holding the control points of one curve of
                    // any degree. From the second group on, the previous group's last point is
                    // prepended so the curves join. The first group needs at least two points and
                    // every group at least one.
                    for (var arrayIndex = 0; arrayIndex < transform.childCount; arrayIndex++) {
                        var t0 = transform.GetChild(arrayIndex);
                        var vectors = new Vector3[t0.childCount];
                        if (arrayIndex > 0) {
                            vectors = new Vector3[t0.childCount + 1];
                            var t3 = transform.GetChild(arrayIndex - 1);
                            vectors[0] = t3.GetChild(t3.childCount - 1).position;
                            for (var i = 0; i < t0.childCount; i++) {
                                vectors[i + 1] = t0.GetChild(i).position;
                            }
                        } else {
                            for (var i = 0; i < t0.childCount; i++) {
                                vectors[i] = t0.GetChild(i).position;
                            }
                        }

                        for (var i = 0; i < steps; i++) {
                            returnList.Add(GetInterpolatedPoint(vectors, i / (float) steps));
                        }

                        if (arrayIndex == transform.childCount - 1) {
                            returnList.Add(vectors[vectors.Length - 1]);
                        }
                    }
                }
            } else { //straight
                // steps is ignored here; the child positions are copied as they are.
                for (var arrayIndex = 0; arrayIndex < transform.childCount; arrayIndex++) {
                    var t0 = transform.GetChild(arrayIndex);
                    returnList.Add(t0.position);
                }
            }

            return returnList.ToArray();
        }
    }
}
