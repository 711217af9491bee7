/*
 * Runs an arrow-key quick-time event. StartQTE picks eight random arrows and shows them in
 * qteText. QTECoroutine then checks one key press per frame against the current arrow. It ends
 * when all arrows are pressed, a wrong key is pressed, or timeToComplete runs out. Success raises
 * OnQTECompleted, and both success and failure show a result message that HideQTE hides two
 * seconds later. Other scripts start it through StartQTE and listen on the event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QTEManager : MonoBehaviour
{
    public Text qteText;               
    public float timeToComplete = 10.0f;
    public float timeBetweenKeys = 1.0f; 
    private KeyCode[] arrowKeys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };
    private KeyCode[] keySequence;       
    private int currentKeyIndex = 0;     
    private bool qteActive = false;      
    /// <summary>
    /// Parallel to keySequence: entry i is the symbol shown for key i.
    /// </summary>
    private string[] arrowSymbols;

    public event System.Action OnQTECompleted;

    void Start()
    {
        qteText.gameObject.SetActive(false);
    }

    public void StartQTE()
    {
        // Stops an earlier QTE and its pending HideQTE, so neither acts on the new one.
        StopAllCoroutines();
        qteText.gameObject.SetActive(true);
        GenerateRandomSequence(8);
        DisplaySequence();
        // Both are set before the coroutine starts, so its first check compares against the first
        // arrow.
        qteActive = true;
        currentKeyIndex = 0;
        StartCoroutine(QTECoroutine());
    }

    private void CompleteQTE()
    {
        OnQTECompleted?.Invoke();
    }

    private void GenerateRandomSequence(int length)
    {
        keySequence = new KeyCode[length];
        arrowSymbols = new string[length];

        for (int i = 0; i < length; i++)
        {
            // The integer overload excludes the upper bound, so this yields 0 to 3 and each arrow
            // is equally likely.
            int randomIndex = Random.Range(0, arrowKeys.Length);
            keySequence[i] = arrowKeys[randomIndex];

            
            switch (keySequence[i])
            {
                case KeyCode.UpArrow: arrowSymbols[i] = "↑"; break;
                case KeyCode.DownArrow: arrowSymbols[i] = "↓"; break;
                case KeyCode.LeftArrow: arrowSymbols[i] = "←"; break;
                case KeyCode.RightArrow: arrowSymbols[i] = "→"; break;
            }
        }
    }

    private void DisplaySequence()
    {
        
        qteText.text = "Press the buttons in order \n";
        for (int i = 0; i < arrowSymbols.Length; i++)
        {
            qteText.text += arrowSymbols[i] + " ";
        }
    }

    private IEnumerator QTECoroutine()
    {
        float timeRemaining = timeToComplete;

        // Example: with timeToComplete 10 at 60 fps, the player has about 600 frames.
        while (timeRemaining > 0 && currentKeyIndex < keySequence.Length)
        {
            timeRemaining -= Time.deltaTime;
            // Waiting one frame before reading input keeps the key press that started the QTE,
            // such as T in QTETrigger, from counting as a wrong key.
            yield return null;

            
            if (Input.GetKeyDown(keySequence[currentKeyIndex]) && qteActive)
            {
                UpdateArrowFeedback(currentKeyIndex);
                currentKeyIndex++;

                
                if (currentKeyIndex >= keySequence.Length)
                {
                    QTESuccess();
                    yield break;
                }
            }
            else if (Input.anyKeyDown && !Input.GetKeyDown(keySequence[currentKeyIndex]))
            {
                QTEFail();
                yield break;
            }
        }

        
        // Only reached when time runs out, since the success and wrong-key paths both exit with
        // yield break.
        if (currentKeyIndex < keySequence.Length)
        {
            QTEFail();
        }
    }

    private void UpdateArrowFeedback(int index)
    {
        qteText.text = "Press the buttons in order \n";
        
        for (int i = 0; i < arrowSymbols.Length; i++)
        {
            
            // The just-pressed arrow is included; for example, index 2 colours the first three
            // arrows green.
            if (i <= index)
            {
                qteText.text += $"<color=green>{arrowSymbols[i]}</color> ";
            }
            else
            {
                qteText.text += $"<color=white>{arrowSymbols[i]}</color> ";
            }
        }
    }

    private void QTESuccess()
    {
        qteText.text = "<color=green>Success!</color>";
        OnQTECompleted?.Invoke();
        StartCoroutine(HideQTE());
    }

    private void QTEFail()
    {
        qteText.text = "<color=red>Failed!</color>";
        
        StartCoroutine(HideQTE());
    }

    private IEnumerator HideQTE()
    {
        // Calling StartQTE during this wait stops the coroutine, so a new sequence stays visible.
        yield return new WaitForSeconds(2.0f); 
        qteText.gameObject.SetActive(false);
        qteText.color = Color.white;
        // qteActive stays true until the message is hidden.
        qteActive = false;
        
    }
}
