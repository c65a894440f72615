/*
 * Plays a branching conversation as speech bubbles over its object. Dialog walks a tree of
 * DialogBranch nodes and shows each node's lines one bubble at a time. It then lists the child
 * answers through the GUI manager and waits for keys 1 to 4, which Update turns into selected and
 * pressed. Each node entered adds its rep to the global reputation and fires onTalk. When a node
 * has no children, the bubble is removed and the game saves.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DialogGenerator : MonoBehaviour
{
    public GameObject speechBubblePrefab;
    public DialogBranch dialog;
    GameObject speechBubble;

    [HideInInspector]
    public DialogBranch currentDialog;
    int selected;

    [HideInInspector]
    public int dialogNum = 0;

    public Vector3 offset = new Vector3(0.5f, 4, 0);

    public bool talkOnStart = true;
    public bool useTrigger = false;

    Coroutine dialogRoutine;

    // Start is called before the first frame update
    void Start()
    {
        currentDialog = dialog;

        if (talkOnStart)
        {
            StartDialog();
        }
    }

    bool pressed = false;

    public void StartDialog()
    {
        // Does not stop a conversation that is already running; the trigger handler calls
        // StopDialog first.
        dialogNum = 0;
        dialogRoutine = StartCoroutine(Dialog());
    }

    public void StopDialog()
    {
        if (dialogRoutine != null)
        {
            StopCoroutine(dialogRoutine);
            dialogRoutine = null;
        }
        Destroy(speechBubble);
    }

    // Update is called once per frame
    void Update()
    {
        // A key only counts if the current node has that many answers, so 3 is ignored when there
        // are two branches.
        if (Input.GetKeyDown("1") && currentDialog.branches.Count >= 1)
        {
            selected = 0;
            pressed = true;
        }
        else if (Input.GetKeyDown("2") && currentDialog.branches.Count >= 2)
        {
            selected = 1;
            pressed = true;
        }
        else if (Input.GetKeyDown("3") && currentDialog.branches.Count >= 3)
        {
            selected = 2;
            pressed = true;
        }
        else if (Input.GetKeyDown("4") && currentDialog.branches.Count >= 4)
        {
            selected = 3;
            pressed = true;
        }

        if (speechBubble != null)
        {
            // The bubble is a child of this object, so copying the parent's scale cancels a flip:
            // parent x -1 times local x -1 gives world x 1, which keeps the text readable.
            Vector3 newScale = speechBubble.transform.parent.lossyScale;
            speechBubble.transform.localScale = newScale;
        }
    }

    public IEnumerator Dialog()
    {
        currentDialog = dialog;

        // Loops until j is set to -1 on a node with no answers.
        for (int j = 0; j >= 0; j = j)
        {
            GameManager.control.reputation += currentDialog.rep;

            for (int i = dialogNum; i < currentDialog.dialog.Count; i++)
            {
                int index = i;

                dialogNum = index;
                speechBubble = Instantiate(speechBubblePrefab, transform.position + offset, transform.rotation, transform);
                TextMeshProUGUI text = speechBubble.GetComponent<SpeechBubble>().text;
                text.text = currentDialog.dialog[index];

                if (index != currentDialog.dialog.Count - 1)
                {
                    // Lines wait 0.1 s per character, so a 30-character line shows for 3 s; a
                    // final line with no answers after it stays twice as long.
                    yield return new WaitForSeconds(0.1f * currentDialog.dialog[index].Length);
                    Destroy(speechBubble);
                }
                else if (currentDialog.branches.Count > 0)
                {
                    yield return new WaitForSeconds(0.1f * currentDialog.dialog[index].Length);
                }
                else
                {
                    yield return new WaitForSeconds(0.2f * currentDialog.dialog[index].Length);
                }

                // Cleared after each line so that keys pressed while lines play do not pick an
                // answer.
                pressed = false;
            }

            currentDialog.onTalk.Invoke();

            if (currentDialog.branches.Count > 0)
            {
                List<string> options = new List<string>();
                foreach (DialogBranch b in currentDialog.branches)
                {
                    options.Add(b.answer);
                }

                GameManager.control.guiManager.OpenDialogAnswers(options);

                yield return new WaitUntil(() => pressed);
                currentDialog = currentDialog.branches[selected];
                dialogNum = 0;
                GameManager.control.guiManager.CloseDialogAnswers();
                pressed = false;
            }
            else
            {
                j = -1;
            }

            Destroy(speechBubble);
        }

        Debug.Log("Started save from end of dialog");
        GameManager.control.Save();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (useTrigger && collision.tag == "Player")
        {
            StopDialog();
            StartDialog();
        }
    }
}

[System.Serializable]
public class DialogBranch
{
    public string answer;
    [Multiline]
    public List<string> dialog;

    public List<DialogBranch> branches;

    /// <summary>
    /// Added to GameManager reputation each time Dialog enters this node.
    /// </summary>
    public int rep;

    public UnityEvent onTalk;
}
