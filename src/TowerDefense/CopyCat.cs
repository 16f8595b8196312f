/*
 * Each frame, after the Update calls, copies a serialized target's world position and rotation
 * onto this object, in edit mode as well as in play mode.
 */
using UnityEngine;

namespace TowerDefense
{
    [ExecuteInEditMode]
    public class CopyCat : MonoBehaviour
    {
        [SerializeField]
        private Transform _target;
        //------------------------
        private void LateUpdate()
        {
            transform.position = _target.position;
            transform.rotation = _target.rotation;
        }
        //------------------------
    }
}
