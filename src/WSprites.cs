/*
 * Groups five sprite arrays into a serializable class so Unity can store them as one field.
 */
using UnityEngine;

[System.Serializable]
public class WSprites
{
	public Sprite[] pointsW, blueW, purpleW, pinkW, redW;
}
