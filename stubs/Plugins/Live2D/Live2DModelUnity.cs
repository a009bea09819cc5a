// Stands in for the Live2D SDK's live2d.Live2DModelUnity: a model that keeps its parameters, textures and matrix; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
    public class Live2DModelUnity
    {
        const float CanvasWidth = 1280f;

        readonly Dictionary<string, float> _params = new Dictionary<string, float>();
        readonly Dictionary<int, Texture2D> _textures = new Dictionary<int, Texture2D>();
        Matrix4x4 _matrix;

        /// <summary>
        /// The bytes are ignored, so the model is empty, unlike the Live2D SDK, which builds it
        /// from them.
        /// </summary>
        public static Live2DModelUnity loadModel(byte[] buf)
        {
            return new Live2DModelUnity();
        }

        public void setTexture(int no, Texture2D texture) { _textures[no] = texture; }
        public void setMatrix(Matrix4x4 matrix) { _matrix = matrix; }
        public void update() { }
        public void draw() { }
        public float getCanvasWidth() { return CanvasWidth; }
        public int getRenderMode() { return 0; }

        public float getParamFloat(string paramID)
        {
            float value;
            return _params.TryGetValue(paramID, out value) ? value : 0f;
        }

        public void setParamFloat(string paramID, float value) { _params[paramID] = value; }
    }
}
