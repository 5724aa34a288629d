/*
 * Shows a difficulty name for a slider's whole-number value: 1 is Easy, 2 Hard, 3 Impossible, and
 * any other value Normal.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedLabel : MonoBehaviour
{
	public Text text;
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	public void changeLabel(Slider slider)
	{
		string _str = "Normal";
		switch ((int)(slider.value))
		{
			case 1:
			_str = "Easy";
			break;
			case 2:
			_str = "Hard";
			break;
			case 3:
			_str = "Impossible";
			break;
		}
		text.text = _str;
	}
}
