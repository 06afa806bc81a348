/*
 * Lets the player choose a rule set from a fixed list of three and a table from tableImages,
 * remembering the last choice in Main.options. Rule rows are shown by their localized names, and
 * the selected text is matched back to a rule by comparing names again. The table is cycled with
 * left and right over the first tableCount entries. On okay, the game is found in
 * BDescGame.getGameList by matching both its rules and its meshName to the table name. The game
 * list is registered as a touch receiver on enter and removed on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FStateSelectGame : FState {
	[System.Serializable]
	public class TableImage{
		public string name;
		public Sprite sprite;
		public string userName;
	}
	
	public TableImage[] tableImages;
	public Text title, rulesTitle, tableTitle;
	public bool basicTables = true;
	/// <summary>
	/// The order here is the list order, so lastGameRules holds a position in this array.
	/// </summary>
	private int[] ruleList = {BallGame.BRules.snooker, BallGame.BRules.pool, BallGame.BRules.nineBall};

	int iTableImages;
	List<BallGame.BDescGame> gameList;
	GuiFront guiFront;
	string[] informationList;
	List<UiStuff.UiListText.TextItem> gameItems;
	bool cancelled;
	int tableCount;
	
	public override void exit(){
		base.exit();
		UiStuff.UiTouchBoss.subReceiver(Main.guiFront.gameList);
		turnOnElements(false);
	}
	
	void turnOnElements(bool _enable){
		if(guiFront == null)
			return;
		if(guiFront != null)
			Util.enableTree(Main.guiFront.rootGameSelect, _enable);
	}		
	
	/// <summary>
	/// Maps a list position to its word key; a rule with no matching case shows the UNKNOWN word.
	/// </summary>
	string getListName(int i){
		string keyName;
		switch(ruleList[i]){
		default: keyName = "UNKNOWN"; break;
		case BallGame.BRules.snooker: keyName = "SNOOKER"; break;
		case BallGame.BRules.pool: keyName = "POOL"; break;
		case BallGame.BRules.nineBall: keyName = "NINE_BALL"; break;
		}
		return Words.get(keyName);
	}
	
	public override void enter(){
		base.enter();
		// With basicTables set, only the first two table entries can be chosen.
		tableCount = basicTables ? 2 : tableImages.Length;
		finished = false;
		cancelled = false;
		UiStuff.UiTouchBoss.addReceiver(Main.guiFront.gameList);
		
		iTableImages = 0;

		guiFront = Main.guiFront;
		
		gameList = BallGame.BDescGame.getGameList();
		
		turnOnElements(true);
		Util.setGuiText(guiFront.playButton, Words.get("OKAY"));
		
		title.text = Words.get("SELECT_GAME");
		rulesTitle.text = Words.get("RULES");
		tableTitle.text = Words.get("TABLE");
		
		gameItems = new List<UiStuff.UiListText.TextItem>();
		for(int i = 0; i < ruleList.Length; i++){
			var lt = new UiStuff.UiListText.TextItem();
			lt.name = getListName(i);
			lt.color = Color.white;
			gameItems.Add(lt);
		}
		guiFront.gameList.setList(gameItems);
		
		// The stored lastGameRules is used directly as the list selection index.
		guiFront.gameList.setSelectionIndex(Main.options.lastGameRules);
		
		// Searches only the selectable tables; if the saved name is not among them, the first
		// table stays selected.
		for(int i = 0; i < tableCount; i++){
			if(tableImages[i].name == Main.options.lastTableName){
				iTableImages = i;
				break;
			}
		}
		
		refreshTableTitle();
		
		informationList = new string[ruleList.Length];
		for(int i = 0; i < ruleList.Length; i++){
			string name = "language/english/gamesBrief/";
			switch(ruleList[i]){
			case BallGame.BRules.snooker:
			// Any rule without its own case falls through to the snooker text.
			default:
				name += "snooker";
				break;
			case BallGame.BRules.pool:
				name += "pool";
				break;
			case BallGame.BRules.nineBall:
				name += "nineBall";
				break;
			}
			var ts = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			informationList[i] = ""+ts.text;
			// Newlines are replaced by spaces so that each brief reads as one line.
			informationList[i] = informationList[i].Replace("\n", " ");
		}
	}

	public override void update(){
		base.update();
		guiFront.gameList.setItemSize((int)UiStuff.UiTree.sizes.textList);
		if(Input.GetKeyDown(KeyCode.Escape)){
			finished = true;
			cancelled = true;
		}else{
			// The selected row is drawn red and the others white, and every row is refreshed each
			// frame.
			string lineName = guiFront.gameList.getSelectionText();
			for(int i = 0; i < ruleList.Length; i++){
				if(getListName(i) == lineName){
					gameItems[i].color = Color.red;
				}else{
					gameItems[i].color = Color.white;
				}
				guiFront.gameList.refreshItem(i);
			}
			rulesTitle.text = Words.get("RULES")+": "+lineName;
		}
		// The preview sprite is set every frame from the current table index.
		guiFront.tableImage.sprite = tableImages[iTableImages].sprite;
	}
	
	public void onTableLeft(){
		// The added tableCount keeps the result non-negative: with two tables and index 0, (0 - 1
		// + 2) % 2 gives 1.
		iTableImages = (iTableImages-1+tableCount)%tableCount;
		refreshTableTitle();
	}
	
	public void onTableRight(){
		iTableImages = (iTableImages+1)%tableCount;
		refreshTableTitle();
	}
	
	void refreshTableTitle(){
		tableTitle.text = Words.get("TABLE")+": "+Words.get(tableImages[iTableImages].userName);
	}
	
	public bool isCancelled(){
		return cancelled;
	}
	
	public void onOkay(){
		// The choices are saved before the lookup, so they are remembered even when no game
		// matches.
		Main.options.lastGameRules = guiFront.gameList.getSelectionIndex();
		Main.options.lastTableName = tableImages[iTableImages].name;
		Options.save(Main.options);
		BallGame.BDescGame game = getSelectedGame();
		// When no game matches, finished stays false and the screen remains open.
		if(game != null){
			main.descGame = game;
			for(int i = 0; i < gameList.Count; i++){
				if(game == gameList[i]){
					Options.save(Main.options);
				}
			}
			finished = true;
		}
	}
	
	/// <summary>
	/// rule stays 0 if no list name matches the selection text. The first game whose rules and
	/// meshName both match is returned, otherwise null.
	/// </summary>
	BallGame.BDescGame getSelectedGame(){
		string name = guiFront.gameList.getSelectionText();
		int rule = 0;
		for(int i = 0; i < ruleList.Length; i++){
			if(getListName(i) == name){
				rule = ruleList[i];
				break;
			}
		}
		
		for(int i = 0; i < gameList.Count; i++){
			BallGame.BDescGame g = gameList[i];
			if(g.rules == rule && g.meshName == tableImages[iTableImages].name){
				return g;
			}
		}
		return null;
	}
}
