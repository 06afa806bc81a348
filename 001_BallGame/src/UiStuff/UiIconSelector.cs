/*
 * Shows a list of icon sprites and tracks which one is picked. addItem and subItem keep a
 * dictionary keyed by the Item value and a list of entries in step. Each entry owns its own copy
 * of itemTemplate, and every change re-sorts the entries by sortOrder and hands them to UiList. A
 * click, or one of the setSelection calls, sets currentItem and raises a one-shot flag that
 * getClickEvent reads. In persistent mode the pick is also shown in selectionImage; in instant
 * mode getSelectionItem hands the pick out once and clears it. Update resizes and recolors the
 * list every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UiStuff;

namespace UiStuff{
public class UiIconSelector : MonoBehaviour, UiList.OnLineClick{
	//---------------------------------------------------------------------------
	[System.Serializable] public class Theme{
		public string icon;
		public string iconSelected;
		public string back;
	}
	//----------------------------
	public struct Item{
		/// <summary>
		/// Item is the entryDic key, compared by the default struct equality over sprite, id and
		/// sortOrder, so adding an equal Item again is ignored.
		/// </summary>
		public Sprite sprite;
		public int id;
		public int sortOrder;
		public Item(Sprite _sprite, int _index, int _sortOrder){
			sprite = _sprite;
			id = _index;
			sortOrder = _sortOrder;
		}
		public bool isSame(Item _other){
			return sprite == _other.sprite && id == _other.id && sortOrder == _other.sortOrder;
		}
	}
	//----------------------------
	public class Entry : UiList.Item{
		public Item item;
	}
	//----------------------------
	public interface Listener{
		void onChangeIcon(Sprite _icon, UiIconSelector _selector);
	}
	//---------------------------------------------------------------------------
	public enum Type{
		instant,
		persistent,
	}
	//----------------------------
	public Type type;
	public UiList list;
	public Button selectionButton;
	public Image selectionImage; // optional
	public Image selectionBack; // optional
	public Image listBack; // optional
	public GameObject itemTemplate;
	public Theme theme;
	//------
	Item currentItem = new Item(null, -1, -1);
	Dictionary<Item, Entry> entryDic = new Dictionary<Item, Entry>();
	List<Entry> entries = new List<Entry>();
	/// <summary>
	/// Stands for nothing picked: no sprite and id -1.
	/// </summary>
	Item badItem = new Item(null, -1, -1);
	/// <summary>
	/// Set by a click; cleared by resetList or when getClickEvent reads it.
	/// </summary>
	bool clickEvent = false;
	//------------------------------------------------------------------------------------------------------
	void Awake(){
		if(selectionButton != null){
			Util.addButtonListener(selectionButton, onSelectionButton);
		}
	}
	void Update(){
		list.setItemSize((int)UiTree.sizes.iconSize);
		itemTemplate.SetActive(false);
		refreshColors();
	}
	/// <summary>
	/// Items are copied first because subItem removes from entries while the loop would still be
	/// walking them.
	/// </summary>
	public void clearItems(){
      	list.setList(null);
		currentItem = badItem;
		List<Item> itemList = new List<Item>();
		foreach(var e in entries){
			itemList.Add(e.item);
		}
		foreach(var item in itemList){
			subItem(item);
		}
	}
	//------------------------------------------------------------------------------------------------------
	public void addItem(Item _item){
		Entry e;
		if(false == entryDic.TryGetValue(_item, out e)){
			e = new Entry();
			e.item = _item;
			entryDic[_item] = e;
			entries.Add(e);
			// Each new item gets its own active copy of the template, showing the item's sprite.
			var go = Instantiate(itemTemplate);
			go.SetActive(true);
			var image = go.GetComponent<Image>();
			image.sprite = _item.sprite;
			e.thing = go;
			resetList();
		}
	}
	public void subItem(Item _item){
		Entry e;
		if(entryDic.TryGetValue(_item, out e)){
			entryDic.Remove(_item);
			entries.Remove(e);
			resetList();
			Destroy(e.thing);
			// The pick survives only if a remaining entry has the same sprite; otherwise it is
			// cleared and selectionImage is hidden.
			bool hitMe = false;
			foreach(var item in entries){
				if(item.item.sprite == currentItem.sprite){
					hitMe = true;
				}
			}
			if(hitMe == false){
				currentItem = badItem;
				if(selectionImage != null){
					selectionImage.enabled = false;
				}
			}
		}
	}
	//------------------------------------------------------------------------------------------------------
	void resetList(){
		clickEvent = false;
		// Ascending sortOrder, so row indexes from UiList refer to this sorted order.
		entries.Sort(delegate(Entry a, Entry b) {
			return a.item.sortOrder - b.item.sortOrder;
		});
		List<UiList.Item> sortedItems = new List<UiList.Item>();
		foreach(var e in entries){
			sortedItems.Add(e);
		}
		//
      	list.setList(sortedItems);
      	list.clearListeners();
      	list.addListener(this);
	}
	/// <summary>
	/// One-shot read: reports whether a click happened since the last read and resets the flag.
	/// </summary>
	public bool getClickEvent(){
		bool b = clickEvent;
		clickEvent = false;
		return b;
	}
	//------------------------------------------------------------------------------------------------------
	public void onSelectionButton(){
		// Clicks the current pick's row again, raising the click flag once more.
		for(int i=0; i < entries.Count; i++){
			var entry = entries[i];
			if(entry.item.isSame(currentItem)){
				onLineClick(null, i, Vector2.zero);
				break;
			}
		}
	}
	public void onLineClick(UiList _list, int _index, Vector2 _pos){
		if(_index < 0 || _index >= entries.Count){
			return;
		}
		currentItem = entries[_index].item;
		clickEvent = true;
		// Persistent mode writes selectionImage, so it must be assigned for that mode.
		if(type == Type.persistent){
			selectionImage.sprite = _index < 0 ? null : entries[_index].item.sprite;
			selectionImage.enabled = true;
		}
	}
	public void setSelectionId(int id){
		for(int i=0; i < entries.Count; i++){
			var entry = entries[i];
			if(entry.item.id == id){
				onLineClick(list, i, Vector2.zero);
				break;
			}
		}
	}
	public int getItemCount(){
		return entries.Count;
	}
	public void setSelectionSprite(Sprite sprite){
		for(int i=0; i < entries.Count; i++){
			var entry = entries[i];
			if(entry.item.sprite == sprite){
				onLineClick(list, i, Vector2.zero);
				break;
			}
		}
	}
	public void setSelectionLine(int _index){
		onLineClick(list, _index, Vector2.zero);
	}
	public Item getSelectionItem(){
		Item rt = currentItem;
		// In instant mode reading consumes the pick, so a second call returns badItem.
		if(type == Type.instant){
			currentItem = badItem;
		}
		return rt;
	}
	public int getSelectionId(){
		return currentItem.id;
	}
	//------------------------------------------------------------------------------------------------------
	public void setListener(Listener _listener){
	}
	//------------------------------------------------------------------------------------------------------
	void refreshColors(){
		var backColor = ColorPreferences.get(theme.back);
		var iconColor = ColorPreferences.get(theme.icon);
		var iconColorSelected = ColorPreferences.get(theme.iconSelected);
		list.setBackColor(backColor);
		if(selectionImage != null){
			// The parent of selectionImage needs an Image component, which gets the back color.
			selectionImage.transform.parent.GetComponent<Image>().color = backColor;
			selectionImage.color = iconColorSelected;
		}
		if(selectionBack != null){
			selectionBack.color = backColor;
		}
		if(listBack != null){
			listBack.color = backColor;
		}
		for(int i=0; i < entries.Count; i++){
			var entry = entries[i];
			var image = entry.thing.GetComponent<Image>();
			// Matching is by id, so every entry that shares the pick's id is highlighted.
			image.color = entry.item.id == currentItem.id ? iconColorSelected : iconColor;
		}
	}
}
}
