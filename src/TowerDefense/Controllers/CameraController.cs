using TowerDefense.Menus;
using TowerDefense.Towers;
using UnityEngine;

namespace TowerDefense.Controllers
{
    /// <summary>
    /// The game camera: the mouse turns it, Fire1 opens the menu of the slot at the screen centre
    /// and confirms it, Fire2 closes it, Escape pauses.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        private const int SlotLayerMask = 1 << 8;

        [SerializeField]
        private TowerMenu _towerMenu;
        [SerializeField]
        private UpgradeSellMenu _sellMenu;
        /// <summary>
        /// In TowerMenu's index order: tesla, laser, freeze, cannon, anti-air, mortar.
        /// </summary>
        [SerializeField]
        private GameObject[] _towers;
        [SerializeField]
        private float _sensitivity = 2;
        [SerializeField]
        private float _menuDistance = 10;

        private GameController _gameControl;
        private bool _interactive = true;
        private float _yaw;
        private float _pitch;
        private Transform _slot;
        private Transform _prop;

        private void Start()
        {
            _gameControl = FindObjectOfType<GameController>();
            // The chosen tower is read with GetIndex when buying, so the menu's index changes
            // need no handling here.
            _towerMenu.onIndexUpdate = index => { };

            _yaw = transform.eulerAngles.y;
            // Euler angles come as 0 to 360, so a camera looking up starts from a negative pitch.
            _pitch = transform.eulerAngles.x;
            if (_pitch > 180) _pitch -= 360;

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        private void Update()
        {
            if (!_interactive) return;

            if (Input.GetKeyDown(KeyCode.Escape))
                _gameControl.TogglePause();

            if (GameController.IsPaused()) return;

            if (_towerMenu.gameObject.activeSelf)
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    BuyTower();
                    _towerMenu.gameObject.SetActive(false);
                }
                else if (Input.GetButtonDown("Fire2"))
                {
                    _towerMenu.gameObject.SetActive(false);
                }
            }
            else if (_sellMenu.gameObject.activeSelf)
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    _sellMenu.SellOrUpgrade();
                    _sellMenu.gameObject.SetActive(false);
                }
                else if (Input.GetButtonDown("Fire2"))
                {
                    _sellMenu.gameObject.SetActive(false);
                }
            }
            else
            {
                _yaw += Input.GetAxis("Mouse X") * _sensitivity;
                _pitch = Mathf.Clamp(_pitch - Input.GetAxis("Mouse Y") * _sensitivity, -89, 89);
                transform.eulerAngles = new Vector3(_pitch, _yaw, 0);

                if (Input.GetButtonDown("Fire1"))
                    OpenSlot();
            }
        }

        /// <summary>
        /// GameController turns input off at game over.
        /// </summary>
        public void SetInteractive(bool interactive)
        {
            _interactive = interactive;
        }

        /// <summary>
        /// A slot holds either its prop or a holder with the tower in it.
        /// </summary>
        private void OpenSlot()
        {
            RaycastHit hit;
            if (!Physics.Raycast(new Ray(transform.position, transform.forward), out hit, 1000, SlotLayerMask))
                return;

            _slot = hit.collider.transform;
            TowerBase tower = _slot.GetComponentInChildren<TowerBase>();

            if (tower != null)
            {
                PlaceMenu(_sellMenu.transform);
                _sellMenu.gameObject.SetActive(true);
                _sellMenu.SetTower(tower);
                return;
            }

            _prop = _slot.Find("prop");

            if (_prop != null)
            {
                PlaceMenu(_towerMenu.transform);
                _towerMenu.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Puts the menu in front of the camera, facing the same way.
        /// </summary>
        private void PlaceMenu(Transform menu)
        {
            menu.position = transform.position + transform.forward * _menuDistance;
            menu.rotation = transform.rotation;
        }

        /// <summary>
        /// The tower stands in a new holder at the prop's place under the slot, which
        /// UpgradeSellMenu.Sell later replaces with a prop again.
        /// </summary>
        private void BuyTower()
        {
            int price = _towerMenu.GetPrice();
            if (!_gameControl.CanBuy(price)) return;

            _gameControl.Spend(price);

            GameObject holder = new GameObject("TowerHolder");
            holder.transform.position = _prop.position;
            holder.transform.parent = _slot;

            GameObject tower = Instantiate(_towers[_towerMenu.GetIndex()]);
            tower.transform.parent = holder.transform;
            tower.transform.localPosition = Vector3.zero;
            tower.SetActive(true);

            Destroy(_prop.gameObject);
        }
    }
}
