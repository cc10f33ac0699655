/*
 * Base class for pop-up components. Each subclass supplies reset, which runs on Awake and again on
 * every close. The open/closed checks and the queue go through the shared PopUpHandler singleton's
 * currentlyOpened flag and popUpQ, not this instance's own field.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractPopUpHandler : MonoBehaviour
{
    public bool currentlyOpened;

    protected virtual void Awake()
    {
        reset();
    }

    protected bool ableToShowPopUp()
    {
        return !PopUpHandler.Instance.currentlyOpened;
    }

    protected bool openNextPopUp()
    {
        if (PopUpHandler.Instance.popUpQ.Count > 0)
        {
            PopUpHandler.Instance.showPopUp(PopUpHandler.Instance.popUpQ.Dequeue());
            return true;
        }
        else
        {
            return false;
        }
    }

    public virtual void closePopUp()
    {
        reset();
        // After closing, the next queued pop-up is shown if there is one. The game resumes only
        // when the queue was empty and play is in progress.
        if (!openNextPopUp() && UIHandler.Instance.inGame)
        {
            UIHandler.Instance.resumeGame();
        }
    }

    public bool isPopUpOpened()
    {
        return PopUpHandler.Instance.currentlyOpened;
    }

    public void closeCurrentlyOpenedPopUp()
    {
        if (PopUpHandler.Instance.currentlyOpened)
        {
            PopUpHandler.Instance.closePopUp();
        }
    }

    protected abstract void reset();
}
