// A stand-in for the Unity packages the scripts use (UI, TextMeshPro, Post Processing,
// ProBuilder, Assertions): the members they call, holding state only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class FloatParameter
    {
        public float value;
    }

    public class PostProcessEffectSettings
    {
        public bool active = true;
    }

    public class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10 };
        public FloatParameter aperture = new FloatParameter { value = 5.6f };
        public FloatParameter focalLength = new FloatParameter { value = 50 };
    }

    public class MotionBlur : PostProcessEffectSettings { }

    public class AmbientOcclusion : PostProcessEffectSettings { }

    /// <summary>
    /// Holds one settings object of each kind asked for.
    /// </summary>
    public class PostProcessProfile : Object
    {
        private readonly List<PostProcessEffectSettings> _settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings, new()
        {
            T setting = _settings.OfType<T>().FirstOrDefault();
            if (setting == null) _settings.Add(setting = new T());
            return setting;
        }
    }
}

namespace UnityEngine.ProBuilder
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class ProBuilderMesh : MonoBehaviour { }
}

namespace UnityEngine.ProBuilder.MeshOperations
{
    public static class AppendElements
    {
        /// <summary>
        /// Fills the object's mesh with the polygon at its height and raised by extrude: the
        /// bottom outline, then the top.
        /// </summary>
        public static void CreateShapeFromPolygon(this ProBuilderMesh mesh, IList<Vector3> points, float extrude, bool flipNormals)
        {
            mesh.GetComponent<MeshFilter>().mesh = new Mesh { vertices = points.Concat(points.Select(p => p + Vector3.up * extrude)).ToArray() };
        }
    }
}

namespace UnityEngine.Assertions.Must
{
    /// <summary>
    /// Only here so that the namespace exists.
    /// </summary>
    public static class MustExtensions { }
}
