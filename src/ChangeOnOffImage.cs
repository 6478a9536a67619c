/*
 * Shows the on or off sprite on this object's Image according to a ConfigOnOff value: value 1
 * shows on when isOn is true, value 0 shows off, and isOn false inverts both. The sprite is set in
 * Awake and again in Start, and Update reassigns it only when the value changes while
 * Config.upDateStop is clear. Values other than 0 or 1 leave the sprite as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeOnOffImage : MonoBehaviour 
{
	public ConfigOnOff configonoff;
	public Sprite on;
	public Sprite off;
	public bool isOn;
	

	int value;	
	Image image;

	void Awake () 
	{
		image = GetComponent<Image>();	
		value = configonoff.GetValue();

		switch (value)
		{
			case 0:
				if(isOn)
				{
					image.sprite = off;
				}
				else
				{
					image.sprite = on;
				}
				break;

			case 1:
				if(isOn)
				{
					image.sprite = on;
				}
				else
				{
					image.sprite = off;
				}
				break;
		}
	}

	void Start () 
	{
		value = configonoff.GetValue();

		switch (value)
		{
			case 0:
				if(isOn)
				{
					image.sprite = off;
				}
				else
				{
					image.sprite = on;
				}
				break;

			case 1:
				if(isOn)
				{
					image.sprite = on;
				}
				else
				{
					image.sprite = off;
				}
				break;
		}
	}

	void Update () 
	{
		if (!Config.upDateStop)
		{			
			if (value != configonoff.GetValue())
			{
				value = configonoff.GetValue();

				switch (value)
				{
					case 0:
						if(isOn)
						{
							image.sprite = off;
						}
						else
						{
							image.sprite = on;
						}
						break;

					case 1:
						if(isOn)
						{
							image.sprite = on;
						}
						else
						{
							image.sprite = off;
						}
						break;
				}
			}
		}
	}
}
