/*
 * Marks a difficulty button as selected or not. It swaps its sprite and resizes to it, and shows
 * its stars (the direct children tagged "star") only when selected.
 */
using LORVIVIO.UI;

public class DifficultyButton : GameActionButton
{
    public void SetSelected(bool selected)
    {
        var mainImg = GetComponent<AtlasImage>();
        if (selected)
            mainImg.SetSpriteAndMaterialWithName("diff-sel");
        else
            mainImg.SetSpriteAndMaterialWithName("diff-unsel");
        mainImg.SetNativeSize();

        foreach (var img in transform.GetComponentsInChildrenWithTag<AtlasImage>("star"))
            img.enabled = selected;
    }
}
