/*
 * Sets the text, size and colour of the TextMeshProUGUI on the same object, and when dialog is
 * true reveals the last string set one character per frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextMeshProController : MonoBehaviour
{
    public bool dialog; // true if the text writes inside a character dialog

    public string dialogText; // get the chacter dialog in an script

    private float velDialog = 1.0f;

    private float auxTime;

    private int posc;

    public void SetAllText(string newText) // set all the text that you want
    {
        GetComponent<TextMeshProUGUI>().text = newText;
        dialogText = newText;
        // Resetting posc restarts the reveal from the first character of the new string.
        posc = 0;
    }

    public void SetAllText(int newtext)
    {
        // Formats with group separators and no decimals, e.g. 1234567 shows as 1,234,567 where
        // commas separate groups; the float version rounds, so 1234.6 shows as 1,235.
        GetComponent<TextMeshProUGUI>().text = newtext.ToString("#,##0");
    }

    public void SetAllText(float newtext)
    {
        GetComponent<TextMeshProUGUI>().text = newtext.ToString("#,##0");
    }

    public void ChangeFontSize(int newSize)
    {
        GetComponent<TextMeshProUGUI>().fontSize = newSize;
    }

    public void ChangeFaceColor(Color newColor)
    {
        GetComponent<TextMeshProUGUI>().color = newColor;
    }

    private void Update()
    {
        if (dialog)
        {
            if (posc < dialogText.Length)
            {
                posc++;
                GetComponent<TextMeshProUGUI>().text = dialogText.Substring(0, posc);
            }
        }
    }
}
