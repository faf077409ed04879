/*
 * At Start, sets each item's decorate object on its listed balls, but only if the current time
 * falls inside the window. The window runs from startTime to the last second of endTime's day;
 * both ends are exclusive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Xml.Serialization;

public class DateDecorateSystem : MonoBehaviour
{
	public string title;
	public string startTime;
	public string endTime;

	public DecorateItem[] list;

	[Serializable]
	public class DecorateItem
	{
		public ObjectData decorate;
		public CountryBallBase[] balls;
	}

	// Use this for initialization
	void Start ()
	{
		DateTime dstart = DateTime.Parse (startTime);
		DateTime dnow = DateTime.Now;
		DateTime dend = DateTime.Parse (endTime).AddDays (1).AddSeconds (-1);
		// Take a window that crosses the year end, such as Dec 20 to Jan 5 parsed in the same
		// year. Its end moves to Jan 5 of the next year. The current time is then also tried one
		// year later, so Jan 2 counts as inside.
		if (dend < dstart) {
			dend = dend.AddYears (1);
		}
		bool inside = false;
		if (dstart < dnow && dnow < dend) {
			inside = true;
		} else {
			dnow = dnow.AddYears (1);
			if (dstart < dnow && dnow < dend) {
				inside = true;
			}
		}
		print(dstart+"\n"+dnow+"\n"+dend+"\n"+inside);
		if (inside) {
			foreach (DecorateItem item in list) {
				foreach (CountryBallBase ball in item.balls) {
					ball.setObject (item.decorate);
				}
			}
		}
	}
	
}
