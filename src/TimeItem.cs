/*
 * Sets the fill amount of this object's Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class timeItem : MonoBehaviour
{
    private void SetNewValue(float newValue)
    {
        GetComponent<Image>().fillAmount = newValue;
    }
}
