/*
 * Keeps static health and armor values and applies damage and healing to them, with K, Z and X as
 * test keys. Each frame the bar eases toward Hp/maxHp and the value is shown as text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HealthBar : MonoBehaviour
{
    public static float maxHp = 100f;
    public static float minHp = 0f;
    public static float Hp = 100f;

    public Image hpFill;
    public TextMeshProUGUI TexthpFill;
    public Gradient colorFill;

    float time = 0.1f;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.K)){
            Enemydamage(5);
        }else if(Input.GetKeyDown(KeyCode.Z)){
            healHp(20);
        }else if(Input.GetKeyDown(KeyCode.X)){
            healArmor(20);
        }
        TexthpFill.text = "Health" + Hp.ToString() + "%";
        hpFill.fillAmount = Mathf.Lerp(hpFill.fillAmount, Hp*(1/maxHp), time);
        hpFill.color = colorFill.Evaluate(hpFill.fillAmount);
    }

    /// <summary>
    /// Armor absorbs the hit first, and health drops by the full damage only when armor ends at
    /// exactly zero: armor 3 and damage 5 leaves armor 0 and takes 5 health, while armor 10 takes
    /// no health.
    /// </summary>
    public void Enemydamage(float damage){
        ArmorBar.Armor -= damage;
        if(ArmorBar.Armor < ArmorBar.minArmor){
            ArmorBar.Armor = ArmorBar.minArmor;
        }

        if(ArmorBar.Armor == 0){
          Hp -= damage;
        if(Hp < minHp){
            Hp = minHp;
        }  
        }
        
    }

    public static void healHp(float heal){
        Hp += heal;
        if(Hp > maxHp){
            Hp = maxHp;
        }
    }

    public static void healArmor(float heal){
        ArmorBar.Armor += heal;
        if(ArmorBar.Armor > ArmorBar.maxArmor){
            ArmorBar.Armor = ArmorBar.maxArmor;
        }
    }
   
}
