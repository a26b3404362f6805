/*
 * Extension and utility methods for Unity UI objects. They pick random array items, index and
 * toggle a GameObject's direct children, apply localized strings from LORVIVIOLocalization to Text
 * components, fade colours with DOTween, and force a group of best-fit Text components to one
 * shared font size. Child indices follow the transform's enumeration order and count direct
 * children only.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LORVIVIO;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

public static class Helpers
{
    /// <summary>
    /// One shared System.Random used by GetRandom. System.Random is not thread-safe, so calls
    /// should stay on a single thread.
    /// </summary>
    public static System.Random random = new System.Random();
    public static T GetRandom<T>(this T[] items)
    {
        // Next(n) returns a value from 0 to n-1, so any result is a valid index. An empty array
        // gives Next(0) = 0, and the indexing then throws.
        return items[random.Next(items.Length)];
    }

    public static GameObject GetChildAt(this GameObject gameObject, int index)
    {
        int counter = 0;

        foreach (Transform childTransform in gameObject.transform)
        {
            // Returns null when index is negative or not less than the number of direct children.
            if (counter++ == index)
            {
                return childTransform.gameObject;
            }
        }

        return null;
    }

    public static void SetLocalizedTexts<T>(this List<T> components, params string[] keys) where T : Component
    {
        // The loop runs over keys, so components needs at least keys.Length entries; any extra
        // components are left unchanged.
        for (int i = 0; i < keys.Length; i++)
        {
            components[i].SetLocalizedText(keys[i]);
        }
    }

    public static void SetLocalizedTexts(this GameObject gameObject, params string[] keys)
    {
        int counter = 0;
        foreach (Transform childTransform in gameObject.transform)
        {
            // Keys beyond the child count are ignored, and children beyond the key count keep
            // their current text.
            if (counter >= keys.Length) break;
            childTransform.gameObject.SetLocalizedText(keys[counter++]);
        }
    }

    public static void SetLocalizedText(this Component component, string key)
    {
        // Uses a Text on the component's own GameObject if there is one; otherwise it falls back
        // to the GameObject overload, which also searches children.
        var text = component.GetComponent<Text>();

        if (text != null)
        {
            text.text = LORVIVIOLocalization.GetLocalizedText(key);
        }
        else
        {
            component.gameObject.SetLocalizedText(key);
        }
    }

    public static void SetLocalizedText(this GameObject gameObject, string key)
    {
        string val = LORVIVIOLocalization.GetLocalizedText(key, string.Empty);
        // GetComponentInChildren checks the object itself before its children. If no Text is
        // found, the key is ignored.
        Text text = gameObject.GetComponentInChildren<Text>();

        if (text == null)
        {
            return;
        }

        text.text = LORVIVIOLocalization.GetLocalizedText(key);
    }

    public static void DisableAllChildren(this GameObject gameObject)
    {
        gameObject.ForAllChildren((c) => { c.SetActive(false); });
    }

    public static void EnableChild(this GameObject gameObject, int index, bool enabled = true)
    {
        int counter = 0;

        foreach (Transform childTransform in gameObject.transform)
        {
            if (counter++ == index)
            {
                childTransform.gameObject.SetActive(enabled);
                // break stops after the matching child; an index out of range changes nothing.
                break;
            }
        }
    }

    public static void ForAllChildren(this GameObject gameObject, Action<GameObject> action)
    {
        foreach (Transform childTransform in gameObject.transform)
        {
            action.Invoke(childTransform.gameObject);
        }
    }

    public static void Fade(AtlasImage image, float to, float duration = 0.5f, TweenCallback callback = null)
    {
        // Tweens only the alpha of the colour toward the target value over duration seconds; the
        // callback, if one is given, runs when the tween completes.
        var tween = DOTween.ToAlpha(() => image.color, c => image.color = c, to, duration);
        tween.onComplete += callback;
    }

    public static void Fade(Text text, float to, float duration = 0.5f, TweenCallback callback = null)
    {
        var tween = DOTween.ToAlpha(() => text.color, c => text.color = c, to, duration);
        tween.onComplete += callback;
    }

    public static void SyncTextsSize(params Text[] texts)
    {
        // Works in two passes: first it finds the smallest best-fit size among all texts, then it
        // applies that size to each text and turns best fit off so the size stays fixed. Sizes 24,
        // 18 and 30 all end at 18. With no texts, nothing changes.
        int minSize = int.MaxValue;
        foreach (Text text in texts)
        {
            var sizeOfThisText = text.GetBestFitSizeThisFrame();
            if (sizeOfThisText < minSize) minSize = sizeOfThisText;
        }
        foreach (Text text in texts)
        {
            text.fontSize = minSize;
            text.resizeTextForBestFit = false;
        }
    }

    public static int GetBestFitSizeThisFrame(this Text text)
    {
        // Invalidating and repopulating the cached generator at scale factor 1, using the text's
        // current rect, computes the best-fit size now instead of at the next layout pass;
        // fontSizeUsedForBestFit reports the result of that run.
        text.cachedTextGenerator.Invalidate();
        Vector2 extents = text.rectTransform.rect.size;
        var settings = text.GetGenerationSettings(extents);
        settings.scaleFactor = 1;

        text.cachedTextGenerator.Populate(text.text, settings);

        return text.cachedTextGenerator.fontSizeUsedForBestFit;
    }
}
