/*
 * Pressing T starts the assigned QTEManager. While enabled, this component logs a message on each
 * OnQTECompleted, subscribing in OnEnable and unsubscribing in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class QTETrigger : MonoBehaviour
{
    public QTEManager qteManager;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T)) 
        {
            if (qteManager != null)
                qteManager.StartQTE();
            else
                Debug.LogError("QTEManager is not assigned!");
        }
    }
    void OnEnable()
    {
        if (qteManager != null)
            qteManager.OnQTECompleted += CompleteObjective;
    }

    void OnDisable()
    {
        if (qteManager != null)
            qteManager.OnQTECompleted -= CompleteObjective;
    }

    private void CompleteObjective()
    {
        Debug.Log("QTE Completed Successfully!");
    }
}
