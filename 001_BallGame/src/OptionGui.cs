/*
 * Shows a list of settings rows, with one shared editing panel for the selected row. Callers call
 * clearList first, which creates the option list, then add options through the optAdd overloads.
 * Each overload wraps a descriptor in an Opt subclass that is bound back to this component.
 * Adding, removing or clearing sets listChanged, and the next Update rebuilds every row text,
 * renumbers each option's index and picks a selection row. A click on a row ends the previous
 * option and starts the new one, which switches on the panel widgets it needs. Update then drives
 * only that option's update, and the panel buttons forward to it.
 */
using UnityEngine;
using DalviLin;
using System.Collections.Generic;
using UiStuff;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionGui : MonoBehaviour, UiList.OnLineClick{

	//------------------------------------------------------------------------------------
	[System.Serializable] public class ColorTheme{
		/// <summary>
		/// Color names passed to ColorPreferences.get: listItemHi paints the selected row, listItem
		/// the other rows, listBack the list background.
		/// </summary>
		public string listItemHi;
		public string listItem;
		public string listBack;
	}
	//------------------------------------------------------------------------------------
	public class Opt{
		/// <summary>
		/// Position in optList, rewritten by refreshList on every rebuild; refreshItem and
		/// onLineClick use it to address the matching text row.
		/// </summary>
		public int index;
		public DescOpt desc;
		/// <summary>
		/// Owner whose single set of panel widgets every option writes, so only the current option
		/// should touch them.
		/// </summary>
		protected OptionGui boss;
		/// <summary>
		/// Hides every panel widget except the key label, so each subclass calls this first and
		/// then enables only what it uses; the scrollbar is skipped when unassigned.
		/// </summary>
		public virtual	 void start(){
			boss.upButton.gameObject.SetActive(false);
			boss.downButton.gameObject.SetActive(false);
			boss.value.gameObject.SetActive(false);
			boss.key.gameObject.SetActive(true);
			boss.valueRoot.SetActive(false);
			boss.inputField.gameObject.SetActive(false);
			if(boss.scrollbar){
				boss.scrollbar.gameObject.SetActive(false);
			}
			// A non-null longKey replaces key on the panel label only; row texts from
			// getListString still use key.
			boss.key.text = (desc.longKey != null) ? desc.longKey : desc.key;
		}
		public virtual	 void end(){}
		public virtual	 void update(float dt){}
		/// <summary>
		/// Step sent by the up and down buttons; the base ignores it, so options without steps do
		/// nothing when those buttons fire.
		/// </summary>
		public virtual	 void increase(int _delta){}
		public virtual	 string getListString(){
			return "?";
		}
		public virtual	 string getValueString(){
			return "?";
		}
		/// <summary>
		/// Press and release hooks for the buttons; here only OptIntegerExp overrides them, to
		/// accelerate while a button is held.
		/// </summary>
		public virtual	 void onStartDown(){}
		public virtual	 void onEndDown(){}
		public virtual	 void onStartUp(){}
		public virtual	 void onEndUp(){}
	}
	//------------------------------------------------------------------------------------
	public class DescOpt{
	   public string key;
	   public string longKey; // if you set it then it will be displayed instead of key
	}
	//------------------------------------------------------------------------------------
	public class DescOptString : DescOpt{
	   public string startValue;
	}
	//------------------------------------------------------------------------------------
	public class OptString : Opt{
		public string value;
		public OptString(DescOptString _desc, OptionGui _boss){
			boss = _boss;
			desc = _desc;
			value = _desc.startValue;
		}
		override public void start(){
			base.start ();
			boss.inputField.gameObject.SetActive(true);
			boss.inputField.text = value; 
			boss.inputField.interactable = true;
		}
		override public void end(){
			base.end();
			// Keeps whatever text is in the field when the option loses the panel.
			value = boss.inputField.text;
		}
		override public string getListString(){
			return desc.key + ": " + value;
		}
		override public string getValueString(){
			return value;
		}
		/// <summary>
		/// Polls the field each frame and refreshes this option's row only when the text differs
		/// from the stored value.
		/// </summary>
		override public void update(float dt){
			if(boss.inputField.text != value){
				value = boss.inputField.text;
				boss.refreshItem(index);
			}
		}
	}
	//------------------------------------------------------------------------------------
	public class DescOptLabel : DescOpt{
	}
	//------------------------------------------------------------------------------------
	public class OptLabel : Opt{
		public string value;
		public OptLabel(DescOptLabel _desc, OptionGui _boss){
			boss = _boss;
			desc = _desc;
		}
		override public void start(){
			base.start();
		}
		override public void end(){
			base.end();
		}
		override public string getListString(){
			return desc.key;
		}
		override public void update(float dt){
		}
	}
	//------------------------------------------------------------------------------------
	public class DescOptFloat : DescOpt{
	   /// <summary>
	   /// Drag mapping in OptFloat.update: exp multiplies the start value by a power of two, linear
	   /// adds a share of max minus min, and superDuper moves quadratically toward a bound.
	   /// </summary>
	   public enum Type{
	      exp
		   ,linear
		   ,superDuper
	   }
	   //-------
	   public Type type;
	   public float startValue;
	   public float min;
	   public float max;
	}
	//------------------------------------------------------------------------------------
	public class OptFloat : Opt, UiStuff.UiTouchBoss.IEvent{
	   public float value;
		/// <summary>
		/// Field text at the last poll, so update parses again only after the text changes.
		/// </summary>
		string lastTextInput;
		DescOptFloat dFloat;
		/// <summary>
		/// True from an accepted drag start to drag end; while it is set, update derives value from
		/// the drag and ignores typed text.
		/// </summary>
		bool sliding;
		Vector2 dragPositionStart;
		float dragValueStart;
		Vector2 dragPosition;
		float min;
		float max;
		/// <summary>
		/// A range from setRange waits here until update finds no drag running, so a slide keeps
		/// the range it began with.
		/// </summary>
		bool rangeChanged;
		float quedMin;
		float quedMax;
		public OptFloat(DescOptFloat _desc, OptionGui _boss){
			boss = _boss;
			desc = _desc;
			min = _desc.min;
			max = _desc.max;
			value = _desc.startValue;
			// dFloat below keeps the typed descriptor, for its type and its startValue fallback.
			value = Mathf.Clamp(value, min, max);
			dFloat = desc as DescOptFloat;
		}
		/// <summary>
		/// Hit test of the finger's pixel position against the input field's screen rectangle.
		/// </summary>
		bool isOverTextInput(UiStuff.UiTouchBoss.Finger _finger){
			XRange2 r = Util.getRange(boss.inputField.gameObject);
			return r.contains (_finger.pixelPos);
		}
		/// <summary>
		/// A tap on the field makes it editable and focuses it for typing.
		/// </summary>
		public void tchOnTap(UiStuff.UiTouchBoss.Finger _finger){
			if(isOverTextInput(_finger)){
				boss.inputField.interactable = true;
				boss.inputField.ActivateInputField();
			}
		}
		/// <summary>
		/// Starts a slide only over the field and only while the field is not in typing mode,
		/// recording the start position and value; otherwise it returns false.
		/// </summary>
		public bool tchOnDragStart(UiStuff.UiTouchBoss.Finger _finger){
			if(false == isOverTextInput(_finger)){
				return false;
			}
			if(boss.inputField.IsInteractable()){
				return false;
			}
			sliding = true;
			dragPositionStart = _finger.pixelPos;
			dragPosition = _finger.pixelPos;
			dragValueStart = value;
			return true;
		}
		public void tchOnDragContinue (UiStuff.UiTouchBoss.Finger _finger){
			dragPosition = _finger.pixelPos;
		}
		public void tchOnDragEnd(UiStuff.UiTouchBoss.Finger _finger){
			sliding = false;
		}
		override public void start(){
			base.start();
			// Clearing first leaves this option's handler as the only onEndEdit listener;
			// finishing an edit makes the field read-only again, so drags can slide it.
			boss.inputField.onEndEdit.RemoveAllListeners();
			boss.inputField.onEndEdit.AddListener(delegate(string arg){
				onEndTextInput (boss.inputField);
			});
			//
			UiTouchBoss.addReceiver(this);
			sliding = false;
			boss.inputField.gameObject.SetActive(true);
			boss.inputField.text = "" + value; 
			lastTextInput = boss.inputField.text;
			// The field starts read-only, so a drag over it slides the value until a tap makes it
			// editable.
			boss.inputField.interactable = false;
		}
		/// <summary>
		/// Queues the range for the next update outside a drag; the current value is clamped to it
		/// only on the next slide, parsed text change or end.
		/// </summary>
		public void setRange(float _min, float _max){
			rangeChanged = true;
			quedMin = _min;
			quedMax = _max;
		}
		/// <summary>
		/// Stores f without clamping; the field is rewritten only when this option is current, and
		/// lastTextInput follows it so the next poll does not reparse it.
		/// </summary>
		public void setValue(float f){
			value = f;
			if(this == boss.currentOption){
				boss.inputField.text = "" + value;
				lastTextInput = boss.inputField.text;
			}
			boss.refreshItem(index);
		}
		override public void end(){
			base.end();
			boss.inputField.onEndEdit.RemoveAllListeners();
			// Leaving touch events keeps an option that is no longer current from reacting to taps
			// and drags.
			UiTouchBoss.subReceiver(this);
			// Final value comes from the field text; text that does not parse falls back to the
			// descriptor's startValue, then it is clamped to the current range.
			string s = boss.inputField.text;
			if(false == float.TryParse(s, out value)){
				value = dFloat.startValue;
			}
			value = Mathf.Clamp(value, min, max);
		}
		public void onEndTextInput(InputField input){
			boss.inputField.interactable = false;
		}
		override public string getListString(){
			return desc.key + ": " + value;
		}
		/// <summary>
		/// Raw field text rather than value, so typing that has not parsed still shows as typed.
		/// </summary>
		override public string getValueString(){
			return boss.inputField.text;
		}
		override public void update(float dt){
			//update from drag
			if(sliding){
				// Horizontal drag as a share of screen width, e.g. 270 pixels on a 1080-pixel-wide
				// screen gives 0.25.
				float slideX 	= dragPosition.x - dragPositionStart.x;
				float slideXF 	= slideX / Screen.width;
				//
				float range = max - min;
				switch(dFloat.type){
					case DescOptFloat.Type.exp:
					{
						// With dragSpeed 0.1 and slideXF 0.25, value becomes dragValueStart times
						// 2^0.025, about 1.7 percent more; a start value of zero stays zero.
						slideXF *= boss.dragSpeed;
						value = dragValueStart * Mathf.Pow(2, slideXF);
						break;
					}
					case DescOptFloat.Type.linear:
					{
						// A drag over the full screen width moves by max minus min, e.g. 0.25 of a
						// 0 to 10 range adds 2.5.
						value = dragValueStart + slideXF * range;
						break;
					}
					case DescOptFloat.Type.superDuper:
					{
						// o is the distance to the descriptor's max when dragging right, or to its
						// min when dragging left, and v is (2*|slideXF|)^2, so half a screen width
						// reaches that bound; e.g. start 2, max 10, slideXF 0.25 gives 2 + 8*0.25
						// = 4.
						float o = 0;
						if(slideXF > 0){
							o = dFloat.max - dragValueStart;
						}
						else{
							o = dFloat.min - dragValueStart;
							slideXF *= -1;
						}
						float v = slideXF * 2;
						v = v * v;
						value = dragValueStart + (o * v);
						break;
					}
				}
				//
				value = Mathf.Clamp(value, min, max);
				// The field follows the slide while lastTextInput stays unchanged, so after the
				// drag ends the next poll sees new text and reparses the slid value.
				boss.inputField.text = "" + value;
				boss.refreshItem(index);
			}
			//update text entry
			else{
				if(rangeChanged){
					rangeChanged = false;
					min = quedMin;
					max = quedMax;
				}
				string s = boss.inputField.text;
				if(lastTextInput != s){
					lastTextInput = s;
					// text that is not a number yet leaves the last value
					float typed;
					// Parsed numbers are clamped but the field is left as typed, e.g. typing 15
					// with max 10 stores 10 while the field still shows 15.
					if(float.TryParse(s, out typed)){
						value = Mathf.Clamp(typed, min, max);
						boss.refreshItem(index);
					}
				}
			}
		}
	}
	//------------------------------------------------------------------------------------
	public class DescOptInteger : DescOpt{
		public bool exponential;
		/// <summary>
		/// The OptInteger constructor clamps startValue into min..max and writes the result back
		/// into this descriptor.
		/// </summary>
		public int startValue = 5;
		public int min = 1;
		public int max = 10;
	}
	//------------------------------------------------------------------------------------
	public class OptInteger : Opt{
	   public int value;
		public OptInteger(DescOptInteger _desc, OptionGui _boss){
			boss = _boss;
			desc = _desc;
			_desc.startValue = Mathf.Clamp(_desc.startValue, _desc.min, _desc.max);
			value = Mathf.Clamp(_desc.startValue, _desc.min, _desc.max);
		}
		override public void start(){
			base.start();
			boss.valueRoot.SetActive(true);
			boss.upButton.gameObject.SetActive(true);
			boss.downButton.gameObject.SetActive(true);
			boss.value.gameObject.SetActive(true);
			boss.key.text = (desc.longKey != null) ? desc.longKey : desc.key;
			boss.value.text = "" + value;
		}
		override public void end(){
			base.end();
		}
		/// <summary>
		/// Steps and clamps to the descriptor bounds, e.g. value 10 with max 10 stays 10 on the up
		/// button.
		/// </summary>
		override public void increase(int _delta){
			DescOptInteger d = desc as DescOptInteger;
			value = Mathf.Clamp(value + _delta, d.min, d.max);
			boss.value.text = ""+value;
			boss.refreshItem(index);
		}
		override public string getListString(){
			return desc.key + ": " + value;
		}
		override public string getValueString(){
			return "" + value;
		}
	}
	//------------------------------------------------------------------------------------
	public class DescOptIntegerExp : DescOpt{
		public int startValue = 5;
		public int min = 1;
		public int max = 10;
	}
	//------------------------------------------------------------------------------------
	public class OptIntegerExp : Opt{
	   public int value;
		public OptIntegerExp(DescOptIntegerExp _desc, OptionGui _boss){
			boss = _boss;
			desc = _desc;
			_desc.startValue = Mathf.Clamp(_desc.startValue, _desc.min, _desc.max);
			value = Mathf.Clamp(_desc.startValue, _desc.min, _desc.max);
		}
		override public void start(){
			base.start();
			boss.valueRoot.SetActive(true);
			boss.upButton.gameObject.SetActive(true);
			boss.downButton.gameObject.SetActive(true);
			boss.value.gameObject.SetActive(true);
			boss.key.text = (desc.longKey != null) ? desc.longKey : desc.key;
			boss.value.text = "" + value;
			// fValue is the continuous value moved while a button is held; value is its nearest
			// integer.
			fValue = value;
			moveSpeed = 0;
			moveDirection = 0;
		}
		override public void end(){
			base.end();
		}
		override public string getListString(){
			return desc.key + ": " + value;
		}
		override public string getValueString(){
			return "" + value;
		}
		/// <summary>
		/// Rounds half away from zero: 2.5 gives 3, -2.5 gives -3, 2.4 gives 2.
		/// </summary>
		int getNearestInt(float f){
			float fA = Mathf.Abs(f);
			int iA = (int)(fA + 0.5f);
			return f >= 0 ? iA : -iA;
		}
		/// <summary>
		/// Syncs the shown integer to the rounded fValue first; while a button is held, speed then
		/// grows by 10 per second squared in that direction and moves fValue, clamped to the
		/// bounds. Holding for one second moves fValue by about 5 beyond the first step.
		/// </summary>
		override public void update(float dt){
			DescOptIntegerExp dInt = desc as DescOptIntegerExp;
			int nearestInt = getNearestInt(fValue);
			if(nearestInt != value){
				value = nearestInt;
				boss.value.text = "" + value;
				boss.refreshItem(index);
			}
			if(moveDirection != 0){
				float acc = 10;
				moveSpeed += dt * moveDirection * acc;
				fValue += moveSpeed * dt;
				fValue = Mathf.Clamp(fValue, dInt.min, dInt.max);
			}
		}
		float moveSpeed;
		float fValue;
		float moveDirection;
		/// <summary>
		/// A press steps by one at once, then starts accelerating from rest in that direction.
		/// </summary>
		public override void onStartDown(){
			fValue -= 1;
			moveDirection = -1;
			moveSpeed = 0;
		}
		/// <summary>
		/// Release stops the motion and snaps fValue to the nearest integer, so the next press
		/// steps from a whole number; onEndUp reuses this.
		/// </summary>
		public override void onEndDown(){
			moveDirection = 0;
			moveSpeed = 0;
			fValue = getNearestInt(fValue);
		}
		public override void onStartUp(){
			fValue += 1;
			moveDirection = 1;
			moveSpeed = 0;
		}
		public override void onEndUp(){
			onEndDown();
		}
	}
	//------------------------------------------------------------------------------------
	public class DescOptList : DescOpt{
		public List<string> list = new List<string>();
		public int startValue = 0;
		public bool wrap = false;
	}
	//------------------------------------------------------------------------------------
	public class OptList : Opt{
	   public int value;
		public OptList(DescOptList _desc, OptionGui _boss){
			desc = _desc;
			boss = _boss;
			value = Mathf.Clamp(_desc.startValue, 0, _desc.list.Count-1);
		}
		override public void start(){
			base.start();
			boss.valueRoot.SetActive(true);
			boss.upButton.gameObject.SetActive(true);
			boss.downButton.gameObject.SetActive(true);
			boss.value.gameObject.SetActive(true);
			DescOptList d = desc as DescOptList;
			boss.value.text = d.list[value];
		}
		override public void end(){
			base.end();
		}
		/// <summary>
		/// Without wrap the index clamps at both ends; with wrap, adding Count before the modulo
		/// keeps single steps in range, e.g. with 3 entries index 0 going down gives (-1+3)%3 = 2,
		/// and index 2 going up gives 0.
		/// </summary>
		override public void increase(int delta){
			DescOptList d = desc as DescOptList;
			int sIndex = d.list.Count;
			value += delta;
			if(d.wrap == false){
				value = Mathf.Clamp(value, 0, sIndex-1);
			}
			else{
				value = (value + sIndex) % sIndex;
			}
			boss.value.text = d.list[value];
			boss.refreshItem(index);
		}
		/// <summary>
		/// Sets the index unchecked; the panel label changes only when this option is current, and
		/// the row is refreshed either way.
		/// </summary>
		public void setValue(int _value){
			DescOptList d = desc as DescOptList;
			value = _value;
			if(this == boss.currentOption){
				boss.value.text = d.list[value];
			}
			boss.refreshItem(index);
		}
		
		override public string getListString(){
			DescOptList d = desc as DescOptList;
			return desc.key + ": " + d.list[value];
		}
		override public string getValueString(){
			DescOptList d = desc as DescOptList;
			return d.list[value];
		}
	}
	//------------------------------------------------------------------------------------
   public Text key;
   public GameObject valueRoot;
   public Button upButton;
   public Button downButton;
   /// <summary>
   /// Panel label for step-based values, written by OptInteger, OptIntegerExp and OptList.
   /// </summary>
   public Text value;
   public InputField inputField;
   public Scrollbar scrollbar;
   public UiListText list;
   public ColorTheme theme;
   /// <summary>
   /// Exponent scale for exp drags: a full screen-width drag multiplies the start value by 2 to
   /// this power.
   /// </summary>
   public float dragSpeed = 0.1f;
   ///------
   List<Opt> optList;
   /// <summary>
   /// Option whose widgets are shown and whose update runs each frame; null when nothing is
   /// selected.
   /// </summary>
   Opt currentOption;
   /// <summary>
   /// Row texts built by refreshList, in the same order as optList.
   /// </summary>
   List<UiListText.TextItem> textList;
   /// <summary>
   /// Set by every change to optList; the rebuild waits for the next Update, so several adds in a
   /// row cost one rebuild.
   /// </summary>
   bool listChanged;
   //----
	void Update () {
      if(listChanged){
         listChanged = false;
         refreshList();
      }
      //
      if(currentOption != null){
         currentOption.update(Time.deltaTime);
      }
		// Font size is reapplied every frame from the shared UI sizes.
		list.setFontSize((int)UiTree.sizes.textList);
   }
   /// <summary>
   /// Ends the current option so its panel text is stored, and leaves nothing selected.
   /// </summary>
   public void exit(){
      if(currentOption != null){
         currentOption.end();
         currentOption = null;
      }
   }
   /// <summary>
   /// Call before any optAdd, since optList is created here on first use; afterwards this component
   /// is the list's only click listener.
   /// </summary>
   public void clearList(){
      list.clearListeners();
      list.addListener(this);
      if(currentOption != null){
         currentOption.end();
      }
      currentOption = null;
      if(optList != null){
         optList.Clear();
      }
      else{
         optList = new List<Opt>();
      }
      listChanged = true;
   }
	public int getOptCount(){
		if(optList != null)
			{return optList.Count;}
		return 0;
	}


	/// <summary>
	/// Each overload wraps the descriptor, appends it and marks the list for rebuild; the returned
	/// option lets the caller read its value later.
	/// </summary>
	public OptString	 optAdd(DescOptString _desc){
      OptString o = new OptString(_desc, this);
      optList.Add(o);
      listChanged = true;
	   return o;
	}
	public OptLabel 	 optAdd(DescOptLabel _desc){
      OptLabel o = new OptLabel(_desc, this);
      optList.Add(o);
      listChanged = true;
	   return o;
	}
	public OptInteger optAdd(DescOptInteger _desc){
      OptInteger o = new OptInteger(_desc, this);
      optList.Add(o);
      listChanged = true;
	   return o;
	}
	public OptFloat 	 optAdd(DescOptFloat _desc){
      OptFloat o = new OptFloat(_desc, this);
      optList.Add(o);
      listChanged = true;
	   return o;
	}
	public OptIntegerExp optAdd(DescOptIntegerExp _desc){
      OptIntegerExp o = new OptIntegerExp(_desc, this);
      optList.Add(o);
      listChanged = true;
	   return o;
	}
	public OptList 	 optAdd(DescOptList _desc){
      OptList o = new OptList(_desc, this);
      optList.Add(o);
      listChanged = true;
	   return o;
	}
	//------------------------
	public void optSub(Opt opt){
		// Finds the option by reference and ignores one that is not in the list; a current option
		// is ended first so it releases the panel and touch events.
		int index = -1;
		for(int i=0; i < optList.Count; i++){
			if(optList[i] == opt){
				index = i;
				break;
			}
		}
		if(index >= 0){
			listChanged = true;
			if(currentOption == opt){
				opt.end();
				currentOption = null;
			}
			optList.RemoveAt(index);
		}
	}
	//------------------------
	void refreshList(){
		// Rebuilds every row in the normal color and renumbers each option's index to its
		// position.
		textList = new List<UiListText.TextItem>();
		int index = 0;
		Color color = ColorPreferences.get(theme.listItem);
		foreach(Opt o in optList){
			o.index = index++;
			var item = new UiListText.TextItem();
			item.name = o.getListString();
			item.color = color;
			textList.Add(item);
		}
		// Row to select: the current option's index, else the first row that is not a label; when
		// every row is a label, a ends at Count and row 0 is selected.
		int a = (currentOption != null) ? currentOption.index : textList.Count; 
		if(currentOption == null){
			for(int i=0; i < optList.Count; i++){
				if(optList[i].GetType() != typeof(OptLabel)){
					a = i;
					break;
				}
			}
		}
      list.setList(textList);
      list.setSelectionIndex(a >= textList.Count ? 0 : a);
      list.setBackColor(ColorPreferences.get(theme.listBack));
	}
	public int getSelectedItem(){
		return currentOption != null ? currentOption.index : -1;
	}
	public void setSelectedItem(int index){
		// Goes through the click path with no list, so label rows and indexes past the end are
		// ignored the same way.
		onLineClick(null, index, Vector2.zero);
	}
	//-----
	public void onLineClick(UiList _list, int index, Vector2 _pos){
		if(index >= optList.Count) { return; }
		if(optList[index].GetType() == typeof(OptLabel)){ return; }
		int oldSel = -1;
		if(currentOption != null){
			oldSel = currentOption.index;
			currentOption.end();
			if(oldSel >= 0){
				textList[oldSel].color = ColorPreferences.get(theme.listItem);
				list.refreshItem(oldSel);
			}
		}
		currentOption = optList[index];
		currentOption.start();
		textList[index].color = ColorPreferences.get(theme.listItemHi);
		list.refreshItem(index);
	}
	public void refreshDisplayedValue(){
		// Needs a current option.
		value.text = currentOption.getValueString();
	}
	public void refreshItem(int _index){
		// the rows are all made again at the next Update, this one with them
		if(listChanged){
			return;
		}
		if(textList== null || optList==null){
			Debug.Log("woops");
		}
		// index must line up with both textList and optList, which holds only after refreshList
		// has run.
		textList[_index].name = optList[_index].getListString();
		list.refreshItem(_index);
	}
	//--------------------
	public void onUpButton(){
		currentOption.increase(1);
	}
	public void onDownButton(){
		currentOption.increase(-1);
	}
	public void onStartDown(){
		currentOption.onStartDown();
	}
	public void onEndDown(){
		currentOption.onEndDown();
	}
	public void onStartUp(){
		currentOption.onStartUp();
	}
	public void onEndUp(){
		currentOption.onEndUp();
	}
}
