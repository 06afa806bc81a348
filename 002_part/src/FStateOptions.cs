/*
 * Presents a set of option rows and saves the chosen values. Rows are cloned once from a template.
 * Each enter fills them with their choices and with the current value from Main.options. On exit,
 * unless the screen was cancelled, the selected index of each row is written back to Main.options
 * and saved with Options.save. The time scale, debug level, sim type and move balls rows exist
 * only when Main.releaseVersion is false, and the same check guards both building and reading
 * them. The graphics row is filled and read only when enableQuality is set. onOkay, onCancel and
 * Escape set finished and cancelled, which exit then reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FStateOptions : FState{
	public Text title;
	public bool enableQuality;
	public GameObject okayButton, cancelButton;
	/// <summary>
	/// active becomes true at the end of the first enter and is never cleared here, so exit only
	/// reads rows once they have been built; cancelled is cleared on every enter and set only by
	/// onCancel.
	/// </summary>
	bool active, cancelled;
	OptionList crowdDensity, timeScale, fontScale, debugLevel, graphics, timeout, simType, moveBalls;
		
	//***************************************************
	List<OptionList> optionList;
	
	/// <summary>
	/// Each row's getItemIndex is stored as it is, so the Main.options fields hold positions into
	/// the value arrays used to build the rows, not the values themselves.
	/// </summary>
	public override void exit(){
		base.exit();
		Util.enableTree(Main.guiFront.options.gameObject, false);
		if(active && !cancelled){
			Main.options.crowdDensity = crowdDensity.getItemIndex();
			// The debug rows are created only under this same condition, so without it these
			// fields would be null when read.
			if(!Main.releaseVersion){
				Main.options.timeScale = timeScale.getItemIndex();
				Main.options.debugLevel = debugLevel.getItemIndex();
				Main.options.simType = simType.getItemIndex();
				Main.options.moveBalls = moveBalls.getItemIndex();
			}
			// The graphics row is always cloned but is only initialised when enableQuality is
			// true, so its index is read only then.
			if(enableQuality)
				Main.options.graphicsQuality = graphics.getItemIndex();
			Main.options.fontScale = fontScale.getItemIndex();
			Main.options.timeout = timeout.getItemIndex();
			Options.save(Main.options);
		}
	}
	
	public override void enter(){
		base.enter();
		cancelled = false;

		// optionList stays null until the first enter, so the rows are cloned only once; later
		// entries reuse them and only re-init their contents.
		if(optionList == null){
			optionList = new List<OptionList>();
			crowdDensity = makeOption();
			fontScale = makeOption();
			graphics = makeOption();
			timeout = makeOption();
			if(!Main.releaseVersion){
				timeScale = makeOption();
				debugLevel = makeOption();
				simType = makeOption();
				moveBalls = makeOption();
			}
		}
		
		active = true;
		Util.enableTree(Main.guiFront.options.gameObject, true);
		// The template itself is hidden so that only the clones appear in the panel.
		Main.guiFront.optionTemplate.gameObject.SetActive(false);
		title.text = Words.get("OPTIONS");
		okayButton.GetComponentInChildren<Text>().text = Words.get("OKAY");
		cancelButton.GetComponentInChildren<Text>().text = Words.get("CANCEL");
		
		///// crowdDensity
		crowdDensity.gameObject.SetActive(true);
		OptionList.Setup setup = new OptionList.Setup();
		// Each value becomes a percent label, so a value of 50 shows as "50%".
		for(int i = 0; i < Options.crowdDensityValues.Length; i++){
			setup.items.Add(""+Options.crowdDensityValues[i]+"%");
		}
		setup.key = Words.get("CROWD_DENSITY");
		// startItem is looked up by the stored index, so Main.options.crowdDensity must be a valid
		// index into crowdDensityValues, or this indexing throws.
		setup.startItem = setup.items[Main.options.crowdDensity];
		setup.clamp = true;
		crowdDensity.init(setup);
		
		if(!Main.releaseVersion){
			///// timeScale
			timeScale.gameObject.SetActive(true);
			setup = new OptionList.Setup();
			for(int i = 0; i < Options.timeScaleValues.Length; i++){
				setup.items.Add("X "+Options.timeScaleValues[i]);
			}
			setup.key = Words.get("TIME_SCALE");
			setup.startItem = setup.items[Main.options.timeScale];
			setup.clamp = true;
			timeScale.init(setup);

			///// debugLevel
			debugLevel.gameObject.SetActive(true);
			setup = new OptionList.Setup();
			// The debug level offers a fixed three choices labelled "0", "1" and "2", and the
			// stored index equals the label.
			for(int i = 0; i < 3; i++){
				setup.items.Add(""+i);
			}
			setup.key = Words.get("DEBUG_LEVEL");
			setup.startItem = setup.items[Main.options.debugLevel];
			setup.clamp = true;
			debugLevel.init(setup);
			
			///// simType
			simType.gameObject.SetActive(true);
			setup = new OptionList.Setup();
			setup.items.Add(Words.get("SIM_BASIC"));
			setup.items.Add(Words.get("SIM_SPIN"));
			setup.key = Words.get("SIM_TYPE");
			setup.startItem = setup.items[Main.options.simType];
			// clamp is false for the two-entry rows (sim type and move balls) and true for the
			// value-list rows.
			setup.clamp = false;
			simType.init(setup);
			
			///// moveBalls
			moveBalls.gameObject.SetActive(true);
			setup = new OptionList.Setup();
			setup.items.Add(Words.get("NO"));
			setup.items.Add(Words.get("YES"));
			setup.key = Words.get("MOVE_BALLS");
			setup.startItem = setup.items[Main.options.moveBalls];
			setup.clamp = false;
			moveBalls.init(setup);
		}
		///// fontScale
		fontScale.gameObject.SetActive(true);
		setup = new OptionList.Setup();
		for(int i = 0; i < Options.fontScaleValues.Length; i++){
			setup.items.Add("X "+Options.fontScaleValues[i]);
		}
		setup.key = Words.get("TEXT_SIZE");
		setup.startItem = setup.items[Main.options.fontScale];
		setup.clamp = true;
		fontScale.init(setup);
		
		///// demo timeout
		timeout.gameObject.SetActive(true);
		setup = new OptionList.Setup();
		for(int i = 0; i < Options.timeoutValues.Length; i++){
			// Index 0 always shows the DISABLED word, whatever timeoutValues[0] holds. The other
			// entries show the value followed by the short seconds word.
			setup.items.Add(i==0 ? Words.get("DISABLED"): ""+Options.timeoutValues[i]+Words.get("SECONDS_SHORT"));
		}
		setup.key = Words.get("DEMO_TIMEOUT");
		setup.startItem = setup.items[Main.options.timeout];
		setup.clamp = true;
		timeout.init(setup);
		
		/////
		if(!enableQuality){
			graphics.gameObject.SetActive(false);
		}else{
			graphics.gameObject.SetActive(true);
			setup = new OptionList.Setup();
			// There is one entry per Unity quality level, labelled by index with a leading space,
			// so three levels give " 0", " 1" and " 2".
			int qualityCount = QualitySettings.names.Length;
			for(int i = 0; i < qualityCount; i++){
				setup.items.Add(" "+i);
			}
			setup.key = Words.get("GRAPHICS");
			// Unlike the other rows, the stored value is clamped to the levels that exist; a
			// stored 5 with three levels starts at " 2". clamp is left at its default for this
			// row.
			int graphicsQuality = Mathf.Clamp(Main.options.graphicsQuality,0,qualityCount-1);
			setup.startItem = setup.items[graphicsQuality];
			graphics.init(setup);
		}
	}

	public override void update(){
		base.update();
		if(Input.GetKeyDown(KeyCode.Escape))
			onCancel();
	}
	
	/// <summary>
	/// Clones the template under the template's parent and keeps the clone hidden until enter
	/// activates it. The clone is also recorded in optionList.
	/// </summary>
	OptionList makeOption(){
		GameObject template = Main.guiFront.optionTemplate.gameObject;
		GameObject go = GameObject.Instantiate(template);
		go.transform.SetParent(template.transform.parent);
		go.SetActive(false);
		OptionList ol = go.GetComponent<OptionList>();
		optionList.Add(ol);
		return ol;
	}

	/// <summary>
	/// Leaves cancelled false so that exit writes and saves the chosen values.
	/// </summary>
	public void onOkay(){
		finished = true;
		cancelled = false;
	}
	
	/// <summary>
	/// The Escape key in update takes this same path, so exit skips saving.
	/// </summary>
	public void onCancel(){
		finished = true;
		cancelled = true;
	}
}
