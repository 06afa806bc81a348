using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with a title, a message and OK and Cancel buttons. The button chosen stays chosen until
/// the next init or deinit.
/// </summary>
public class Requestor : MonoBehaviour {
    public Text title;
    public Text message;
    public Button okayButton;
    public Button cancelButton;

    bool okayChosen;
    bool cancelChosen;

    void Awake() {
        okayButton.onClick.AddListener(() => okayChosen = true);
        cancelButton.onClick.AddListener(() => cancelChosen = true);
    }

    public void init(string _title, string _text, bool _showOkay, bool _showCancel) {
        deinit();
        title.text = _title;
        message.text = _text;
        okayButton.gameObject.SetActive(_showOkay);
        cancelButton.gameObject.SetActive(_showCancel);
        okayButton.GetComponentInChildren<Text>(true).text = Words.get("OKAY");
        cancelButton.GetComponentInChildren<Text>(true).text = Words.get("CANCEL");
    }

    public void deinit() {
        okayChosen = false;
        cancelChosen = false;
    }

    public bool isButtonOkayChosen() {
        return okayChosen;
    }

    public bool isButtonCancelChosen() {
        return cancelChosen;
    }
}
