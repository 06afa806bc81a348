/*
 * Pairs a slider with a label object whose child Text names the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorLine : MonoBehaviour
{
    [Header("Inscribed")]
    public GameObject label;

    public Slider slider;

    public Text getText()
    {
        return label.GetComponentInChildren<Text>();
    }
}
