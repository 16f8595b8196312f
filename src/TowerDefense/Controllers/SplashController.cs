/*
 * Drives the main menu. On Start it can wipe all PlayerPrefs, shows the cursor, and turns
 * post-processing effects on by quality level. StartGame creates a GameInfo with the chosen
 * difficulty, campaign flag and typed map number. That object then loads the next scene by itself.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TowerDefense.Controllers
{
    public class SplashController : MonoBehaviour
    {
        [SerializeField]
        private InputField _mapNum;
        [SerializeField]
        private PostProcessProfile _postProfile;

        private bool _campaign;
        [SerializeField]
        private bool _eraseRecords;

        private void Start()
        {
            if (_eraseRecords)
                PlayerPrefs.DeleteAll();

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            _postProfile.GetSetting<DepthOfField>().focusDistance.value = 2.5f;
            _postProfile.GetSetting<DepthOfField>().aperture.value = 3f;
            _postProfile.GetSetting<DepthOfField>().focalLength.value = 100;

            // Effects switch on by quality level: depth of field above 1, ambient occlusion above
            // 2, motion blur above 3.
            _postProfile.GetSetting<MotionBlur>().active = QualitySettings.GetQualityLevel() > 3;
            _postProfile.GetSetting<AmbientOcclusion>().active = QualitySettings.GetQualityLevel() > 2;

            _postProfile.GetSetting<DepthOfField>().active = QualitySettings.GetQualityLevel() > 1;
        }

        public void RandomizeMap()
        {
            // The upper bound of the int Range is exclusive, so maps run from 0 to 999999998,
            // below the campaign seeds that start at 1000000000.
            _mapNum.text = UnityEngine.Random.Range(0, 999999999).ToString();
        }

        public void SetCampaign(bool campaign)
        {
            RandomizeMap();
            _campaign = campaign;
        }

        public void StartGame(int difficulty)
        {
            GameInfo info = new GameObject().AddComponent<GameInfo>();
            info.SetDifficulty(difficulty);
            info.SetCampaign(_campaign);

            // Empty or unparseable text leaves the map at 0.
            int mapNum = 0;

            try
            {
                mapNum = int.Parse(_mapNum.text);
            }
            catch (Exception)
            {

            }

            info.SetSeed(mapNum);
        }
    }
}
