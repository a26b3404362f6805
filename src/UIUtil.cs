/*
 * Extension helpers for finding tagged child components and for wiring button lists to actions.
 */
using System.Collections;
using System.Collections.Generic;
using LORVIVIO.StateManagement;
using LORVIVIO.UI;
using UnityEngine;

public static class UIUtil
{
    public static IEnumerable<T> GetComponentsInChildrenWithTag<T>(this Transform transform, string tag)
        where T : Component
    {
        // Enumerating a Transform visits only direct children, so grandchildren are never
        // searched. Results are produced lazily, and a tagged child without a T yields null.
        foreach (Transform child in transform)
        {
            if (child.tag == tag)
            {
                yield return child.GetComponent<T>();
            }
        }
    }

    public static T GetComponentInChildrenWithTag<T>(this Transform transform, string tag) where T : Component
    {
        foreach (Transform child in transform)
        {
            if (child.tag == tag)
            {
                // Returns the first tagged direct child's T, or null when no direct child carries
                // the tag.
                return child.GetComponent<T>();
            }
        }

        return null;
    }

    public static T GetComponentInChildrenWithTag<T>(this GameObject gameObject, string tag) where T : Component
    {
        return gameObject.transform.GetComponentInChildrenWithTag<T>(tag);
    }

    public static IEnumerable<T> GetComponentsInChildrenWithTags<T>(this GameObject gameObject, string tag)
        where T : Component
    {
        return gameObject.transform.GetComponentsInChildrenWithTag<T>(tag);
    }

    public static void RegisterButtonClicks<T>(this List<T> buttons, GameAction action) where T : GameActionButton
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            // The list index becomes the click argument, so button order defines the option each
            // button selects.
            buttons[i].RegisterClick(action, i);
        }
    }
}
