using UnityEngine;

namespace TowerDefense
{
    /// <summary>
    /// A bar whose length along x shows a share from 0 to 1, such as an enemy's life or a tower's
    /// kills toward its next level.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class ProgressBarScript : MonoBehaviour
    {
        public float scale = 1;
        //-------------
        public void SetPercentage(float percentage)
        {
            Vector3 size = transform.localScale;
            size.x = percentage * scale;
            transform.localScale = size;
        }
        //-------------
        public void SetColor(Color color)
        {
            GetComponent<Renderer>().material.color = color;
        }
        //-------------
    }
}
