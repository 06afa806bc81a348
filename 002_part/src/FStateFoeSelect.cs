/*
 * Opponent picker. Every profile except index 0 appears in two parallel lists of names and skill
 * levels, with the last chosen opponent preselected, and the selected name is shown each frame. It
 * finishes through okay, cancel or Escape, and isCancelled tells the caller which.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UiStuff;

public class FStateFoeSelect : FState {
    public Text title;
    public Text nameProfile;
    public GameObject root;
    public Text keyName;
    public UiListText listName;
    public Text keySkill;
    public UiListText listSkill;
    public GameObject okay;
    public GameObject cancel;
    bool cancelled;

    public override void exit() {
        base.exit();
        Util.enableTree(root,false);
    }

    public override void enter() {
        base.enter();
        Util.enableTree(root,true);
        
        cancelled = false;
        title.text = Words.get("SELECT_FOE");
        okay.GetComponentInChildren<Text>().text = Words.get("OKAY");
        cancel.GetComponentInChildren<Text>().text = Words.get("CANCEL");
        keySkill.text = " " + Words.get("SKILL");
        keyName.text = " " + Words.get("NAME");

        cancel.SetActive(true);

        var listNames = new List<UiListText.TextItem>();
        var listSkills = new List<UiListText.TextItem>();

        // build list
        for( int i=1; i<main.profiles.Count; ++i ) {
            // eat profile[0], the human player
            PlayerProfile prof = main.profiles[i];
            listNames.Add( new UiListText.TextItem(prof.name,Color.white) );
            listSkills.Add( new UiListText.TextItem(""+prof.skillLevel,Color.white) );
        }

        listName.setList( listNames );
        // The option holds a profile index, so 1 is subtracted for the list row: a value of 3
        // selects row 2.
        listName.setSelectionIndex(Main.options.lastSelectedOpponent-1);
        listSkill.setList( listSkills );
        listSkill.setSelectionIndex(Main.options.lastSelectedOpponent-1);
    }

    public override void update() {
        base.update();
        // Item sizes are applied again every frame, so they follow the current UiTree sizes.
        listName.setItemSize((int)UiTree.sizes.textList);
        listSkill.setItemSize((int)UiTree.sizes.textList);
        if( Input.GetKeyDown( KeyCode.Escape )) {
            cancelled = true;
            finished = true;
        }
        // Once finished, the selection is no longer read.
        if( finished ) return;

        // note: list index zero is human, so darned annoying adjust this when setting
        // and retrieving info about the matching player
        int index = listName.getSelectionIndex();
        PlayerProfile prof = main.profiles[ index+1 ];
        nameProfile.text = prof.name;
    }

    public void onOkay() {
        finished = true;
        // Stores a profile index. Cancelling leaves the stored choice unchanged.
        Main.options.lastSelectedOpponent = listName.getSelectionIndex()+1;
    }

    public void onCancel() {
        cancelled = true;
        finished = true;
    }

    public bool isCancelled() {
        return cancelled;
    }
}
