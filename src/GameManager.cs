/*
 * Shows a message in infoText and hides it infoTime seconds later. A new message stops the pending
 * hide, so the earlier timer can't cut the new message short.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CM1112Eyjhc66256932
{
    /// <summary>
    /// Shows short messages to the player.
    /// </summary>
    public class GameManager : MonoSingleton<GameManager>
    {
        public Text infoText;
        public float infoTime = 3;

        Coroutine hiding;

        public void ShowInfo(string text)
        {
            Debug.Log(text);
            // Without infoText, the message only goes to the log.
            if (!infoText) return;
            infoText.text = text;
            infoText.gameObject.SetActive(true);
            if (hiding != null) StopCoroutine(hiding);
            hiding = StartCoroutine(HideInfo());
        }

        IEnumerator HideInfo()
        {
            yield return new WaitForSeconds(infoTime);
            infoText.gameObject.SetActive(false);
        }
    }
}
