/*
 * Runs a file browser screen that lets the user pick an existing file to load or type a name to
 * save under. init stores the setup, then enter lists the start folder (falling back to the home
 * folder), sorts the entries, pushes them to uiList and pre-fills the name box. List clicks are
 * only recorded by onLineClick and handled on the next update, where a file becomes the selection
 * and a folder or disk is opened. onOkay and onCancel set the finished flag that the caller polls
 * with isFinished before reading getSelection, getFolder or getFile.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class ModeLoad : Mode,  UiStuff.UiList.OnLineClick
{
    /// <summary>
    /// Each field is a key passed to ColorPreferences.get to look up a colour: the list background
    /// in refreshColors, and the folder/disk lines and file lines in copyToUiList.
    /// </summary>
    [System.Serializable]
    public class ColorTheme
    {
        public string listBack, listFolder, listFile;
    }

    public enum Type { save, load };

    /// <summary>
    /// Setup passed to init before enter. extensionList filters which files are listed, and its
    /// first entry is the extension forced onto save names in getSelection, so save mode needs at
    /// least one entry.
    /// </summary>
    public class InitData
    {
        public Type type;
        public string title;
        public string startFolder;
        public string homeFolder;
        public string startFile;
        public string[] extensionList;
    }

    /// <summary>
    /// One entry of the browsed list, holding a full path for files and folders or a drive name for
    /// disks.
    /// </summary>
    class Item
    {
        /// <summary>
        /// These values also fix the list order: copyToUiList sorts by subtracting them, so disks
        /// come first, then folders, then files.
        /// </summary>
        internal class Type
        {
            public const int disk = 0;
            public const int folder = 1;
            public const int file = 2;
        };
        internal int type;
        internal string name;

        /// <summary>
        /// Files and folders show only what Util.getEndPath takes from the full path; disk names
        /// are shown whole.
        /// </summary>
        internal string getListName()
        {
            if ((this.type == Type.file) || (this.type == Type.folder))
                return Util.getEndPath(this.name);
            return this.name;
        }
    };

    public GameObject sliderHandle;
    public string userName = "LOAD_SAVE";
    public RectTransform rootPanel;
    public UiStuff.UiListText uiList;
    public InputField nameInput;
    public GameObject title;
    public GameObject fileName;
    public Text[] textItems;
    public ColorTheme theme;
    public Button okay, cancel;
    public Button disks;
    public Button homeFolder;
    public Button upFolder;

    /// <summary>
    /// Set by onOkay or onCancel and cleared by enter; isFinished reports it.
    /// </summary>
    bool finished;
    string currentFolder = string.Empty;
    /// <summary>
    /// Index of a line clicked in uiList that update has not handled yet; -1 means nothing is
    /// pending.
    /// </summary>
    int clickedIndex = -1;
    /// <summary>
    /// Position in items of the chosen file, or -1. It only fits the current sorted items, so
    /// copyToUiList resets it.
    /// </summary>
    int selectionIndex;
    bool cancelled;

    List<Item> items;
    InitData initData;
    /// <summary>
    /// When true, Escape does not cancel the screen.
    /// </summary>
    bool disableBack;

    public void setDisableBack(bool f)
    {
        disableBack = f;
    }

   //   -------------------------------------------------------------
    public override void awake()
    {
        // The navigation buttons are optional, so each listener is only added when its button is
        // assigned.
        base.awake();
        if (upFolder != null)
            Util.addButtonListener(upFolder, onParent);

        if (homeFolder != null)
            Util.addButtonListener(homeFolder, onHome);

        if (disks != null)
            Util.addButtonListener(disks, onDisks);
    }

    //   -------------------------------------------------------------
    public void init(InitData _initData)
    {
        initData = _initData;
    }

    //   -------------------------------------------------------------
    public override string getName()
    {
        return userName;
    }

    //   -------------------------------------------------------------
    public override void enter()
    {
        // items must exist before refreshFolder clears and fills it.
        items = new List<Item>();
        cancelled = false;
        clickedIndex = -1;
        enableGui(true);

        // If the start folder cannot be listed, the home folder is tried. If that fails too, items
        // stays empty and currentFolder keeps its earlier value.
        if (!refreshFolder(initData.startFolder))
            refreshFolder(initData.homeFolder );

        refreshText();
        // The list is sorted here, before the search below, so the index found there matches the
        // order shown in uiList.
        copyToUiList();
        string defName = initData.startFile;
        // A start file without an allowed extension is not offered as a default name.
        defName = isValidFileName(defName) ? defName : string.Empty;

        nameInput.text = string.Empty;
        switch (initData.type)
        {
            case Type.load:
                {
                    // i counts every item, folders included, so it ends as the file's position in
                    // items; with two folders ahead of the matching file, selectionIndex becomes
                    // 2.
                    int i = 0;
                    foreach (Item it in items)
                    {
                        if (it.type == Item.Type.file)
                        {
                            if (defName == Util.getEndPath( it.name))
                            {
                                nameInput.text = defName;
                                selectionIndex = i;
                                break;
                            }
                        }
                        i++;
                    }
                }
                break;
            
            case Type.save:
                nameInput.text = defName;
                break;
        }

        finished = false;
        // Only save mode lets the user type a name; in load mode the box only mirrors the chosen
        // file.
        nameInput.interactable = (initData.type == Type.save);
        // Listeners are cleared first so that entering the mode again does not register this
        // object twice.
        uiList.clearListeners();
        uiList.addListener(this);
    }

    /// <summary>
    /// Returns true if s has any of the allowed extensions; with an empty extensionList no file
    /// passes.
    /// </summary>
    bool isValidFileName(string s)
    {
        foreach (string st in initData.extensionList)
        {
            if (Util.hasExtension(s, st))
                    return true;
        }
        return false;
    }

    /// <summary>
    /// Lists newFolder and, only when both listings succeed, makes it current and rebuilds items
    /// from the matching files followed by every subfolder. On any exception it logs and returns
    /// false, leaving currentFolder, the folder label and items unchanged. It does not touch
    /// uiList, so callers follow it with copyToUiList.
    /// </summary>
    bool refreshFolder(string newFolder )
    {
        string[] listFile = null;
        string[] listDir = null;
        bool ok = true;
        try
        {
            listFile = Directory.GetFiles(newFolder);
            listDir = Directory.GetDirectories(newFolder);
        }
        catch (System.Exception ex)
        {
            Debug.Log("Unable to list folder: " + ex.ToString());
            ok = false;
        }

        if (ok)
        {
            currentFolder = string.Empty + newFolder;

            fileName.GetComponent<Text>().text = string.Empty + currentFolder;
            items.Clear();

            foreach (string file in listFile)
            {
                if (isValidFileName(file))
                {
                    Item i = new Item();
                    i.name = file;
                    i.type = Item.Type.file;
                    items.Add(i);
                }
            }

            foreach (string dir in listDir)
            {
                Item i = new Item();
                i.name = dir;
                i.type = Item.Type.folder;
                items.Add(i);
            }
        }
        return ok;
    }

    //   -------------------------------------------------------------
    public override void update()
    {
        base.update();
        updateGui();

        // Escape acts like Cancel unless setDisableBack(true) was called.
        if( Input.GetKeyDown( KeyCode.Escape ))
        {
            if (!disableBack)
                onCancel();
        }

        // A pending click is handled here, inside the mode's update, and then cleared so it runs
        // only once.
        if (clickedIndex >= 0)
        {
            selectIndex( clickedIndex );
            clickedIndex = -1;
        }
    }

    //   -------------------------------------------------------------
    public override void refreshText()
    {
        base.refreshText();

        if (title != null)
        {
            if ((initData != null) && (title != null))
            {
                // Only the first Text under title, including inactive ones, receives the title
                // string.
                Text[] tx = title.GetComponentsInChildren<Text>(true);
                tx[0].text = initData.title;
            }

        }
    }

    //   -------------------------------------------------------------
    void updateGui()
    {
        // Font and slider handle sizes are read from UiStuff.UiTree.sizes every frame, so changes
        // there show up without re-entering the mode.
        uiList.setFontSize((int)UiStuff.UiTree.sizes.textList);

        foreach (Text text in textItems)
        {
            text.fontSize = (int)UiStuff.UiTree.sizes.textList;
        }

        Util.setGuiSize(sliderHandle, new Vector2(UiStuff.UiTree.sizes.iconSize, UiStuff.UiTree.sizes.iconSize));
    }

    //   -------------------------------------------------------------
    public void onLineClick(UiStuff.UiList _list, int index, Vector2 _pos)
    {
        // Only records the line; the work happens in update.
        clickedIndex = index;
    }

    //   -------------------------------------------------------------
    private void selectIndex(int index)
    {
        // index is a position in the sorted items, which matches uiList's lines because
        // copyToUiList builds them in the same order.
        if (index >= 0)
        {
            Item it = items[index];
            // Picking a file copies its short name into the name box. Picking a folder or disk
            // opens it, and the rebuild that follows clears the selection.
            if (it.type == Item.Type.file)
            {
                selectionIndex = index;
                nameInput.text = it.getListName();
            }
            else
                changeFolder(it.name);
        }
    }

    //   -------------------------------------------------------------

    public override void exit()
    {
        enableGui(false);
    }

    //   -------------------------------------------------------------
    public override void enableGui(bool _enable)
    {
        // Shows or hides the whole dialog; exit uses this to hide it.
        rootPanel.gameObject.SetActive(_enable);
    }

    //   -------------------------------------------------------------
    public void onCancel()
    {
        // Clears the selection as well; getSelection returns null anyway while cancelled is set.
        finished = true;
        cancelled = true;
        selectionIndex = -1;
    }

    //   -------------------------------------------------------------
    public void onOkay()
    {
        // Leaves cancelled false, so the caller reads the result through getSelection.
        finished = true;
    }

    //   -------------------------------------------------------------
    private bool changeFolder(string p)
    {
        // Returns false with nothing changed if p cannot be listed.
        if (refreshFolder(p))
        {
            copyToUiList();
            return true;
        }
        return false;
    }

    //   -------------------------------------------------------------
    private void copyToUiList()
    {
        // Orders entries by type (disk, folder, file), then by shown name with string.Compare. For
        // example, folder "zeta" sorts before file "a.sav" because 1 - 2 = -1.
        items.Sort((a, b) =>
        {
            int i = a.type - b.type;
            if (i != 0)
                return i;

            string sa = a.getListName();
            string sb = b.getListName();
            return string.Compare(sa, sb);
        });

        List<UiStuff.UiListText.TextItem> result = new List<UiStuff.UiListText.TextItem>();
        foreach (Item it in items)
        {
            UiStuff.UiListText.TextItem ti = new UiStuff.UiListText.TextItem();
            switch (it.type)
            {
                case Item.Type.folder:
                case Item.Type.disk:
                    // Disks share the folder colour.
                    ti.color = ColorPreferences.get(theme.listFolder);
                    break;

                case Item.Type.file:
                    ti.color = ColorPreferences.get(theme.listFile);
                    break;
            }
            ti.name = it.getListName();
            result.Add(ti);
        }

        uiList.setList(result);
        // Earlier indexes no longer fit the re-sorted list, so any selection is dropped.
        selectionIndex = -1;
    }

    //   -------------------------------------------------------------
    public void onParent()
    {
        // A path ending in ":/" is a drive root and has no parent to move to.
        if (currentFolder.EndsWith(":/"))
            return;

        changeFolder( getParentName(currentFolder ));
    }

    //   -------------------------------------------------------------

    private string getParentName( string _folder )
    {
        // Walks backwards from the last non-slash character and returns everything up to the
        // character just before the nearest run of slashes. "C:/Games/Saves/" gives "C:/Games",
        // and "C:/Games" gives "C:", which becomes "C:/" so the drive root stays a listable path.
        // Repeated slashes count as one break.
        int slashCount = 0;
        bool isSlash = false;
        for( int i = _folder.TrimEnd('\\', '/').Length-1; i >= 0; i-- )
        {
            char c = _folder[i];
            if( c == '\\' || c == '/' )
            {
                if( !isSlash )
                    isSlash = true;
                continue;
            }

            if( isSlash )
            {
                isSlash = false;
                slashCount++;
                if( slashCount == 1 )
                {
                    string s = _folder.Substring(0, i + 1);
                    if (s[s.Length - 1] == ':')
                        s += "/";
                    return s;
                }
            }
        }
        
        // With no slash in the path the same folder is returned, so changeFolder just lists it
        // again.
        Debug.Log( "ERROR: Unable to find parent");
        return _folder;
    }

    public void onHome()
    {
        changeFolder( initData.homeFolder );
    }

    public void onDisks()
    {
        // Replaces the list with the drive names but leaves currentFolder as it was; clicking a
        // drive then opens it through changeFolder.
        string[] ss = Directory.GetLogicalDrives();

        items.Clear();
        foreach (string s in ss)
        {
            Item i = new Item();
            items.Add( i );
            i.name = s;
            i.type = Item.Type.disk;
        }
        copyToUiList();
    }
    //   -------------------------------------------------------------
    public override bool isFinished()
    {
        return finished;
    }

    //   -------------------------------------------------------------
    public override void refreshColors()
    {
        base.refreshColors();
        // The background colour comes from the theme key through ColorPreferences.
        uiList.setBackColor(ColorPreferences.get(theme.listBack));
    }

    //   -------------------------------------------------------------
    public InitData getInitData()
    {
        return initData;
    }

    //   -------------------------------------------------------------
    public bool isCancelled()
    {
        return cancelled;
    }

    public string getFolder()
    {
        return currentFolder;
    }

    public string getFile()
    {
        // Returns the name box text as typed, without adding the folder or an extension.
        return nameInput.text;
    }

    //   -------------------------------------------------------------
    public string getSelection()
    {
        // A cancelled dialog yields null in both modes.
        if (cancelled)
            return null;

        switch (initData.type)
        {

            case Type.save:
                {
                    // Save joins the current folder and the typed name, then collapses doubled
                    // slashes. For example, "C:/" + "/" + "game" becomes "C:/game" before
                    // Util.setExtension applies the first extension.
                    string fn = currentFolder + "/" + nameInput.text;
                    fn = fn.Replace("//", "/");
                    return Util.setExtension( fn, initData.extensionList[0]);
                }

            default:
                // Load returns the full path of the selected item only if it is a file; with
                // nothing selected the result is null.
                if (selectionIndex >= 0)
                {
                    Item it = items[selectionIndex];
                    if (it.type == Item.Type.file)
                        return it.name;
                    return null;
                }
                return null;
        }
    }
}
