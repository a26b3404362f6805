/*
 * Keeps this RectTransform's height at the child Text's preferred height, never under 80,
 * rechecking every frame while active; SetText shows it and hands text to
 * Helpers.SetLocalizedText.
 */
using UnityEngine;
using UnityEngine.UI;

public class BubbleController : MonoBehaviour
{
    public Text Text;

    public void Update()
    {
        var rectTransform = GetComponent<RectTransform>();
        var existingSize = rectTransform.rect.height;

        var newSize = GetComponentInChildren<Text>().preferredHeight;
        newSize = Mathf.Max(newSize, 80);


        if (existingSize != newSize)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize);
        }
    }

    public void SetText(string text)
    {
        gameObject.SetActive(true);
        
        Helpers.SetLocalizedText(this.Text, text);
        
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
