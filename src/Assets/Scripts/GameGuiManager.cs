/*
 * Drives the in-game HUD and its overlays from the shared state on GameManager.control. Start
 * registers the manager there and begins fading the dark overlay out from fadeFromStart. Every
 * frame, Update refreshes the ammo, key, health and reputation readouts from that state.
 * UpdateItem picks the held-item sprite and sets two private flags that decide which ammo texts
 * UpdateAmmo shows. The note panel pauses the game through Time.timeScale while it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class GameGuiManager : MonoBehaviour
{
    private void Start()
    {
        GameManager.control.guiManager = this;

        StartCoroutine(FadeFrom(fadeFromStartTime, fadeFromStartSmoothing, fadeFromStart));
    }
    public Image health;
    public List<Sprite> noteSprites;
    public List<Sprite> itemSprites;
    public List<Sprite> gunSprites;
    public TextMeshProUGUI ammoText;
    public TextMeshProUGUI ammoInClipText;
    public TextMeshProUGUI keysText;
    public TextMeshProUGUI specialKeysText;
    public TextMeshProUGUI repText;
    public GameObject note;
    public TextMeshProUGUI noteTitleText;
    public TextMeshProUGUI noteBodyText;
    public List<GameObject> hideOnNoteOpen;
    public List<TextMeshProUGUI> answers;
    public Slider progressSlider;
    public Image item;
    /// <summary>
    /// Set by UpdateItem and read each frame by UpdateAmmo: showAmmo turns the ammo texts on, and
    /// medkit switches them to the heal count.
    /// </summary>
    private bool medkit;
    private bool showAmmo;
    public Image dark;
    public Color fadeFromStart = Color.black;
    public float fadeFromStartTime;
    public float fadeFromStartSmoothing;
    /// <summary>
    /// The sprite is first taken from itemSprites by id, so id must be a valid index even for id 1,
    /// whose sprite is then replaced by gunSprites indexed by GameManager.control.gun. Id 2 shows
    /// ammo in medkit mode, and every other id hides the ammo texts.
    /// </summary>
    public void UpdateItem(int id)
    {
        item.color = Color.white;
        item.sprite = itemSprites[id];
        if(id == 1)
        {
            item.sprite = gunSprites[GameManager.control.gun];
            medkit = false;
            showAmmo = true;
        } else if(id == 2)
        {
            medkit = true;
            showAmmo = true;
        } else
        {
            medkit = false;
            showAmmo = false;
        }
        
    }
    void UpdateAmmo()
    {
        if(showAmmo)
        {
            if(medkit)
            {
                // In medkit mode the heal count goes in the clip text and the reserve text is
                // blanked.
                ammoInClipText.text = GameManager.control.healAmmo.ToString();
            ammoText.text = "";
            } else
            {
                ammoText.text = GameManager.control.ammo.ToString();
                ammoInClipText.text = GameManager.control.ammoInClip.ToString();
            }
        } else
        {
            ammoInClipText.text = "";
            ammoText.text = "";
        }
    }
    void UpdateKeys()
    {
        keysText.text = "x " + GameManager.control.keys;
        specialKeysText.text = "x " + GameManager.control.specialKeys;
    }
    void UpdateHealth()
    {
		// Health is scaled by 0.01, so a health of 75 gives a bar 75% full with green 0.75 and red
		// 0.25, shifting from green toward red as health drops.
		health.fillAmount = GameManager.control.health * 0.01f;

        Color col = health.color;
        col.g = GameManager.control.health * 0.01f;
        col.r = 1 - GameManager.control.health * 0.01f;
        health.color = col;
    }
	void UpdateRep()
	{
		repText.text = GameManager.control.reputation.ToString();
	}

    public void OpenNote(string title, string body, int id)
    {
        // The note sprite goes on the Image of the note's first child, and id must be a valid
        // index into noteSprites.
        note.transform.GetChild(0).GetComponent<Image>().sprite = noteSprites[id];
        noteTitleText.text = title;
        noteBodyText.text = body;
        note.SetActive(true);
        for(int i = 0; i<hideOnNoteOpen.Count; i++)
        {
            hideOnNoteOpen[i].SetActive(false);
        }
        Debug.Log("Opened Note");
        // Setting timeScale to 0 pauses scaled time until CloseNote sets it back to 1.
        Time.timeScale = 0;
    }

    public void CloseNote()
    {
        Time.timeScale = 1;
        note.SetActive(false);
        for (int i = 0; i < hideOnNoteOpen.Count; i++)
        {
            hideOnNoteOpen[i].SetActive(true);
        }
        Debug.Log("Closed Note");
    }

    /// <summary>
    /// Fills answer slots in order, so the names Yes and No give "1. Yes" and "2. No". Names must
    /// not outnumber the answers list, and slots beyond the names keep their old text until
    /// CloseDialogAnswers blanks them all.
    /// </summary>
    public void OpenDialogAnswers(List<string> names)
    {
        for (int i = 0; i < names.Count; i++)
        {
            answers[i].text = (i + 1) + ". " + names[i];
        }
    }

    public void CloseDialogAnswers()
    {
        foreach (TextMeshProUGUI text in answers)
        {
            text.text = "";
        }
    }

    public void UpdateProgress(float progress)
    {
        progressSlider.value = progress;
    }

    public IEnumerator FadeTo(float time, float smoothing, Color color)
    {
        dark.gameObject.SetActive(true);
        // Alpha rises by smoothing each step, with a wait of smoothing / time seconds between
        // steps; with smoothing 0.1 and time 1, each step waits 0.1 seconds. WaitForSeconds uses
        // scaled time, so both fades stall while a note holds timeScale at 0.
        for(float i = 0; i<2f; i += smoothing)
        {
            color.a = i;
            dark.color = color;
            yield return new WaitForSeconds(smoothing / time);
        }
    }

    public IEnumerator FadeFrom(float time, float smoothing, Color color)
    {
        // Alpha falls from 1 by smoothing per step with the same smoothing / time wait, and the
        // overlay is deactivated only after the loop ends.
        for(float i = 1; i>-1f; i-= smoothing)
        {
            color.a = i;
            dark.color = color;
            yield return new WaitForSeconds(smoothing / time);
        }
        dark.gameObject.SetActive(false);
    }
	/// <summary>
	/// Polling every frame keeps the HUD current without other scripts having to notify it of
	/// changes.
	/// </summary>
	void Update()
	{
        UpdateAmmo();
        UpdateKeys();
        UpdateHealth();
		UpdateRep();
	}
}
