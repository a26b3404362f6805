/*
 * Shows a round-count option as selected or not by swapping its sprite and tinting its child label
 * green (0, 0.4, 0.2) or grey (0.4, 0.4, 0.4).
 */
using LORVIVIO.UI;
using UnityEngine.UI;

public class RoundButton : GameActionButton
{
    public void SetSelected(bool selected)
    {
        var img = GetComponent<AtlasImage>();
        var text = GetComponentInChildren<Text>();
        if (selected)
        {
            img.SetSpriteAndMaterialWithName("rounds-sel");
            text.color = new UnityEngine.Color(0f, 0.4f, 0.2f);
        }
        else
        {
            img.SetSpriteAndMaterialWithName("rounds-unsel");
            text.color = new UnityEngine.Color(0.4f, 0.4f, 0.4f);
        }
    }
}
