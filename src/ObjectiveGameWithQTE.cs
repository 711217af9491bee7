/*
 * Runs a timed objective. Holding E for holdDuration seconds fills holdFillerImage, then
 * DelayedQTEStart fills delayFillerImage over the same time. After that, a countdown drains that
 * bar while the QTEManager sequence runs. CompleteObjective listens on OnQTECompleted: on success
 * it unsubscribes, stops the countdown and shows the win and naga images. If the countdown ends
 * first, it writes FAILED and unsubscribes instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveGameWithQTE : MonoBehaviour
{
    public Text countdownText;
    public float holdDuration = 1.5f;     
    public float countdownTime = 10f;     

    public Image delayFillerImage;        
    public Image holdFillerImage;         
    public Image Ebutton;                 
    
    public Image win;                 
    public Image naga;                 

    public QTEManager qteManager;
    private bool isHoldingKey = false;
    private bool actionTaken = false;
    private bool qteInProgress = false;
    private bool objectiveCompleted = false;
    private float holdTime = 0f;

    void Start()
    {
        
        countdownText.gameObject.SetActive(false);
        delayFillerImage.fillAmount = 0f;
        holdFillerImage.fillAmount = 0f;
    }

    void Update()
    {
        
        // Once actionTaken is set, holding E does nothing more, though releasing E still clears
        // holdFillerImage.
        if (Input.GetKey(KeyCode.E) && !actionTaken)
        {
            isHoldingKey = true;
            holdTime += Time.deltaTime;

            
            holdFillerImage.fillAmount = Mathf.Clamp01(holdTime / holdDuration);

            // Example: with holdDuration 1.5 at 60 fps, about 90 frames of holding are needed.
            if (holdTime >= holdDuration)
            {
                // The coroutine runs up to its first yield at once, so Ebutton is hidden in this
                // same frame.
                StartCoroutine(DelayedQTEStart());
                actionTaken = true;
            }
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            
            isHoldingKey = false;
            holdTime = 0f;
            holdFillerImage.fillAmount = 0f;
        }
    }

    private IEnumerator DelayedQTEStart()
    {
        Ebutton.gameObject.SetActive(false);

        holdFillerImage.fillAmount = 0f;
       
        float elapsedTime = 0f;

        
        // The delay reuses holdDuration, so with 1.5 the delay bar fills over 1.5 seconds.
        while (elapsedTime < holdDuration)
        {
            elapsedTime += Time.deltaTime;
            delayFillerImage.fillAmount = Mathf.Clamp01(elapsedTime / holdDuration);
            yield return null;
        }

        // The countdown starts before the QTE, so both begin in the same frame.
        StartCoroutine(StartCountdown());
        StartQTE();
    }

    private IEnumerator StartCountdown()
    {
        // Reset on every run, which replaces any value set in the inspector.
        countdownTime = 10;

        float elapsedTime = 0f;

        delayFillerImage.gameObject.SetActive(true);
        countdownText.gameObject.SetActive(true);
        qteInProgress = true;

        // CompleteObjective stops this loop on success, so "FAILED" is written only when time
        // runs out.
        while (elapsedTime < countdownTime)
        {
            elapsedTime += Time.deltaTime;
            
            // Drains from full to empty; for example, 2.5 seconds into 10 leaves the bar at 0.75.
            delayFillerImage.fillAmount = 1f - Mathf.Clamp01(elapsedTime / countdownTime);

            
            yield return null;
        }

        delayFillerImage.fillAmount = 0f;
        delayFillerImage.gameObject.SetActive(false);
        countdownText.text = "FAILED";
        // The objective has failed, so a later QTE no longer completes it.
        qteManager.OnQTECompleted -= CompleteObjective;
        qteInProgress = false;
    }

    private void StartQTE()
    {
        
        qteManager.StartQTE();
        // Subscribing after StartQTE still catches the result, because QTECoroutine yields before
        // it reads any key, so completion comes on a later frame.
        qteManager.OnQTECompleted += CompleteObjective; 
    }

    private void CompleteObjective()
    {
        Debug.Log("QTE Objective Completed!");
        // Unsubscribing here keeps a later QTE success from running this again.
        qteManager.OnQTECompleted -= CompleteObjective;
        objectiveCompleted = true;
        // Stops the countdown, so the bar stops draining.
        StopAllCoroutines();
        countdownText.gameObject.SetActive(false);
        ShowWinImage();
        ShowNagaImage();
    }

    private void QTEFail()
    {
        Debug.Log("QTE Failed!");
        countdownText.text = "Time's up!";
        qteInProgress = false;
    }
    private void ShowWinImage()
    {
        Debug.Log("Method One Executed!");
        win.gameObject.SetActive(true);
    }

    private void ShowNagaImage()
    {
        Debug.Log("Method Two Executed!");
        naga.gameObject.SetActive(true);
    }

}
