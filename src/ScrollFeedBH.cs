/*
 * Hides the footer while the feed is dragged one way and brings it back when dragged the other.
 * Upward pointer motion slides it 600 units down; downward motion moves it back to the y it had at
 * Start. changedDown and changedUp let each tween start only once per change of direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollFeedBH : Singleton<ScrollFeedBH>, IDragHandler
{
    public GameObject footer;
    bool changedDown;
    bool changedUp;

    Vector2 originalFooterPosition;

    void Start()
    {
        originalFooterPosition = footer.transform.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(eventData.delta.y > 0 && !changedDown)
        {
            changedDown = true;
            changedUp = false;
            iTween.MoveBy(footer, iTween.Hash("y", -600, "time", 0.2f, "easetype", iTween.EaseType.linear));
        }

        if (eventData.delta.y < 0 && !changedUp)
        {
            changedUp = true;
            changedDown = false;
            iTween.MoveTo(footer, iTween.Hash("y", originalFooterPosition.y, "time", 0.2f, "easetype", iTween.EaseType.linear));
        }
    }
}
