/*
 * Lists the profiles found in Main.profileFolder by loading each file. It keeps the file names and
 * loaded profiles in lists that run parallel to the list items. Each frame it shows the selected
 * profile's name, and onOkay switches to the file behind the selection. If the folder cannot be
 * listed, the state finishes at once without building any lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FStateProfileSelect : FState {
	public Text title, nameProfile;
	public GameObject root;
	public UiStuff.UiListText list;
	public GameObject okay, cancel;
	public bool canCancel;

	List<PlayerProfile> playerProfiles;
	List<string> fileNames;
	
	public override void exit(){
		base.exit();
		Util.enableTree(root, false);
	}
	
	public override void enter(){
		base.enter();
		Util.enableTree(root, true);
		
		title.text = Words.get("SELECT_PROFILE");
		okay.GetComponentInChildren<Text>().text = Words.get("OKAY");
		cancel.GetComponentInChildren<Text>().text = Words.get("CANCEL");
		cancel.SetActive(canCancel);


		string[] paths = null;
		// On failure the state is marked finished and returns before the lists exist; update
		// relies on that flag to avoid touching them.
		try{
			paths = System.IO.Directory.GetFiles(Main.profileFolder);
		}catch(System.Exception e){
			Debug.Log("Unable to list folder: "+e);
			paths = null;
			finished = true;
			return;
		}
		
		fileNames = new List<string>();
		playerProfiles = new List<PlayerProfile>();
		List<UiStuff.UiListText.TextItem> values = new List<UiStuff.UiListText.TextItem>();
		
		// Files for which PlayerProfile.load returns null are skipped. All three lists are added
		// to together, so list index i matches fileNames[i] and playerProfiles[i].
		foreach(string path in paths){
			PlayerProfile pp = PlayerProfile.load(Util.getEndPath(path));
			if(pp != null){
				UiStuff.UiListText.TextItem i = new UiStuff.UiListText.TextItem(pp.name, Color.white);
				values.Add(i);
				fileNames.Add(Util.getEndPath(path));
				playerProfiles.Add(pp);
			}
		}
		
		list.setList(values);
		list.setSelectionIndex(0);
	}

	public override void update(){
		base.update();
		list.setItemSize((int)UiStuff.UiTree.sizes.textList);
		if(Input.GetKeyDown(KeyCode.Escape) && canCancel){
			finished = true;
		}
		// The early return stops the selection lookup below once the state has finished, including
		// the failed-listing path.
		if(finished)
			return;
		int i = list.getSelectionIndex();
		PlayerProfile pp = playerProfiles[i];
		nameProfile.text = pp.name;
	}
	
	public void onOkay(){
		finished = true;
		int i = list.getSelectionIndex();
		// changeProfile takes the bare file name, not the full path.
		main.changeProfile(fileNames[i]);
	}
	
	public void onCancel(){
		finished = true;
	}
}
