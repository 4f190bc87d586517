/*
 * Writes the task and progress texts, and animates the fade colour and the progress bar fill
 * through Tween coroutines. Each kind of animation keeps its running coroutine in a field. A new
 * FadeTo or ShowProgressBar stops the old one first, so two tweens never write the same value.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's HUD: task text, screen fade and progress bar. Unset fields are skipped.
/// </summary>
public class UIController : MonoSingleton<UIController>
{
    public Text taskText, progressText;
    public Image fade, progressBar, progressIcon;

    Coroutine fading, filling;

    public void SetProgress(string task, string progress)
    {
        if (taskText) taskText.text = task;
        if (progressText) progressText.text = progress;
    }

    public void FadeTo(Color color, float seconds)
    {
        if (!fade) return;
        if (fading != null) StopCoroutine(fading);
        // Starting from the current colour lets an interrupted fade carry on smoothly.
        Color from = fade.color;
        fading = StartCoroutine(Tween(seconds, k => fade.color = Color.Lerp(from, color, k)));
    }

    public void ShowProgressBar(Sprite sprite, float from, float to, float seconds)
    {
        ResetProgressBar(sprite, from);
        if (progressBar) filling = StartCoroutine(Tween(seconds, k => progressBar.fillAmount = Mathf.Lerp(from, to, k)));
    }

    public void ResetProgressBar(Sprite sprite, float progress)
    {
        if (filling != null) StopCoroutine(filling);
        ShowProgress(sprite, progress);
    }

    public void ShowProgress(Sprite sprite, float progress)
    {
        if (progressIcon) progressIcon.sprite = sprite;
        if (progressBar) progressBar.fillAmount = progress;
    }

    // Calls set with 0..1 each frame over the seconds, ending at 1.
    IEnumerator Tween(float seconds, Action<float> set)
    {
        // With 0.5 seconds and 0.02 s frames it sets about 0, 0.04, ... 0.96 and then 1; with 0
        // seconds it only sets 1.
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            set(t / seconds);
            yield return null;
        }
        set(1);
    }
}
