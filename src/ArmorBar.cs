/*
 * Eases the bar fill toward the shared static Armor value each frame and colors it from the
 * gradient at the current fill.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArmorBar : MonoBehaviour
{
    public static float maxArmor = 100f;
    public static float minArmor = 0f;
    public static float Armor = 0f;
    public Image armorFill;
    public Gradient colorFill;
    public float time = 0.1f;
    void Update()
    {
        armorFill.fillAmount = Mathf.Lerp(armorFill.fillAmount, Armor * (1/maxArmor), time);
        armorFill.color = colorFill.Evaluate(armorFill.fillAmount);
    }
}
