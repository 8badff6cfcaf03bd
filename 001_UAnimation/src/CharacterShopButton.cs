/*
 * Keeps the button icon on the current character, listening for changes only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class CharacterShopButton : MonoBehaviour {

	public Image icon;

	string _characterNameID;

	void SetCharacter(string nameID) {
		// Skips reloading the icon when the id is unchanged.
		if (_characterNameID == nameID) {
			return;
		}

		_characterNameID = nameID;

		icon.sprite = ResManager.LoadCharacterIcon(nameID);
	}

	void OnEnable () {
		SetCharacter(AppData.currentCharacterName);
		AppData.onCurrentCharacterChanged += OnCurrentCharacterChanged;
	}

	void OnDisable() {
		AppData.onCurrentCharacterChanged -= OnCurrentCharacterChanged;
	}

	void OnCurrentCharacterChanged(string name) {
		SetCharacter(name);
	}
}
