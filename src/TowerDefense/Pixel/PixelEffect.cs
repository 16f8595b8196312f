/*
 * Passes each rendered camera image through _material with Graphics.Blit, after giving the shader
 * the screen's float width-to-height ratio as _Ratio.
 */
using UnityEngine;

namespace TowerDefense.Pixel
{
    [ExecuteInEditMode]
    public class PixelEffect : MonoBehaviour
    {
        [SerializeField] private Material _material;

        private void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            _material.SetFloat("_Ratio", (float) Screen.width / Screen.height);
            Graphics.Blit(src, dest, _material);
        }
    }
}
