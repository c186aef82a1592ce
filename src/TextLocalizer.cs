/*
 * At start, swaps in the English text unless the system language is Japanese, and applies the
 * English font size when it is nonzero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour
{
	[Multiline]
	public string englishText ;
	public int englishFontSize ;

	void Start () {
		Text myText = GetComponent<Text> () ;

		if (Application.systemLanguage != SystemLanguage.Japanese) {
			myText.text = englishText ;
			if (englishFontSize != 0) {
				myText.fontSize = englishFontSize ;
			}
		}

	}
}
