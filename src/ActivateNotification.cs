/*
 * Shows a push-style message. SetText fills the label, starts the incoming animation and vibrates
 * the device. Two chained coroutines then wait for the animator to reach named states, reset the
 * flags and raise the static finished event.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public delegate void ShowMessagePush(ActivateNotification nt);
public class ActivateNotification : MonoBehaviour
{
    public Animator animator;
    public TextMeshProUGUI notify;
   
    public static event ShowMessagePush handlerFinished;
    public void SetText(string msj)
    {
        Debug.Log("set_ setxt");
        notify.text = msj;
        animator.SetBool("incoming-push", true);
        Handheld.Vibrate();
        StartCoroutine(WaitState());
    }

    IEnumerator OnComplete()
    {
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Finish"))
        {
            yield return null;
        }
        animator.SetBool("push-finish", true);
        animator.SetBool("incoming-push", false);
        handlerFinished(this);
    }

    /// <summary>
    /// Waits for layer 0 to reach "New State" before clearing push-finish, then hands off to
    /// OnComplete, which waits in turn for "Finish".
    /// </summary>
    IEnumerator WaitState()
    {
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("New State"))
        {
            yield return null;
        }
        animator.SetBool("push-finish", false);
        StartCoroutine(OnComplete());
    }
}
