/*
 * Fills a progress bar while the trigger key is held and, once the hold lasts holdDuration
 * seconds, hides the button and starts the scene's QTEManager sequence, after which Update does
 * nothing more.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyHoldQTE : MonoBehaviour
{
    public Image progressBar;         
    public GameObject buttonObject;   
    public KeyCode triggerKey = KeyCode.E;  
    public float holdDuration = 1.0f; 
    private float holdTime = 0f;
    private bool isHoldingKey = false;
    private bool interactionComplete = false;

    void Start()
    {
        
        progressBar.fillAmount = 0;
    }

    void Update()
    {
        // Set by TriggerQTE, so the QTE is started at most once per component.
        if (interactionComplete) return; 

        
        if (Input.GetKey(triggerKey))
        {
            if (!isHoldingKey)
            {
                isHoldingKey = true; 
            }

            holdTime += Time.deltaTime;
            // Example: with holdDuration 1.0 at 60 fps each frame adds about 0.0167, so the bar is
            // full after roughly 60 frames.
            progressBar.fillAmount = holdTime / holdDuration; 

            
            if (holdTime >= holdDuration)
            {
                TriggerQTE();
            }
        }
        else if (Input.GetKeyUp(triggerKey))
        {
            
            isHoldingKey = false;
            holdTime = 0f;
            progressBar.fillAmount = 0f;
        }
    }

    void TriggerQTE()
    {
        
        Debug.Log("QTE Triggered!");
        interactionComplete = true;

        
        buttonObject.SetActive(false);
        progressBar.fillAmount = 0f; 
        // Looked up at trigger time rather than stored.
        QTEManager qteManager = FindObjectOfType<QTEManager>(); // Reference to QTEManager
        
        qteManager.StartQTE(); 
    }
}
