/*
 * Each frame it recomputes shared static pixel sizes, all scaled by the font scale option. Three
 * text line heights are fractions of the screen height, and two bar heights given in inches are
 * converted with Screen.dpi. The statics stay at 1 until the first Update.
 */
using UnityEngine;

public class FontSize : MonoBehaviour {
    [HideInInspector]
    public static int titleLinePixels = 1;
    [HideInInspector]
    public static int menuLinePixels = 1;
    [HideInInspector]
    public static int informationLinePixels = 1;
    [HideInInspector]
    public static int toolBarHeightPixels = 1;
    [HideInInspector]
    public static int scoreLineHeightPixels = 1;

    public float titleLine = 0.10f;
    public float menuLine = 0.07f;
    public float informationLine = 0.03f;

    public float toolBarHeightInches = 0.30f;
    public float scoreLineHeightInches = 0.30f;

	void Update () {
        float fontScale = Main.options.getFontScale();

        float height = Screen.height;
        // For example, height 1080 with 0.10 at scale 1 gives 108.
        titleLinePixels = (int)(height * titleLine * fontScale);

        menuLinePixels = (int)(height * menuLine * fontScale);
        informationLinePixels = (int)(height * informationLine * fontScale);

        // 0.30 inches at 326 dpi gives 97 after truncation. Screen.dpi is 0 when Unity cannot tell
        // it, which makes both bar heights 0.
        toolBarHeightPixels = (int)(toolBarHeightInches * Screen.dpi * fontScale);
        scoreLineHeightPixels = (int)(scoreLineHeightInches * Screen.dpi * fontScale);
    }
}
