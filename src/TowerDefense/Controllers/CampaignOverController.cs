using UnityEngine;

namespace TowerDefense.Controllers
{
    /// <summary>
    /// The campaign's end screen, shown by GameController when a level ends.
    /// </summary>
    public class CampaignOverController : MonoBehaviour
    {
        /// <summary>
        /// A new GameInfo set to campaign loads the stage select when it starts, keeping the
        /// difficulty of this level.
        /// </summary>
        public void BackToStageSelect()
        {
            GameInfo info = new GameObject().AddComponent<GameInfo>();
            info.SetCampaign(true);
            info.SetDifficulty(FindObjectOfType<GameController>().GetDifficulty());
        }
    }
}
