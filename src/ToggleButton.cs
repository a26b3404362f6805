/*
 * Three-state switch whose SetState changes the sprite of its first "star"-tagged child knob and
 * moves it. On sits 130 units right of the button, Off and Disabled 180, scaled by lossyScale.x
 * because the position is set in world space. Each call resets interactable first, so only
 * Disabled leaves the button non-interactable and setting On or Off re-enables it.
 */
using System.Linq;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : GameActionButton
{
    public enum ToggleButtonState
    {
        On,
        Off,
        Disabled,
    }

    public void SetState(ToggleButtonState state)
    {
        var img = transform.GetComponentsInChildrenWithTag<AtlasImage>("star").First();

        interactable = true;

        if (state == ToggleButtonState.On)
        {
            img.SetSpriteAndMaterialWithName("on");
            img.transform.SetPositionAndRotation(
                transform.position + new Vector3(130f * transform.lossyScale.x, 0f), Quaternion.identity);
        }
        else if (state == ToggleButtonState.Off)
        {
            img.SetSpriteAndMaterialWithName("off");
            img.transform.SetPositionAndRotation(
                transform.position + new Vector3(180f * transform.lossyScale.x, 0f), Quaternion.identity);
        }
        else if (state == ToggleButtonState.Disabled)
        {
            interactable = false;
            img.SetSpriteAndMaterialWithName("disabled");
            img.transform.SetPositionAndRotation(
                transform.position + new Vector3(180f * transform.lossyScale.x, 0f), Quaternion.identity);
        }
    }
}
