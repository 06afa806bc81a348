/*
 * Provides a mode for editing color preferences with three RGB sliders. enter fills a list with
 * every ColorPreferences entry sorted by translated name and registers this object as the list's
 * click listener. Clicking a row selects that entry and loads its color into the sliders; from
 * then on each update copies the slider values into the entry in ColorPreferences.dic and bumps
 * ColorPreferences.version. The okay and cancel handlers end the mode through isFinished, saving
 * or reloading the preferences, and the reset handler rebuilds the defaults and re-enters.
 */
using System.Collections.Generic;
using UiStuff;
using UnityEngine;
using UnityEngine.UI;

public class ModeColors : Mode, UiList.OnLineClick
{
    [Header("Inscribed")]
    public Button resetButton;

    public GameObject okay, cancel;

    public UiListText itemList;
    public Image currentItem;
    public Image title;
    public RectTransform rootPanel;
    public Image colorSample;

    /// <summary>
    /// Working color mirrored from the sliders; its alpha changes only when a preference's color is
    /// loaded into it.
    /// </summary>
    private Color displayedColor = Color.white;

    public ColorTheme theme;

    public ColorLine[] colorLine;

    #region private

    public class ListItem : UiListText.TextItem
    {
        public ColorPreferences.ColorOpt pref;
    }

    [System.Serializable]
    public class ColorTheme
    {
        /// <summary>
        /// Each string is a key looked up with ColorPreferences.get, not a literal color.
        /// </summary>
        public string listBack;
        public string listSelected;
        public string listNormal;
    }

    private bool finished = false;

    private List<UiListText.TextItem> items = new List<UiListText.TextItem>();

    #endregion private

    #region public

    public override void enableGui(bool _enable)
    {
        base.enableGui(_enable);
        rootPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Index of the selected row in items, -1 while nothing is selected so update writes no
    /// preference.
    /// </summary>
    private int iPref = -1;

    public override void enter()
    {
        iPref = -1;
        currentItem.GetComponentInChildren<Text>().text = string.Empty;

        rootPanel.gameObject.SetActive(true);
        if (resetButton != null)
        {
            Text resetText = resetButton.GetComponentInChildren<Text>();
            if (resetText != null)
            {
                resetText.text = Words.get("RESET");
            }
        }

        finished = false;
        ColorPreferences.ColorOpt[] allPrefs = ColorPreferences.getPrefList();
        items.Clear();
        foreach (ColorPreferences.ColorOpt i in allPrefs)
        {
            ListItem item = new ListItem();
            item.pref = i;
            item.name = Words.get("COLOR_" + i.name);
            item.color = ColorPreferences.get(theme.listNormal);
            items.Add(item);
        }
        // Rows are ordered by their translated names, so a row index refers to items, not to the
        // order of getPrefList.
        items.Sort((a, b) => System.String.Compare(a.name, b.name));
        items[0].color = ColorPreferences.get(theme.listSelected);
        displayedColor = allPrefs[0].color;
        int channel = 0;
        // Line k reads channel k of the Color, so the colorLine order must be red, green, blue.
        foreach (ColorLine line in colorLine)
        {
            line.slider.value = displayedColor[channel++];
        }

        // Clearing first keeps repeated enter calls from registering this screen as a listener
        // more than once.
        itemList.clearListeners();
        itemList.addListener(this);
        itemList.setList(items);
        itemList.setSelectionIndex(0);
        itemList.setBackColor(ColorPreferences.get(theme.listBack));
        refreshText();
    }

    private static System.Comparison<UiListText.TextItem> u;

    public override void refreshText()
    {
        base.refreshText();
        if (title != null)
        {
            Text titleText = title.GetComponentInChildren<Text>();
            titleText.text = Words.get("COLORS");
        }
        colorLine[0].getText().text = Words.get("RED_SHORT");
        colorLine[1].getText().text = Words.get("GREEN_SHORT");
        colorLine[2].getText().text = Words.get("BLUE_SHORT");
    }

    public override void exit()
    {
        rootPanel.gameObject.SetActive(false);
    }

    public override void update()
    {
        base.update();

        // Only the three slider channels are copied; alpha keeps whatever the last loaded color
        // had.
        for (int i = 0; i < 3; i++)
        {
            displayedColor[i] = colorLine[i].slider.value;
        }
        colorSample.color = displayedColor;

        if (iPref >= 0)
        {
            if (iPref >= items.Count)
            {
                Debug.Log("Woops");
            }
            ListItem item = items[iPref] as ListItem;
            ColorPreferences.ColorOpt o = item.pref;
            // The edit is written straight into the shared dictionary, and version is bumped on
            // every frame that has a selection, whether or not a slider moved.
            ColorPreferences.dic[o.name].color = displayedColor;
            ColorPreferences.version++;
        }
        itemList.setFontSize((int)UiTree.sizes.textList);

        foreach (ColorLine l in colorLine)
        {
            Util.setGuiSize(l.slider.handleRect, new Vector2(UiTree.sizes.iconSize, UiTree.sizes.iconSize));
        }
    }

    public override bool isFinished()
    {
        return finished;
    }

    /// <summary>
    /// onOkay saves the edited dictionary and onCancel calls load instead; both set finished, which
    /// isFinished reports.
    /// </summary>
    public void onOkay()
    {
        finished = true;
        ColorPreferences.save();
    }

    public void onCancel()
    {
        finished = true;
        ColorPreferences.load();
    }

    public void onLineClick(UiList _list, int index, Vector2 _pos)
    {
        // Restores the normal color on the previously highlighted row before highlighting the new
        // one.
        if (iPref >= 0)
        {
            items[iPref].color = ColorPreferences.get(theme.listNormal);
            itemList.refreshItem(iPref);
        }

        iPref = index;
        if (iPref >= 0)
        {
            items[iPref].color = ColorPreferences.get(theme.listSelected);
            itemList.refreshItem(iPref);
        }

        ColorPreferences.ColorOpt colorData = (items[iPref] as ListItem).pref;
        currentItem.GetComponentInChildren<Text>().text = Words.get("COLOR_" + colorData.name);
        displayedColor = colorData.color;
        // Setting the sliders here lets the next update copy the selected color back unchanged.
        for (int c = 0; c < 3; c++)
        {
            colorLine[c].slider.value = colorData.color[c];
        }
    }

    // clears custom colors back to their defaults
    public void onColorReset()
    {
        new ColorPreferences();  // constructor recreates color choices
        enter();                 // and we invoke enter, to recreate the whole GUI
    }

    #endregion public
}
