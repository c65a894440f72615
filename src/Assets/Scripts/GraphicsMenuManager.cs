/*
 * On start, applies the stored graphics settings from GameManager.control to the quality settings,
 * the ambient light and the post-processing profile, and lets UI controls change them. Each change
 * is written back into GameManager.control.settings, which is stored on quit.
 */
using System.Collections.Generic;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class GraphicsMenuManager : MonoBehaviour
{
    public PostProcessingProfile profile;
    /// <summary>
    /// Labels are matched by position: 0 is dithering, 1 vignette and 2 bloom, so the list needs at
    /// least three entries.
    /// </summary>
    public List<TextMeshProUGUI> text = new List<TextMeshProUGUI>();



    void Start()
    {
        QualitySettings.pixelLightCount = GameManager.control.settings.pixelLightCount;
        // Brightness is a single value used for all three color channels, which gives a grey
        // ambient light.
        RenderSettings.ambientLight = new Color(GameManager.control.settings.ambientBrightness, GameManager.control.settings.ambientBrightness, GameManager.control.settings.ambientBrightness);
        Debug.Log("Set ambient brightness to " + GameManager.control.settings.ambientBrightness);
        profile.dithering.enabled = GameManager.control.settings.dithering;
        profile.vignette.enabled = GameManager.control.settings.vignette;
        profile.bloom.enabled = GameManager.control.settings.bloom;

        text[0].text = "DITHERING: " + profile.dithering.enabled.ToString();
        text[1].text = "VIGNETTE: " + profile.vignette.enabled.ToString();
        text[2].text = "BLOOM: " + profile.bloom.enabled.ToString();
    }

    /// <summary>
    /// The argument must be exactly Dithering, Vignette or Bloom; any other string changes nothing.
    /// </summary>
    public void ChangeValue(string graphic)
    {
        if (graphic == "Dithering")
        {
            profile.dithering.enabled = !profile.dithering.enabled;
            GameManager.control.settings.dithering = profile.dithering.enabled;
            text[0].text = "DITHERING: " + profile.dithering.enabled.ToString();
        }
        else if (graphic == "Vignette")
        {
            profile.vignette.enabled = !profile.vignette.enabled;
            GameManager.control.settings.vignette = profile.vignette.enabled;
            text[1].text = "VIGNETTE: " + profile.vignette.enabled.ToString();
        }
        else if (graphic == "Bloom")
        {
            profile.bloom.enabled = !profile.bloom.enabled;
            GameManager.control.settings.bloom = profile.bloom.enabled;
            text[2].text = "BLOOM: " + profile.bloom.enabled.ToString();
        }
    }

    public void ChangeBrightness(Slider slider)
    {
        RenderSettings.ambientLight = new Color(slider.value, slider.value, slider.value);
        GameManager.control.settings.ambientBrightness = slider.value;
        Debug.Log("Set ambient brightness to " + slider.value);
    }

    public void ChangePixelLightCount(InputField input)
    {
        // int.Parse throws on text that is not a whole number, before either value is set.
        QualitySettings.pixelLightCount = int.Parse(input.text);
        GameManager.control.settings.pixelLightCount = int.Parse(input.text);
    }

}
