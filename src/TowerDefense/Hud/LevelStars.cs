/*
 * Shows a star count by giving each star and its background an on or off material. When
 * _lookAtCamera is set, it also turns to face the main camera at start and every frame.
 */
using UnityEngine;

namespace TowerDefense.Hud {
    public class LevelStars : MonoBehaviour {
        [SerializeField] private bool _lookAtCamera = true;

        private Camera _camera;
        [SerializeField] private Material _onMaterial;
        [SerializeField] private Material _offMaterial;
        [SerializeField] private Material _onBGMaterial;
        [SerializeField] private Material _offBGMaterial;
        [SerializeField] private GameObject[] _stars;
        [SerializeField] private GameObject[] _bgs;

        void Start() {
            if (_camera == null) {
                _camera = Camera.main;
            }

            if (_lookAtCamera) {
                // Faces the main camera using the camera's own up vector, so the stars stay
                // upright relative to the view as the camera tilts.
                transform.LookAt(_camera.transform.position, _camera.transform.rotation * Vector3.up);
            }
        }

        // Update is called once per frame
        void Update() {
            if (_lookAtCamera) {
                transform.LookAt(_camera.transform.position, _camera.transform.rotation * Vector3.up);
            }
        }

        public void SetLookAtCamera(bool lookAtCamera) {
            _lookAtCamera = lookAtCamera;
        }
        
        /// <summary>
        /// The first count stars get the on materials and the rest get the off ones. _bgs is
        /// indexed in step with _stars, so it must be at least as long.
        /// </summary>
        public void SetStarCount(int count) {
            for (var i = 0; i < _stars.Length; i++) {
                _stars[i].GetComponent<Renderer>().material = i < count ? _onMaterial : _offMaterial;
                _bgs[i].GetComponent<Renderer>().material = i < count ? _onBGMaterial : _offBGMaterial;
            }
        }

        public void SetLevel(int level) {
            var stars = TowerDefense.Controllers.StarsController.GetStars(level);
            SetStarCount(stars);
        }
    }
}
