using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cooldown of an ability's button: a click makes it wait cooldown * CD_multiplier seconds,
/// fill showing the share left.
/// </summary>
public class btnCd : MonoBehaviour
{
    public float cooldown;
    public float CD_multiplier = 1;
    public Image fill;

    Button button;
    float left, total;

    void Awake()
    {
        button = GetComponentInParent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        if (!enabled || left > 0) return;
        total = left = cooldown * CD_multiplier;
        if (left > 0) button.interactable = false;
    }

    void Update()
    {
        if (left <= 0) return;
        left -= Time.deltaTime;
        if (fill) fill.fillAmount = Mathf.Max(left, 0) / total;
        if (left <= 0) button.interactable = true;
    }
}
