/*
 * Counts down a time shown as HH:MM:SS in this object's TextMeshPro text, once per second,
 * starting when the text first becomes non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TimeCounter : MonoBehaviour
{

    public float timerHoras, timerMinutes, timerSeconds;
    public bool timeStarted;

    bool startCounting;

TextMeshProUGUI timelife;
    void Start()
    {
        timelife = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        // The text is parsed only once, so later changes to it don't restart the count. Text with
        // fewer than three colon-separated parts throws on the missing index.
        if(!string.IsNullOrEmpty(timelife.text) && !startCounting)
        {
            startCounting = true;
            string[] time = timelife.text.Split(':');
            
            timerHoras = float.Parse(time[0]);
            timerMinutes = float.Parse(time[1]);
            timerSeconds = float.Parse(time[2]);
            StartCoroutine(Counter());
        }
    }

    /// <summary>
    /// Runs the seconds down, then starts a fresh Counter for the next minute or hour. Example:
    /// 01:00:02 shows 01:00:01, then 01:00:00, then 00:59:59 with no wait between the last two.
    /// </summary>
    IEnumerator Counter()
    {
        while (timerSeconds  > 0)
        {
            yield return new WaitForSeconds(1);
            timerSeconds--;
            timelife.text = Mathf.RoundToInt(timerHoras).ToString("00") + ":" + Mathf.RoundToInt(timerMinutes).ToString("00") + ":" + Mathf.RoundToInt(timerSeconds).ToString("00");
        }
        timerMinutes--;
        // At a minute boundary the seconds start again from 59, and at an hour boundary the minutes
        // and seconds do; once minutes and hours drop below zero the text stays at 00:00:00.
        if (timerMinutes >= 0)
        {
            timerSeconds = 59;
            timelife.text = Mathf.RoundToInt(timerHoras).ToString("00") + ":" + Mathf.RoundToInt(timerMinutes).ToString("00") + ":" + Mathf.RoundToInt(timerSeconds).ToString("00");
            StartCoroutine(Counter());
        }
        else
        {
            timerHoras--;
            if (timerHoras >= 0)
            {
                timerMinutes = 59;
                timerSeconds = 59;
                timelife.text = Mathf.RoundToInt(timerHoras).ToString("00") + ":" + Mathf.RoundToInt(timerMinutes).ToString("00") + ":" + Mathf.RoundToInt(timerSeconds).ToString("00");
                StartCoroutine(Counter());
            }
        }
    }
}
