/*
 * Shows the current player profile's long and short names in editable fields, next to a read-only
 * list of statistics. The list gives the games played, the win percentage, and then one block per
 * rule set with tournament counts and percentages for wins, finals, semifinals and quarterfinals.
 * onOkay copies the field texts into Main.playerProfile and saves it. Cancel or Escape only
 * finish, so unsaved edits are dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FStateProfileEdit : FState {
	public Text title, nameInputKey, shortNameInputKey;
	public InputField nameInput, shortNameInput;
	public UiStuff.UiListText metricsList;
	public GameObject okayButton,  cancelButton;
	
	public override void exit(){
		base.exit();
		Util.enableTree(Main.guiFront.newPlayerProfile, false);
	}
	
	public override void enter(){
		base.enter();
		// finished is cleared on each entry because onOkay, onCancel and Escape all set it.
		finished = false;
		PlayerProfile pp = Main.playerProfile;
		
		Util.enableTree(Main.guiFront.newPlayerProfile, true);
		
		title.text = Words.get("VIEW_PROFILE");
		nameInputKey.text = " "+Words.get("LONG_NAME")+":";
		shortNameInputKey.text = " "+Words.get("SHORT_NAME")+":";
		nameInput.text = pp.name;
		shortNameInput.text = pp.shortName;
		
		setText(okayButton, Words.get("OKAY"));
		setText(cancelButton, Words.get("CANCEL"));
		
		
		List<UiStuff.UiListText.TextItem> items = new List<UiStuff.UiListText.TextItem>();
		// "#1" in the word text is the placeholder for the number.
		items.Add(new UiStuff.UiListText.TextItem(Words.get("PLAYED_GAMES").Replace("#1", ""+pp.gamesPlayed), Color.white));
		items.Add(getEntry("METRIC_WON", pp.gamesWon, pp.gamesPlayed));
		// One block per rule set, so tourRecord must hold a record for each.
		for(int i = 0; i < BallGame.BRules.count; i++){
			PlayerProfile.TournamentRecord tr = pp.tourRecord[i];
			items.Add(new UiStuff.UiListText.TextItem("", Color.white));
			items.Add(new UiStuff.UiListText.TextItem(Words.get(BallGame.BDescGame.getName(i))+" "+Words.get("TOURNAMENTS"), Color.white));
			string played = Words.get("PLAYED").Replace("#1", ""+tr.number);
			items.Add(new UiStuff.UiListText.TextItem(played, Color.white));
			items.Add(getEntry("METRIC_WON", tr.won, tr.number));
			items.Add(getEntry("METRIC_FINALS", tr.final, tr.number));
			items.Add(getEntry("METRIC_SEMIFINALS", tr.semi, tr.number));
			items.Add(getEntry("METRIC_QUARTERFINALS", tr.quarter, tr.number));
		}
		metricsList.setList(items);
	}
	
	/// <summary>
	/// Gives an integer percentage, truncated: 2 won of 3 played gives 66. A played count below 1
	/// gives 0 rather than dividing by zero.
	/// </summary>
	UiStuff.UiListText.TextItem getEntry(string key, int won, int played){
		string line = Words.get(key);
		int percent = (played < 1) ? 0 : won*100/played;
		line = line.Replace("#1", ""+percent);
		return new UiStuff.UiListText.TextItem(line, Color.white);
	}

	public override void update(){
		base.update();
		// Escape finishes without writing the fields back, which is the same as onCancel.
		if(Input.GetKeyDown(KeyCode.Escape))
			finished = true;
		
		// The item size is applied again every frame.
		metricsList.setItemSize((int)UiStuff.UiTree.sizes.textList);
	}
		
	public void onOkay(){
		finished = true;
		PlayerProfile pp = Main.playerProfile;
		pp.name = nameInput.text;
		pp.shortName = shortNameInput.text;
		// The names are stored exactly as typed; no check for empty text is made here.
		pp.save();
	}
	
	public void onCancel(){
		finished = true;
	}
}
