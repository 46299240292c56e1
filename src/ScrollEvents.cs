/*
 * Drives a horizontal event carousel. A swipe moves one slide in its direction, and without input
 * the carousel advances one slide every four seconds, wrapping from the last slide to the first.
 * index is the target slide and currentIndex the slide being left; ModifyIndex moves the
 * highlighted page dot between them. Update eases the ScrollRect toward index, while SelfMovement
 * and CompleteValue form a timed chain of iTween moves, which a swipe restarts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollEvents : MonoBehaviour,IBeginDragHandler, IEndDragHandler
{
    //Levels
    bool isDraging;
    float normilizedPosition;
    float nNormScale;
    /// <summary>
    /// Slide current when a drag began or an automatic move started. Swipes step from it, so one
    /// drag moves at most one slide.
    /// </summary>
    int currentIndex;
    Coroutine coroutine;
    public int index;
    public ScrollRect scrollRect;

    public List<GameObject> indexes;
    public int childCount;
    public GameObject eventPrefab, indexPrefab;
    public Transform indexParent;
    /// <summary>
    /// Horizontal speed below which Update treats the carousel as settled and steers it to a slide.
    /// </summary>
    public int velocityScroll = 100;

    #region IDragHandler implementation

    public void OnBeginDrag (PointerEventData eventData)
    {
        isDraging = true;
        currentIndex = index;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDraging = false;
    }

    #endregion
    public void ArmaEventScroll()
    {
        if(childCount > 0)
        {
            // Each dot's first child is its highlight.
            indexes[0].transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    #region Update
    void Start()
    {
        coroutine = StartCoroutine(SelfMovement());
    }

    void ModifyIndex()
    {
        indexes[currentIndex].transform.GetChild(0).gameObject.SetActive(false);
        indexes[index].transform.GetChild(0).gameObject.SetActive(true);

    }
    void Update()
    {
        if (!isDraging)
        {
            if (Mathf.Abs(scrollRect.velocity.x) < velocityScroll && childCount > 0)
            {
                // Normalized distance between slides. With 4 slides it is 1/3, so slide 2 sits at
                // about 0.667; with 1 slide the clamp keeps the divisor at 1.
                nNormScale = 1.0f / Mathf.Clamp(scrollRect.content.childCount - 1.0f, 1.0f, 1000);
                // Negative velocity means the content moves left, toward the next slide.
                if (scrollRect.velocity.x < 0.0f)
                {
                    if (currentIndex + 1 < scrollRect.content.childCount)
                    {
                        index = currentIndex + 1;
                    }
                    ModifyIndex();
                    StopCoroutine(coroutine);
                    coroutine = StartCoroutine(SelfMovement());
                }
                else if (scrollRect.velocity.x > 0.0f)
                {
                    if (currentIndex - 1 >= 0)
                    {
                        index = currentIndex - 1;
                    }
                    ModifyIndex();
                    StopCoroutine(coroutine);
                    coroutine = StartCoroutine(SelfMovement());
                }

                // Covers 20% of the remaining distance each frame, so the position settles on the
                // slide without overshooting it.
                scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, index * nNormScale, 0.2f);
            }
        }
    }

    void SetNewValue(float newvalue)
    {
        scrollRect.horizontalNormalizedPosition = newvalue;
    }

    void CompleteValue()
    {
        // Starting the next wait from iTween's completion callback keeps the rotation going as a
        // chain; a wait that a swipe started meanwhile is stopped first, so only one chain runs.
        StopCoroutine(coroutine);
        coroutine = StartCoroutine(SelfMovement());
        ModifyIndex();
    }

    IEnumerator SelfMovement()
    {
        yield return new WaitForSeconds(4.0f);
        if (!isDraging)
        {
            if (index < (scrollRect.content.childCount - 1))
            {
                currentIndex = index;
                index++;
            }
            else
            {
                // Past the last slide the target wraps to 0. The last slide is recorded as the one
                // left, so ModifyIndex turns its dot off.
                currentIndex = scrollRect.content.childCount - 1;
                index = 0;
            }

            // iTween calls SetNewValue and CompleteValue by name, so renaming them stops the
            // motion. The target uses the nNormScale that Update last computed.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", scrollRect.horizontalNormalizedPosition,
                "to", index * nNormScale,
                "time", 0.2f,
                "easetype", "linear",
                "onupdate", "SetNewValue",
                "oncomplete", "CompleteValue"
                )
            );

        }
    }


    #endregion
}
