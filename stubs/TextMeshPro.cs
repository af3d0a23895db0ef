// A plain stand-in for the Unity engine's TextMeshPro text, which these machines lack: only the
// members the game's scripts call.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text;
        public Color faceColor;
    }
}
