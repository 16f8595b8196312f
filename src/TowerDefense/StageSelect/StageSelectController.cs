/*
 * Runs a stage-select screen where a hidden, locked mouse steers a floating, spinning pointer
 * around a clamped area, and a ray through the pointer picks a LevelBase slot. The picked slot
 * gets an emission tint, and Fire1 loads it while Escape returns to the Splash scene. This
 * object's position eases toward the pointer, or toward the selected slot and closer in. The
 * shared depth-of-field focus eases from 16 to 6 in step with it. Start must run first because it
 * creates the pointer's parent object.
 */
using UnityEngine;
using TowerDefense.Hud;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;

namespace TowerDefense.StageSelect
{
    public class StageSelectController : MonoBehaviour
    {
        /// <summary>
        /// Scales the raw per-frame mouse axis delta before it is added to the pointer position.
        /// </summary>
        private float _sensitivity = 0.5f;

        [SerializeField]
        private Transform _pointer;
        /// <summary>
        /// Created at runtime, this parent is moved and aimed each frame while _pointer spins about
        /// its own axis inside it.
        /// </summary>
        private GameObject _pointerHolder;
        private float _time;
        private Vector2 _mousePosition;
        [SerializeField]
        private LayerMask _slotLayerMask;
        private LevelBase _selected;

        [SerializeField]
        private PostProcessProfile _postProfile;

        /// <summary>
        /// SmoothDamp keeps its velocity state here between frames.
        /// </summary>
        Vector3 _velocity;
        float _dofVelocity;

        // Use this for initialization
        void Start()
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            _pointerHolder = new GameObject();
            _pointer.transform.parent = _pointerHolder.transform;
            _pointer.transform.localPosition = Vector3.zero;
            // Starts the focus at the unselected target, so the first frames do not ease from
            // whatever value the profile asset held.
            _postProfile.GetSetting<DepthOfField>().focusDistance.value = 16;
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SceneManager.LoadScene("Splash", LoadSceneMode.Single);
            }

            Vector2 newPos = new Vector2(Input.GetAxis("Mouse X") * _sensitivity, Input.GetAxis("Mouse Y") * _sensitivity);
            _mousePosition += newPos;
            Vector2 max = new Vector2(14, 14);
            // Keeps the pointer inside ±14 on both axes; ClampVector2 takes the maximum before the
            // minimum.
            _mousePosition = ClampVector2(_mousePosition, max, -max);

            _time += Time.deltaTime;

            // The pointer bobs ±0.1 around a height of 3, one cycle every 2π/5 ≈ 1.26 s, and sits
            // 2 units back from the mouse's y.
            Vector3 worldPos = new Vector3(_mousePosition.x, 3 + Mathf.Sin(_time * 5) * 0.1f, _mousePosition.y - 2);
            _pointerHolder.transform.position = worldPos;
            _pointerHolder.transform.LookAt(transform.position, transform.rotation * Vector3.up);

            _pointer.Rotate(0, Time.deltaTime * 200, 0);

            Vector3 origin = transform.position;
            RaycastHit hit;
            // The ray aims half a unit below the pointer and only hits colliders on the slot
            // layers.
            if (Physics.Raycast(new Ray(origin, (worldPos - origin) + Vector3.down*0.5f), out hit, 1000, _slotLayerMask))
            {
                if (_selected != hit.collider.gameObject)
                {
                    // Clearing the old slot first removes its tint, and a collider without a
                    // LevelBase leaves nothing selected.
                    Deselect();

                    if (hit.collider.GetComponent<LevelBase>() != null)
                    {
                        Select(hit.collider.GetComponent<LevelBase>());
                    }
                }
            }
            else
            {
                Deselect();
            }


            // With nothing selected, the view follows the pointer.
            Vector2 pos = ClampVector2(_mousePosition, max, -max);

            if (_selected != null)
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    _selected.LoadLevel();
                }

                Transform t = _selected.transform.GetChild(0);
                // A selected slot's first child becomes the focus, shifted 2 units on z and kept
                // inside the same ±14 bounds.
                pos = ClampVector2(new Vector2(t.position.x, t.position.z + 2), max, -max);
            }
            _pointer.gameObject.SetActive(_selected == null);

            // Unselected gives an offset of (0, 15, -12) and selected gives (0, 7, -5.6), so a
            // selection pulls the view in.
            Vector3 cameraOffset = new Vector3(0, 20, -16) * (_selected == null ? 0.75f : 0.35f);

            Vector3 pos3 = new Vector3(pos.x, 0, pos.y) + cameraOffset;
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, pos3,ref _velocity, 0.5f);

            var values = _postProfile.GetSetting<DepthOfField>();

            float dofCenter = (_selected == null) ? 16 : 6;

            values.focusDistance.value = Mathf.SmoothDamp(values.focusDistance.value, dofCenter, ref _dofVelocity, 0.5f);
        }

        private void Deselect()
        {
            if (_selected != null)
            {
                _selected.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.black);
            }

            _selected = null;
        }

        private void Select(LevelBase level)
        {
            _selected = level;
            // The tint colour is RGBA 190/255, 1, 173/255, 114/255.
            _selected.GetComponent<Renderer>().material.SetColor("_EmissionColor", new Color(190/255f, 1, 173/255f, 114/255f));

        }

        /// <summary>
        /// Clamps each component on its own, with x and y each held between the matching min and
        /// max components.
        /// </summary>
        private Vector2 ClampVector2(Vector2 vector, Vector2 maxValues, Vector2 minValues)
        {
            vector.x = Mathf.Min(maxValues.x, Mathf.Max(minValues.x, vector.x));
            vector.y = Mathf.Min(maxValues.y, Mathf.Max(minValues.y, vector.y));

            return vector;
        }
    }
}
