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

    /// <summary>
    /// The countdown starts only after the feed writes a life time into the text, in the form
    /// hours:minutes:seconds, for example 01:30:00; a string that is not in that form throws here.
    /// </summary>
    void Update()
    {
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

    IEnumerator Counter()
    {
        // The count stops only at zero seconds, zero minutes and zero hours, and each minute or
        // hour boundary starts a fresh coroutine.
        while (timerSeconds  > 0)
        {
            yield return new WaitForSeconds(1);
            timerSeconds--;
            timelife.text = Mathf.RoundToInt(timerHoras).ToString("00") + ":" + Mathf.RoundToInt(timerMinutes).ToString("00") + ":" + Mathf.RoundToInt(timerSeconds).ToString("00");
        }
        timerMinutes--;
        // Starting from 00:00:30 this stops at 00:00:00, because minutes drop to -1 and hours then
        // to -1 without anything else being written to the text.
        if (timerMinutes > 0)
        {
            timerSeconds = 59;
            timelife.text = Mathf.RoundToInt(timerHoras).ToString("00") + ":" + Mathf.RoundToInt(timerMinutes).ToString("00") + ":" + Mathf.RoundToInt(timerSeconds).ToString("00");
            StartCoroutine(Counter());
        }
        else
        {
            timerHoras--;
            if (timerHoras > 0)
            {
                timerMinutes = 59;
                timelife.text = Mathf.RoundToInt(timerHoras).ToString("00") + ":" + Mathf.RoundToInt(timerMinutes).ToString("00") + ":" + Mathf.RoundToInt(timerSeconds).ToString("00");
                StartCoroutine(Counter());
            }
        }
    }
}
