// Stand-in for TextMeshPro's UI text component: it holds the text that the scripts set.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }
}
