/*
 * A floating point label: Setup writes the value into the attached Text and styles negative
 * values, then LateUpdate fades it, drifts it each frame and destroys the object once alpha drops
 * below zero. Setup must run before the first LateUpdate, since pointText is only assigned there.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddPointUI : MonoBehaviour 
{
	Text pointText;
	float alpha;
	float point;
	float fadeOutSpeed = 1.0f;
	float moveValue = 0.6f;
	void Start(){
		alpha = 1.0f;
	}

	public void Setup(float iPoint,float iMoveValue){
		pointText = GetComponent<Text>();
		point = iPoint;
		moveValue = iMoveValue;
		// Positive values get an explicit plus sign, so 3 shows as "+3"; zero and negatives print
		// as they are.
		string text = iPoint > 0.0f ? "+"+iPoint.ToString() : iPoint.ToString() ;
		if (iPoint < 0.0f) {
			pointText.fontSize = (int)(pointText.fontSize * 1.5);
			pointText.color = new Color (1.0f,0.0F,0.0f);
			text = "Sato\n" + text;
			fadeOutSpeed = 0.6f;
		}
		pointText.text = text;
	}
	void LateUpdate(){
		// Alpha starts at 1, so the default speed 1.0 fades out in about one second and a negative
		// label's 0.6 takes about 1.7 seconds.
		alpha -= fadeOutSpeed * Time.deltaTime;
		Color color = pointText.color;
		color.a = alpha;
		pointText.color = color;
		transform.position += new Vector3 (0, 5, -3) * moveValue * Time.deltaTime;

		if (alpha < 0.0f) {
			Destroy (this.gameObject);
		}
	}
}
