/*
 * Shows a pause menu when the Cancel button is pressed and restores play when it is pressed again,
 * freezing time through Time.timeScale. Pausing hides every object in disableOnPause and remembers
 * whether entry 4, a note, was showing; unpausing uses that flag to reopen either everything
 * except the note or only the note.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuManager : MonoBehaviour
{
    /// <summary>
    /// Awake points this at the latest instance, so other scripts can reach it without a reference.
    /// </summary>
    public static PauseMenuManager pauseMenuManager;
    /// <summary>
    /// Time.time of the last toggle; a new pause needs more than 0.01 seconds after it.
    /// </summary>
    private float PauseDelay;
    public GameObject PauseMenu;
    public bool IsPaused = false;
    public List<GameObject> disableOnPause = new List<GameObject>();
    private bool noteOpen;

    void Awake()
    {
        pauseMenuManager = this;
        PauseDelay = Time.time;
    }


    public void Pause()
    {
        PauseMenu.SetActive(true);
        // Read before the loop hides everything, since afterwards entry 4 is always inactive; the
        // list needs at least five entries.
        if (disableOnPause[4].activeInHierarchy) { 
            noteOpen = true;
            Debug.Log("Paused While Note is Open");
        }
    
        for(int count = 0; count < disableOnPause.Count; count++)
        {
            disableOnPause[count].SetActive(false);
            
        }
        Debug.Log("Player has paused the game");
        IsPaused = true;
        Time.timeScale = 0f;
    }

    public void UnPause()
    {
        Time.timeScale = 1f;
        IsPaused = false;
        PauseMenu.SetActive(false);
        if (!noteOpen)
        {
            for (int count = 0; count < disableOnPause.Count; count++)
            {
                disableOnPause[count].SetActive(true);
            }
            // The note stays hidden on a normal resume.
            disableOnPause[4].SetActive(false);

        }
        else
        {
            Debug.Log("UnPaused While Note is Open");
            disableOnPause[4].SetActive(true);
            // If the note was open, it reappears and time stays frozen after the menu closes.
            Time.timeScale = 0f;
        }
        noteOpen = false;
        Debug.Log("Player has unpaused the game");
    }

    public void MainMenu()
    {
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        StartCoroutine(GameManager.control.GoToScene("MainMenu"));
    }

    void Update()
    {
        //if button is pushed and game isn't paused, then call pause
        if (IsPaused == false && Input.GetButtonDown("Cancel"))
        {
            if (Time.time > PauseDelay + 0.01)
            {
                PauseDelay = Time.time;
                Pause();
            }
        }
        //if button is pushed and game is paused, then call unpause
        else if (IsPaused == true && Input.GetButtonDown("Cancel"))
        {
            PauseDelay = Time.time;
            UnPause();
        }
    }

    //save button
    public void Save()
    {
        Debug.Log("Started save from Pause Menu.");
        GameManager.control.Save(); // calls save function
        // Saving also resumes play, with the same note handling as the Cancel button.
        UnPause();
    }

    public void GoToScene(string scene)
    {
        StartCoroutine(GameManager.control.GoToScene(scene));
    }
}
