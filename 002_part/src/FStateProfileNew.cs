/*
 * Asks for a long and short name for a new profile, with both fields pre-filled from default
 * words. It then saves the profile under the first unused numeric file name in Main.profileFolder
 * and switches to it with changeProfile. When canCancel is false the cancel button is hidden, and
 * Escape creates the profile instead of skipping it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FStateProfileNew : FState {
	public GameObject root;
	public Text title, shortNameKey, longNameKey;
	public InputField longName, shortName;
	public Button cancelButton, okayButton;
	public bool canCancel;
	
	public override void exit(){
		base.exit();
		Util.enableTree(root, false);
	}
	
	public override void enter(){
		base.enter();
		Util.enableTree(root, true);
		
		finished = false;
		title.text = Words.get("NEW_PROFILE_TITLE");
		longNameKey.text = Words.get("LONG_NAME");
		shortNameKey.text = Words.get("SHORT_NAME");
		longName.text = Words.get("DEFAULT_PROFILE_NAME");
		shortName.text = Words.get("DEFAULT_SHORT_PROFILE_NAME");
		
		cancelButton.gameObject.SetActive(canCancel);
		
		setText(okayButton.gameObject, Words.get("OKAY"));
		setText(cancelButton.gameObject, Words.get("CANCEL"));
	}

	public override void update(){
		base.update();
		if(Input.GetKeyDown(KeyCode.Escape)){
			finished = true;
			// Without a cancel option, Escape acts like Okay, so the player still ends up with a
			// profile.
			if(!canCancel)
				makeProfile();
		}
	}
	
	public void onOkay(){
		finished = true;
		makeProfile();
	}
	
	public void onCancel(){
		finished = true;
	}
	
	void makeProfile(){
		PlayerProfile pp = new PlayerProfile();
		
		pp.name = longName.text;
		pp.shortName = shortName.text;
		
		// Counts up from 1 until no file exists with that number as its name; if files 1 and 2
		// exist, the profile becomes 3.
		string path = "";
		int gen = 0;
		do{
			gen++;
			path = Main.profileFolder+"/"+gen;
		}while(System.IO.File.Exists(path));
		
		pp.fileName = ""+gen;
		pp.save();

		main.changeProfile(""+gen);
	}
}
