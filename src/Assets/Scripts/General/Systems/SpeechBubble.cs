/*
 * Holds the text element that a speech bubble writes its line into.
 */
using TMPro;
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    public TextMeshProUGUI text;
}
